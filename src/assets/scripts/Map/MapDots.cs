/*
 * Draws a rectangular dotted area as a single quad. Its material receives the dot size and spacing
 * as fractions of the quad's size. Pending changes are tracked in a dirty-flag byte: inspector
 * validation marks both the mesh and the material, a color change marks only the material, and
 * Update applies whatever is pending. Because of ExecuteInEditMode, edits also show outside play
 * mode. Start builds both the mesh and the material unconditionally.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MapDots : MapObject
{
    /// <summary>
    /// Quad width and height in local units; also the divisor that turns dot size and spacing into
    /// UV fractions.
    /// </summary>
    [SerializeField] private Vector2 _contentSize = new Vector2(100, 100);
    [SerializeField] private float _dotSize = 10;
    [SerializeField] private Vector2 _space = new Vector2(20, 20);

    /// <summary>
    /// Mesh and material are created lazily by this component, marked DontSave so they stay out of
    /// saved scenes, and destroyed in OnDestroy.
    /// </summary>
    private Mesh _mesh;
    private Material _material;

    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;

    private DirtyFlags _dirty = DirtyFlags.None;

    public MeshFilter Filter
    {
        get
        {
            if (_meshFilter == null)
                _meshFilter = GetComponent<MeshFilter>();
            return _meshFilter;
        }
    }

    public MeshRenderer Renderer
    {
        get
        {
            if (_meshRenderer == null)
                _meshRenderer = GetComponent<MeshRenderer>();
            return _meshRenderer;
        }
    }

    private void Start()
    {
        // Forced, because _dirty starts as None and an unforced call would build nothing.
        RebuildMesh(true);
        UpdateMaterial(true);
    }

    private void Update()
    {
        if (_dirty != DirtyFlags.None)
        {
            RebuildMesh();
            UpdateMaterial();
        }
    }

    protected override void OnDestroy()
    {
        if (_mesh != null)
        {
            // Destroy cannot be used outside play mode, so teardown in edit mode goes through
            // DestroyImmediate.
            if (Application.isPlaying)
                Destroy(_mesh);
            else
                DestroyImmediate(_mesh);
        }

        if (_material != null)
        {
            if (Application.isPlaying)
                Destroy(_material);
            else
                DestroyImmediate(_material);
        }

        base.OnDestroy();
    }

    protected override void OnValidate()
    {
        // Assigns rather than ORs, since any inspector edit may touch size, spacing or color.
        _dirty = DirtyFlags.Mesh | DirtyFlags.Material;
        base.OnValidate();
    }

    protected override void OnColorChanged()
    {
        _dirty |= DirtyFlags.Material;
    }

    public void RebuildMesh(bool force = false)
    {
        if (!force && (_dirty & DirtyFlags.Mesh) == 0)
            return;

        if (_mesh == null)
        {
            _mesh = new Mesh();
            _mesh.hideFlags = HideFlags.DontSave;
            _mesh.MarkDynamic();
        }

        _mesh.Clear();
        // Corners run from the local origin to the content size, with UVs spanning 0 to 1 so the
        // shader works in normalized space; triangles 0-1-2 and 0-2-3 together cover the quad.
        _mesh.vertices = new[]
        {
            new Vector3(0, 0, 0),
            new Vector3(0, _contentSize.y, 0),
            new Vector3(_contentSize.x, _contentSize.y, 0),
            new Vector3(_contentSize.x, 0, 0)
        };
        _mesh.uv = new[]
        {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 0)
        };
        _mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        _mesh.RecalculateBounds();

        // Reassigns only when the filter holds a different mesh, so repeated rebuilds skip a
        // redundant set.
        if (Filter.sharedMesh != _mesh)
            Filter.sharedMesh = _mesh;

        _dirty &= ~DirtyFlags.Mesh;
    }

    public void UpdateMaterial(bool force = false)
    {
        if (!force && (_dirty & DirtyFlags.Material) == 0)
            return;

        if (_material == null)
        {
            // Copies the resource material so that per-object properties leave the asset and other
            // users of it unchanged.
            _material = new Material(Resources.Load<Material>("Materials/MapDots"));
            _material.hideFlags = HideFlags.DontSave;
        }

        _material.SetColor("_color", DisplayedColor);
        _material.SetFloat("_opacity", DisplayedOpacity);
        // Example: a dot size of 10 on content 100 wide gives 0.1, and a spacing of 20 gives 0.2,
        // both as fractions of the UV range.
        _material.SetFloat("_dotSizeX", _dotSize / _contentSize.x);
        _material.SetFloat("_dotSizeY", _dotSize / _contentSize.y);
        _material.SetFloat("_spaceSizeX", _space.x / _contentSize.x);
        _material.SetFloat("_spaceSizeY", _space.y / _contentSize.y);

        if (Renderer.sharedMaterial != _material)
            Renderer.sharedMaterial = _material;

        _dirty &= ~DirtyFlags.Material;
    }

    /// <summary>
    /// Separate bits let the mesh and the material be marked and cleared independently.
    /// </summary>
    [Flags]
    private enum DirtyFlags : byte
    {
        None = 0,
        Mesh = 1 << 0,
        Material = 1 << 1
    }
}
