/*
 * Animates a plague icon: a main icon pops in with an overshooting scale, a second copy grows to
 * triple size while fading, and the spot sprites appear one after another before all fade out. Run
 * fires its callback from the main icon's sequence. A Destroy call during a run is deferred
 * through _inAction and _destroying until that sequence ends.
 */
using UnityEngine;
using System;
using Alpha;

public class MapIconPlague : MapObject
, IMapIcon
{
	// Private Fields ----------------------------------------
	private bool _inAction = false;
	private bool _destroying = false;
	[SerializeField]
	private MapSprite _icon1 = null;
	[SerializeField]
	private MapSprite _icon2 = null;
	[SerializeField]
	private MapSprite[] _spots = null;




	private void Awake()
	{
		_icon1.Opacity = 0.0f;
		_icon2.Opacity = 0.0f;

		// Spots
		for (var i = 0; i < _spots.Length; i++)
		{
			_spots[i].Opacity = 0.0f;
		}
	}

	// Interface metdods ----------------------------------------

	public void Run(Action callback)
	{
		_inAction = true; 
		_icon1.Opacity = 0.0f;
		_icon1.Scale = Vector3.zero;
		// The closing step clears _inAction before it checks _destroying, so the deferred Destroy
		// call removes the game object instead of setting the flag again.
		_icon1.RunAction(
			new ActionSequence(
				new ActionUnion(
					new ActionOpacityTo(1.0f, 0.3f),
					new ActionEaseBackOut(
						new ActionScaleTo(1.0f, 0.6f),
						1.9f
					)
				),
				new ActionDelay(2.0f - 0.3f),
				new ActionEaseExponentialIn(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.3f),
						new ActionScaleTo(0.0f, 0.3f)
					)
				),
				new ActionDelay(0.3f),
				new ActionCallFunc((target) =>
				{
					_inAction = false;
					if (_destroying)
					{ Destroy(); }
					if (callback != null)
					{ callback(); }
				})
			)
		);

		// Icon 2
		_icon2.Opacity = 0.5f;
		_icon2.Scale = Vector3.zero;
		_icon2.RunAction(
			new ActionUnion(
				new ActionEaseExponentialOut(
					new ActionScaleTo(3.0f, 0.8f)
				),
				new ActionOpacityTo(0.0f, 0.8f)
			)
		);

		// Spots
		for (var i = 0; i < _spots.Length; i++)
		{
			// Spot i starts after 0.2 + 0.1 × i s, so spot 2 begins at 0.4 s. Its opacity is
			// already 1, so only the scale visibly pops in.
			var spot = _spots[i];
			spot.Opacity = 1.0f;
			spot.Scale = Vector3.zero;
			spot.RunAction(
				new ActionSequence(
					new ActionDelay(0.2f + 0.1f * i),
					new ActionUnion(
						new ActionOpacityTo(1.0f, 0.3f),
						new ActionEaseBackOut(
							new ActionScaleTo(1.0f, 0.3f)
						)
					),
					new ActionDelay(0.9f),
					new ActionEaseExponentialIn(
						new ActionUnion(
							new ActionOpacityTo(0.0f, 1.0f),
							new ActionScaleTo(0.5f, 1.0f)
						)
					)
				)
			);
		}
	}

	/// <summary>
	/// Mid-run calls are deferred to the main icon's final step; otherwise the object is removed at
	/// once.
	/// </summary>
	public void Destroy()
	{
		if (_inAction)
		{ _destroying = true; }
		else
		{ Destroy(this.gameObject); }
	}

	// IMapIcon
	Transform IMapIcon.transform { get { return this.transform; } }
}
