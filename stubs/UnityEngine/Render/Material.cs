// Stand-in for Unity's UnityEngine.Material, Shader, Texture, Texture2D, Sprite and Font (engine
// not available here): assets that keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Every shader name is known here.
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        // The renderer that made this material as its own instance (see Renderer.material).
        internal Renderer owner;

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "Material";
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        // An unset colour reads as clear black, an unset float as 0.
        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture != null ? texture.name : "Sprite" };
        }
    }

    public class Font : Object
    {
        private Material fontMaterial;

        // Resources.GetBuiltinResource makes a font with this one.
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        // The material a TextMesh draws this font with, made on first use.
        public Material material
        {
            get
            {
                if (fontMaterial == null)
                    fontMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = name };
                return fontMaterial;
            }
        }
    }
}
