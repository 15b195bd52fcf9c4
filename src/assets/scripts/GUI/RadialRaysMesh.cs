/*
 * Builds a flat mesh of 16 rays around the object's origin and rebuilds it on every Load. Load
 * computes the geometry, and UpdateColors paints the full colour up to the fade point and full
 * transparency at the ray ends. Setting Color before the first Load only stores it, and Load
 * applies it later.
 */
using UnityEngine;

/// <summary>
/// Rays of light around the object's origin, fading from the colour at the centre to nothing at their ends
/// </summary>
public class RadialRaysMesh : KGUI {
    /// <summary>
    /// Each ray spans PI/16 and a new one starts every PI/8, so rays and gaps are equally wide.
    /// </summary>
    private const int RAYS = 16;

    public float RayLenght = 300f;
    /// <summary>
    /// Part of the ray's length where it starts to fade (0 - at the centre, 1 - at the end)
    /// </summary>
    public float GradientShift;

    private Color _raysColor = Color.white;
    /// <summary>
    /// Created on the first Load and reused later; OnDestroy frees it because Unity does not
    /// destroy a mesh made with new Mesh along with its object.
    /// </summary>
    private Mesh _mesh;

    public static RadialRaysMesh Create() {
        return new GameObject("Rays").AddComponent<RadialRaysMesh>();
    }

    public override Color Color {
        get {
            return _raysColor;
        }

        set {
            _raysColor = value;
            _color = value;
            UpdateColors();
        }
    }

    /// <summary>
    /// Each ray is a wedge of the centre, two points where it starts to fade and two at its end
    /// </summary>
    public override void Load() {
        // Components are found or added only on the first Load, so later calls do not update
        // sortingOrder.
        if(_mesh == null) {
            var filter = GetComponent<MeshFilter>();
            if(filter == null) {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            var meshRenderer = GetComponent<MeshRenderer>();
            if(meshRenderer == null) {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
            meshRenderer.sortingOrder = SortingOrder;
            _mesh = new Mesh();
            filter.sharedMesh = _mesh;
        }

        float halfWidth = Mathf.PI / RAYS * 0.5f;
        // With GradientShift 0.25 and RayLenght 300, the fade starts 75 units out; with 0, the
        // inner pair collapses onto the centre.
        float shift = Mathf.Clamp01(GradientShift);

        var vertices = new Vector3[RAYS * 5];
        var uv = new Vector2[RAYS * 5];
        var triangles = new int[RAYS * 9];
        for(int i = 0; i < RAYS; i++) {
            float angle = Mathf.PI * 2 * i / RAYS;
            var left = new Vector3(Mathf.Cos(angle - halfWidth), Mathf.Sin(angle - halfWidth), 0);
            var right = new Vector3(Mathf.Cos(angle + halfWidth), Mathf.Sin(angle + halfWidth), 0);
            // Each ray has five vertices and nine indices: one centre triangle and two for the
            // fading quad.
            int v = i * 5;

            vertices[v] = Vector3.zero;
            vertices[v + 1] = left * RayLenght * shift;
            vertices[v + 2] = right * RayLenght * shift;
            vertices[v + 3] = left * RayLenght;
            vertices[v + 4] = right * RayLenght;

            // v runs from 0 at the centre to 1 at the end; u runs across the ray.
            uv[v] = new Vector2(0.5f, 0);
            uv[v + 1] = new Vector2(0, shift);
            uv[v + 2] = new Vector2(1, shift);
            uv[v + 3] = new Vector2(0, 1);
            uv[v + 4] = new Vector2(1, 1);

            int t = i * 9;
            triangles[t] = v;
            triangles[t + 1] = v + 2;
            triangles[t + 2] = v + 1;
            triangles[t + 3] = v + 1;
            triangles[t + 4] = v + 4;
            triangles[t + 5] = v + 3;
            triangles[t + 6] = v + 1;
            triangles[t + 7] = v + 2;
            triangles[t + 8] = v + 4;
        }

        _mesh.Clear();
        _mesh.vertices = vertices;
        _mesh.uv = uv;
        _mesh.triangles = triangles;
        // Colours go in after the vertices, and their count must match (16 * 5 = 80).
        UpdateColors();
        _mesh.RecalculateBounds();

        base.Load();
    }

    private void UpdateColors() {
        if(_mesh == null) {
            return;
        }
        var faded = new Color(_raysColor.r, _raysColor.g, _raysColor.b, 0);
        var colors = new Color[RAYS * 5];
        for(int i = 0; i < RAYS; i++) {
            int v = i * 5;
            colors[v] = _raysColor;
            colors[v + 1] = _raysColor;
            colors[v + 2] = _raysColor;
            // Alpha falls linearly from the fade point to zero at the ray's end.
            colors[v + 3] = faded;
            colors[v + 4] = faded;
        }
        _mesh.colors = colors;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if(_mesh != null) {
            Destroy(_mesh);
        }
    }
}
