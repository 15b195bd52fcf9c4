/*
 * Flies groups of four birds leftward across the map and recycles finished birds through a queue.
 * Run first places groups already partway across the map. After that, Update spawns a new group at
 * the right edge every few seconds.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;

public class MapBirds : MapObject
{
	private const float _defaultDuration = 40;

	#region Fields
	public Vector2 ContentSize;
	private Queue<MapBird> _pool;
	private float _delay;
	#endregion


	#region Private members
	private float GetRandomDelay()
	{
		return Help.Random.Next(5, 15);
	}

	private Vector3 GetRandomPosition()
	{
		return new Vector3(ContentSize.x, Help.Random.Next((int) (ContentSize.y * 0.1f), (int) (ContentSize.y * 0.9f)), 0f);
	}

	private MapBird CreateBird()
	{
		var bird = new GameObject("bird").AddComponent<MapBird>();
		AddChild(bird);
		bird.Opacity = 0f;
		bird.Scale = new Vector3(1f, 1f, 1f);
		return bird;
	}

	private MapBird GetBird()
	{
		var bird = _pool.Count != 0 ? _pool.Dequeue() : CreateBird();
		// A random start frame keeps the birds from flapping in step.
		bird.SetSprite(null, Help.Random.Next(6));
		return bird;
	}

	private void SpawnBirds(Vector3 pos, Vector3 delta, float scale, float duration)
	{
		var b = GetBird();

		b.Position = pos + delta;
		b.Sprite.scale = new Vector3(scale, scale, scale);

		// Only groups that start at the right edge fade in; prefilled groups start visible.
		if (duration == _defaultDuration)
		{
			b.Opacity = 0f;
			b.RunAction(new ActionOpacityTo(1f, 3f));
		}
		else
		{
			b.Opacity = 1f;
		}

		// Each bird fades out over its last 3 seconds, then returns to the pool.
		b.RunAction(new ActionSequence(
			new ActionDelay(duration - 3f),
			new ActionOpacityTo(0f, 3f),
			new ActionCallFunc(target => _pool.Enqueue(b))
		));

		// Every bird flies to x = delta.x, crossing ContentSize.x in 40 seconds.
		b.RunAction(new ActionPositionTo(delta.x, pos.y + delta.y, pos.z + delta.z, duration));
	}

	private void SpawnGroupOfBirds(Vector3 pos, float duration)
	{
		SpawnBirds(pos, new Vector3(56f, -11f, 0f), 0.9f, duration);
		SpawnBirds(pos, Vector3.zero, 0.7f, duration);
		SpawnBirds(pos, new Vector3(35f, 15f, 0f), 0.5f, duration);
		SpawnBirds(pos, new Vector3(68f, 27f, 0f), 0.4f, duration);
	}
	#endregion


	#region Public members
	public void Run()
	{
		// A non-null _pool marks that Run has already started.
		if (_pool != null) return;
		_pool = new Queue<MapBird>();
		var delay = 5f;

		// A group at delay seconds starts at x = ContentSize.x * delay / 40 and flies for delay
		// seconds, so it keeps the normal speed. A delay of 20 starts halfway across. The time
		// left over past 40 becomes the wait before Update's first spawn.
		while ((delay += GetRandomDelay()) < _defaultDuration)
		{
			var pos = GetRandomPosition();
			pos.x = ContentSize.x * delay / _defaultDuration;
			SpawnGroupOfBirds(pos, delay);
		}

		_delay = delay - _defaultDuration;
	}
	#endregion

	#region MonoBehaviour
	private void Update()
	{
		if (_pool == null)
		{
			return;
		}

		_delay -= Time.deltaTime;
		if (_delay <= 0)
		{
			_delay = GetRandomDelay();
			var pos = GetRandomPosition();
			SpawnGroupOfBirds(pos, _defaultDuration);
		}
	}
	#endregion
} 
