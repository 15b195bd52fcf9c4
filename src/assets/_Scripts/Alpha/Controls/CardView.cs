/*
 * Builds and animates the on-screen view of one card. One Load overload assembles a card face:
 * art, stat labels, level badge, ability icons and an optional price tag, plus a tap gesture and a
 * vertical pan gesture that report through the four CardInputHandler fields. The other overload
 * assembles only a faction back or purchase placeholder. The HP and ATK setters recolor and re-lay
 * out their labels, and the icon list is kept in step with Card.Abilities. Hit and Shot chain
 * animations and call a supplied action at the moment of impact, then read its HitResult flags to
 * decide what moves back. Status overlays (shield, stealth, taunt, freeze) and Hide/Reveal build
 * on the children that Load creates, so Load must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Alpha;

using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

public class CardView : KGUI {
	public static readonly Vector2 CATCH_ZONE = new Vector2 (75, 100);

	/// <summary>
	/// The model this view mirrors. Only the three-argument Load sets it; Level, the HP and ATK
	/// thresholds, the abilities and Data are read from it.
	/// </summary>
	public Card Card;

	/// <summary>
	/// Sums LocalDeltaPosition over the pan's Changed states. It is reported on drop or failure and
	/// then zeroed; any other state also zeroes it, so each drag starts from nothing.
	/// </summary>
	private Vector3 _panProgress;

	/// <summary>
	/// Created lazily by Hide and shown over the card. Whether it is active is what IsFlipped
	/// reports.
	/// </summary>
	private KSprite _mask;

	/// <summary>
	/// Backing values for HP and ATK. Until the labels exist, the setters only store into these.
	/// </summary>
	private int _hp;
	private int _atk;

	private KSprite _back;
	private GameObject _content;

	private KSprite _art;
	private KSprite _heart, _swords;
	private KSprite _costBack;
	private KText _health, _attack, _cost;
	private KSprite _level;
	/// <summary>
	/// Icon sprites whose GameObject names equal Ability.ToString(); name matching is how icons are
	/// found. List order is stack order: index i sits at y = -23 + 40 * i.
	/// </summary>
	private List<KSprite> _abilities;

	private TapGesture _tap;
	private SimplePanGesture _pan;

	public bool Available;
	/// <summary>
	/// OnTap receives zero vectors. OnDrag receives each frame's delta and the screen position.
	/// OnDrop and OnDragFailed receive the accumulated pan.
	/// </summary>
	public CardInputHandler OnTap, OnDrag, OnDrop, OnDragFailed;

	/// <summary>
	/// Static, so it is shared by every CardView. It lets a burst of buffs play the heal sound only
	/// once until a buff fade completes.
	/// </summary>
	private static bool _buffing = false;

	public KSprite Shield;
	private KSprite _stealth;

	/// <summary>
	/// True while the back shows the "Taunt" art. DeactivateTaunt and FixZoneView clear it.
	/// </summary>
	public bool IsActiveTaunt;

	private tk2dSprite _freeze;
	/// <summary>
	/// A non-null _freezeTarget is what marks the card as frozen.
	/// </summary>
	private ActionTk2dBaseSpriteTarget _freezeTarget;

	/// <summary>
	/// Colors by range: below Card.MaxHP is red; above InbornHP is green, with a buff effect only
	/// when the value rises; anything else is black. Example: MaxHP 5, InbornHP 4, going from 3 to
	/// 5 gives green and a BuffEffect.
	/// </summary>
	public int HP {
		get { return _hp; }
		set {
			// Load reads HP before the labels exist, so this branch only stores the value. The
			// real value is assigned at the end of Load through the full path.
			if (_health == null) {
				_hp = value;
				return;
			}

			// The damage check comes first, so a value under MaxHP is red even if it is above
			// InbornHP.
			if (value < Card.MaxHP)
				_health.Color = Palette.Red;
			else if (value > Card.InbornHP) {
				_health.Color = Palette.PlagueGreen;
				if (value > _hp)
					BuffEffect(_health, value);
			} else
				_health.Color = Palette.AlmostBlack;

			_hp = value;
			_health.Text = _hp.ToString();
			// Keeps the label's right edge at x = 60 by moving its centre left by half its width.
			// The heart goes 13 units left of the label's left edge. Example: width 20 puts the
			// centre at 50 and the heart at 50 - 10 - 13 = 27.
			_health.transform.localPosition = new Vector3(60 - _health.Size.x * 0.5f, -60, -0.19f);
			_heart.transform.localPosition = _health.transform.localPosition + new Vector3(-_health.Size.x * 0.5f - 13, 3, 0.01f);
		}
	}

	public int ATK {
		get { return _atk; }
		set {
			if (_attack == null) {
				_atk = value;
				return;
			}
			
			// ATK is compared only with InbornATK: green above it, red below, black when equal.
			if (value > Card.InbornATK) {
				_attack.Color = Palette.PlagueGreen;
				if (value > _atk)
					BuffEffect(_attack, value);
			} else if (value < Card.InbornATK)
				_attack.Color = Palette.Red;
			else
				_attack.Color = Palette.AlmostBlack;

			_atk = value;
			_attack.Text = _atk.ToString();
			// Keeps the left edge at x = -33; the centre is moved right by half the width.
			_attack.transform.localPosition = new Vector3(-33f + _attack.Size.x * 0.5f, -60, -0.19f);
		}
	}

	/// <summary>
	/// Bubbles the label and lays a copy showing the new value over it. The copy takes the label's
	/// font, size and color so it matches, and is destroyed once FadeOnCam finishes.
	/// </summary>
	private void BuffEffect (KText label, int newValue) {
		Animations.Bubble(label);
		
		KText eff = new GameObject("Eff").AddComponent<KText>();
		eff.transform.parent = label.transform;
		eff.transform.localPosition = new Vector3(0, 0, -0.1f);
		eff.Text = newValue.ToString();
		eff.FontSize = label.FontSize;
		eff.Color = label.Color;
		eff.FontPath = label.FontPath;
		eff.Load();
		
		Animations.FadeOnCam(eff, () => {
			_buffing = false;
			GameObject.Destroy(eff.gameObject);
		});
		
		// Plays the sound only if no other buff fade is currently flagged.
		if (!_buffing) {
			_buffing = true;
			SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/heal");
		}
	}

	/// <summary>
	/// Writes through to Card.Level and swaps the badge to the "Level" + n sprite. The faction
	/// overload never creates the badge, hence the null check.
	/// </summary>
	public int Level {
		get { return Card.Level; }
		set {
			Card.Level = value;
			if (_level != null)
				_level.SpriteName = "Level" + Card.Level;
		}
	}

	/// <summary>
	/// Builds a faction back or placeholder card. It leaves Card, _content, _abilities and the stat
	/// labels unset, so members that touch those depend on the other overload. With showIcons it
	/// shows gray sword and heart icons; otherwise it shows the "BuyCard" plus sprite.
	/// </summary>
	public void Load (Faction faction, bool showIcons) {
		_back = gameObject.AddComponent<KSprite>();
		_back.Load("Atlases/Cards/Cards", "CardBack");
		
		_art = new GameObject("Art").AddComponent<KSprite>();
		_art.Layer = this.Layer;
		_art.transform.parent = this.transform;
		_art.transform.localPosition = new Vector3(0, 27, -0.05f);
		_art.Load("Atlases/Cards/Cards", faction.KeyName + "Back");
		
		if (showIcons) {
			_swords = new GameObject("Swords").AddComponent<KSprite>();
			_swords.Layer = this.Layer;
			_swords.transform.parent = this.transform;
			_swords.transform.localPosition = new Vector3(-46, -57, -0.1f);
			_swords.Color = Palette.ButtonsGray;
			_swords.Load("Atlases/Cards/Cards", "CardATK");
			
			_heart = new GameObject("Heart").AddComponent<KSprite>();
			_heart.Layer = this.Layer;
			_heart.transform.parent = this.transform;
			_heart.transform.localPosition = new Vector3(46, -57, -0.1f);
			_heart.Color = Palette.ButtonsGray;
			_heart.Load("Atlases/Cards/Cards", "CardHP");
		} else {
			KSprite plus = new GameObject("Plus").AddComponent<KSprite>();
			plus.transform.parent = this.transform;
			plus.transform.localPosition = new Vector3(0, -70, -0.05f);
			plus.Load("Atlases/Cards/Cards", "BuyCard");
		}
		
		gameObject.AddComponent<BoxCollider2D>();
		
		_tap = gameObject.AddComponent<TapGesture>();
		// Fires OnTap only when the tap reaches Ended. The field is read at event time, so the
		// handler may be assigned after Load.
		_tap.StateChanged += (sender, e) => {
			if (_tap.State == Gesture.GestureState.Ended)
				if (OnTap != null)
					OnTap(this, Vector3.zero, Vector2.zero);
		};
		
		base.Load();
	}

	/// <summary>
	/// Builds a full card face. When battle is false it also adds the price tag. The back's sprite
	/// reflects whether the card is available.
	/// </summary>
	public void Load (bool battle, bool available, Card card) {
		Card = card;
		Available = available;

		String key = card.Data.Type.ToString();

		// VISUAL _________________________________
		
		_back = gameObject.AddComponent<KSprite>();

		// Every face child hangs under this object, which sits under the card's own transform with
		// an identity transform. That lets Hide disable the whole face with one call while child
		// positions stay in card space.
		_content = new GameObject("Content");
		_content.transform.parent = _back.transform;
		_content.transform.localPosition = new Vector3(0f, 0f, 0f);
		_content.transform.localRotation = new Quaternion();
		_content.transform.localScale = new Vector3(1, 1, 1);

		_art = new GameObject("Art").AddComponent<KSprite>();
		_art.Layer = this.Layer;
		_art.transform.parent = _content.transform;
		_art.transform.localPosition = new Vector3(0, 27, -0.05f);
		_art.Load("Atlases/Cards/Cards", key);

		_swords = new GameObject("Swords").AddComponent<KSprite>();
		_swords.Layer = this.Layer;
		_swords.transform.parent = _content.transform;
		_swords.transform.localPosition = new Vector3(-46, -57, -0.18f);
		_swords.Color = Palette.AttackIcon;
		_swords.Load("Atlases/Cards/Cards", "CardATK");
		
		_health = new GameObject("HP").AddComponent<KText>();
		_health.Layer = this.Layer;
		_health.transform.parent = _content.transform;
		_health.FontPath = "Fonts/Rodchenko";
		_health.FontSize = 26;
		_health.Color = Palette.AlmostBlack;
		// HP is still only the stored value at this point. The real values are assigned at the
		// end, once _heart exists, because the HP setter positions _heart.
		_health.Text = HP.ToString();
		_health.Load();

		_heart = new GameObject("Heart").AddComponent<KSprite>();
		_heart.Layer = this.Layer;
		_heart.transform.parent = _content.transform;
		_heart.Color = Palette.HealthIcon;
		_heart.Load("Atlases/Cards/Cards", "CardHP");
		
		_attack = new GameObject("ATK").AddComponent<KText>();
		_attack.Layer = this.Layer;
		_attack.transform.parent = _content.transform;
		_attack.FontPath = "Fonts/Rodchenko";
		_attack.FontSize = 26;
		_attack.Color = Palette.AlmostBlack;
		_attack.Text = ATK.ToString();
		_attack.Load();

		_level = new GameObject("Level").AddComponent<KSprite>();
		_level.transform.parent = _content.transform;
		_level.transform.localScale = new Vector3(1, 1, 1);
		_level.transform.localPosition = new Vector3(65, -40, -0.18f);
		_level.Load("Atlases/Cards/Cards", "Level" + Card.Level);

		_abilities = new List<KSprite>();
		
		// Initial icons are added without the fade-in.
		for (int i = 0; i < card.Abilities.Count; i++)
			TryAddAbilityIcon(card.Abilities[i], false);

		// The red back marks a card that is not available.
		_back.Load("Atlases/Cards/Cards", available ? "CardBack" : "CardBackRed");
		gameObject.AddComponent<BoxCollider2D>();

		if (!battle)
			LoadCost();

		_tap = gameObject.AddComponent<TapGesture>();

		_tap.StateChanged += (sender, e) => {
			if (_tap.State == Gesture.GestureState.Ended)
				if (OnTap != null)
					OnTap(this, Vector3.zero, Vector2.zero);
		};

		// PAN GESTURE
		_pan = gameObject.AddComponent<SimplePanGesture> ();
		// The pan's threshold is checked on the Y axis only.
		_pan.ThresholdAxis = SimplePanGesture.Axis.OnlyY;

		_pan.StateChanged += (sender, e) => {
			switch (_pan.State) {
			case Gesture.GestureState.Changed:
				_panProgress += _pan.LocalDeltaPosition;
				if (OnDrag != null)
					OnDrag(this, _pan.LocalDeltaPosition, _pan.ScreenPosition);

				break;

			// Cancelled is reported as a drop, the same as Ended.
			case Gesture.GestureState.Ended:
			case Gesture.GestureState.Cancelled:
				if (OnDrop != null)
					OnDrop(this, _panProgress, _pan.ScreenPosition);
				_panProgress = Vector3.zero;

				break;

			case Gesture.GestureState.Failed:
				if (OnDragFailed != null)
					OnDragFailed(this, _panProgress, _pan.ScreenPosition);
				_panProgress = Vector3.zero;

				break;

			// Any other state clears the progress without calling a handler.
			default:
				_panProgress = Vector3.zero;

				break;
			}
		};
		
		// ATRIBUTES
		ATK = Card.ATK;
		// These go through the setters now that the labels exist, so colors and layout are applied
		// from the card's current values.
		HP = Card.HP;

		base.Load();
	}

	/// <summary>
	/// Also pushes the new layer to the GameObject through RuntimeTools.SetLayer.
	/// </summary>
	public override int Layer {
		get {
			return base.Layer;
		}
		set {
			base.Layer = value;
			RuntimeTools.SetLayer(this.gameObject, value, true);
		}
	}

	/// <summary>
	/// Only None, DoubleTurn, Shot, Haste, Stealth, Shield and Taunt get icons; any other ability
	/// returns false, as does one already shown. A new icon goes on top of the stack: when the
	/// count after adding is 3, it lands at y = -23 + 80 = 57. With animate, it fades in from
	/// transparent over 0.3 s.
	/// </summary>
	public bool TryAddAbilityIcon (Ability ability, bool animate = true) {
		if (ability != Ability.None && ability != Ability.DoubleTurn && ability != Ability.Shot && ability != Ability.Haste && ability != Ability.Stealth && ability != Ability.Shield && ability != Ability.Taunt)
			return false;
		
		for (int i = 0; i < _abilities.Count; i++)
			if (_abilities[i].name == ability.ToString())
				return false;
		
		KSprite effect = new GameObject(ability.ToString()).AddComponent<KSprite>();
		effect.transform.parent = _content.transform;
		effect.Load("Atlases/Cards/Cards", ability.ToString() + "Icon");
		_abilities.Add(effect);
		
		effect.transform.localPosition = new Vector3(-57, -23 + 40 * (_abilities.Count - 1), -0.18f);
		effect.ActionsLocalMode = true;

		if (animate) {
			effect.Color = Palette.WhiteTransparent;
			effect.RunAction(new ActionColorTo(Color.white, 0.3f));
		}
		
		return true;
	}

	/// <summary>
	/// Names are unique because TryAddAbilityIcon rejects duplicates, so at most one icon matches.
	/// </summary>
	public void TryRemoveAbilityIcon (Ability ability) {
		for (int i = 0; i < _abilities.Count; i++)
			if (_abilities[i].name == ability.ToString())
				RemoveAbilityIcon(i);
	}

	/// <summary>
	/// Removes the icon from the list at once so later indices stay right, then fades it out over
	/// 0.3 s and destroys it. Icons above it slide down 40 units to close the gap.
	/// </summary>
	private void RemoveAbilityIcon (int idx) {
		KSprite icon = _abilities[idx];
		_abilities.RemoveAt(idx);
		
		icon.RunAction(new ActionSequence(new ActionColorTo(Palette.WhiteTransparent, 0.3f), new ActionCallFunc((target) => {
			GameObject.Destroy(icon.gameObject);
		})));
		
		for (int i = idx; i < _abilities.Count; i++)
			_abilities[i].RunAction(new ActionPositionBy(0, -40, 0, 0.3f));
	}

	/// <summary>
	/// Works in two passes. The first removes icons whose name is missing from Card.Abilities,
	/// without advancing i after a removal because the list shifted. The second adds missing
	/// abilities with animation, and TryAddAbilityIcon drops those without icons. Example: icons
	/// [Shield, Taunt] with abilities [Taunt, Haste] removes Shield, slides Taunt to slot 0 and
	/// adds Haste at slot 1.
	/// </summary>
	public void UpdateAbilityIcons () {
		int i = 0;
		
		while (i < _abilities.Count) {
			bool found = false;

			for (int j = 0; j < Card.Abilities.Count; j++)
				if (_abilities[i].name == Card.Abilities[j].ToString()) {
					found = true;
					break;
				}
			
			if (!found)
				RemoveAbilityIcon(i);
			else
				i++;
		}
		
		for (int i2 = 0; i2 < Card.Abilities.Count; i2++) {
			bool found = false;
			
			for (int j = 0; j < _abilities.Count; j++)
				if (_abilities[j].name == Card.Abilities[i2].ToString()) {
					found = true;
					break;
				}

			if (!found)
				TryAddAbilityIcon(Card.Abilities[i2]);
		}
	}

	/// <summary>
	/// Builds a top-left price tag that reads as "&lt;cost&gt;X", for example "3X". The backing box
	/// is a "Pixel" sprite scaled to 55 by 34. It is green with black text when Available, and red
	/// with white text otherwise.
	/// </summary>
	void LoadCost () {
		_costBack = new GameObject("CostBack").AddComponent<KSprite>();
		_costBack.Layer = this.Layer;
		_costBack.transform.parent = _content.transform;
		_costBack.Load("Atlases/Cards/Cards", "Pixel");
		_costBack.transform.localScale = new Vector3(55, 34, 1);
		_costBack.transform.localPosition = new Vector3(-69, 99, -0.18f);
		
		_cost = new GameObject("Cost").AddComponent<KText>();
		_cost.Layer = this.Layer;
		_cost.transform.parent = _costBack.transform;
		// The inverse scale cancels the parent's 55 by 34 stretch so the text keeps normal size.
		// Its local offset is in the parent's scaled units: 0.5 * 55 = 27.5 units right and -0.55
		// * 34 = -18.7 units down.
		_cost.transform.localScale = new Vector3(1f / 55f, 1f / 34f, 1);
		_cost.transform.localPosition = new Vector3(0.5f, -0.55f, -0.01f);
		_cost.FontPath = "Fonts/Rodchenko";
		_cost.FontSize = 26;
		_cost.Text = string.Format("{0}X", Card.Data.Cost);

		if (Available) {
			_cost.Color = Palette.AlmostBlack;
			_costBack.Color = Palette.MoneyGreen;
		} else {
			_cost.Color = Color.white;
			_costBack.Color = Palette.Red;
		}

		_cost.Load();
	}
	
	/// <summary>
	/// If the tag does not exist yet, it is created fully transparent so it fades in from zero over
	/// 0.2 s. Hiding a tag that was never created does nothing.
	/// </summary>
	public void SetCostVisible (bool value) {
		if (value) {
			if (_cost == null) { // cost wasn't loaded yet.
				LoadCost();
				Color color = _cost.Color;
				color.a = 0;
				_cost.Color = color;

				color = _costBack.Color;
				color.a = 0;
				_costBack.Color = color;
			}

			_cost.RunAction(new ActionOpacityTo(1, 0.2f));
			_costBack.RunAction(new ActionOpacityTo(1, 0.2f));
		} else {
			if (_cost == null)
				return;
			
			_cost.RunAction(new ActionOpacityTo(0, 0.2f));
			_costBack.RunAction(new ActionOpacityTo(0, 0.2f));
		}
	}

	/// <summary>
	/// Fades every icon to full or zero opacity over 0.2 s.
	/// </summary>
	public void SetAbilitiesVisible (bool value) {
		for (int i = 0; i < _abilities.Count; i++)
			_abilities[i].RunAction(new ActionOpacityTo(value ? 1 : 0, 0.2f));
	}

	/// <summary>
	/// Resets the art and icon tints to white and the labels to black. It then creates the price
	/// tag and applies the availability colors to it. It relies on the full-face Load for _health
	/// and _attack.
	/// </summary>
	public void Unlock () {
		_art.Color = Color.white;
		_swords.Color = Color.white;
		_heart.Color = Color.white;
		
		_health.Color = Palette.AlmostBlack;
		_attack.Color = Palette.AlmostBlack;
		
		LoadCost();
		SetAvailability(Available);
	}
	
	/// <summary>
	/// A locked or available card gets the normal back and, if the tag exists, a green tag.
	/// Otherwise the card gets the red back and a red tag.
	/// </summary>
	public void SetAvailability (bool available) {
		Available = available;
		
		if (Card.Data.Locked || available) {
			_back.SpriteName = "CardBack";
			if (_costBack != null) {
				_costBack.Color = Palette.MoneyGreen;
				_cost.Color = Color.black;
			}
		} else {
			_back.SpriteName = "CardBackRed";
			if (_costBack != null) {
				_costBack.Color = Palette.Red;
				_cost.Color = Color.white;
			}
		}
	}

	/// <summary>
	/// Available requires both flags, but the tag color follows power alone. Example: value false
	/// with power true leaves Available false and the tag green. This needs the price tag to exist.
	/// </summary>
	public void SetAbleToPlay (bool value, bool power) {
		Available = value && power;
		
		if (power) {
			_cost.RunAction(new ActionDyeHard(Palette.AlmostBlack, 0.3f));
			_costBack.RunAction(new ActionDyeHard(Palette.MoneyGreen, 0.3f));
		} else {
			_cost.RunAction(new ActionDyeHard(Color.white, 0.3f));
			_costBack.RunAction(new ActionDyeHard(Palette.Red, 0.3f));
		}
	}

	/// <summary>
	/// Melee attack. The card moves 5 units nearer the camera and dashes over 0.17 s to a point 100
	/// units short of the target on its own side. It then flashes a hit sprite and knocks the
	/// target 25 units away with a random tilt, and calls action at the peak of the knock. Example:
	/// card at y = -200, target at y = 100 gives a dash point at y = 0 and pushes the target
	/// upward.
	/// </summary>
	public void Hit (KGUI target, Func<Card.HitResult> action, Action callback = null) {
		bool callbackInvoked = false;
		transform.Translate (0, 0, -5);

		Vector3 cardPos = transform.position;
		Vector3 originPos = target.transform.position + new Vector3 (0, (cardPos.y > target.transform.position.y ? 1 : -1) * 100, cardPos.z);

		this.PlaySFX(SFX.Attack);

		RunAction (new ActionSequence (new ActionEaseExponentialIn (new ActionPositionTo(originPos, 0.17f)), new ActionCallFunc (arg => {
			// Hits of 6 or more attack shake the main camera.
			if (ATK >= 6)
				Help.Shake(Camera.main);

			KSprite hit = new GameObject("Hit").AddComponent<KSprite>();
			hit.transform.position = target.transform.position + new Vector3(0, 0, -1);
			hit.Color = Palette.WhiteTransparent;
			hit.Load("Atlases/Cards/Cards", "Hit");
			
			hit.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionColorTo(Color.white, 0.2f)), new ActionSequence(new ActionEaseExponentialIn(new ActionColorTo(Palette.WhiteTransparent, 0.3f)), new ActionDelay(0.5f), new ActionCallFunc(d => {
				GameObject.Destroy(hit.gameObject);
			}))));

			Vector3 deltaRot = new Vector3 (0, 0, Help.Random.Next (-20, 20));

			target.RunAction (new ActionSequence (new ActionEaseExponentialOut (new ActionUnion (new ActionPositionBy (0, (cardPos.y > target.transform.position.y ? -1 : 1) * 25, 0, 0.1f), new ActionRotateBy (deltaRot, 0.1f))), new ActionCallFunc (d => {
				Card.HitResult result = action();

				// Without ChangeArg, the target springs back 25 units and its rotation returns to
				// zero. With it, the target is left where the action put it.
				if ((result & Card.HitResult.ChangeArg) != Card.HitResult.ChangeArg)
					target.RunAction(new ActionEaseExponentialIn(new ActionUnion(new ActionPositionBy(0, (cardPos.y > target.transform.position.y ? 1 : -1) * 25, 0, 0.1f), new ActionRotateTo(new Vector3(0, 0, 0), 0.1f))));
				
				// Without ChangeSource, the card returns to its start, drops back 5 units in z and
				// then calls back. With it, the callback runs at once and the card stays put.
				if ((result & Card.HitResult.ChangeSource) != Card.HitResult.ChangeSource) {
					RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionPositionTo(cardPos, 0.25f)), new ActionCallFunc(fu => {
						transform.Translate(0, 0, 5);
						if (callback != null && !callbackInvoked)
							callback();
					})));
				} else if (callback != null && !callbackInvoked)
					callback();

			})));
		})));
	}

	/// <summary>
	/// Ranged attack. A projectile starts just behind the card, turned toward the target, and a
	/// muzzle animation is parented to the card. After delay, the muzzle plays and is destroyed 0.4
	/// s later, and the projectile fades in and flies to the target in 0.05 s. On impact the target
	/// is knocked back and action runs. The callback runs at most once: immediately if ChangeArg is
	/// set, otherwise 0.4 s later when the projectile is destroyed.
	/// </summary>
	public void Shot (KGUI target, int damage, Func<Card.HitResult> action, float delay = 0, Action callback = null) {
		Vector3 source = transform.position;

		KSprite projectile = new GameObject("Tracer").AddComponent<KSprite>();
		projectile.transform.position = source + new Vector3(0, 0, 1);
		projectile.Load("Atlases/Cards/Cards", "Shot");
		projectile.Color = Palette.WhiteTransparent;
		projectile.transform.localScale = new Vector3(.7f, .7f, .7f);
		// AngleForLine's result is converted from radians to degrees for the Z rotation.
		projectile.transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * MathEx.AngleForLine(source, target.transform.position));

		tk2dSpriteAnimator explosion = projectile.gameObject.AddComponent<tk2dSpriteAnimator>();
		
		explosion.Library = AnimLib.CardEffects;

		tk2dSpriteAnimator shot = new GameObject("Shot").AddComponent<tk2dSprite>().gameObject.AddComponent<tk2dSpriteAnimator>();
		shot.Library = AnimLib.CardEffects;
		shot.transform.parent = this.transform;
		shot.transform.localPosition = new Vector3(0, 0, -3);
		shot.transform.rotation = projectile.transform.rotation;

		projectile.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(fu => {
			shot.Play("Shot");
			GameObject.Destroy(shot.gameObject, 0.4f);
			
			this.PlaySFX(SFX.Attack);
		}), new ActionUnion(new ActionEaseExponentialOut(new ActionColorTo(Color.white, 0.01f)), new ActionPositionTo(target.transform.position + new Vector3(0, 0, -1), 0.05f)), new ActionCallFunc(arg => {
			// Damage of 6 or more shakes the main camera.
			if (damage >= 6)
				Help.Shake(Camera.main);

			// Picks one of the two explosion clips at random, about evenly.
			if (Help.Random.NextDouble() > 0.5)
				explosion.Play("Explosion");
			else 
				explosion.Play("Explosion2");

			Vector3 deltaRot = new Vector3 (0, 0, Help.Random.Next (-20, 20));

			target.RunAction (new ActionSequence (new ActionEaseExponentialOut (new ActionUnion (new ActionPositionBy (0, (source.y > target.transform.position.y ? -1 : 1) * 25, 0, 0.1f), new ActionRotateBy (deltaRot, 0.1f))), new ActionCallFunc (d => {
				Card.HitResult result = action();
				
				if ((result & Card.HitResult.ChangeArg) != Card.HitResult.ChangeArg) {
					target.RunAction(new ActionEaseExponentialIn(new ActionUnion(new ActionPositionBy(0, (source.y > target.transform.position.y ? 1 : -1) * 25, 0, 0.1f), new ActionRotateTo(new Vector3(0, 0, 0), 0.1f))));
				} else if (callback != null) {
					callback();
					// Clearing the captured callback makes the final step skip it.
					callback = null;
				}
			})));
		}), new ActionDelay(0.4f), new ActionCallFunc(arg => {
			if (callback != null) {
				callback();
				callback = null;
			}
			
			GameObject.Destroy (projectile.gameObject);
		})));		
	}

	/// <summary>
	/// The size always comes from the back sprite; setting it only logs an error.
	/// </summary>
	public override Vector2 Size {
		get {
			return _back.Size;
		}
		set {
			Debug.LogError("You can't set the card Size!");
		}
	}

	public void PlayPuff () {
		Instantiate<GameObject>(Resources.Load<GameObject>("Particles/Puff")).transform.position = transform.position + new Vector3(0, 0, -1);
	}

	/// <summary>
	/// The puff always plays; the death sound only when enemy is non-null.
	/// </summary>
	public void Destroy (Army enemy) {
		PlayPuff ();

		if (enemy != null)
			this.PlaySFX(SFX.Death);

		GameObject.Destroy(gameObject);
	}
	
	public bool IsFlipped {
		get { return _mask != null && _mask.gameObject.activeInHierarchy; }
	}

	/// <summary>
	/// Turns the card face down. The mask is created once and reused afterwards; the cost tag and
	/// icons fade out.
	/// </summary>
	public void Hide () {
		if (_mask == null) {
			_mask = new GameObject("Mask").AddComponent<KSprite>();
			_mask.Layer = this.Layer;
			_mask.transform.parent = transform;
			_mask.transform.localPosition = new Vector3(0, 0, -0.4f);
			_mask.transform.localScale = new Vector3(1, 1, 1);
			_mask.transform.localRotation = new Quaternion();
			_mask.Load("Atlases/Cards/Cards", "Back");
		} else
			_mask.gameObject.SetActive(true);

		// _back lives on the card's own GameObject, which also holds the mask. Deactivating it
		// would hide the mask too, so only the renderer is switched off.
		_back.GetComponent<MeshRenderer>().enabled = false;
		
		_content.SetActive(false);
		SetCostVisible(false);
		SetAbilitiesVisible(false);
	}
	
	/// <summary>
	/// Undoes Hide's mask, renderer, face and icon changes.
	/// </summary>
	public void Reveal (bool showCost = true) {
		if (_mask != null)
			_mask.gameObject.SetActive(false);
		
		_back.GetComponent<MeshRenderer>().enabled = true;

		_content.SetActive(true);
		
		SetAbilitiesVisible(true);
	}

	/// <summary>
	/// When the face state does not match the owner (a player card face down, or an enemy card face
	/// up), the card flips vertically, swaps its face at the turn and ends at scale 0.85. Otherwise
	/// it just scales to 0.85 over 0.2 s. Either way, an active taunt back is cleared.
	/// </summary>
	public void FixZoneView (bool isPlayer) {
		if (isPlayer == IsFlipped) {
			Animations.VerticalFlip(this, 0f, () => {
				if (isPlayer)
					Reveal(true);
				else
					Hide();
					
			}, null, 0.85f);
		} else
			RunAction(new ActionScaleTo(0.85f, 0.2f, Axes.All));
		
		if (IsActiveTaunt) {
			IsActiveTaunt = false;
			_back.SpriteName = "CardBack";
		}
	}

	public void ReflectionEffect () {
		StartCoroutine(ReflectionEffectCoroutine());
	}

	/// <summary>
	/// Loads the prefab asynchronously and waits for it before parenting the instance to the card.
	/// </summary>
	IEnumerator ReflectionEffectCoroutine () {
		ResourceRequest req = Resources.LoadAsync<GameObject>("Prefabs/CardReflect");
		yield return req;
		
		GameObject eff = Instantiate(req.asset) as GameObject;
		eff.transform.parent = transform;
		eff.transform.localPosition = new Vector3(0f, 9f, -0.11f);
		eff.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Does nothing if a shield is already shown. The Shield icon is removed while the overlay
	/// stands in for it. The overlay grows elastically from 0.1 scale while fading in over 0.5 s.
	/// </summary>
	public void ActivateShield () {
		if (Shield != null)
			return;
		
		TryRemoveAbilityIcon(Ability.Shield);
		
		Shield = new GameObject("Shield").AddComponent<KSprite>();
		Shield.transform.parent = _content.transform;
		Shield.transform.localPosition = new Vector3(0, -6, -0.14f);
		Shield.Color = Palette.WhiteTransparent;
		Shield.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		Shield.Load("Atlases/Cards/Cards", "Shield");
		
		Shield.RunAction(new ActionEaseElasticOut(new ActionUnion(new ActionScaleTo(1, 0.5f, Axes.All), new ActionColorTo(Color.white, 0.5f)), Mathf.PI * 0.25f));
		SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/card_shield");
	}

	/// <summary>
	/// Returns false when no shield is shown. Otherwise the shield blinks between transparent and
	/// white for 1 s, then its object is destroyed.
	/// </summary>
	public bool DeactivateShield () {
		if (Shield == null)
			return false;

		Color cam = Palette.WhiteTransparent;

		Shield.RunAction(new ActionEaseExponentialOut(new ActionSequence(
			new ActionColorTo(cam, 0.2f), // ligths blinking FX
			new ActionColorTo(Color.white, 0.2f),
			new ActionColorTo(cam, 0.2f),
			new ActionColorTo(Color.white, 0.2f),
			new ActionColorTo(cam, 0.2f),

			new ActionCallFunc((arg) => {
				GameObject.Destroy(Shield.gameObject);
			})
		)));

		SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/card_shield_disappear");
		return true;
	}

	/// <summary>
	/// Does nothing if stealth is already shown. The Stealth icon gives way to the overlay, which
	/// fades in over 0.5 s.
	/// </summary>
	public void ActivateStealth () {
		if (_stealth != null)
			return;
		
		TryRemoveAbilityIcon(Ability.Stealth);
		
		_stealth = new GameObject("Stealth").AddComponent<KSprite>();
		_stealth.transform.parent = _content.transform;
		_stealth.transform.localPosition = new Vector3(.0f, 10f, -.13f);
		_stealth.transform.localScale = new Vector3(1, 1, 1);
		_stealth.Color = Palette.WhiteTransparent;
		_stealth.Load("Atlases/Cards/Cards", "Stealth");

		_stealth.RunAction(new ActionEaseExponentialOut(new ActionColorTo(Color.white, .5f)));
		SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/card_camo");
	}

	/// <summary>
	/// Returns false when no overlay exists. Otherwise the overlay fades out while scaling to 1.3
	/// over 1 s, then is destroyed.
	/// </summary>
	public bool DeactivateStealth () {
		if (_stealth == null)
			return false;
		
		_stealth.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionUnion(new ActionColorTo(Palette.WhiteTransparent, 1f), new ActionScaleTo(1.3f, 1f, Axes.All))), new ActionCallFunc(arg => {
			GameObject.Destroy(_stealth.gameObject);
		})));

		return true;
	}

	/// <summary>
	/// A card with Stealth keeps the Taunt icon instead of the taunt back. Otherwise the icon goes,
	/// and the back shrinks to 0.7, swaps to "Taunt" and bounces back to full size.
	/// </summary>
	public void ActivateTaunt () {
		if (IsActiveTaunt)
			return;

		if (Card.Have(Ability.Stealth)) {
			TryAddAbilityIcon(Ability.Taunt, true);
			return;
		}
		
		TryRemoveAbilityIcon(Ability.Taunt);

		IsActiveTaunt = true;
		_back.RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionScaleTo(0.7f, 0.3f, Axes.All)), new ActionCallFunc((arg) => {
			_back.SpriteName = "Taunt";
		}), new ActionEaseBounceOut(new ActionScaleTo(1, 0.2f, Axes.All))));

		SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/card_ability");
	}

	/// <summary>
	/// Brings back the Taunt icon and runs the same shrink-swap-bounce to return to "CardBack".
	/// </summary>
	public void DeactivateTaunt () {
		if (!IsActiveTaunt)
			return;

		TryAddAbilityIcon(Ability.Taunt, true);

		IsActiveTaunt = false;
		_back.RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionScaleTo(0.7f, 0.3f, Axes.All)), new ActionCallFunc((arg) => {
			_back.SpriteName = "CardBack";
		}), new ActionEaseBounceOut(new ActionScaleTo(1, 0.2f, Axes.All))));
	}

	/// <summary>
	/// Instantiates the "Particles/Freeze" prefab under the face and fades its sprite to white over
	/// 0.7 s through an action target.
	/// </summary>
	public void ActivateFreeze () {
		if (_freezeTarget != null) // already freezed.
			return;

		_freeze = GameObject.Instantiate(Resources.Load<GameObject>("Particles/Freeze")).GetComponent<tk2dSprite>();
		_freeze.transform.parent = _content.transform;
		_freeze.transform.localPosition = new Vector3(0, 13, -0.17f);

		_freezeTarget = new ActionTk2dBaseSpriteTarget(_freeze, false, true);
		_freezeTarget.RunAction(new ActionEaseExponentialOut(new ActionColorTo(Color.white, 0.7f)));
	}

	public void DeactivateFreeze () {
		if (_freezeTarget == null) // is not freezed
			return; 

		// _freezeTarget is cleared only after the 0.7 s fade, which is what lets ActivateFreeze
		// run again.
		_freezeTarget.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionColorTo(Palette.WhiteTransparent, 0.7f)), new ActionCallFunc(fu => {
			GameObject.Destroy(_freeze);
			_freezeTarget = null;
		})));
	}

	public enum SFX {
		Play,
		Attack,
		Death
	}

	/// <summary>
	/// Maps the type to a suffix and first looks for a clip named "Audio/Cards/" + card type +
	/// suffix. If there is none, it plays "Audio/Cards/default" + suffix. Example: Attack on a card
	/// of type X tries "Audio/Cards/X_attack".
	/// </summary>
	public void PlaySFX (SFX type) {
		string key = String.Empty;
		switch (type) {
		case SFX.Play:
			key = "_appear";
			break;
		case SFX.Attack:
			key = "_attack";
			break;
		case SFX.Death:
			key = "_dying";
			break;
		}
		
		// TRY PLAY ADDITIONAL EFFECT
		String name = this.Card.Data.Type.ToString() + key;
		
		AudioClip clip = SoundManager.Instance.GetClip("Audio/Cards/" + name);
		
		if (clip != null)
			SoundManager.Instance.PlaySfx(clip);
		else
			SoundManager.Instance.PlaySfx("Audio/Cards/default" + key); // else play default effect
	}

	/// <summary>
	/// The freeze target is a plain object created with new, not a component, so its running
	/// actions are stopped here when the card is destroyed.
	/// </summary>
	protected override void OnDestroy () {
		base.OnDestroy();

		if (_freezeTarget != null)
			_freezeTarget.StopAllActions();
	}
}
