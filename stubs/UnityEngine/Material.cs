// Stand-in for Unity's UnityEngine (assets): Material (property values kept per name id), Shader, Texture, Texture2D (+EncodeToPNG), Sprite (blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        public Shader() { name = ""; }
        public Shader(string name) { this.name = name; }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
                return id;
            }
        }
        // A shader of the given name, the same object for every call with that name.
        public static Shader Find(string name)
        {
            // A name with no shader behind it gives a new shader here, made on the spot and
            // cached, unlike Unity, where Shader.Find returns null when no shader of that name
            // exists.
            if (!s_Found.TryGetValue(name, out var s) || s == null) { s = new Shader(name); s_Found[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");

        Shader m_Shader;
        Dictionary<int, object> m_Props = new Dictionary<int, object>();
        public bool enableInstancing;
        [NonSerialized] internal Renderer instanceOwner; // the renderer that cloned this material for its .material

        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            m_Shader = source.m_Shader;
            name = source.name;
            m_Props = new Dictionary<int, object>(source.m_Props);
            enableInstancing = source.enableInstancing;
        }

        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }

        T Get<T>(int id, T dflt) => m_Props.TryGetValue(id, out var v) && v is T t ? t : dflt;

        public void SetColor(int id, Color c) => m_Props[id] = c;
        public Color GetColor(int id) => Get(id, id == ColorId ? Color.white : new Color(0, 0, 0, 0));
        public void SetFloat(string n, float f) => SetFloat(Shader.PropertyToID(n), f);
        public void SetFloat(int id, float f) => m_Props[id] = f;
        public void SetTexture(string n, Texture t) => SetTexture(Shader.PropertyToID(n), t);
        public void SetTexture(int id, Texture t) => m_Props[id] = t;
        public Texture GetTexture(string n) => GetTexture(Shader.PropertyToID(n));
        public Texture GetTexture(int id) => Get<Texture>(id, null);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        int m_Width, m_Height;
        public override int width { get => m_Width; set => throw new InvalidOperationException("Texture2D width is read-only"); }
        public override int height { get => m_Height; set => throw new InvalidOperationException("Texture2D height is read-only"); }

        // PNG file bytes (RGBA8, rows stored top-down, so Unity's bottom row comes last).
        internal byte[] EncodePNG()
        {
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++) { var p = m_Pixels[y * m_Width + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)m_Width); BE(ihdr, 4, (uint)m_Height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (var b in data) crc = Crc(crc, b);
            var tail = new byte[4]; BE(tail, 0, crc ^ 0xFFFFFFFF); s.Write(tail, 0, 4);
        }
        static uint Crc(uint c, byte b)
        {
            c ^= b;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodePNG();
    }

    // Art is not shipped: a sprite is a blank placeholder object with a name.
    public class Sprite : Object
    {
        public Sprite() { name = ""; }
        public Sprite(string name) { this.name = name; }
    }
}
