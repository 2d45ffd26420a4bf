// Stand-in for the Unity engine's assets (Sprite, Texture2D, AudioClip, Material, TextAsset, ...): blank
// objects that keep the values set on them; no pixels are drawn and no sound is played.
using System;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        private Color[] pixels = Array.Empty<Color>();
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[Math.Max(0, width * height)]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height) { this.format = format; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        // Image files are not decoded: the bytes are kept and the texture stays blank.
        public byte[] RawData { get; private set; } = Array.Empty<byte>();
        public bool LoadImage(byte[] data) { RawData = data ?? Array.Empty<byte>(); return data != null && data.Length > 0; }
    }

    public partial class RenderTexture : Texture { public RenderTexture(int w, int h, int d) { width = w; height = h; } }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// pivot is not used, so the center is always the origin, whereas Unity shifts a sprite's
        /// bounds by its pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Sprite() { texture = new Texture2D(1, 1); rect = new Rect(0, 0, 1, 1); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public partial struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void Encapsulate(Vector3 p) { var mn = Vector3.Min(min, p); var mx = Vector3.Max(max, p); center = (mn + mx) * 0.5f; size = mx - mn; }
    }

    // An AudioClip keeps its length; AudioSource plays it for that long in virtual time.
    public partial class AudioClip : Object
    {
        public float length { get; private set; } = 1f;
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f, channels = channels, frequency = frequency };
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; if (source != null) foreach (var p in source.props) props[p.Key] = p.Value; }
        public Shader shader { get; set; }
        public void SetInt(string name, int v) => props[name] = v;
    }

    public partial class Mesh : Object { }

    public partial class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }
}
