/*
 * Drives the main orthographic camera as a scene-wide singleton. Awake caches the Camera and
 * post-processing components and turns motion blur off. Start sets the main, foreground and glow
 * cameras to one orthographic size on non-widescreen displays. The public methods return DOTween
 * tweens that spin the parent rig, or collapse the view to a near-zero orthographic size and
 * restore it. Two helpers spawn confetti in front of the perspective camera and switch motion
 * blur.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;


[RequireComponent(typeof(Camera))]
public class CameraBehaviour : WonderSingleton<CameraBehaviour>
{
    
    private Camera cam;

    [SerializeField]
    Camera forgroundCamera; // foreground camera ref

    [SerializeField]
    Camera glowPrePassCamera;

    private PostProcessingBehaviour postProcessing;

    [SerializeField]
    private GameObject konfettiPrefab;

    [SerializeField]
    private float nonWidescreenCameraSize = 3f;


    protected override void AwakeSingleton()
    {
        base.AwakeSingleton();
        
        cam = GetComponent<Camera>();
        // Must be fetched before the ToggleMotionBlur call below, which logs an error and returns
        // when it is null.
        postProcessing = GetComponent<PostProcessingBehaviour>();

        ToggleMotionBlur(false);
    }

    void Start()
    {
        if (!WK_Helper.Instance.IsWidescreen())
        {
            // The foreground and glow cameras get the same size so all three frame the same area;
            // either may be unassigned.
            cam.orthographicSize = nonWidescreenCameraSize;

            if (forgroundCamera != null)
                forgroundCamera.orthographicSize = nonWidescreenCameraSize;

            if (glowPrePassCamera != null)
                glowPrePassCamera.orthographicSize = nonWidescreenCameraSize;

        }
    }



    public Tween RotateAroundCenter(int rotations, float duration, Action onCompleteAction = null)
    {
        // Tweens the parent, not this camera. FastBeyond360 keeps the full turn instead of the
        // shortest path, so rotations 2 gives a 720 degree spin. The blendable variant lets it add
        // to other rotation tweens on that transform.
        return
            transform.parent.DOBlendableLocalRotateBy(Vector3.up * 360f * rotations, duration, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutBack)
            .OnComplete(() =>
            {
                if (onCompleteAction != null)
                    onCompleteAction();
            });
    }

    /// <summary>
    /// The glow camera, where one is set, shrinks in step with the main camera but is not returned,
    /// so killing the returned tween leaves it running.
    /// </summary>
    public Tween ZoomIn(Action onCompleteAction = null)
    {
        if (glowPrePassCamera != null)
            glowPrePassCamera.DOOrthoSize(0.001f, 1f).SetEase(Ease.InBack);

        return 
            cam.DOOrthoSize(0.001f, 1f)
            .SetEase(Ease.InBack)
            .OnComplete(() => {
                // Waits a further 0.1 s, and the true argument makes that delay ignore
                // Time.timeScale.
                DOVirtual.DelayedCall(0.1f, () => {
                    if (onCompleteAction != null)
                        onCompleteAction();
                }, true);
            });
    }

    public Tween ZoomOut(Action onCompleteAction = null)
    {
        if (glowPrePassCamera != null)
            glowPrePassCamera.DOOrthoSize(0.001f, 1f)
                .From()
                .SetEase(Ease.OutBack);

        // From() swaps the ends: the size starts at 0.001 and grows back to the camera's current
        // size.
        return
            cam.DOOrthoSize(0.001f, 1f)
                .From()
                .SetEase(Ease.OutBack)
                .OnComplete(() => {
                    DOVirtual.DelayedCall(0.1f, () => {
                        if (onCompleteAction != null)
                            onCompleteAction();
                    }, true);
                });
    }

    public void ShowKonfetti()
    {
        if (konfettiPrefab != null && PuzzleSceneManager.Instance.PerspectiveCam != null)
        {
            // Spawns 5 units ahead of the perspective camera, with no parent and no rotation.
            Instantiate(konfettiPrefab, PuzzleSceneManager.Instance.PerspectiveCam.transform.position +
                        PuzzleSceneManager.Instance.PerspectiveCam.transform.forward * 5f, Quaternion.identity);
        }
    }

    public void ToggleMotionBlur(bool enable)
    {
        if (postProcessing == null)
        {
            Debug.LogError("couldn't find postProcessBehavior");
            return;
        }
            

        postProcessing.profile.motionBlur.enabled = enable;
    }
}
