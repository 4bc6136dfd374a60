/*
 * Plays a one-shot touch hint: InitSequence spawns a trail particle child, then the hint scales
 * up, moves to endPos, scales down, and a second later DestroyMe clears its slot in MenuManager
 * and destroys trail and hint.
 */
using DG.Tweening;
using UnityEngine;

public class TouchHint : MonoBehaviour
{
    [SerializeField] private GameObject trailObjectPrefab = null;
    private GameObject trailObject;
    private ParticleSystem trail;
    private Coroutine trailPos = null;

    float zOffset = 2.0f;
    float canvasZ = 0f;
    Vector3 endPos = Vector3.zero;
    Camera orthoCam = null;
    Camera perspectiveCam = null;
    RectTransform rt = null;
    int pos = 0;
    Canvas myCanvas = null;

	public void InitSequence(int _pos, Vector3 _endPos)
    {
        pos = _pos;
        endPos = _endPos;
        trailObject = Instantiate(trailObjectPrefab);
        trailObject.transform.SetParent(gameObject.transform, true);
        // Zeroing the local position after parenting puts the trail on the hint's own origin.
        trailObject.transform.localPosition = Vector3.zero;
        trail = trailObject.GetComponent<ParticleSystem>();
        trail.Play();
        
        rt = GetComponent<RectTransform>();
        // Starts at zero scale so the first tween grows the hint from nothing.
        rt.localScale = Vector3.zero;
        TweenTouchHint();
    }

    private void TweenTouchHint()
    {
        float inbetweenDelay = 0.15f;
        float scaleDuration = 0.25f;
        float moveDuration = 1f;

        // Each step starts in the previous OnComplete: 0.25 + 0.15 + 1 + 0.15 + 0.25 seconds, then
        // one more before DestroyMe, about 2.8 seconds in all.
        rt.DOScale(Vector3.one, scaleDuration).SetEase(Ease.OutBack).OnComplete(() =>
        {
            rt.DOMove(endPos, moveDuration).SetDelay(inbetweenDelay).SetEase(Ease.InOutCirc).OnComplete(() =>
            {
                rt.DOScale(Vector3.zero, scaleDuration).SetDelay(inbetweenDelay).SetEase(Ease.InBack).OnComplete(() =>
                {
                    // Invoke finds DestroyMe by its name string, so renaming that method stops the
                    // cleanup.
                    Invoke("DestroyMe", 1f);
                });
            });
        });
    }

    public void DestroyMe()
    {
        if (MenuManager.Instance != null)
        { MenuManager.Instance.ClearHintAtPosition(gameObject, pos); }
        Destroy(trailObject);
        Destroy(gameObject);
    }
}
