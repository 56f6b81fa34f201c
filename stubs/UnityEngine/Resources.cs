// Stand-in for Unity's UnityEngine (Resources, TextAsset): Resources.Load reads the text files shipped in the build's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        // The asset at Resources/<path>.<ext> under the build output; the same object for every load, as in Unity. Null if missing.
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            if (s_Loaded.TryGetValue(path, out Object o) && o != null) return o;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            foreach (string ext in s_TextExtensions)
                if (File.Exists(basePath + ext))
                {
                    var asset = new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
                    s_Loaded[path] = asset;
                    return asset;
                }
            return null;
        }

        internal static void Reset() => s_Loaded.Clear();
    }
}
