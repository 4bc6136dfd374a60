/*
 * Spins the puzzle stage about its up axis while the player drags, lets it coast after release,
 * and auto-rotates it toward a tapped element. OnPointerDown clears the drag history, and OnDrag
 * rotates the stage and records recent deltas. OnPointerUp averages those deltas into
 * lastDragDelta, which DecellerateRoutine eases toward zero. StartAutoRot parents the stage under
 * a helper at the origin and turns the helper back to identity, and any drag unparents the stage
 * again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class StageRotation : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    #region cached variables

    private Transform rotatableObject;

    [SerializeField]
    private GameObject rotIndicator;
    [SerializeField]
    private GameObject rotMetric;

    /// <summary>
    /// Most recent horizontal drag deltas, newest at index 0, capped at maxCount entries.
    /// </summary>
    public List<float> dragVals = new List<float>();

    private Coroutine deccRoutine;
    private Coroutine deltaRoutine;
    private Coroutine autoRot;
    private Coroutine indicatorRoutine;
    
    private const int maxCount = 4;

    private float rotationSpeed = 0.25f;
    private const float deccelerateSpeed = 2.8f;
    private float lastDragDelta;
    private const float stopAutoRotOnTouchDelay = 0.15f;
    private GameObject autoRotParent;

    private Rigidbody rb;

    #endregion

    public void Start()
    {
        if (PuzzleSceneManager.Instance != null)
            rotatableObject = PuzzleSceneManager.Instance.PuzzleTemplateParent;

        // Helper pivot at the world origin with identity rotation. AutoRot turns the stage by
        // turning this object.
        autoRotParent = new GameObject("Stage Auto Rot Parent");
        autoRotParent.transform.position = Vector3.zero;
        autoRotParent.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    public void SetRotMetricAppearance()
    {
        if (PuzzleSceneManager.Instance.StageTurnable)
            ShowRotMetric();
        else
            HideRotMetric();
    }

    private void StartIndicatorRoutine()
    {
        StopIndicatorRoutine();
        indicatorRoutine = StartCoroutine(IndicatorRoutine());
    }

    private void StopIndicatorRoutine()
    {
        if (indicatorRoutine != null)
            StopCoroutine(indicatorRoutine);
    }

    private void ShowRotMetric()
    {
        rotMetric.SetActive(true);
        rotIndicator.SetActive(true);
        StartIndicatorRoutine();
    }

    private void HideRotMetric()
    {
        rotMetric.SetActive(false);
        rotIndicator.SetActive(false);
        StopIndicatorRoutine();
    }

    private IEnumerator IndicatorRoutine()
    {
        while (true)
        {
            float parentX = transform.root.GetComponent<RectTransform>().sizeDelta.x;
            float rotY = rotatableObject.rotation.eulerAngles.y;
            // Maps yaw to a marker position across parentX: yaw 0 gives 0.5 × parentX, 90 gives
            // 0.25 × parentX, 180 gives parentX and 270 gives 0.75 × parentX.
            float curRelRot = Mathf.InverseLerp(360, 0, rotY) - 0.5f;
            float newRelPos = Mathf.Lerp(0, parentX, curRelRot > 0 ? curRelRot : 1 + curRelRot);
            rotIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(newRelPos, 0);
            yield return null;
        }
    }

    public void StartAutoRot(Transform tappedObject)
    {
        StopDecellerate();
        StopAutoRot();

        // Runs when the tapped element lies off both the X and Z world axes, or off the origin in
        // XZ while the stage is turnable. An element at x=0, z=0 never triggers it.
        if ((tappedObject.position.x != 0 && tappedObject.position.z != 0)
            || ((tappedObject.position.x != 0 || tappedObject.position.z != 0)
            && PuzzleSceneManager.Instance != null && PuzzleSceneManager.Instance.StageTurnable))
        {
            Vector3 stagePos = tappedObject.position.normalized;
            stagePos.y = 0;
            // The helper faces away from the element's horizontal direction. When AutoRot turns it
            // back to identity, the stage turns with it, bringing that direction onto world -Z.
            autoRotParent.transform.rotation = Quaternion.LookRotation(-stagePos, Vector3.up);
            autoRot = StartCoroutine(AutoRot());
        }
    }

    private void StopAutoRot()
    {
        if (autoRot != null)
            StopCoroutine(autoRot);

        // Unparenting keeps the world pose, so an auto rotation cut short leaves the stage where
        // it stopped.
        rotatableObject.SetParent(null, true);
    }

    IEnumerator AutoRot()
    {
        rotatableObject.SetParent(autoRotParent.transform, true);

        Quaternion goalRot = Quaternion.Euler(new Vector3(0, 0, 0));

        // Wait for eof to set correct Ref Rot
        yield return new WaitForEndOfFrame();

        while (Quaternion.Angle(autoRotParent.transform.rotation, goalRot) > 0.05f)
        {
            // Each frame covers 4 × deltaTime of the remaining turn and keeps only yaw. The loop
            // ends within 0.05 degrees and then snaps to identity.
            Vector3 cachedRot = Quaternion.Lerp(autoRotParent.transform.rotation, goalRot, Time.deltaTime * 4).eulerAngles;
            cachedRot.x = 0;
            cachedRot.z = 0;
            autoRotParent.transform.rotation = Quaternion.Euler(cachedRot);
            yield return null;
        }

        autoRotParent.transform.rotation = goalRot;

        rotatableObject.SetParent(null, true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        dragVals.Clear();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (PuzzleSceneManager.Instance != null && PuzzleSceneManager.Instance.StageTurnable)
        {
            StopDecellerate();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (PuzzleSceneManager.Instance != null && PuzzleSceneManager.Instance.StageTurnable 
            && !PuzzleSceneManager.Instance.ElementsAreDragged)
        {
            StopAutoRot();
            rotatableObject.Rotate(Vector3.up * -eventData.delta.x * rotationSpeed);

            // Shifts entries up by one, dropping the oldest, and writes the new delta at index 0.
            if (dragVals.Count >= maxCount)
            {
                for (int i = dragVals.Count - 1; i >= 1; i--)
                {
                    dragVals[i] = dragVals[i - 1];
                }
                dragVals[0] = eventData.delta.x;
            }
            else
                dragVals.Add(eventData.delta.x);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// dragVals only fills during drags on a turnable stage, so plain taps start no coast.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // decellerate
        if (!PuzzleSceneManager.Instance.ElementsAreDragged && dragVals.Count > 0)
        {
            float val = 0;
            foreach (float v in dragVals)
                val += v;
            // Example: deltas 10, 8, 6 and 4 average 7, which halves to 3.5 and flips to -3.5,
            // turning the stage -0.875 degrees at once before easing.
            lastDragDelta = -val / dragVals.Count * 0.5f;
            rotatableObject.Rotate(Vector3.up * lastDragDelta * rotationSpeed);

            StartDecellerate();
        }
    }

    void StartDecellerate()
    {
        if (deccRoutine != null)
            StopCoroutine(deccRoutine);

        deccRoutine = StartCoroutine(DecellerateRoutine());
    }

    void StopDecellerate()
    {
        if (deccRoutine != null)
            StopCoroutine(deccRoutine);
    }

    IEnumerator DecellerateRoutine()
    {
        // Each frame lastDragDelta loses 2.8 × deltaTime of its value, about 4.7% at 60 fps, until
        // it reaches 0.05 or less.
        while (Mathf.Abs(lastDragDelta) > 0.05f)
        {
            lastDragDelta = Mathf.Lerp(lastDragDelta, 0, Time.deltaTime * deccelerateSpeed);
            rotatableObject.Rotate(Vector3.up * lastDragDelta * rotationSpeed);
            yield return null;
        }
        rotatableObject.Rotate(Vector3.up * 0 * rotationSpeed);
    }
}
