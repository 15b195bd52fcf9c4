/*
 * Builds and keeps a mesh that draws flat polygon areas, each with an edge strip pushed out by a
 * fixed offset, and colours it through its own copy of a material. Rebuild turns lists of points
 * into serialized vertex, normal, UV, triangle and bounds arrays; UpdateMesh then copies these
 * into the Mesh and sets the material colours. Setters and editor callbacks only raise dirty
 * flags, and Update applies them once per frame. The serialized arrays persist the geometry, while
 * the Mesh and Material are recreated at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Alpha;

/// <summary>
/// Mesh view of our MapRegion.
/// </summary>

[RequireComponent(typeof (MeshFilter)),
 RequireComponent(typeof (MeshRenderer)), ExecuteInEditMode]
public class MapRegionView : MapObject
{
	#region Types
	
	/// <summary>
	/// Mesh marks the geometry arrays for copying into the Mesh; Color marks the material colours
	/// and opacity for resending.
	/// </summary>
	[Flags]
	private enum DirtyFlags : byte
	{
		None = 0,
		Mesh = 1 << 0,
		Color = 1 << 1,
	}

	#endregion

	#region Private

	/// <summary>
	/// Cumulative end index of each area's face vertices in _vertices, used by RegionVertices to
	/// slice the areas back out.
	/// </summary>
	[SerializeField] private int[]					_areas;
	[SerializeField] private Vector3[]				_vertices;
	[SerializeField] private Vector3[]				_normals;
	[SerializeField] private Vector2[]				_uv;
	[SerializeField] private int[]					_triangles;
	[SerializeField] private Bounds					_bounds;

	private Mesh									_mesh;
	private Material								_material;
	
	// Components.
	private MeshFilter						_meshFilter;
	private MeshRenderer					_meshRenderer;

	// State.
	private	DirtyFlags								_dirty;

	#endregion
	
	#region Properties
	
	[SerializeField] private Color					_regionColor1 = Color.white;
	[SerializeField] private Color					_regionColor2 = Color.white;
	[SerializeField] private Color					_edgeColor = Color.gray;
	[SerializeField] private Vector3				_edgeOffset = new Vector3(30.0f, -30.0f, 30.0f);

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

	#endregion
	
	#region Monobehaviour

	/// <summary>
	/// Turns off reflection probes, shadows and light probes for this renderer.
	/// </summary>
	private void Awake()
	{
		MeshRenderer renderer = Renderer;
		renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		renderer.shadowCastingMode = ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		renderer.useLightProbes = false;
	}

	/// <summary>
	/// _dirty starts at None, but UpdateMesh raises both flags itself when it creates the mesh and
	/// material, so the first call fills everything.
	/// </summary>
	private void Start()
	{
		UpdateMesh();
	}

	private void Update()
	{
		if (_dirty != DirtyFlags.None)
		{
			UpdateMesh();
		}
	}

	/// <summary>
	/// In edit mode Destroy is not allowed, so DestroyImmediate is used there.
	/// </summary>
	protected override void OnDestroy()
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

		if (_material != null)
		{
			if (Application.isPlaying)
			{
				Destroy(_material);
			}
			else
			{
				DestroyImmediate(_material);
			}
		}

		base.OnDestroy();
	}
	
	protected override void OnValidate()
	{
		_dirty |= DirtyFlags.Color;
		base.OnValidate();
	}

	protected override void OnColorChanged()
	{
		_dirty |= DirtyFlags.Color;
	}

	#endregion
	
	#region Public
	
	/// <summary>
	/// Returns fresh copies of each area's face vertices, or null when there is no geometry.
	/// </summary>
	public List<Vector3[]> RegionVertices
	{
		get
		{
			if (_vertices == null)
			{
				return null;
			}

			var	newAreas = new List<Vector3[]>(_areas.Length);
			int	from = 0;

			for (int i = 0; i < _areas.Length; ++i)
			{
				int								count = _areas[i] - from;
				var					newArea = new Vector3[count];
			
				Array.Copy(_vertices, from, newArea, 0, count);

				newAreas.Add(newArea);
				from = _areas[i];
			}

			return newAreas;
		}

		// Rebuild may remove entries from the list that is passed in.
		set
		{
			Rebuild(value);
		}
	}

	public Color RegionColor1
	{
		get
		{
			return _regionColor1;
		}

		set
		{
			_regionColor1 = value;
			_dirty |= DirtyFlags.Color;
		}
	}

	public Color RegionColor2
	{
		get
		{
			return _regionColor2;
		}

		set
		{
			_regionColor2 = value;
			_dirty |= DirtyFlags.Color;
		}
	}

	public Color EdgeColor
	{
		get
		{
			return _edgeColor;
		}

		set
		{
			_edgeColor = value;
			_dirty |= DirtyFlags.Color;
		}
	}

	public Vector3 EdgeOffset
	{
		get
		{
			return _edgeOffset;
		}

		// The offset is baked into the edge vertices, so a change needs a full rebuild.
		set
		{
			if (_edgeOffset == value)
			{
				return;
			}

			_edgeOffset = value;
			Rebuild();
		}
	}

	public void Rebuild()
	{
		Rebuild(RegionVertices);
	}

	/// <summary>
	/// Drops null areas and areas with fewer than four points, then lays out face vertices first
	/// and two edge vertices per point after them. Example: areas of 4 and 5 points give pivot 9,
	/// _areas {4, 9}, face vertices 0–8 and edge vertices 9–26.
	/// </summary>
	public void Rebuild(List<Vector3[]> newAreas)
	{
		int					i = 0;
		int					pivot = 0;

		if (newAreas != null)
		{
			while (i < newAreas.Count)
			{
				if ((newAreas[i] != null) && (newAreas[i].Length > 3))
				{
					pivot += newAreas[i].Length;
					++i;
				}
				else
				{
					newAreas.RemoveAt(i);
				}
			}
		}

		// With no usable area all geometry is cleared; UpdateMesh then returns early, leaving the
		// flags set.
		if (pivot == 0)
		{
			_vertices = null;
			_normals = null;
			_uv = null;
			_triangles = null;
			_mesh = null;
			_areas = null;
			_bounds = new Bounds(Vector3.zero, Vector3.zero);
			Filter.sharedMesh = null;

			_dirty |= DirtyFlags.Color | DirtyFlags.Mesh;
			UpdateMesh();
			return;
		}

		var					newVertices = new Vector3[pivot * 3];
		var					newNormals = new Vector3[pivot * 3];
		var					newTriangles = new List<int>(pivot * 6);
		int					planeIdx = 0;
		int					shadowIdx = pivot;

		_areas = new int[newAreas.Count];

		for (i = 0; i < newAreas.Count; ++i)
		{
			RebuildRegion(ref planeIdx, ref shadowIdx,
				newAreas[i],
				newVertices, newNormals, newTriangles);

			_areas[i] = planeIdx;
		}

		_vertices = newVertices;
		_normals = newNormals;
		_triangles = newTriangles.ToArray();

		Vector3				min = _vertices[0];
		Vector3				max = min;
		Vector3				planeMin = min;
		Vector3				planeMax = min;

		for (i = 0; i < _vertices.Length; ++i)
		{
			min = Vector3.Min(min, _vertices[i]);
			max = Vector3.Max(max, _vertices[i]);

			// At the last face vertex, the running min and max give the bounds of the face
			// vertices alone, which are used for the UV mapping.
			if (i == (pivot - 1))
			{
				planeMin = min;
				planeMax = max;
			}
		}

		_bounds = new Bounds();
		_bounds.SetMinMax(min, max);

		_uv = new Vector2[_vertices.Length];

		Vector2				size = planeMax - planeMin;

		for (i = 0; i < _vertices.Length; ++i)
		{
			if (i < pivot)
			{
				// Vector2 keeps x and y, so UVs are the XY position scaled across the face bounds;
				// edge vertices get zero UVs.
				Vector2					proj = _vertices[i] - planeMin;

				_uv[i] = new Vector2(proj.x / size.x, proj.y / size.y);
			}
			else
			{
				_uv[i] = Vector2.zero;
			}
		}

		_dirty |= DirtyFlags.Color | DirtyFlags.Mesh;
		UpdateMesh();
	}

	/// <summary>
	/// Advances planeIdx by the point count and shadowIdx by twice that, so consecutive areas pack
	/// into the shared arrays.
	/// </summary>
	private void RebuildRegion(ref int planeIdx, ref int shadowIdx,
		Vector3[] areaVerts, Vector3[] verts, Vector3[] normals, List<int> triangles)
	{
		int[]									tris = Triangulator.Triangulate(areaVerts, planeIdx);
		
		triangles.AddRange(tris);

		int				count = areaVerts.Length;
		// Starts at the last point's pair, so the first quad closes the loop. Example: 4 points at
		// shadowIdx 9 give idx0 15 and a first quad from 15 and 16 to 9 and 10.
		int				idx0 = shadowIdx + (count - 1) * 2;// Vertices of previous quad.

		for (int i = 0; i < count; ++i)
		{
			int							planeVertIdx = planeIdx + i;
			Vector3						a = areaVerts[i];

			verts[planeVertIdx] = a;
			normals[planeVertIdx] = new Vector3(0.0f, 0.0f, -1.0f);
		
			int						shadowVertIdx = shadowIdx + i * 2;

			verts[shadowVertIdx] = a;
			// Each point gets a pair: itself and itself moved by _edgeOffset.
			verts[shadowVertIdx + 1] = a + _edgeOffset;
			normals[shadowVertIdx] = new Vector3(1.0f, 0.0f, 0.0f);
			normals[shadowVertIdx + 1] = new Vector3(1.0f, 0.0f, 0.0f);

			// Two triangles join the previous pair to this pair to form one quad of the edge
			// strip.
			triangles.Add(idx0);
			triangles.Add(idx0 + 1);
			triangles.Add(shadowVertIdx + 1);
			triangles.Add(shadowVertIdx);

			triangles.Add(idx0);
			triangles.Add(shadowVertIdx + 1);
			idx0 = shadowVertIdx;
		}

		planeIdx += count;
		shadowIdx += count * 2;
	}

	/// <summary>
	/// Returns without work or clearing flags until geometry with at least two vertices exists.
	/// </summary>
	public void UpdateMesh()
	{
		if ((_vertices == null) ||
			(_triangles == null) ||
			(_vertices.Length < 2))
		{
			return;
		}

		if (_mesh == null)
		{
			_mesh = new Mesh();
			_mesh.MarkDynamic();
			// DontSave keeps the runtime mesh out of saved scenes; the serialized arrays rebuild
			// it.
			_mesh.hideFlags = HideFlags.DontSave;

			_dirty |= DirtyFlags.Mesh;
		}

		if ((_material == null) ||
			(Renderer.sharedMaterial == null))
		{
			// Each view gets its own copy of the material, so its colours do not change the shared
			// asset.
			_material = new Material(Resources.Load<Material>("Materials/MapRegionView"));
			_material.hideFlags = HideFlags.DontSave;
			Renderer.sharedMaterial = _material;
			
			_dirty |= DirtyFlags.Color;
		}

		if ((_dirty & DirtyFlags.Mesh) != DirtyFlags.None)
		{
			_mesh.Clear();
			_mesh.vertices = _vertices;
			_mesh.normals = _normals;
			_mesh.triangles = _triangles;
			_mesh.uv = _uv;
			_mesh.bounds = _bounds;
			_mesh.Optimize();
			Filter.sharedMesh = _mesh;
		}

		if ((_dirty & DirtyFlags.Color) != DirtyFlags.None)
		{
			Renderer.sharedMaterial.SetColor("_color1", _regionColor1);
			Renderer.sharedMaterial.SetColor("_color2", _regionColor2);
			Renderer.sharedMaterial.SetColor("_edgeColor", _edgeColor);
			// Opacity comes from DisplayedOpacity on the base MapObject.
			Renderer.sharedMaterial.SetFloat("_opacity", DisplayedOpacity);
		}

		_dirty = DirtyFlags.None;
	}
	
	#endregion
}
