/*
 * Draws one faction as a square audience card whose color, badges and counters come from the
 * faction's trouble, reputation and jail state. Load(Faction) builds the card. On the turn Jailed
 * is 0 it also fades out and removes the jail overlay and lowers Jailed to -1. ShowReputation and
 * HideReputation flip the card between its normal face and a row of reputation marks, which is
 * built on first use and then reused; _repMode makes repeated calls do nothing. The Color override
 * passes its alpha to the child visuals, so a fade covers the card's parts.
 */
using System;

using UnityEngine;

using Alpha;

using TouchScript.Gestures;

public class FactionButton : KIconButton
{

	/// <summary>
	/// Card width and height; AudienceFactions also uses it for spacing.
	/// </summary>
	public const int SIZE = 200;

	Triangle _triangle;
	
	KText _disorder;
	KSprite _overlayIcon;
	RectMesh _camouflage;

	/// <summary>
	/// Set only when the jail overlay is created; OnInactivePress shakes the overlay only then.
	/// </summary>
	bool _overlayReady;

	bool _isWar;

	public KSprite Status;
	public Faction Faction;
	public bool ColorAffectOnIcon;

	KSprite _smallIcon;
	GameObject _repRoot;
	/// <summary>
	/// True from ShowReputation until HideReputation, including while a flip is pending.
	/// </summary>
	bool _repMode;

	/// <summary>
	/// When false, the drop-down badges, the threat sound and the attempt tutorial step are
	/// skipped.
	/// </summary>
	public bool StatusAnimations = true;

	/// <summary>
	/// Always throws, because the card needs a Faction.
	/// </summary>
	public override void Load()
	{
		throw new NotSupportedException("Loading FractionButton without parameters doesn't supported!");
	}

	public void Load(Faction faction)
	{
		Faction = faction;

		if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.War)
		{
			_isWar = true;
			NormalColor = Palette.Millitary;

			CreateStatusIcon("WarIcon");

			_camouflage = new GameObject("Camouflage").AddComponent<RectMesh>();
			_camouflage.transform.parent = transform;
			_camouflage.transform.localPosition = new Vector3(0f, 0f, -0.05f);
            _camouflage.Build(Instantiate(Resources.Load<Material>("Materials/Camouflage")), 
                new Vector3(SIZE, SIZE), null);

			// The badge drops in only on the turn the war started; on later turns it is simply
			// shown.
			if(StatusAnimations)
				if(faction.ActiveTrouble.StartedTurn == GameSession.Current.Turns)
					Animations.DropDown(Status);
		}
		else if(Faction.Reputation > 10)
		{
			// Reputation above 10 is green, 3 or below red, and anything between teal; SetInactive
			// greys only teal and war cards.
			NormalColor = Palette.MoneyGreen;
		}
		else if(Faction.Reputation <= 3)
		{
			NormalColor = Palette.Red;
		}
		else
		{
			NormalColor = Palette.LightTeal;
		}

		CollectionPath = "Atlases/Gameplay/Gameplay";
		IconName = Faction.KeyName + "Audience";
		Size = new Vector3(SIZE, SIZE);

		base.Load();

		Icon.transform.localPosition = new Vector3(100f, -100f, -0.1f);

		Label = new GameObject("Label").AddComponent<KText>();
		Label.transform.parent = transform;
		Label.transform.localPosition = new Vector3(0f, Size.y * -0.4f, -2f);
		Label.FontPath = "Fonts/MyriadPro";
		Label.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		Label.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		Label.FontSize = 25;
		Label.Text = Faction.Name;
		Label.Color = Color.black;
		Label.Load();

		if (Faction.ActiveTrouble != null)
		{
			switch (Faction.ActiveTrouble.Type)
			{
				case FactionTrouble.Types.Plot:
					// Turns left on the plot, which ends three turns after it started, floored at
					// 0: started on turn 5 and now turn 7 gives 1.
					int counter = Faction.ActiveTrouble.StartedTurn + 3 - GameSession.Current.Turns;
					LoadCounter(counter < 0 ? 0 : counter, Palette.DarkRed);
					break;
				case FactionTrouble.Types.Attempt:
					CreateStatusIcon("AttemptIcon");
					
					// Animates only when Jailed is exactly 0. The jail block below treats that
					// value as the release turn, and this check runs before that block lowers
					// Jailed to -1.
					if(StatusAnimations && Faction.Jailed == 0)
					{
						Animations.DropDown(Status, 2f);
						SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_threat", true);

						if(Player.RealPlayer.AttemptTutorialEnabled)
						{
							// Cleared before queuing step 50, so the step is added only once.
							Player.RealPlayer.AttemptTutorialEnabled = false;
							TutorialControl.Instance.AddStep(50, null);
						}
					}
					break;
			}
		}

