using UnityEngine;

/// <summary>
/// Remembers a UI element's local position, rotation and scale, so it can be put back after
/// tweens moved it.
/// </summary>
public class InitialRectVals : MonoBehaviour
{
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Vector3 startScale;
    private bool recorded;

    private void Awake()
    {
        UpdateValues();
    }

    public void UpdateValues()
    {
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
        startScale = transform.localScale;
        recorded = true;
    }

    // An element that was never active has not run Awake yet; its current values are its start values.
    public void ResetElement()
    {
        if (!recorded) UpdateValues();
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
        transform.localScale = startScale;
    }

    public void ResetScale()
    {
        if (!recorded) UpdateValues();
        transform.localScale = startScale;
    }

    public Vector3 StartScale()
    {
        if (!recorded) UpdateValues();
        return startScale;
    }
}
