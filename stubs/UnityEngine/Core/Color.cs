// Stand-in for Unity's UnityEngine.Color, Rect, Bounds and LayerMask (engine not available here).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static void RGBToHSV(Color c, out float h, out float s, out float v)
        {
            float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b)), min = Mathf.Min(c.r, Mathf.Min(c.g, c.b)), d = max - min;
            v = max;
            s = max > 0f ? d / max : 0f;
            if (d <= 0f) h = 0f;
            else if (max == c.r) h = (c.g - c.b) / d / 6f;
            else if (max == c.g) h = (2f + (c.b - c.r) / d) / 6f;
            else h = (4f + (c.r - c.g) / d) / 6f;
            if (h < 0f) h += 1f;
        }

        public static Color HSVToRGB(float h, float s, float v)
        {
            if (s == 0f) return new Color(v, v, v, 1f);
            float hh = (h - (float)Math.Floor(h)) * 6f;
            int i = (int)hh;
            float f = hh - i, p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
                default: return new Color(v, p, q);
            }
        }

        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static bool operator ==(Color x, Color y)
        {
            Color d = x - y;
            return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) { return !(x == y); }

        public override bool Equals(object o) { return o is Color c && r == c.r && g == c.g && b == c.b && a == c.a; }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size { get { return new Vector2(width, height); } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        /// <summary>
        /// For a negative width or height these give the lower and upper edge. Unity's Rect returns
        /// x and x + width as they are, so an inverted Unity rect has xMax below xMin and its
        /// Contains(Vector2) rejects every point; here such a rect still contains points.
        /// </summary>
        public float xMin { get { return Mathf.Min(x, x + width); } }
        public float yMin { get { return Mathf.Min(y, y + height); } }
        public float xMax { get { return Mathf.Max(x, x + width); } }
        public float yMax { get { return Mathf.Max(y, y + height); } }

        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
    }

    [Serializable]
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        /// <summary>
        /// Get-only here. In Unity, center and extents can be set, and Bounds also offers size,
        /// min, max and Contains.
        /// </summary>
        public Vector3 center { get; }
        public Vector3 extents { get; }
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        static LayerMask() { ResetNames(); }

        internal static void ResetNames()
        {
            Array.Clear(names, 0, 32);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        internal static void SetName(int layer, string name) { names[layer] = name; }

        public int value { get; private set; }

        public static implicit operator LayerMask(int i) { return new LayerMask { value = i }; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }

        // A name no scene defined yet gets the next free user layer (8..31), as a project's tag manager would hold it.
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = Array.IndexOf(names, name);
            if (i >= 0) return i;
            for (i = 8; i < 32; i++)
            {
                if (names[i] == null)
                {
                    names[i] = name;
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// An unknown name claims a free user layer through NameToLayer and adds its bit. Unity's
        /// GetMask skips a name that no layer has.
        /// </summary>
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }
    }
}
