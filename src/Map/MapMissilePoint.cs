/*
 * Makes a repeating ripple: three circle sprites each grow to double size while fading over
 * _duration, then restart, offset by a third of the cycle. Run sets the running flag and schedules
 * each sprite's first emission, and each emission reschedules itself. Stop clears the flag, and
 * Stop(true) also destroys the object after one full cycle plus 0.1 s.
 */
using UnityEngine;
using System;
using Alpha;

public class MapMissilePoint : KGUI

{
	// Private Fields --------------------------------------------
	private MapMissilePointStrite[] _sprites;
	private bool _isRunned = false;

	private float _duration = 2.0f;




	// Public Fields --------------------------------------------
	[NonSerialized]
	public float Opacity = 1.0f;




	void Awake ()
	{
		_sprites = new MapMissilePointStrite[3];
		for (var i = 0; i < _sprites.Length; i++)
		{
			var spirte = new GameObject(i.ToString()).AddComponent<MapMissilePointStrite>();
			spirte.ActionsLocalMode = true;
			spirte.Owner = this;
			spirte.Load("Atlases/Map/Map", "Circle");
			spirte.transform.parent = this.transform;
			spirte.transform.localPosition = Vector3.zero;
			spirte.Scale = Vector3.zero;
			_sprites[i] = spirte;
		}
	}

	// Public Metods --------------------------------------------
	public void Run()
	{
		_isRunned = true;
		// With 2 s and three sprites, the pulses start at 0, 0.667 and 1.333 s.
		var interval = _duration / _sprites.Length;
		for (var i = 0; i < _sprites.Length; i++)
		{
			var sprite = _sprites[i];
			sprite.RunAction(
				new ActionSequence(
					new ActionDelay(interval * i),
					new ActionCallFunc(target => Emit(sprite))
				)
			);
		}
	}

	public void Stop(bool destroy = false)
	{
		_isRunned = false;
		if (destroy)
		{
			this.RunAction(new ActionSequence(
				new ActionDelay(_duration + 0.1f),
				new ActionDestroy(this.gameObject)
			));
		}
	}

	private void Emit(KSprite s)
	{
		// The flag is checked on every loop, so clearing it ends each sprite's loop after its
		// current pulse.
		if (!_isRunned)
		{ return; }
		s.StopAllActions();
		s.Scale = Vector3.zero;
		s.Color = new Color(1, 0, 0, 1);
		s.RunAction(
			new ActionSequence(
				new ActionEaseSinOut(
					new ActionUnion(
						new ActionScaleTo(2.0f, _duration),
						new ActionOpacityTo(0.0f, _duration)
					)
				),
				new ActionCallFunc(target => Emit(s))
			)
		);
	}
}
