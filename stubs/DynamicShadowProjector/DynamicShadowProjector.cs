// Stand-in for the Dynamic Shadow Projector asset (DrawTargetObject, ShadowTextureRenderer): keeps its settings, draws nothing.
using UnityEngine;

namespace DynamicShadowProjector
{
    public class DrawTargetObject : MonoBehaviour
    {
        public LayerMask layerMask;
    }

    public class ShadowTextureRenderer : MonoBehaviour
    {
        public Color shadowColor;
        public int mipLevel;
        public float blurSize;
    }
}
