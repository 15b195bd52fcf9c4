/*
 * Builds a hero badge for the army screen: a background sprite with a colored stroke, an HP plate
 * showing the hero's HP, and a scaled-down avatar, all parented under the background. The
 * SortingOrder and Layer overrides copy each new value to every part created so far. Load copies
 * the current values into each part as it creates it, so setting them before or after Load gives
 * the same result.
 */
using UnityEngine;

using System;

public class ArmyHeroView : KGUI {

	KSprite _back;

	KSprite _hpBack;

	Avatar _avatar;


	public KSprite Stroke;

	public KText HpText;


	public ArmyHeroView() : base() { }

	public override int SortingOrder {
		get {
			return base.SortingOrder;
		}
		set {
			base.SortingOrder = value;
			// Null checks let the setter run before Load has created the parts.
			if(_back != null) _back.SortingOrder = value;
			if(Stroke != null) Stroke.SortingOrder = value;
			if(_hpBack != null) _hpBack.SortingOrder = value;
			if(HpText != null) HpText.SortingOrder = value;
			if(_avatar != null) _avatar.SortingOrder = value;
		}
	}

	public override int Layer {
		get {
			return base.Layer;
		}
		set {
			base.Layer = value;
			if(_back != null) _back.gameObject.layer = value;
			if(Stroke != null) Stroke.gameObject.layer = value;
			if(_hpBack != null) _hpBack.gameObject.layer = value;
			if(HpText != null) HpText.gameObject.layer = value;
			if(_avatar != null) _avatar.Layer = value;
		}
	}

	public override void Load() {
		throw new NotSupportedException("You can't load ArmyHero without parameters!");
	}

	public void Load(ArmyHero hero, Region region = null) {
		_back = new GameObject("Back").AddComponent<KSprite>();
		_back.transform.parent = transform;
		_back.transform.localPosition = Vector3.zero;
		_back.SortingOrder = SortingOrder;
		_back.gameObject.layer = Layer;
		_back.Load("Atlases/Gameplay/Gameplay", "HeroBack");

		Stroke = new GameObject("Stroke").AddComponent<KSprite>();
		Stroke.transform.parent = _back.transform;
		Stroke.transform.localPosition = new Vector3(0, 0, -.5f);
		Stroke.SortingOrder = SortingOrder;
		Stroke.gameObject.layer = Layer;
		// Green for the player's hero, red otherwise; an inactive hero's stroke is fully
		// transparent.
		Color col = hero.IsPlayer ? Palette.MoneyGreen : Palette.Red;
		if(!hero.Active) col.a = 0;
		Stroke.Color = col;
		Stroke.Load("Atlases/Gameplay/Gameplay", "HeroStroke");

		_hpBack = new GameObject("HpBack").AddComponent<KSprite>();
		_hpBack.transform.parent = _back.transform;
		_hpBack.transform.localPosition = new Vector3(0, 79, -.6f);
		_hpBack.SortingOrder = SortingOrder;
		_hpBack.gameObject.layer = Layer;
		// The HP plate reuses the stroke color but is always opaque, even for an inactive hero.
		col.a = 1;
		_hpBack.Color = col;
		_hpBack.Load("Atlases/Gameplay/Gameplay", "HeroHP");

		HpText = new GameObject("HP").AddComponent<KText>();
		HpText.transform.parent = _hpBack.transform;
		HpText.transform.localPosition = new Vector3(0, 1, -.1f);
		HpText.SortingOrder = SortingOrder;
		HpText.gameObject.layer = Layer;
		HpText.FontPath = "Fonts/Rodchenko";
		HpText.FontSize = 28;
		// Black text on the player's green plate, white on the red one.
		HpText.Color = hero.IsPlayer ? Color.black : Color.white;
		HpText.Text = hero.HP.ToString();
		HpText.Load();

		_avatar = new GameObject("Avatar").AddComponent<Avatar>();
		_avatar.Layer = Layer;
		_avatar.SortingOrder = SortingOrder;
		_avatar.transform.parent = _back.transform;
		_avatar.transform.localPosition = new Vector3(0, 0, -.1f);
		if(region == null) {
			// Without a region the avatar gets -1 for all four values; otherwise it gets the first
			// four entries of the region's DictatorAvatar.
			_avatar.Load(-1, -1, -1, -1);
		} else {
			_avatar.Load(region.DictatorAvatar[0], region.DictatorAvatar[1],
				region.DictatorAvatar[2], region.DictatorAvatar[3]);
		}
		_avatar.transform.localScale = new Vector3(.65f, .65f, .65f);

		base.Load();
	}

	/// <summary>
	/// Size is the background sprite's size; it is read-only, and setting it throws.
	/// </summary>
	public override Vector2 Size {
		get {
			return _back.Size;
		}
		set {
			throw new NotSupportedException("You can't set the size of ArmyHero control!");
		}
	}
}
