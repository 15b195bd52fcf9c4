/*
 * Draws a four-vertex quad centred on the object, each side half the size out from the origin.
 * Size and Build rebuild the whole mesh, while Color rewrites only the vertex colours. The
 * renderer, filter and mesh are added on first use, and the mesh is destroyed with the component.
 */
using UnityEngine;

/// <summary>
/// Coloured rectangle centred on the object
/// </summary>
public class RectMesh : MonoBehaviour {
    private Vector2 _size;
    private Color _color = Color.white;
    private Mesh _mesh;
    private MeshRenderer _renderer;

    public Vector2 Size {
        get {
            return _size;
        }

        set {
            _size = value;
            UpdateMesh();
        }
    }

    public Color Color {
        get {
            return _color;
        }

        set {
            _color = value;
            UpdateColors();
        }
    }

    public virtual int SortingOrder {
        get {
            return Renderer.sortingOrder;
        }

        set {
            Renderer.sortingOrder = value;
        }
    }

    /// <summary>
    /// Fetched or added only when first needed, so SortingOrder works before any Build.
    /// </summary>
    private MeshRenderer Renderer {
        get {
            if(_renderer == null) {
                _renderer = GetComponent<MeshRenderer>();
                if(_renderer == null) {
                    _renderer = gameObject.AddComponent<MeshRenderer>();
                }
            }
            return _renderer;
        }
    }

    public void Build(Vector2 size, Color color) {
        _size = size;
        _color = color;
        UpdateMesh();
    }

    /// <summary>
    /// Rectangle drawn with a material (a texture over it), tinted by color if given
    /// </summary>
    public void Build(Material material, Vector2 size, Color? color = null) {
        Renderer.sharedMaterial = material;
        // Without a colour, the vertices are white.
        Build(size, color.HasValue ? color.Value : Color.white);
    }

    private void UpdateMesh() {
        if(_mesh == null) {
            var filter = GetComponent<MeshFilter>();
            if(filter == null) {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            _mesh = new Mesh();
            filter.sharedMesh = _mesh;
        }

        // A 100x40 size puts the corners at ±50, ±20.
        float x = _size.x * 0.5f;
        float y = _size.y * 0.5f;

        _mesh.Clear();
        _mesh.vertices = new[] {
            new Vector3(-x, -y, 0),
            new Vector3(-x, y, 0),
            new Vector3(x, y, 0),
            new Vector3(x, -y, 0)
        };
        _mesh.uv = new[] {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 0)
        };
        // Corners run bottom-left, top-left, top-right, bottom-right, so the two triangles share
        // the diagonal 0-2.
        _mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        // Colours must be set after the new vertices, because Unity needs the colours to match the
        // vertex count.
        UpdateColors();
        _mesh.RecalculateBounds();
    }

    private void UpdateColors() {
        // A colour set before the first Build is only stored and applied when the mesh is built.
        if(_mesh == null) {
            return;
        }
        _mesh.colors = new[] { _color, _color, _color, _color };
    }

    private void OnDestroy() {
        if(_mesh != null) {
            Destroy(_mesh);
        }
    }
}
