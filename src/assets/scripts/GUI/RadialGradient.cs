/*
 * Draws a rectangle whose vertex colours form a radial gradient, on a 9 by 9 grid of vertices
 * whose colours the renderer blends across each cell. Changing ContentSize only marks the grid
 * stale; UpdateView rebuilds it and then recolours. The colour, shift and spread setters only
 * store their value, so UpdateMaterial must be called before a change shows. The Color override
 * maps a colour's alpha onto the opacity and recolours at once, and ActionUvShiftTo animates the
 * shift the same way. Load calls UpdateView(true) before the base Load, so the mesh exists from
 * then on.
 */
using Alpha;
using UnityEngine;

/// <summary>
/// Rectangle from the object's origin to ContentSize, filled with a radial gradient from Color1 at its centre to
/// Color2 at its corners. The gradient starts at UvShift of the way out and spreads over UvSpread; Opacity fades it.
/// </summary>
public class RadialGradient : KGUI {
    /// <summary>
    /// 8 cells a side gives 81 vertices and 128 triangles; a finer grid makes the curve smoother.
    /// </summary>
    private const int GRID = 8;

    [SerializeField]
    private Vector2 _contentSize = new Vector2(100, 100);
    [SerializeField]
    private Color _color1 = Color.white;
    [SerializeField]
    private Color _color2 = Color.black;
    [SerializeField]
    private float _opacity = 1f;
    [SerializeField]
    private float _uvShift;
    [SerializeField]
    private float _uvSpread = 1f;
    [SerializeField]
    private bool _proportional = true;

    private Mesh _mesh;
    /// <summary>
    /// Starts true, so the first UpdateView builds the grid even without force.
    /// </summary>
    private bool _meshDirty = true;

    public Vector2 ContentSize {
        get {
            return _contentSize;
        }

        set {
            _contentSize = value;
            _meshDirty = true;
        }
    }

    /// <summary>
    /// Setting Color1, Color2, Opacity, UvShift, UvSpread or Proportional leaves the mesh colours
    /// as they were until UpdateMaterial or UpdateView runs.
    /// </summary>
    public Color Color1 {
        get {
            return _color1;
        }

        set {
            _color1 = value;
        }
    }

    public Color Color2 {
        get {
            return _color2;
        }

        set {
            _color2 = value;
        }
    }

    public float Opacity {
        get {
            return _opacity;
        }

        set {
            _opacity = value;
        }
    }

    public float UvShift {
        get {
            return _uvShift;
        }

        set {
            _uvShift = value;
        }
    }

    public float UvSpread {
        get {
            return _uvSpread;
        }

        set {
            _uvSpread = value;
        }
    }

    /// <summary>
    /// A round gradient when true, else one stretched to the rectangle's sides
    /// </summary>
    public bool Proportional {
        get {
            return _proportional;
        }

        set {
            _proportional = value;
        }
    }

    /// <summary>
    /// The actions fade the gradient through its opacity
    /// </summary>
    public override Color Color {
        get {
            // Only opacity is kept, so reading Color always gives white, and the RGB of a colour
            // that is set is dropped.
            return new Color(1, 1, 1, _opacity);
        }

        set {
            _opacity = value.a;
            // Before the mesh exists this only stores the opacity, which takes effect on the next
            // UpdateView.
            UpdateMaterial(false);
        }
    }

    public override Vector2 Size {
        get {
            return _contentSize;
        }
    }

    public override void Load() {
        UpdateView(true);
        base.Load();
    }

    /// <summary>
    /// Rebuilds the rectangle if its size has changed (or when forced), then its colours
    /// </summary>
    public void UpdateView(bool force) {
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
            // A new mesh is empty, so it has to be built whatever the caller asked.
            force = true;
        }

