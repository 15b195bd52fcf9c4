using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weather over the map: sprites born at a rate along the top of an area, falling and fading until they leave it.
/// Rain, Clouds and FallingBombsEffect set what falls and how.
/// </summary>
public abstract class ParticleEffect : MonoBehaviour
{
	protected class Particle
	{
		public KSprite Sprite;
		public Vector3 Velocity;
		public float Age;
		public float LifeTime;
	}

	/// <summary>
	/// Born per second
	/// </summary>
	public float Rate = 20f;

	/// <summary>
	/// Width of the line where the particles are born (local x from -width/2 to width/2)
	/// </summary>
	public float EmissionWidth = 1200f;

	protected bool _emitting;
	private float _toEmit;
	protected readonly List<Particle> _particles = new List<Particle>();

	protected abstract string SpriteName { get; }

	protected abstract Particle Emit();

	public int Count
	{
		get { return _particles.Count; }
	}

	protected KSprite CreateSprite(Vector3 localPosition, Color color)
	{
		KSprite sprite = new GameObject(SpriteName).AddComponent<KSprite>();
		sprite.transform.parent = transform;
		sprite.Load("Atlases/Gameplay/Gameplay", SpriteName);
		sprite.transform.localPosition = localPosition;
		sprite.Color = color;
		return sprite;
	}

	protected virtual void Update()
	{
		if (_emitting)
		{
			// The fractional remainder carries over between frames. At 20 per second and 60 fps,
			// one particle is born every third frame.
			_toEmit += Rate * Time.deltaTime;
			while (_toEmit >= 1f)
			{
				_toEmit -= 1f;
				_particles.Add(Emit());
			}
		}

		// Iterating backwards lets RemoveAt drop an item without skipping the next one.
		for (int i = _particles.Count - 1; i >= 0; i--)
		{
			Particle p = _particles[i];
			p.Age += Time.deltaTime;
			if (p.Age >= p.LifeTime)
			{
				// The particle owns its sprite, so the sprite's object is destroyed together with
				// the entry.
				Destroy(p.Sprite.gameObject);
				_particles.RemoveAt(i);
				continue;
			}

			p.Sprite.transform.localPosition += p.Velocity * Time.deltaTime;
			Color c = p.Sprite.Color;
			// Alpha falls linearly from 1 at birth to 0 at the end of its lifetime.
			c.a = 1f - p.Age / p.LifeTime;
			p.Sprite.Color = c;
		}
	}
}
