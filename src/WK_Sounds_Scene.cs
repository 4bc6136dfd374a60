using UnityEngine;

/// <summary>
/// Puzzle scene sounds: plays the clip set for each PuzzleElement value (clips in enum order).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class WK_Sounds_Scene : WonderSingleton<WK_Sounds_Scene>
{
    public enum PuzzleElement
    {
        Bing01, Bing02, Bing03, Bing04, Bing05, CasualStageDone, ChapterFinish, Click, DragAppear, NextStage,
        PlacedIncorrectly, SoftDone, SoftDoneTwo, SoftRise, StageDoneMusic, StarPlopp, WrongSoft
    }

    [SerializeField] private AudioClip[] clips;

    private AudioSource audioSource;

    protected override void AwakeSingleton()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Play(PuzzleElement sound)
    {
        int index = (int)sound;
        if (clips != null && index < clips.Length && clips[index] != null)
        {
            audioSource.PlayOneShot(clips[index]);
        }
    }
}
