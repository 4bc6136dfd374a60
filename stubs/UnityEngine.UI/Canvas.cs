// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup, CanvasRenderer and the UI enums (engine not available
// here): they keep their values and draw nothing.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public enum TextAnchor { UpperCenter, MiddleCenter }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable = true;
        public bool blocksRaycasts = true;

        // False when an enabled group on t or above it refuses (interaction for a Button click, raycasts for a press).
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !allows(g))
                    return false;
            }
            return true;
        }
    }

    // The per-element alpha that Graphic.CrossFadeAlpha fades (separate from the Graphic's color).
    public sealed class CanvasRenderer : Component
    {
        private float alpha = 1f;

        public float GetAlpha() { return alpha; }
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }

    // Padding of a layout group (a class, so `padding.bottom = 30` changes the group's own value).
    public class RectOffset
    {
        public int bottom;
    }
}
