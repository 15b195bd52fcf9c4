/*
 * Scrolls clouds leftward across the map in four horizontal bands, recycling them through a pool.
 * Run must be called first, because Update does nothing while the pool is null. Each frame every
 * band's clouds move, fade near both edges, return to the pool once past x = 0, and a new cloud
 * enters at the right edge when the band's gap grows large enough.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;

internal class MapCloud : MapSprite
{
	public float Speed = 1f;
}

public class MapClouds : MapObject
{
	public Vector2 ContentSize;
	private Queue<MapCloud> _pool;
	private float _speed = 30; // px/sec
	private float _fadingSpace = 150;
	private List<CloudsLine> _lines = new List<CloudsLine>();
	public int ParallaxFactor = 1;
	

	#region Nested types
	private class CloudsLine
	{
		public float y;
		public float dy;
		/// <summary>
		/// Gap in pixels that must open between the newest cloud and the right edge before the next
		/// spawn; re-rolled on each spawn.
		/// </summary>
		public float dist;

		public List<MapCloud> Clouds = new List<MapCloud>();

		public Vector3 GetRandomPosition(float x)
		{
			return new Vector3(x, Help.Random.Next((int)y, (int)(y + dy)), 0f);
		}
	}
	#endregion


	#region Private members
	private float GetRandomDelay()
	{
		return 10f + Help.Random.Next(0, 1001) / 100f;
	}

	private float GetRandomDistance(int min = 800)
	{
		return Help.Random.Next(min, 1300);
	}

	private void ShiftInLine(CloudsLine line, float delta)
	{
		for (int i = 0; i < line.Clouds.Count; i++)
		{
			var cloud = line.Clouds[i];
			var pos = cloud.Position;
			var alpha = 1f;

			pos.x -= delta * cloud.Speed;

			// Removing shifts later clouds down, so i is stepped back to avoid skipping one; zero
			// opacity hides the pooled cloud.
			if (pos.x <= 0f)
			{
				line.Clouds.Remove(cloud);
				i--;
				_pool.Enqueue(cloud);
				alpha = 0f;
			}
			else if (pos.x <= _fadingSpace)
			{
				// Linear fade, e.g. x = 75 gives 75 / 150 = 0.5.
				alpha = pos.x / _fadingSpace;
			}
			else if (pos.x >= (ContentSize.x - _fadingSpace))
			{
				alpha = (ContentSize.x - pos.x) / _fadingSpace;
			}

			cloud.Opacity = alpha;
			cloud.Position = pos;
		}

		if (line.Clouds.Count > 0)
		{
			// Clouds are appended in spawn order, so the last entry is the newest, rightmost one.
			var cloud = line.Clouds[line.Clouds.Count - 1];
			var pos = cloud.Position;

			if ((ContentSize.x - pos.x) > line.dist)
			{
				SpawnCloud(line);
			}
		}
	}

	private void Shift(float delta)
	{
		for (var i = 0; i < _lines.Count; ++i)
		{
			ShiftInLine(_lines[i], delta);
		}
	}
	#endregion


	#region Public members
	public void Run()
	{
		// Makes repeated calls a no-op so bands are not built twice.
		if (_pool != null) return;
		_pool = new Queue<MapCloud>();
		var lines = 4;
		var y = ContentSize.y / lines;

		for (var j = 0; j < lines; j++)
		{
			var line = new CloudsLine
			{
				y = y * j,
				dy = y * 0.7f,
			};

			// First cloud lands anywhere from the left edge; later ones are spaced by the default
			// minimum distance.
			for (var x = GetRandomDistance(0); x < ContentSize.x; x += GetRandomDistance())
			{
				SpawnCloud(line, x);
			}

			_lines.Add(line);
		}
	}

	private MapCloud SpawnCloud(CloudsLine line, float x = -1)
	{
		var cloud = GetCloud();
		cloud.Speed = 1 + Help.Random.Next(ParallaxFactor);

		// The default x of -1 places the cloud at the right edge, where the fade keeps it
		// invisible.
		cloud.Position = line.GetRandomPosition(x >= 0? x : ContentSize.x);
		line.Clouds.Add(cloud);
		line.dist = GetRandomDistance();

		return cloud;
	}
	#endregion


	#region Private members
	private MapCloud CreateCloud()
	{
		var cloud = new GameObject("cloud").AddComponent<MapCloud>();
		AddChild(cloud);
		cloud.Opacity = 0f;
		cloud.Scale = new Vector3(5f, 5f, 5f);
		return cloud;
	}

	private MapCloud GetCloud()
	{
		var cloud = _pool.Count != 0 ? _pool.Dequeue() : CreateCloud();
		cloud.SetSprite("Atlases/Map/Map", "cloud" + (Help.Random.Next(5) + 1));
		return cloud;
	}
	#endregion


	#region MonoBehaviour
	private void Update()
	{
		if (_pool == null)
		{
			return;
		}

		Shift(_speed * Time.deltaTime);
	}
	#endregion
}
