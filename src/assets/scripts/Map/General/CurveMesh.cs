/*
 * Renders a cubic Bezier curve as a flat ribbon mesh with a per-instance material. Property
 * setters only raise dirty flags. Update calls UpdateView, which resamples the curve
 * (RebuildMesh), pushes the arrays into a dynamic Mesh (UpdateMesh), then writes colors and
 * segment parameters into shader properties (UpdateMaterial). Geometry setters request a rebuild.
 * Color, shift, spread and opacity setters request only a material push, so appearance changes
 * skip resampling.
 */
using System;
using System.Collections.Generic;
using Alpha;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
[RequireComponent(typeof (MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]
public class CurveMesh : UnityObject
{
	#region Fields
	/// <summary>
	/// Curve start point; with the other three vectors it gives the Bezier control points point0,
	/// point0 + vector0, point1 + vector1 and point1 used by Interpolate.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private Vector2 _point0 = new Vector2(-50f, 0f);

	[SerializeField]
	[HideInInspector]
	private Vector2 _point1 = new Vector2(50f, 0f);

	/// <summary>
	/// Offset of the first inner control point from _point0; its angle also orients the start joint
	/// in BuildCurve.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Vector2 _vector0 = new Vector2(0f, 50f);

	/// <summary>
	/// Offset of the second inner control point from _point1; the curve arrives travelling opposite
	/// to it.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private Vector2 _vector1 = new Vector2(0f, 0f);

	/// <summary>
	/// Output of the last RebuildMesh, serialized so Start can refill the mesh without resampling.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Vector3[] _vertices;

	[HideInInspector]
	[SerializeField]
	private Vector2[] _uv;

	[HideInInspector]
	[SerializeField]
	private Color[] _colors;

	[HideInInspector]
	[SerializeField]
	private int[] _triangles;

	/// <summary>
	/// Created lazily by UpdateMesh and freed in OnDestroy.
	/// </summary>
	private Mesh _mesh;

	/// <summary>
	/// These visible fields feed only shader properties in UpdateMaterial.
	/// </summary>
	[SerializeField]
	private Color _color1 = Color.white;

	[SerializeField]
	private Color _color2 = Color.white;

	[SerializeField]
	private float _segmentSpread = 1f;

	[SerializeField]
	[Range(0f, 1f)]
	private float _colorFactor;

	[SerializeField]
	private float _segmentShift;

	/// <summary>
	/// Length along the curve that maps to one unit of texture u.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private float _segmentWidth = 20f;

	/// <summary>
	/// Full ribbon thickness; each joint places its vertices half of it either side of the curve.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float _segmentHeight = 4f;

	/// <summary>
	/// Number of quads along the curve; samples are taken every 1 / _segmentsCount.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private int _segmentsCount = 20;

	[SerializeField]
	[Range(0f, 1f)]
	private float _opacity = 1f;

	public Material Material;
	private MeshFilter _meshFilter;
	private MeshRenderer _meshRenderer;
	/// <summary>
	/// Pending steps, raised by setters and OnValidate and cleared by each step once done.
	/// </summary>
	private DirtyFlags _dirty;
	#endregion


	#region Properties
	public MeshFilter Filter
	{
		get
		{
			if (_meshFilter == null)
			{
				_meshFilter = GetComponent<MeshFilter>();
			}
			return _meshFilter;
		}
	}

	public MeshRenderer Renderer
	{
		get
		{
			if (_meshRenderer == null)
			{
				_meshRenderer = GetComponent<MeshRenderer>();
			}

			return _meshRenderer;
		}
	}

	public Vector2 Point0
	{
		get { return _point0; }
		set
		{
			if (_point0 == value)
			{
				return;
			}

			_point0 = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public Vector2 Point1
	{
		get { return _point1; }
		set
		{
			if (_point1 == value)
			{
				return;
			}

			_point1 = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public Vector2 Vector0
	{
		get { return _vector0; }
		set
		{
			if (_vector0 == value)
			{
				return;
			}

			_vector0 = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public Vector2 Vector1
	{
		get { return _vector1; }
		set
		{
			if (_vector1 == value)
			{
				return;
			}

			_vector1 = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public float SegmentWidth
	{
		get { return _segmentWidth; }
		set
		{
			if (_segmentWidth == value)
			{
				return;
			}

			_segmentWidth = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public float SegmentHeight
	{
		get { return _segmentHeight; }
		set
		{
			if (_segmentHeight == value)
			{
				return;
			}

			_segmentHeight = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public float SegmentShift
	{
		get { return _segmentShift; }
		set
		{
			if (_segmentShift == value)
			{
				return;
			}

			_segmentShift = value;
			_dirty |= DirtyFlags.UpdateMaterial;
		}
	}

	public float SegmentSpread
	{
		get { return _segmentSpread; }
		set
		{
			if (_segmentSpread == value)
			{
				return;
			}

			_segmentSpread = value;
			_dirty |= DirtyFlags.UpdateMaterial;
		}
	}

	/// <summary>
	/// Zero or negative becomes 1, keeping the 1 / _segmentsCount step finite.
	/// </summary>
	public int SegmentsCount
	{
		get { return _segmentsCount; }
		set
		{
			if (value <= 0)
			{
				value = 1;
			}

			if (_segmentsCount == value)
			{
				return;
			}

			_segmentsCount = value;
			_dirty |= DirtyFlags.RebuildMesh;
		}
	}

	public Color Color1
	{
		get { return _color1; }
		set
		{
			if (_color1 == value)
			{
				return;
			}

			_color1 = value;
			_dirty |= DirtyFlags.UpdateMaterial;
		}
	}

	public Color Color2
	{
		get { return _color2; }
		set
		{
			if (_color2 == value)
			{
				return;
			}

			_color2 = value;
			_dirty |= DirtyFlags.UpdateMaterial;
		}
	}

	public float ColorFactor
	{
		get { return _colorFactor; }
		set
		{
			if (_colorFactor == value)
			{
				return;
			}

			_colorFactor = value;
			_dirty |= DirtyFlags.UpdateMaterial;
		}
	}

	public float Opacity
	{
		get { return _opacity; }
		set
		{
			if (_opacity == value)
			{
				return;
			}

			_opacity = value;
			_dirty |= DirtyFlags.UpdateMaterial;
		}
	}
	#endregion


	#region MonoBehaviour
	/// <summary>
	/// Turns off probes and shadows, and replaces an assigned Material with a copy so
	/// UpdateMaterial's SetColor/SetFloat calls do not change the shared asset.
	/// </summary>
	private void Awake()
	{
		var r = Renderer;
		r.reflectionProbeUsage = ReflectionProbeUsage.Off;
		r.shadowCastingMode = ShadowCastingMode.Off;
		r.receiveShadows = false;
		r.useLightProbes = false;

		if (Material != null)
		{
			Material = Instantiate(Material) as Material;
		}
	}

	/// <summary>
	/// Forced pushes show the serialized geometry and current parameters even when no flag is set.
	/// </summary>
	private void Start()
	{
		UpdateMesh(true);
		UpdateMaterial(true);
	}

	private void Update()
	{
		UpdateView();
	}

	/// <summary>
	/// Destroy cannot be used outside play mode, and this component also runs in the editor, so
	/// DestroyImmediate is used there.
	/// </summary>
	private void OnDestroy()
	{
		if (_mesh != null)
		{
			if (Application.isPlaying)
			{
				Destroy(_mesh);
			}
			else
			{
				DestroyImmediate(_mesh);
			}
		}

		if (Material != null)
		{
			if (Application.isPlaying)
			{
				Destroy(Material);
			}
			else
			{
				DestroyImmediate(Material);
			}
		}
	}

	/// <summary>
	/// Only the push steps are flagged here; a rebuild comes only from the geometry setters.
	/// </summary>
	private void OnValidate()
	{
		_dirty |= DirtyFlags.UpdateMesh | DirtyFlags.UpdateMaterial;
	}
	#endregion


	#region Logic
	/// <summary>
	/// Walks the curve, alternating joint, line, joint, …, line, joint. RebuildMesh relies on this
	/// order to pair vertices with uv entries. With quant 0.25 the inner samples are 0.25, 0.5 and
	/// 0.75, which gives five joints and four lines.
	/// </summary>
	private void BuildCurve(float quant, DrawJointDelegate drawJoint, DrawLineDelegate drawLine)
	{
		var half = _segmentHeight * 0.5f;
		var s = 0f;

		float m0, x, x_;

		{
			var p = _point0;
			m0 = x = MathEx.AngleForLine(Vector2.zero, _vector0);
			drawJoint(p, m0 + Mathf.PI * 0.5f, half);

			while (true)
			{
				s += quant;

				if (s >= 1f)
				{
					break;
				}

				// t looks one step ahead, capped at 1, to get the direction x_ of the next span.
				var t = s + quant;

				if (t > 1f)
				{
					t = 1f;
				}

				var i = Interpolate(s);
				x_ = MathEx.AngleForLine(i, Interpolate(t));
				drawLine(p, i);

				// Halfway between the incoming angle x and the outgoing angle x_, plus a quarter
				// turn, so the joint lies across the bend and the neighbouring quads share it.
				var ma = x_ + (x - x_) / 2f + Mathf.PI * 0.5f;

				// A result outside the half turn starting at x is turned by PI, so the two
				// vertices keep the same side order as the previous joint.
				if ((ma < x) || (ma > (x + Mathf.PI)))
				{
					ma -= Mathf.PI;
				}

				drawJoint(i, ma, half);

				p = i;
				x = x_;
			}

			drawLine(p, _point1);
		}

		{
			// The end joint lies across the final direction, which is opposite to _vector1.
			x = MathEx.AngleForLine(Vector2.zero, _vector1) - Mathf.PI * 0.5f;
			drawJoint(_point1, x, half);
		}
	}

	/// <summary>
	/// Cubic Bezier by repeated Lerp (de Casteljau): three lerps, then two, then one. Factor 0
	/// gives _point0 and 1 gives _point1. Factor is not clamped here.
	/// </summary>
	public Vector2 Interpolate(float factor)
	{
		var p1 = _point0 + _vector0;
		var p2 = _point1 + _vector1;

		var v1 = Vector2.Lerp(_point0, p1, factor);
		p1 = Vector2.Lerp(p1, p2, factor);
		p2 = Vector2.Lerp(p2, _point1, factor);

		v1 = Vector2.Lerp(v1, p1, factor);
		p1 = Vector2.Lerp(p1, p2, factor);

		return  Vector2.Lerp(v1, p1, factor);
	}

	/// <summary>
	/// Point plus direction angle, with factor clamped to 0..1. The ends take their angle from the
	/// control vectors. Inner points use the chord between samples one segment either side, clipped
	/// to the curve. With 20 segments, factor 0.98 uses the chord from 0.93 to 1.
	/// </summary>
	public void Interpolate(float factor, out Vector2 point, out float angle)
	{
		factor = Mathf.Clamp01(factor);

		if (factor == 0)
		{
			angle = MathEx.AngleForLine(Vector2.zero, _vector0);
		}
		else if (factor == 1)
		{
			angle = MathEx.AngleForLine(_vector1, Vector2.zero);
		}
		else
		{
			var quant = 1f / _segmentsCount;
			var left = Mathf.Max(0f, factor - quant);
			var right = Mathf.Min(1f, factor + quant);
			angle = MathEx.AngleForLine(Interpolate(left), Interpolate(right));
		}

		point = Interpolate(factor);
	}

	/// <summary>
	/// Runs all three steps when anything is pending. Each step checks its own flag, and
	/// RebuildMesh raises the mesh and material flags, so the later steps also run in the same
	/// call.
	/// </summary>
	public void UpdateView()
	{
		if (_dirty != DirtyFlags.None)
		{
			RebuildMesh();
			UpdateMesh();
			UpdateMaterial();
		}
	}

	public void UpdateMesh(bool force = false)
	{
		if (!force && ((_dirty & DirtyFlags.UpdateMesh) == 0))
		{
			return;
		}

		// DontSave keeps the generated mesh out of the saved scene.
		if (_mesh == null)
		{
			_mesh = new Mesh();
			_mesh.MarkDynamic();
			_mesh.hideFlags = HideFlags.DontSave;
		}

		// Cleared first so the new vertex array is not checked against triangles from an earlier,
		// longer build.
		_mesh.Clear();
		_mesh.vertices = _vertices;
		_mesh.triangles = _triangles;
		_mesh.colors = _colors;
		_mesh.uv = _uv;
		_mesh.RecalculateBounds();

		if (Filter.sharedMesh != _mesh)
		{
			Filter.sharedMesh = _mesh;
		}

		_dirty &= ~DirtyFlags.UpdateMesh;
	}

	public void UpdateMaterial(bool force = false)
	{
		if (!force && ((_dirty & DirtyFlags.UpdateMaterial) == 0))
		{
			return;
		}

		// With no material assigned, a copy of the MapRocketCurve resource is used.
		if (Material == null)
		{
			Material = new Material(Resources.Load<Material>(@"Materials/MapRocketCurve"));
			Material.hideFlags = HideFlags.DontSave;
		}

		Material.SetColor("_color1", _color1);
		Material.SetColor("_color2", _color2);
		Material.SetFloat("_colorFactor", _colorFactor);
		Material.SetFloat("_shift", _segmentShift);
		Material.SetFloat("_spread", _segmentSpread);
		Material.SetFloat("_opacity", _opacity);

		if (Renderer.sharedMaterial != Material)
		{
			Renderer.sharedMaterial = Material;
		}

		_dirty &= ~DirtyFlags.UpdateMaterial;
	}

	/// <summary>
	/// Each joint adds two vertices, one either side of the curve, plus two colors. Each line adds
	/// a uv pair. The resulting arrays are stored and then pushed through UpdateMesh.
	/// </summary>
	public void RebuildMesh(bool force = false)
	{
		if (!force && ((_dirty & DirtyFlags.RebuildMesh) == 0))
		{
			return;
		}

		var verts = new List<Vector3>();
		var uv = new List<Vector2>();
		var colors = new List<Color>();

		// The first joint has no preceding line, so its uv pair at u = 0 is added here.
		uv.Add(new Vector2(0f, 0f));
		uv.Add(new Vector2(0f, 1f));
		var quant = 1f / _segmentsCount;

		float len = 0f, quants = 0f;

		BuildCurve(1f / _segmentsCount,
			(p, a, l) =>
			{
				var v = new Vector2(Mathf.Cos(a) * l, Mathf.Sin(a) * l);
				var v_ = p - v;
				v = p + v;
				verts.Add(v);
				verts.Add(v_);
				// Alpha carries progress along the curve. For four segments it is 0, 0.25, 0.5,
				// 0.75 and 1 at successive joints.
				var c = new Color(1f, 1f, 1f, quants);
				colors.Add(c);
				colors.Add(c);
				quants += quant;
			},
			(from, to) =>
			{
				// u grows by one per _segmentWidth of length; spans of 30 with width 20 give u =
				// 0, 1.5, 3.
				len += Vector2.Distance(from, to);
				var u = len / _segmentWidth;
				uv.Add(new Vector2(u, 0f));
				uv.Add(new Vector2(u, 1f));
			});

		// Vertices k and k+1 form one joint and k+2 and k+3 the next; each pair becomes two
		// triangles. Five joints give 10 vertices and 24 indices, equal to (10 - 2) * 3.
		var triangles = new List<int>((verts.Count - 2) * 3);

		for (var k = 0; k < verts.Count - 2; k += 2)
		{
			triangles.Add(k);
			triangles.Add(k + 2);
			triangles.Add(k + 3);

			triangles.Add(k);
			triangles.Add(k + 3);
			triangles.Add(k + 1);
		}

		_vertices = verts.ToArray();
		_triangles = triangles.ToArray();
		_colors = colors.ToArray();
		_uv = uv.ToArray();

		_dirty &= ~DirtyFlags.RebuildMesh;
		// The new arrays still have to be pushed, so both push flags are raised before UpdateMesh.
		_dirty |= DirtyFlags.UpdateMesh | DirtyFlags.UpdateMaterial;

		UpdateMesh();
	}
	#endregion


	#region Nested types
	[Flags]
	private enum DirtyFlags : byte
	{
		None = 0,
		RebuildMesh = 1 << 0,
		UpdateMesh = 1 << 1,
		UpdateMaterial = 1 << 2,
	}

	/// <summary>
	/// Callbacks through which BuildCurve emits a joint (point, angle, half thickness) or a line
	/// between two samples.
	/// </summary>
	private delegate void DrawJointDelegate(Vector2 p, float a, float l);
	private delegate void DrawLineDelegate(Vector2 from, Vector2 to);
	#endregion
}
