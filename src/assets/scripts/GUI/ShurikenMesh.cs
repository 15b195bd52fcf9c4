/*
 * Covers the screen with a haze that leaves a four-pointed star of clear space around one
 * position. Build makes 17 vertices: a centre, eight star points and eight points on the screen's
 * edges, in the same 45-degree directions. The points are worked out in world space and moved into
 * the object's local space, so the haze follows the screen, not the object. The centre and star
 * points get the haze colour with zero alpha and the edge points get the full colour, so the haze
 * thickens from the star outwards. Build ends by calling Load.
 */
using UnityEngine;

/// <summary>
/// Haze over the screen (0, 0) - (ScreenWidth, ScreenHeight) with a clear four-pointed star around a place:
/// the colour thickens from the star's edge to the screen's edges.
/// </summary>
public class ShurikenMesh : KGUI {
    /// <summary>
    /// Eight points make 17 vertices and 24 triangles (72 indices), three per direction.
    /// </summary>
    private const int POINTS = 8;
    /// <summary>
    /// Points at odd indices reach only 0.35 as far, which forms the star's notches.
    /// </summary>
    private const float VALLEY = 0.35f;

    public float ScreenWidth;
    public float ScreenHeight;

    private Color _hazeColor = Color.white;
    private Mesh _mesh;

    public override Color Color {
        get {
            return _hazeColor;
        }

        set {
            _hazeColor = value;
            // The inherited _color is also set, so code in the base class sees the same colour.
            _color = value;
            UpdateColors();
        }
    }

    /// <summary>
    /// Builds the haze with the star's centre at a world position, the star's points reaching size / 2 from it
    /// </summary>
    public void Build(Vector3 position, Vector2 size, Color color) {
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

        var toLocal = transform.worldToLocalMatrix;
        var center = new Vector3(position.x, position.y, 0);
        // The order matches the angles below: index 0 is the right edge at the centre's height, 1
        // the top-right corner, 2 the top edge, and so on anticlockwise.
        var outer = new[] {
            new Vector3(ScreenWidth, center.y, 0),
            new Vector3(ScreenWidth, ScreenHeight, 0),
            new Vector3(center.x, ScreenHeight, 0),
            new Vector3(0, ScreenHeight, 0),
            new Vector3(0, center.y, 0),
            new Vector3(0, 0, 0),
            new Vector3(center.x, 0, 0),
            new Vector3(ScreenWidth, 0, 0)
        };

        // 0 - centre, 1..8 - star, 9..16 - screen's edges
        var vertices = new Vector3[1 + POINTS * 2];
        // Flat drops the z that the world-to-local transform may give, so the mesh stays in the
        // local z=0 plane.
        vertices[0] = Flat(toLocal.MultiplyPoint3x4(center));
        for(int i = 0; i < POINTS; i++) {
            float angle = Mathf.PI * 2 * i / POINTS;
            float reach = i % 2 == 0 ? 0.5f : 0.5f * VALLEY;
            // For size (200, 100), i=0 lies 100 to the right, and i=1 (45°, reach 0.175) lies at
            // about (24.7, 12.4) from the centre.
            var star = center + new Vector3(Mathf.Cos(angle) * size.x * reach, Mathf.Sin(angle) * size.y * reach, 0);
            vertices[1 + i] = Flat(toLocal.MultiplyPoint3x4(star));
            vertices[1 + POINTS + i] = Flat(toLocal.MultiplyPoint3x4(outer[i]));
        }

        var triangles = new int[POINTS * 9];
        for(int i = 0; i < POINTS; i++) {
            int next = (i + 1) % POINTS;
            int t = i * 9;
            // A fan triangle from the centre to this star edge, then two triangles joining it to
            // the matching screen-edge stretch.
            triangles[t] = 0;
            triangles[t + 1] = 1 + next;
            triangles[t + 2] = 1 + i;
            triangles[t + 3] = 1 + i;
            triangles[t + 4] = 1 + next;
            triangles[t + 5] = 1 + POINTS + next;
            triangles[t + 6] = 1 + i;
            triangles[t + 7] = 1 + POINTS + next;
            triangles[t + 8] = 1 + POINTS + i;
        }

        var uv = new Vector2[vertices.Length];
        for(int i = 0; i < uv.Length; i++) {
            // UVs are local positions divided by the screen size; a zero size gives 0 rather than
            // a division by zero.
            uv[i] = new Vector2(ScreenWidth == 0 ? 0 : vertices[i].x / ScreenWidth, ScreenHeight == 0 ? 0 : vertices[i].y / ScreenHeight);
        }

        _mesh.Clear();
        _mesh.vertices = vertices;
        _mesh.uv = uv;
        _mesh.triangles = triangles;
        // The colours are set only after the vertices, because they must match the vertex count.
        Color = color;
        _mesh.RecalculateBounds();

        Load();
    }

    private static Vector3 Flat(Vector3 v) {
        return new Vector3(v.x, v.y, 0);
    }

    private void UpdateColors() {
        if(_mesh == null) {
            return;
        }
        var clear = new Color(_hazeColor.r, _hazeColor.g, _hazeColor.b, 0);
        var colors = new Color[1 + POINTS * 2];
        for(int i = 0; i < colors.Length; i++) {
            // Indices 0 to 8 (centre and star) are clear and 9 to 16 are haze. The clear colour
            // keeps the haze's RGB, so the blend changes only alpha and does not darken.
            colors[i] = i <= POINTS ? clear : _hazeColor;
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
