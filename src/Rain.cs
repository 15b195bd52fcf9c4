using UnityEngine;

/// <summary>
/// The cataclysm's rain: drops falling slant over the whole screen while it rains
/// </summary>
public class Rain : ParticleEffect
{
	public float Speed = 1400f;

	protected override string SpriteName
	{
		get { return "RainDrop"; }
	}

	public void StartEffect()
	{
		_emitting = true;
	}

	public void StopEffect()
	{
		_emitting = false;
	}

	protected override Particle Emit()
	{
		// Drops are born on the top edge of the target screen.
		var position = new Vector3(Random.Range(-EmissionWidth * 0.5f, EmissionWidth * 0.5f), Help.TargetScreenSize.y * 0.5f, 0f);
		// Drops drift left at a fifth of the fall speed. Lifetime is the time needed to fall one
		// screen height: a 1400-unit height at 1400 per second takes 1 s.
		return new Particle
		{
			Sprite = CreateSprite(position, new Color(0.7f, 0.8f, 1f, 1f)),
			Velocity = new Vector3(-Speed * 0.2f, -Speed, 0f),
			LifeTime = Help.TargetScreenSize.y / Speed
		};
	}
}
