/*
 * Deactivates its own GameObject in Awake when a flag ticked in the Inspector matches the running
 * platform. The Mac and Windows flags also match their editors, while the iOS and Android flags
 * match only the device players.
 */
using UnityEngine;

/// <summary>
/// Disables the object on each platform whose flag is set.
/// </summary>
public class DisableUnderCondition : MonoBehaviour 
{
#pragma warning disable 0649
    [SerializeField]
    private bool IOS;
    [SerializeField]
    private bool ANDROID;
    [SerializeField]
    private bool MAC;
    [SerializeField]
    private bool WINDOWS;
#pragma warning restore 0649

    private void Awake()
    {
        RuntimePlatform platform = Application.platform;
        // Several flags may be ticked; any single match is enough.
        if ((ANDROID && platform == RuntimePlatform.Android)
            || (IOS && platform == RuntimePlatform.IPhonePlayer)
            || (MAC && (platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.OSXEditor))
            || (WINDOWS && (platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor)))
        {
            gameObject.SetActive(false);
        }
    }
}
