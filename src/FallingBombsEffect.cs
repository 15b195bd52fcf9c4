using UnityEngine;

/// <summary>
/// The war's bombs: shadows of bombs falling from the top of the screen while the emission is on
/// </summary>
public class FallingBombsEffect : ParticleEffect
{
	public float Speed = 600f;

	/// <summary>
	/// Size of a bomb's shadow
	/// </summary>
	public Vector2 BombSize = new Vector2(40f, 80f);

	protected override string SpriteName
	{
		get { return "BombShadow"; }
	}

	private void Awake()
	{
		Rate = 3f;
	}

	/// <summary>
	/// Unlike Clouds, turning emission off keeps the object alive for reuse.
	/// </summary>
	public bool EmissionEnabled
	{
		get { return _emitting; }
		set { _emitting = value; }
	}

	protected override Particle Emit()
	{
		// The emitter stands at the middle of the line, above the screen
		var position = new Vector3(Random.Range(-EmissionWidth * 0.5f, EmissionWidth * 0.5f), 0f, 0f);
		// A shadow travels the screen height plus two bomb heights, starting one bomb height above
		// the screen and ending one below. For example, 1280 + 160 = 1440 at 600/s gives 2.4 s.
		float height = Help.TargetScreenSize.y + BombSize.y * 2f;
		return new Particle
		{
			Sprite = CreateSprite(position, new Color(0f, 0f, 0f, 0.5f)),
			Velocity = new Vector3(0f, -Speed, 0f),
			LifeTime = height / Speed
		};
	}
}
