/*
 * Draws a faction's small icon over a coloured square, with the reputation change written in the
 * corner. The square's colour shows where the faction's reputation would end up after the change.
 */
using System;
using UnityEngine;
using Alpha;

public class ReputationIcon : KSprite
{
	public const int SIZE = 90;

	private KSlicedSprite _mesh;
	private KText _text;

	public override void Load() 
	{ throw new NotSupportedException("Loading ReputationIcon without parameters doesn't supported!"); }

	public void Load(Faction faction, int reputation, bool isShade)
	{
		// Negative changes are clamped to zero, and zero is shown as "0" instead of a signed
		// number.
		reputation = reputation > 0 ? reputation : 0;

		transform.Translate(0, 0, -0.1f);

		Load("Atlases/Gameplay/Gameplay", faction.KeyName + "Small");

		_mesh = new GameObject("Back").AddComponent<KSlicedSprite>();
		_mesh.transform.parent = transform;
		_mesh.transform.localPosition = new Vector3(0, 0, 0.1f);

		// The colour is set from the reputation after the change: above 10 is green, 3 or below is
		// red, and anything else is teal. For example, 8 + 3 = 11 gives green.
		_mesh.Color = faction.Reputation + reputation > 10 ? Palette.LightGreen :
					  faction.Reputation + reputation <= 3 ? Palette.Red : Palette.Teal;
		// Shading lightens each channel by 0.05; the hint shades icons at even indices, so
		// neighbouring icons alternate.
		if (isShade)
			_mesh.Color = new Color(_mesh.Color.r + 0.05f, _mesh.Color.g + 0.05f, _mesh.Color.b + 0.05f, _mesh.Color.a);

		_mesh.Load("Atlases/Gameplay/Gameplay", "Rect");
		_mesh.Size = new Vector3(SIZE, SIZE, 0);

		_text = new GameObject("Text").AddComponent<KText>();
		_text.transform.parent = transform;
		_text.transform.localPosition = new Vector3(SIZE * 0.5f, -SIZE * 0.5f, -4);
		_text.FontPath = "Fonts/Rodchenko";
		_text.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
		_text.VerticalAlignment = TextLabel.VerticalAlignment.Top;
		_text.FontSize = 40;
		_text.Color = Color.white;
		_text.Text = reputation == 0 ? "0" : reputation.ToString("+0");
	}

	public override Vector2 Size
	{
		get
		{
			return _mesh.Size;
		}
	}

	/// <summary>
	/// Only alpha is passed on, so fades keep the sprite white and leave the background and text
	/// colours as they are.
	/// </summary>
	public override Color Color { 
		get { return base.Color; }
		set { 
			base.Color = new Color(1, 1, 1, value.a);
			if (_mesh != null)
				_mesh.Color = new Color(_mesh.Color.r, _mesh.Color.g, _mesh.Color.b, value.a);
			if (_text != null)
				_text.Color = new Color(_text.Color.r, _text.Color.g, _text.Color.b, value.a);
		}
	}
}
