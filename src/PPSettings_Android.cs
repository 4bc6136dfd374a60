#define ANDROID_PLATFORM

using UnityEngine;
using UnityEngine.PostProcessing;

public class PPSettings_Android : MonoBehaviour 
{
#if ANDROID_PLATFORM
    void Awake()
    {
        PostProcessingBehaviour ppb = GetComponent<PostProcessingBehaviour>();
        if (ppb == null)
        {
            return;
        }

        ppb.profile.antialiasing.enabled = false;
    }
#endif
}
