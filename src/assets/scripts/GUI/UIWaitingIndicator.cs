/*
 * Shows a spinner: a ring of eight square dots whose alpha rises with their index. Create makes
 * its own object, and Awake builds the dots once, each 10 units wide at radius 24 around the
 * origin. Update turns the whole object 45 degrees every 0.1 seconds, so each dot steps into its
 * neighbour's place and the bright end seems to travel around the ring. Color only rewrites vertex
 * colours, and the mesh is destroyed with the component.
 */
using UnityEngine;

/// <summary>
/// Spinner shown while waiting: a ring of dots, fading from the head, turning a dot at a step
/// </summary>
public class UIWaitingIndicator : MonoBehaviour {
    private const int DOTS = 8;
    private const float RADIUS = 24f;
    private const float DOT_SIZE = 10f;
    private const float STEP_TIME = 0.1f;

    private Color _color = Color.white;
    private Mesh _mesh;
    private MeshRenderer _renderer;
    private float _time;

    public static UIWaitingIndicator Create() {
        return new GameObject("WaitingIndicator").AddComponent<UIWaitingIndicator>();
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

    public int LayerId {
        get {
            return gameObject.layer;
        }

        set {
            gameObject.layer = value;
        }
    }

    /// <summary>
    /// _renderer is set in Awake, which runs when Create adds the component, so this works right
    /// after Create.
    /// </summary>
    public int SortingOrder {
        get {
            return _renderer.sortingOrder;
        }

        set {
            _renderer.sortingOrder = value;
        }
    }

    private void Awake() {
        var filter = gameObject.AddComponent<MeshFilter>();
        _renderer = gameObject.AddComponent<MeshRenderer>();
        _mesh = new Mesh();
        filter.sharedMesh = _mesh;

        var vertices = new Vector3[DOTS * 4];
        var uv = new Vector2[DOTS * 4];
        var triangles = new int[DOTS * 6];
        float half = DOT_SIZE * 0.5f;
        for(int i = 0; i < DOTS; i++) {
            float angle = Mathf.PI * 2 * i / DOTS;
            // Sin for x and cos for y start dot 0 at the top and place the rest clockwise, 45
            // degrees apart.
            var center = new Vector3(Mathf.Sin(angle) * RADIUS, Mathf.Cos(angle) * RADIUS, 0);

            vertices[i * 4] = center + new Vector3(-half, -half, 0);
            vertices[i * 4 + 1] = center + new Vector3(-half, half, 0);
            vertices[i * 4 + 2] = center + new Vector3(half, half, 0);
            vertices[i * 4 + 3] = center + new Vector3(half, -half, 0);

            uv[i * 4] = new Vector2(0, 0);
            uv[i * 4 + 1] = new Vector2(0, 1);
            uv[i * 4 + 2] = new Vector2(1, 1);
            uv[i * 4 + 3] = new Vector2(1, 0);

            triangles[i * 6] = i * 4;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4;
            triangles[i * 6 + 4] = i * 4 + 2;
            triangles[i * 6 + 5] = i * 4 + 3;
        }

        _mesh.vertices = vertices;
        _mesh.uv = uv;
        _mesh.triangles = triangles;
        UpdateColors();
        _mesh.RecalculateBounds();
    }

    private void Update() {
        _time += Time.deltaTime;
        // Long frames take several steps: a 0.25-second frame turns twice and carries 0.05 seconds
        // over.
        while(_time >= STEP_TIME) {
            _time -= STEP_TIME;
            transform.Rotate(0, 0, -360f / DOTS);
        }
    }

    /// <summary>
    /// The head dot has the full colour, the ones behind it fade out
    /// </summary>
    private void UpdateColors() {
        if(_mesh == null) {
            return;
        }
        var colors = new Color[DOTS * 4];
        for(int i = 0; i < DOTS; i++) {
            // Dot 0 gets 1/8 of the alpha and dot 7 all of it; for example dot 3 gets half.
            var c = new Color(_color.r, _color.g, _color.b, _color.a * (i + 1) / DOTS);
            for(int j = 0; j < 4; j++) {
                colors[i * 4 + j] = c;
            }
        }
        _mesh.colors = colors;
    }

    private void OnDestroy() {
        if(_mesh != null) {
            Destroy(_mesh);
        }
    }
}