		// A Jailed value of 0 or more adds the jail overlay. Above 0, the card is disabled with a
		// turns counter. At 0, the overlay fades out once and Jailed drops to -1, so later loads
		// skip the overlay.
		if (Faction.Jailed >= 0)
		{
			_overlayReady = true;

			_overlayIcon = new GameObject("Jail").AddComponent<KSprite>();
			_overlayIcon.transform.parent = transform;
			_overlayIcon.transform.localPosition = new Vector3(0f, 0f, -3.5f);
			_overlayIcon.Load("Atlases/Gameplay/Gameplay", "Jail");

			if (Faction.Jailed == 0)
			{
				faction.Jailed -= 1;
				Animations.FadeOut(_overlayIcon, 1f, 2f, delegate {
					Destroy(_overlayIcon.gameObject);
				});
			}
			else {
				State = States.Disabled;
				InactiveClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_faction_jail_click");
				LoadCounter(faction.Jailed, Palette.Red);
			}
		}
	}

	void CreateStatusIcon(string name)
	{
		Status = new GameObject("Status").AddComponent<KSprite>();
		Status.transform.parent = transform;
		Status.transform.localPosition = new Vector3(-80f, 80f, -4.5f);
		Status.Load("Atlases/Gameplay/Gameplay", name);
	}

	protected override void OnInactivePress()
	{
		// Shakes only a jail overlay that is still present.
		if (_overlayIcon == null || !_overlayReady)
		{
			return;
		}

		// Stops a running shake and overwrites the rotation, so a new press doesn't start from a
		// partly rotated overlay.
		_overlayIcon.StopAllActions();
		_overlayIcon.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
		Animations.Shake(_overlayIcon);
	}


	/// <summary>
	/// Adds a triangle with 70-unit legs at the card's top-right corner (Size/2 from the centre)
	/// and writes count on it in white.
	/// </summary>
	public void LoadCounter(int count, Color color)
	{
		_triangle = new GameObject("Triangle").AddComponent<Triangle>();
		_triangle.transform.parent = transform;
		_triangle.transform.localPosition = new Vector3(Size.x * 0.5f, Size.y * 0.5f, -4f);
		_triangle.Build(new Vector2(-70f, 0f), new Vector2(0f, -70f), color);
		
		_disorder = new GameObject("Disorder").AddComponent<KText>();
		_disorder.transform.parent = _triangle.transform;
		_disorder.transform.localPosition = new Vector3(-5f, -15f, -0.1f);
		_disorder.FontPath = "Fonts/Rodchenko";
		_disorder.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
		_disorder.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
		_disorder.FontSize = 40;
		_disorder.Text = count.ToString();
		_disorder.Color = Color.white;
		_disorder.Load();
	}

	/// <summary>
	/// Needs a card loaded for a war faction, because _camouflage is created only in that branch.
	/// </summary>
	public void ClearWar()
	{
		Destroy(Status.gameObject);
		Destroy(_camouflage.gameObject);

		NormalColor = Palette.LightTeal;
		Color = NormalColor;
	}

	/// <summary>
	/// Shows the timer icon; only teal (reputation 4 to 10) and war cards turn grey, while red and
	/// green cards keep their color.
	/// </summary>
	public void SetInactive()
	{
		Icon.SpriteName = "AudienceTimer";
		if (Faction.Reputation > 3 && Faction.Reputation <= 10 || _isWar)
		{
			_sprite.Color = Palette.ButtonsGray;
		}
	}

	public void ShowReputation()
	{
		if (_repMode)
		{
			return;
		}

		_repMode = true;
		StopAllActions();

		// If a HideReputation flip was stopped before it swapped the face back, the reputation
		// face is still up, so only the scale is eased back to 1.
		if (!Icon.gameObject.activeSelf)
		{
			RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.4f, Axes.All)));
			return;
		}

		// A random delay of up to 0.3 s staggers the cards; the face swap happens in the action
		// delegate.
		Animations.VerticalFlip(
			target: this,
			delay: UnityEngine.Random.Range(0f, 0.3f),
			action: delegate {
				Icon.gameObject.SetActive(false);
				Label.gameObject.SetActive(false);
				State = KButton.States.Disabled;

				if (_smallIcon != null)
				{
					_smallIcon.gameObject.SetActive(true);
					_repRoot.gameObject.SetActive(true);
				}
				else {
					_smallIcon = new GameObject("SmallIcon").AddComponent<KSprite>();
					_smallIcon.transform.parent = transform;
					_smallIcon.transform.localScale = 1.2f * Vector3.one;
					_smallIcon.transform.localPosition = new Vector3(0f, 33f, -0.1f);
					_smallIcon.Color = Color.white;
					_smallIcon.Load("Atlases/Gameplay/Gameplay", Faction.KeyName + "Small");

					_repRoot = new GameObject("RepRoot");
					_repRoot.transform.parent = transform;
					_repRoot.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

					bool isWar = Faction.ActiveTrouble != null && Faction.ActiveTrouble.Type == FactionTrouble.Types.War;
					// War shows ten weapon marks; otherwise there is one X per reputation point.
					int count = isWar ? 10 : Faction.Reputation;

					int space = 3;
					KSprite lastSprite = null;

					for (int i = 0; i < count; i++)
					{
						lastSprite = new GameObject("x").AddComponent<KSprite>();
						lastSprite.transform.parent = _repRoot.transform;
						lastSprite.transform.localScale = Vector3.one;

						if (isWar)
						{
							lastSprite.Load(
								"Atlases/Gameplay/Gameplay",
								"WarWeapon"
							);
							// With Reputation 4, marks 0 to 4 are dark and 5 to 9 white.
							lastSprite.Color = i > Faction.Reputation ? Color.white : Palette.AlmostBlack;
							lastSprite.transform.localScale = 0.8f * Vector3.one;
							// Negative spacing overlaps the weapon marks; it is set before the
							// first position is computed.
							space = -6;
						}
						else
						{
							lastSprite.Load(
								"Atlases/Gameplay/Gameplay", 
								"X"
							);
							lastSprite.Color = Palette.AlmostBlack;
						}

						float pos = 0f;
						// Above 10, the marks split into two lines around y = 0, with the first
						// ten above and the rest below restarting at index 0; Reputation 13 puts
						// three marks on the second line.
						if (Faction.Reputation > 10)
						{
							pos = (lastSprite.Size.y * 0.5f + 2f) * (i >= 10 ? -1 : 1);
						}

						int index = i >= 10 ? i - 10 : i;
						lastSprite.transform.localPosition = new Vector3(
							x: index * (lastSprite.Size.x * lastSprite.transform.localScale.x + space),
							y: pos
						);
					}

					if (lastSprite != null)
					{
						// -4.5 is half of the nine steps between marks 0 and 9, and 0.8 is
						// _repRoot's scale, so a full ten-mark line is centred on the card;
						// shorter lines start at the same left point.
						_repRoot.transform.localPosition = new Vector3(
							x: (lastSprite.Size.x * lastSprite.transform.localScale.x + space) * -4.5f * 0.8f,
							y: -60f,
							z: -0.1f
						);
					}
				}
			}
		);
	}

	public void HideReputation()
	{
		if (!_repMode)
		{
			return;
		}

		_repMode = false;
		StopAllActions();

		// An active icon means the flip to the reputation face never ran, so only the scale is
		// restored.
		if (Icon.gameObject.activeSelf)
		{
			RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.4f, Axes.All)));
			return;
		}

		Animations.VerticalFlip(
			target: this,
			delay: UnityEngine.Random.Range(0f, 0.3f),
			action: delegate {
				Icon.gameObject.SetActive(true);
				Label.gameObject.SetActive(true);
				State = KButton.States.Normal;

				// _smallIcon exists here, because the icon is hidden only by ShowReputation's
				// action, which creates it.
				_smallIcon.gameObject.SetActive(false);
				_repRoot.gameObject.SetActive(false);
			}
		);
	}

	/// <summary>
	/// Sets the background color and passes its alpha to the label, counter, overlay and status
	/// badge, and also to the icon as white when ColorAffectOnIcon is set; the camouflage gets 30%
	/// of that alpha.
	/// </summary>
	public override Color Color
	{
		get {
			return _sprite.Color;
		}
		set {
			_sprite.Color = value;
			Label.Color = new Color (Label.Color.r, Label.Color.g, Label.Color.b, value.a);

			if (ColorAffectOnIcon)
			{
				Icon.Color = new Color (1f, 1f, 1f, value.a);
			}

			if (_triangle != null) {
				_triangle.Color = new Color (_triangle.Color.r, _triangle.Color.g, _triangle.Color.b, value.a);
			}

			if (_disorder != null) {
				_disorder.Color = new Color (_disorder.Color.r, _disorder.Color.g, _disorder.Color.b, value.a);
			}

			if (_overlayIcon != null) {
				_overlayIcon.Color = Help.SetOpacity(_overlayIcon.Color, value.a);
			}

			if (Status != null) {
				Status.Color = Help.SetOpacity(Status.Color, value.a);
			}

			if (_camouflage != null) {
				_camouflage.Color = Help.SetOpacity(_camouflage.Color, value.a * 0.3f);
			}
		}
	}
}
