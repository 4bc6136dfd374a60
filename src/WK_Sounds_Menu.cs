/*
 * Plays menu and notification sounds as one-shots on the object's AudioSource: each Play overload
 * casts its enum value to an index into its own clip array, and PlayClip skips a missing array, a
 * short one or a null clip.
 */
using UnityEngine;

/// <summary>
/// Menu sounds: plays the clip set for each Menu and Notifications value (clips in enum order).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class WK_Sounds_Menu : WonderSingleton<WK_Sounds_Menu>
{
    public enum Menu
    {
        /// <summary>
        /// A value's position here is its clip's index in menuClips.
        /// </summary>
        ButtonTabSmall, FoldOpen, GroundTock, LevelClick, PopupOpen, ToPlayButton, ToTitleButton
    }

    public enum Notifications
    {
        Success, Error
    }

    [SerializeField] private AudioClip[] menuClips;
    [SerializeField] private AudioClip[] notificationClips;

    private AudioSource audioSource;

    protected override void AwakeSingleton()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Play(Menu sound)
    {
        PlayClip(menuClips, (int)sound);
    }

    public void Play(Notifications sound)
    {
        PlayClip(notificationClips, (int)sound);
    }

    private void PlayClip(AudioClip[] clips, int index)
    {
        if (clips != null && index < clips.Length && clips[index] != null)
        {
            audioSource.PlayOneShot(clips[index]);
        }
    }
}
