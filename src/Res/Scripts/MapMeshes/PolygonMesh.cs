/*
 * Builds a flat mesh in the XY plane from the serialized outline and gives each vertex one colour.
 * UpdateView adds a MeshFilter and MeshRenderer if missing, creates the mesh once and owns it
 * until OnDestroy destroys it. Triangulate clips ears using the outline's signed area, so either
 * winding works.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flat coloured polygon from its outline points (local, in order around it).
/// </summary>

public class PolygonMesh : MonoBehaviour
{
	#region Private

	[SerializeField] private Vector2[]	_points = new Vector2[0];
	[SerializeField] private Color		_color = Color.white;

	private Mesh						_mesh;
	/// <summary>
	/// Point count of the last build; -1 forces the first one. Only the count is compared, so
	/// moving points without changing their number does not rebuild.
	/// </summary>
	private int							_builtPoints = -1;

	#endregion

	#region Properties

	public Color Color
	{
		get { return _color; }
		// The new colour shows only after the next UpdateView.
		set { _color = value; }
	}

	#endregion

	#region MonoBehaviour

	private void Start()
	{
		UpdateView();
	}

	private void OnDestroy()
	{
		if (_mesh != null)
			Destroy(_mesh);
	}

	#endregion

	#region Logic

	/// <summary>
	/// Builds the polygon when its outline has changed and colours it.
	/// </summary>
	public void UpdateView()
	{
		if (_mesh == null)
		{
			var filter = GetComponent<MeshFilter>();
			if (filter == null)
				filter = gameObject.AddComponent<MeshFilter>();
			if (GetComponent<MeshRenderer>() == null)
				gameObject.AddComponent<MeshRenderer>();

			_mesh = new Mesh();
			// The filter shares this mesh; this component creates it and destroys it.
			filter.sharedMesh = _mesh;
		}

		var points = _points ?? new Vector2[0];

		if (_builtPoints != points.Length)
		{
			var vertices = new Vector3[points.Length];
			for (int i = 0; i < points.Length; i++)
				vertices[i] = new Vector3(points[i].x, points[i].y, 0f);

			_mesh.Clear();
			_mesh.vertices = vertices;
			_mesh.triangles = Triangulate(points);
			_mesh.RecalculateBounds();
			_builtPoints = points.Length;
		}

		var colors = new Color[points.Length];
		for (int i = 0; i < colors.Length; i++)
			colors[i] = _color;
		// Colours are rewritten on every call, even when the mesh was not rebuilt.
		_mesh.colors = colors;
	}

	/// <summary>
	/// Ear clipping of a simple polygon.
	/// </summary>
	private static int[] Triangulate(Vector2[] points)
	{
		var triangles = new List<int>();
		if (points.Length < 3)
			return triangles.ToArray();

		float area = 0f;
		for (int i = 0; i < points.Length; i++)
		{
			var a = points[i];
			var b = points[(i + 1) % points.Length];
			area += a.x * b.y - b.x * a.y;
		}
		// Positive area means counter-clockwise; multiplying cross products by this sign makes
		// convex corners positive for either winding.
		float orientation = area >= 0f ? 1f : -1f;

		var left = new List<int>();
		for (int i = 0; i < points.Length; i++)
			left.Add(i);

		// Bounds the loop to n squared passes; each pass clips one ear or stops.
		int guard = left.Count * left.Count;
		while (left.Count > 3 && guard-- > 0)
		{
			bool clipped = false;
			for (int i = 0; i < left.Count; i++)
			{
				int prev = left[(i + left.Count - 1) % left.Count];
				int cur = left[i];
				int next = left[(i + 1) % left.Count];

				// Reflex and flat corners (cross product zero) are not ears.
				if (Cross(points[prev], points[cur], points[next]) * orientation <= 0f)
					continue;

				bool inside = false;
				foreach (int other in left)
				{
					if (other == prev || other == cur || other == next)
						continue;
					// Inside counts points on an edge too, so a vertex touching the triangle
					// blocks the ear.
					if (Inside(points[other], points[prev], points[cur], points[next], orientation))
					{
						inside = true;
						break;
					}
				}

				if (inside)
					continue;

				triangles.Add(prev);
				triangles.Add(cur);
				triangles.Add(next);
				left.RemoveAt(i);
				clipped = true;
				break;
			}

			if (!clipped)
				break;
		}

		// The rest is fanned from its first index: [0,1,2,3] gives (0,1,2) and (0,2,3), in the
		// outline's own winding.
		if (left.Count >= 3)
		{
			for (int i = 1; i < left.Count - 1; i++)
			{
				triangles.Add(left[0]);
				triangles.Add(left[i]);
				triangles.Add(left[i + 1]);
			}
		}

		return triangles.ToArray();
	}

	private static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	private static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c, float orientation)
	{
		return Cross(a, b, p) * orientation >= 0f
			&& Cross(b, c, p) * orientation >= 0f
			&& Cross(c, a, p) * orientation >= 0f;
	}

	#endregion
}
