// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, SpriteRenderer and TextMesh (engine not
// available here): they keep their values and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material current;

        public Material sharedMaterial { set { current = value; } }

        // As in Unity, reading gives this renderer its own copy of the material (once), so
        // changing it leaves other users of the material alone.
        public Material material
        {
            get
            {
                if (current != null && current.owner != this)
                {
                    current = new Material(current) { owner = this };
                    current.name += " (Instance)";
                }
                return current;
            }
            set { current = value; }
        }

        // World-space box of the drawn shape: a unit box scaled by the transform, or the text of
        // a TextMesh on the same object.
        public Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                return Collider.AxisBox(transform, text != null ? text.LocalSize() : Vector3.one);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }

        // Local size of the text: a line is fontSize / 10 units high (13 when fontSize is 0, the
        // font's own size), and a character half as wide.
        internal Vector3 LocalSize()
        {
            float lineHeight = (fontSize > 0 ? fontSize : 13) * 0.1f;
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = System.Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector3(longest * lineHeight * 0.5f, lines.Length * lineHeight, 0f);
        }
    }
}
