/*
 * Pops a map sprite in, holds it, fades it out and then reports through a callback. Awake hides it
 * at zero opacity and scale, Run stores the callback and queues the sequence, and Destroy stops
 * that sequence, fades out, removes the game object and still fires a pending callback.
 */
using UnityEngine;
using System;
using Alpha;

public class MapFxSimple : MapSprite
, IMapIcon
{
	// Private Fields ----------------------------------------
	private Action _callback = null;




	private void Awake()
	{
		Opacity = 0.0f;
		Scale = Vector3.zero;
	}

	// Interface metdods ----------------------------------------

	public void Run(Action callback)
	{
		// Kept in a field rather than only in the closure so Destroy can fire it when Run is cut
		// short; nulling it after the call keeps it from firing twice.
		_callback = callback;
		RunAction(
			new ActionSequence(
				new ActionUnion(
					new ActionEaseExponentialOut(
						new ActionOpacityTo(1.0f, 0.5f)
					),
					new ActionEaseElasticOut(
						new ActionScaleTo(1.0f, 0.5f),
						Mathf.PI * 0.25f
					)
				),
				new ActionDelay(2.2f),
				new ActionEaseExponentialIn(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.3f),
						new ActionScaleTo(0.0f, 0.3f)
					)
				),
				new ActionCallFunc((target) =>
				{
					if (_callback != null)
					{ _callback(); }
					_callback = null;
				})
			)
		);
	}

	public void Destroy()
	{
		StopAllActions();
		RunAction(
			new ActionSequence(
				new ActionEaseExponentialIn(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.3f),
						new ActionScaleTo(0.0f, 0.3f)
					)
				),
				new ActionCallFunc((target) =>
				{
					Destroy(this.gameObject);
					if (_callback != null)
					{ _callback(); }
					_callback = null;
				})
			)
		);
	}
	
	// IMapIcon
	Transform IMapIcon.transform { get { return this.transform; } }
}
