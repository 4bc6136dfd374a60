using UnityEngine;

/// <summary>
/// Remembers a transform as it was when this component was added, so it can be put back after
/// tweens moved it.
/// </summary>
public class InitialObjectVals : MonoBehaviour
{
    private Vector3 position;
    private Quaternion rotation;
    private Vector3 localPosition;
    private Quaternion localRotation;
    private Vector3 localScale;

    private void Awake()
    {
        SetVals();
    }

    public void SetVals()
    {
        position = transform.position;
        rotation = transform.rotation;
        localPosition = transform.localPosition;
        localRotation = transform.localRotation;
        localScale = transform.localScale;
    }

    public void ResetTransforms()
    {
        transform.position = position;
        transform.rotation = rotation;
        transform.localScale = localScale;
    }

    public void ResetLocalTransforms()
    {
        transform.localPosition = localPosition;
        transform.localRotation = localRotation;
        transform.localScale = localScale;
    }
}
