/*
 * Draws one vertex-coloured triangle with corners at the local origin, a and b. The first Build
 * adds the filter, renderer and mesh, later ones replace the geometry, and the mesh is destroyed
 * with the component.
 */
using UnityEngine;

/// <summary>
/// Coloured triangle between the object's origin and two points
/// </summary>
public class Triangle : MonoBehaviour {
    private Color _color = Color.white;
    private Mesh _mesh;

    public Color Color {
        get {
            return _color;
        }

        set {
            _color = value;
            if(_mesh != null) {
                // Before any Build the colour is only stored, and the color passed to Build
                // replaces it.
                _mesh.colors = new[] { _color, _color, _color };
            }
        }
    }

    public void Build(Vector2 a, Vector2 b, Color color) {
        if(_mesh == null) {
            var filter = GetComponent<MeshFilter>();
            if(filter == null) {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            if(GetComponent<MeshRenderer>() == null) {
                gameObject.AddComponent<MeshRenderer>();
            }
            _mesh = new Mesh();
            filter.sharedMesh = _mesh;
        }

        _mesh.Clear();
        _mesh.vertices = new[] { Vector3.zero, new Vector3(a.x, a.y, 0), new Vector3(b.x, b.y, 0) };
        _mesh.uv = new[] { Vector2.zero, new Vector2(0, 1), new Vector2(1, 0) };
        _mesh.triangles = new[] { 0, 1, 2 };
        // Comes after the vertices because the three colours must match the three vertices.
        Color = color;
        _mesh.RecalculateBounds();
    }

    private void OnDestroy() {
        if(_mesh != null) {
            Destroy(_mesh);
        }
    }
}
