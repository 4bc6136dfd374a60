/*
 * On Awake, turns groundParent 60 degrees about its local up axis, then spawns GroundPrefab under
 * it with that pose.
 */
using UnityEngine;

public class PuzzleStage : MonoBehaviour
{
    [SerializeField]
    GameObject GroundPrefab;

    [SerializeField]
    Transform groundParent;

    private void Awake()
    {
        groundParent.Rotate(Vector3.up, 60f, Space.Self);
        Instantiate(GroundPrefab, groundParent.position, groundParent.rotation, groundParent);
    }
}
