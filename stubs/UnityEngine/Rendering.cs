// Stand-in for Unity's rendering, 2D physics and media types (UnityEngine, UnityEngine.Rendering): they hold their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Keeps renderer, material, mesh, texture and 2D physics state as plain fields that game code
    /// can set and read back, with materials and meshes copying their data when cloned and
    /// Texture2D able to write its pixels out as a PNG.
    /// </summary>
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Material : Object
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Material source)
        {
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }
        internal Material() { }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_Scale", Vector2.one); set => _properties["_MainTex_Scale"] = value; }
        public Vector2 mainTextureOffset { get => Get("_MainTex_Offset", Vector2.zero); set => _properties["_MainTex_Offset"] = value; }

        private T Get<T>(string key, T fallback) => _properties.TryGetValue(key, out object v) && v is T t ? t : fallback;

        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;
        public Color GetColor(string propertyName) => Get(propertyName, Color.white);
        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;
        /// <summary>
        /// Always true in this stub, whereas Unity activates the shader pass and reports whether it
        /// should be rendered.
        /// </summary>
        public bool SetPass(int pass) => true;

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy._properties = new Dictionary<string, object>(_properties);
            return copy;
        }
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = Array.Empty<Vector3>();

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        /// <summary>
        /// No check of indices against the vertex count here; Unity rejects triangles that
        /// reference vertices out of range.
        /// </summary>
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
        public Color[] colors { get; set; } = Array.Empty<Color>();
        public Vector3[] normals { get; set; } = Array.Empty<Vector3>();
        public Bounds bounds { get; set; }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _vertices = Array.Empty<Vector3>();
            triangles = Array.Empty<int>();
            uv = Array.Empty<Vector2>();
            colors = Array.Empty<Color>();
            normals = Array.Empty<Vector3>();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void MarkDynamic() { }
        public void Optimize() { }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy._vertices = (Vector3[])_vertices.Clone();
            return copy;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipmap arguments are ignored: pixels are always kept as Color32, while
        /// Unity creates the texture in the given format, with or without a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[Math.Max(0, width * height)];
        }
        internal Texture2D() : this(1, 1) { }

        // A real PNG (RGBA, 8 bits) of the pixels, rows from the top.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = _pixels[y * width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            BigEndian(len, 0, (uint)data.Length);
            s.Write(len);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4];
            BigEndian(c, 0, ~crc);
            s.Write(c);
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect and pivot are ignored and only the texture's name is kept, while Unity builds
        /// the sprite from that region of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture?.name ?? "" };
    }

    public class Font : Object { }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 in this stub, unlike Unity, where it is the clip's length in seconds.
        /// </summary>
        public float length => 0f;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[1];
        private bool _instanced;

        public bool enabled { get => _enabled; set => _enabled = value; }

        public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; _instanced = false; } }

        // The first access gives this renderer its own copy of its materials, as Unity does.
        public Material material { get => materials.Length > 0 ? _materials[0] : null; set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    for (int i = 0; i < _materials.Length; i++)
                        if (_materials[i] != null) { _materials[i] = (Material)_materials[i].CloneAsset(); _materials[i].name += " (Instance)"; }
                    _instanced = true;
                }
                return (Material[])_materials.Clone();
            }
        }

        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool useLightProbes { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color _color = Color.white;
        public Sprite sprite { get; set; }
        public Color color { get => _color; set => _color = value; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public TextAnchor anchor { get; set; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private bool _isTrigger;
        [SerializeField] private Vector2 _offset;
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
        public Vector2 offset { get => _offset; set => _offset = value; }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;
        public Vector2 size { get => _size; set => _size = value; }
    }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public RigidbodyConstraints2D constraints { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }
}
