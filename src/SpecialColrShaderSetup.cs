/*
 * On Start, passes the serialized gradient start position and height to this renderer's own
 * material as shader float properties.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpecialColrShaderSetup : MonoBehaviour
{
    new Renderer renderer;

    [SerializeField]
    float gradientYStartPos;

    [SerializeField]
    float gradientHeight;

    void Start ()
    {
        renderer = GetComponent<Renderer>();
        renderer.material.SetFloat("_GradientYStartPos", gradientYStartPos);
        renderer.material.SetFloat("_GradientHeight", gradientHeight);
	}
}
