// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup, CanvasRenderer and the UI enums (engine not available
// here): they keep their values and draw nothing.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float a = 1f;

        public float alpha { get { return a; } set { a = Mathf.Clamp01(value); } }
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    // The per-element alpha that Graphic.CrossFadeAlpha fades (separate from the Graphic's color).
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public float GetAlpha() { return color.a; }
        public void SetAlpha(float alpha) { color.a = alpha; }
        public Color GetColor() { return color; }
        public void SetColor(Color color) { this.color = color; }
    }

    // Padding of a layout group (a class, so `padding.bottom = 30` changes the group's own value).
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}
