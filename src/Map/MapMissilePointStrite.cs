/*
 * A circle sprite that multiplies its alpha by its owner marker's Opacity whenever its color is
 * set.
 */
using UnityEngine;
using System;
using Alpha;

public class MapMissilePointStrite : KSprite
{
	[NonSerialized]
	public MapMissilePoint Owner;

	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			base.Color = value;
			if (_isLoaded)
			{
				Sprite.color = Alpha.Help.SetOpacity(_color, _color.a * Owner.Opacity);
			}
		}
	}
}
