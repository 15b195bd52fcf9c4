/*
 * Animates a war icon: bomb sprites drift along a fixed diagonal while their shared parent slides
 * the same way, and an explosion sprite pops up and swells out. Awake takes the first child as the
 * explosion and the rest as bombs, keeping each bomb's authored opacity. Run staggers the bombs by
 * 0.05 s, moves the parent for 2.5 s and fires the callback when that move ends. Destroy during a
 * run waits for that point.
 */
using UnityEngine;
using System;
using Alpha;

public class MapIconWar : MapObject
, IMapIcon
{
	// Private Fields ----------------------------------------

	const float _bombDistance = 60.0f;
	/// <summary>
	/// The angle is in degrees. At -135 the cosine and sine are both about -0.707, so a positive
	/// distance in GetBombPosition moves toward negative x and y, and a negative one moves back.
	/// </summary>
	const float _bombAngle = -135;

	private MapObject _explosion = null;
	private MapObject[] _bombs = null;
	private float[] _bombsOpacity = null;
	private ActionTransformTarget _bombsParent = null;

	private bool _inAction = false;
	private bool _destroying = false;




	private void Awake()
	{
		var children = this.GetChildren();
		_explosion = children[0];
		_explosion.Scale = Vector3.zero;
		_explosion.Opacity = 0.0f;

		// Bombs
		_bombs = new MapObject[children.Length - 1];
		_bombsOpacity = new float[_bombs.Length];
		for (var i = 0; i < children.Length - 1; i++)
		{
			var bomb = children[i + 1];
			_bombsOpacity[i] = bomb.Opacity;
			// The rest position is pulled 30 units back along the angle, so a bomb authored at
			// (0,0) rests at about (21.2, 21.2).
			bomb.Position = GetBombPosition(bomb.Position, -30, _bombAngle);
			bomb.Opacity = 0.0f;
			_bombs[i] = bomb;
		}

		// All bombs are moved as one through the first bomb's parent, which is the target Run
		// slides.
		_bombsParent = new ActionTransformTarget(_bombs[0].transform.parent, true);
	}

	protected override void OnDestroy()
	{
		_bombsParent.StopAllActions();
		base.OnDestroy();
	}

	private Vector3 GetBombPosition(Vector3 currentPosition, float distance, float angle)
	{
		angle *= Mathf.Deg2Rad;
		currentPosition.x += Mathf.Cos(angle) * distance;
		currentPosition.y += Mathf.Sin(angle) * distance;
		return currentPosition;
	}

	private ActionInterval CreateBombAction(int idx)
	{
		var bomb = _bombs[idx];
		var pos = bomb.Position;
		var opacity = _bombsOpacity[idx];
		// Starting from rest, the bomb fades to its authored opacity while moving 30 units
		// forward, holds for 0.5 s, then fades out while moving on to 60 units. The last step puts
		// it back at rest for the next run.
		return (
			new ActionSequence(
				new ActionEaseExponentialOut(
					new ActionUnion(
						new ActionOpacityTo(opacity, 0.6f),
						new ActionPositionTo(GetBombPosition(pos, 30, _bombAngle), 0.8f)
					)
				),
				new ActionDelay(0.5f),
				new ActionEaseExponentialIn(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.6f),
						new ActionPositionTo(GetBombPosition(pos, _bombDistance, _bombAngle), 0.8f)
					)
				),
				new ActionCallFunc((target) =>
				{
					bomb.Position = pos;
				})
			)
		);
	}

	// Interface metdods ----------------------------------------

	public void Run(Action callback)
	{
		_inAction = true;

		// Bombs
		for (var i = 0; i < _bombs.Length; i++)
		{
			var time = 0.05f * i;
			_bombs[i].RunAction(new ActionSequence(new ActionDelay(time), CreateBombAction(i)));
		}

		// Bombs Parent
		var parentPos = _bombsParent.Position;
		// The parent starts 12 units back and travels 24 forward, which ends 12 units past its
		// original place before the closing step resets it.
		_bombsParent.Position = GetBombPosition(parentPos, -12, _bombAngle);
		_bombsParent.RunAction(
			new ActionSequence(
				new ActionPositionTo(GetBombPosition(_bombsParent.Position, 24, _bombAngle), 2.5f),
				new ActionCallFunc((target) =>
				{
					_bombsParent.Position = parentPos;
					_inAction = false;
					if (_destroying)
					{ Destroy(); }
					if (callback != null)
					{ callback(); }
				})
			)
		);

		// Explosion
		_explosion.Scale = Vector3.zero;
		_explosion.Opacity = 0.0f;
		_explosion.RunAction(
			new ActionSequence(
				new ActionDelay(0.2f),
				new ActionUnion(
					new ActionEaseExponentialOut(
						new ActionOpacityTo(1.0f, 0.4f)
					),
					new ActionEaseBackOut(
						new ActionScaleTo(1.0f, 0.4f),
						1.70158f
					)
				),
				new ActionDelay(1.3f),
				new ActionEaseExponentialOut(
					new ActionUnion(
						new ActionOpacityTo(0.0f, 0.3f),
						new ActionScaleTo(2.0f, 0.4f)
					)
				)
			)
		);
	}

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
