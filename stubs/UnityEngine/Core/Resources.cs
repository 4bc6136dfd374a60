// Stand-in for Unity's UnityEngine.Resources and TextAsset (engine not available here): prefabs and other assets (fonts) come from
// the host's builders, text assets from the Resources folder (Host.Settings.ResourcesPath).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        private static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            Object found = Host.Asset(path);
            if (found is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            if (found != null && type.IsInstanceOfType(found)) return found;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = FindFile(path);
            if (file == null) return null;
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        /// <summary>
        /// Each call makes a new, empty instance of the given type and names it after the path's
        /// file name, without loading anything; Unity returns the engine's own built-in asset.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileNameWithoutExtension(path);
            return o;
        }

        // Resources paths are matched without regard to case; the file's extension is left out of the path.
        private static string FindFile(string path)
        {
            string dir = Host.Settings.ResourcesPath;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            if (!Directory.Exists(dir)) return null;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            string last = parts[parts.Length - 1];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
                && textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }
    }
}
