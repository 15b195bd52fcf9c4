// Stand-in for Unity's rendering, 2D physics and media types (UnityEngine, UnityEngine.Rendering): they hold their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }
        internal Material() { }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_Scale", Vector2.one); set => _properties["_MainTex_Scale"] = value; }
        public Vector2 mainTextureOffset { get => Get("_MainTex_Offset", Vector2.zero); set => _properties["_MainTex_Offset"] = value; }

        private T Get<T>(string key, T fallback) => _properties.TryGetValue(key, out object v) && v is T t ? t : fallback;

        public bool HasProperty(string propertyName) => _properties.ContainsKey(propertyName);
        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;
        public Color GetColor(string propertyName) => Get(propertyName, Color.white);
        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;
        public float GetFloat(string propertyName) => Get(propertyName, 0f);
        public void SetInt(string propertyName, int value) => _properties[propertyName] = value;
        public int GetInt(string propertyName) => Get(propertyName, 0);
        public void SetVector(string propertyName, Vector4 value) => _properties[propertyName] = value;
        public Vector4 GetVector(string propertyName) => Get(propertyName, Vector4.zero);
        public void SetTexture(string propertyName, Texture value) => _properties[propertyName] = value;
        public Texture GetTexture(string propertyName) => Get<Texture>(propertyName, null);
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
        public int vertexCount => _vertices.Length;
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
        public Vector2[] uv2 { get; set; } = Array.Empty<Vector2>();
        public Color[] colors { get; set; } = Array.Empty<Color>();
        public Color32[] colors32 { get; set; } = Array.Empty<Color32>();
        public Vector3[] normals { get; set; } = Array.Empty<Vector3>();
        public Vector4[] tangents { get; set; } = Array.Empty<Vector4>();
        public Bounds bounds { get; set; }
        internal bool _dynamic;

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _vertices = Array.Empty<Vector3>();
            triangles = Array.Empty<int>();
            uv = uv2 = Array.Empty<Vector2>();
            colors = Array.Empty<Color>();
            colors32 = Array.Empty<Color32>();
            normals = Array.Empty<Vector3>();
            tangents = Array.Empty<Vector4>();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = _vertices[triangles[i]], b = _vertices[triangles[i + 1]], c = _vertices[triangles[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        public void SetTriangles(int[] triangles, int submesh) => this.triangles = triangles;
        public void MarkDynamic() => _dynamic = true;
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
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            _pixels = new Color32[Math.Max(0, width * height)];
        }
        internal Texture2D() : this(1, 1) { }

        public TextureFormat format { get; }

        public Color GetPixel(int x, int y) => _pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();
        public Color[] GetPixels() => Array.ConvertAll(_pixels, c => (Color)c);
        public void SetPixels(Color[] colors) => _pixels = Array.ConvertAll(colors, c => (Color32)c);
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Resize(int width, int height) { this.width = width; this.height = height; _pixels = new Color32[width * height]; }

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
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Font : Object
    {
        public Material material { get; set; }
        public int fontSize { get; set; }
    }

    public class AudioClip : Object
    {
        public float length => 0f;
        public int samples => 0;
        public int channels => 1;
        public int frequency => 44100;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[1];
        private bool _instanced;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isVisible => _enabled && _gameObject.activeInHierarchy;

        public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; _instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set { _materials = (Material[])value.Clone(); _instanced = false; } }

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
            set => sharedMaterials = value;
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool useLightProbes { get; set; } = true;

        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                Bounds local = mesh != null ? mesh.bounds : new Bounds();
                Matrix4x4 m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                Vector3 lo = local.min, hi = local.max;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color _color = Color.white;
        public Sprite sprite { get; set; }
        public Color color { get => _color; set => _color = value; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;
        private bool _instanced;

        public Mesh sharedMesh { get => _sharedMesh; set { _sharedMesh = value; _instanced = false; } }

        public Mesh mesh
        {
            get
            {
                if (!_instanced) { _sharedMesh = _sharedMesh != null ? (Mesh)_sharedMesh.CloneAsset() : new Mesh(); _instanced = true; }
                return _sharedMesh;
            }
            set => sharedMesh = value;
        }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 pixelOffset { get; set; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private bool _isTrigger;
        [SerializeField] private Vector2 _offset;
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
        public Vector2 offset { get => _offset; set => _offset = value; }
        internal virtual Vector2 LocalSize => Vector2.zero;

        // The world box of the collider (its local box through the transform).
        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector2 half = LocalSize / 2f;
                var b = new Bounds(m.MultiplyPoint3x4(_offset), Vector3.zero);
                for (int i = 0; i < 4; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3(_offset.x + ((i & 1) == 0 ? -half.x : half.x), _offset.y + ((i & 2) == 0 ? -half.y : half.y), 0f)));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.worldToLocalMatrix.MultiplyPoint3x4(point);
            Vector2 half = LocalSize / 2f;
            return Math.Abs(local.x - _offset.x) <= half.x && Math.Abs(local.y - _offset.y) <= half.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;
        public Vector2 size { get => _size; set => _size = value; }
        internal override Vector2 LocalSize => _size;
    }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public RigidbodyConstraints2D constraints { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }
}
