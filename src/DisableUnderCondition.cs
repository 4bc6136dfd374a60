using UnityEngine;

/// <summary>
/// Only the ANDROID flag has an effect: the object is disabled on any platform while it is set.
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
        if (ANDROID)
        {
            gameObject.SetActive(false);
        }
    }
}