        if(force || _meshDirty) {
            _meshDirty = false;

            var vertices = new Vector3[(GRID + 1) * (GRID + 1)];
            var uv = new Vector2[vertices.Length];
            for(int y = 0; y <= GRID; y++) {
                for(int x = 0; x <= GRID; x++) {
                    var u = new Vector2((float)x / GRID, (float)y / GRID);
                    // Vertex index is y * 9 + x, for example x=3, y=2 gives 21; positions run from
                    // the origin to ContentSize and are not centred.
                    vertices[y * (GRID + 1) + x] = new Vector3(u.x * _contentSize.x, u.y * _contentSize.y, 0);
                    uv[y * (GRID + 1) + x] = u;
                }
            }

            var triangles = new int[GRID * GRID * 6];
            for(int y = 0; y < GRID; y++) {
                for(int x = 0; x < GRID; x++) {
                    int v = y * (GRID + 1) + x;
                    int t = (y * GRID + x) * 6;
                    // Each cell becomes two triangles, (v, v+9, v+10) and (v, v+10, v+1); for v=0
                    // that is 0, 9, 10 and 0, 10, 1.
                    triangles[t] = v;
                    triangles[t + 1] = v + GRID + 1;
                    triangles[t + 2] = v + GRID + 2;
                    triangles[t + 3] = v;
                    triangles[t + 4] = v + GRID + 2;
                    triangles[t + 5] = v + 1;
                }
            }

            _mesh.Clear();
            _mesh.vertices = vertices;
            _mesh.uv = uv;
            _mesh.triangles = triangles;
            _mesh.RecalculateBounds();
        }

        // Colours are refreshed after every call, because a rebuilt mesh has none.
        UpdateMaterial(true);
    }

    /// <summary>
    /// Colours the rectangle from the colours, shift, spread and opacity
    /// </summary>
    public void UpdateMaterial(bool force) {
        if(_mesh == null) {
            if(force) {
                // UpdateView calls back here with the mesh set, so this recursion stops after one
                // level.
                UpdateView(true);
            }
            return;
        }

        // A zero height falls back to 1, so the gradient is drawn as if the rectangle were square.
        float aspect = _contentSize.y == 0 ? 1 : _contentSize.x / _contentSize.y;
        var colors = new Color[(GRID + 1) * (GRID + 1)];
        for(int y = 0; y <= GRID; y++) {
            for(int x = 0; x <= GRID; x++) {
                var d = new Vector2((float)x / GRID - 0.5f, (float)y / GRID - 0.5f);
                if(_proportional) {
                    // Stretches the longer axis so both measure the same length; for 200x100,
                    // aspect 2, corner d (0.5, 0.5) becomes (1, 0.5), and 100x200 doubles d.y
                    // instead. A zero width leaves d unchanged.
                    if(aspect > 1) {
                        d.x *= aspect;
                    } else if(aspect > 0) {
                        d.y /= aspect;
                    }
                }
                // Dividing by the half diagonal of the unit square puts an unstretched corner at
                // 1, an edge midpoint at 0.707 and the centre at 0.
                float distance = d.magnitude / 0.70710677f;
                // For shift 0.2 and spread 0.5, distance 0.6 gives f = 0.4 / 0.5 = 0.8; a spread
                // of zero or less gives a hard edge at the shift.
                float f = _uvSpread <= 0 ? (distance < _uvShift ? 0 : 1) : Mathf.Clamp01((distance - _uvShift) / _uvSpread);
                var c = Color.Lerp(_color1, _color2, f);
                c.a *= _opacity;
                colors[y * (GRID + 1) + x] = c;
            }
        }
        _mesh.colors = colors;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if(_mesh != null) {
            // A mesh made with new Mesh outlives its object unless it is destroyed here.
            Destroy(_mesh);
        }
    }

    /// <summary>
    /// Moves the start of the gradient to a value over the duration
    /// </summary>
    public class ActionUvShiftTo : ActionInterval {
        private readonly float _value;
        private float _startValue;
        private float _delta;

        public ActionUvShiftTo(float value, float duration) : base(duration) {
            _value = value;
        }

        internal override void Start(IActionTarget target) {
            base.Start(target);

            // The start is read when the action starts, so the shift moves from wherever it is
            // then: from 0 to 1 it is 0.5 at f = 0.5.
            _startValue = (_target as RadialGradient).UvShift;
            _delta = _value - _startValue;
        }

        internal override void Update(float f) {
            var gradient = _target as RadialGradient;
            gradient.UvShift = _startValue + _delta * f;
            // The UvShift setter does not recolour, so the action recolours itself on every
            // update.
            gradient.UpdateMaterial(false);
        }
    }
}
