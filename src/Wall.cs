/*
 * On Awake, sets a fixed texture offset and scale on the child mesh's own material.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    private void Awake()
    {
	    GetComponentInChildren<MeshRenderer>().material.mainTextureOffset = new Vector2(0.5f, 0.91f);
        GetComponentInChildren<MeshRenderer>().material.mainTextureScale = new Vector2(1, 0.04f);
    }
}
