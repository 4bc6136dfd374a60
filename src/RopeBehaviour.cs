/*
 * Aims the rope visual at this object and stretches it to half the distance every frame.
 * PullRopeBack makes the body kinematic and tweens it back to its local origin in 0.3 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class RopeBehaviour : MonoBehaviour
{
    [SerializeField]
    private Transform ropeVisuals;

    private Vector3 _vectorToAnchor;
    private Vector3 _ropeTargetScale;

    private float _distanceToAnchor;

    private void Update()
    {
        // Set rotation
        _vectorToAnchor = (transform.position - ropeVisuals.position);
        ropeVisuals.up = _vectorToAnchor.normalized;

        // Set scale
        _distanceToAnchor = _vectorToAnchor.magnitude;
        _ropeTargetScale = ropeVisuals.localScale;

        _ropeTargetScale.y = (_distanceToAnchor / 2f);
        ropeVisuals.localScale = _ropeTargetScale;
    }

    public void PullRopeBack()
    {
        transform.GetComponent<Rigidbody>().isKinematic = true;
        transform.DOLocalMove(Vector3.zero, 0.3f);
    }
}
