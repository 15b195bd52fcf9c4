using UnityEngine;

/// <summary>
/// The plague's clouds: slow green clouds drifting over the screen until they are taken away
/// </summary>
public class Clouds : ParticleEffect
{
	public float Speed = 40f;

	private bool _destroying;

	protected override string SpriteName
	{
		get { return "Cloud"; }
	}

	private void Awake()
	{
		Rate = 1f;
	}

	public void StartEffect()
	{
		_emitting = true;
	}

	/// <summary>
	/// Stops the clouds; the object is destroyed when the last one has faded
	/// </summary>
	public void Destroy()
	{
		_emitting = false;
		_destroying = true;
	}

	protected override Particle Emit()
	{
		// Each cloud starts at the left end of the emission line, at a random height within the
		// middle 80% of the screen.
		var position = new Vector3(-EmissionWidth * 0.5f, Random.Range(-Help.TargetScreenSize.y * 0.4f, Help.TargetScreenSize.y * 0.4f), 0f);
		// LifeTime is the time to cross the whole line. For example, 800 / 40 = 20 s.
		return new Particle
		{
			Sprite = CreateSprite(position, Palette.PlagueFog),
			Velocity = new Vector3(Speed, Random.Range(-5f, 5f), 0f),
			LifeTime = EmissionWidth / Speed
		};
	}

	protected override void Update()
	{
		base.Update();
		// After Destroy() stops emission, the object removes itself only once the last cloud is
		// gone.
		if (_destroying && Count == 0)
		{
			Destroy(gameObject);
		}
	}
}
