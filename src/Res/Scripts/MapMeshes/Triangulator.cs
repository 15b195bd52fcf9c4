using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Triangulation of a region's outline (a simple polygon in the XY plane) by ear clipping.
/// </summary>
public static class Triangulator
{
	/// <summary>
	/// Triangles of the polygon, as indices into points shifted by offset, wound clockwise in XY
	/// (the front face looks toward -Z, as the map's camera sees it). Fewer than 3 points give no triangles.
	/// </summary>
	public static int[] Triangulate(Vector3[] points, int offset)
	{
		int count = points == null ? 0 : points.Length;
		if (count < 3)
		{
			return new int[0];
		}

		// Walk the outline counter-clockwise whatever its own order is.
		var indices = new List<int>(count);
		if (Area(points) > 0.0f)
		{
			for (int i = 0; i < count; ++i)
				indices.Add(i);
		}
		else
		{
			for (int i = count - 1; i >= 0; --i)
				indices.Add(i);
		}

		var result = new List<int>((count - 2) * 3);
		int guard = indices.Count * indices.Count;

		while (indices.Count > 3 && guard-- > 0)
		{
			bool clipped = false;
			for (int i = 0; i < indices.Count; ++i)
			{
				int prev = indices[(i + indices.Count - 1) % indices.Count];
				int curr = indices[i];
				int next = indices[(i + 1) % indices.Count];

				if (!IsEar(points, indices, prev, curr, next))
					continue;

				AddTriangle(result, prev, curr, next, offset);
				indices.RemoveAt(i);
				clipped = true;
				break;
			}

			// A degenerate outline (collinear or self-touching points) has no ear left: cut the first corner anyway.
			if (!clipped)
			{
				AddTriangle(result, indices[indices.Count - 1], indices[0], indices[1], offset);
				indices.RemoveAt(0);
			}
		}

		if (indices.Count == 3)
		{
			AddTriangle(result, indices[0], indices[1], indices[2], offset);
		}

		return result.ToArray();
	}

	// Twice the signed area: positive for a counter-clockwise outline.
	private static float Area(Vector3[] points)
	{
		float area = 0.0f;
		for (int p = points.Length - 1, q = 0; q < points.Length; p = q++)
		{
			area += points[p].x * points[q].y - points[q].x * points[p].y;
		}
		return area;
	}

	private static float Cross(Vector3 a, Vector3 b, Vector3 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	private static bool IsEar(Vector3[] points, List<int> indices, int prev, int curr, int next)
	{
		Vector3 a = points[prev];
		Vector3 b = points[curr];
		Vector3 c = points[next];

		// Reflex or flat corner.
		if (Cross(a, b, c) <= Mathf.Epsilon)
			return false;

		for (int i = 0; i < indices.Count; ++i)
		{
			int idx = indices[i];
			if (idx == prev || idx == curr || idx == next)
				continue;

			Vector3 p = points[idx];
			if (Cross(a, b, p) >= 0.0f && Cross(b, c, p) >= 0.0f && Cross(c, a, p) >= 0.0f)
				return false;
		}
		return true;
	}

	// Counter-clockwise corners a, b, c are written as a, c, b: clockwise.
	private static void AddTriangle(List<int> result, int a, int b, int c, int offset)
	{
		result.Add(a + offset);
		result.Add(c + offset);
		result.Add(b + offset);
	}
}
