/*
 * Builds the audience screen for the session's active region. It shows one flip-card button per
 * faction in rows of three, a manage button that swaps the cards for a region management panel,
 * and a hint that shows every faction's reputation while it is held. Load creates everything, then
 * AnimateIn fades and flips the pieces in and queues tutorial steps, and ShowEventsNotifications
 * raises dialogs or effects for pending region events. Picking a faction flips the other cards
 * away, turns the chosen card into a large icon and opens a Splash before the screen destroys
 * itself. IsLocked and the scene-wide TouchEnabled flag are set during transitions, and the back
 * button reads IsLocked.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Alpha;

using TouchScript.Gestures;

public class AudienceFactions : KGUI, IBackCatcher, IGameState
{

	/// <summary>
	/// Half the gap between neighbouring cards; the layout adds it twice, so cards of size 200 sit
	/// 204 apart.
	/// </summary>
	public const int MARGIN = 2;
	/// <summary>
	/// Cards per row; the layout starts a new row after this many.
	/// </summary>
	const int IN_ROW = 3;

	/// <summary>
	/// Taken when the component is created, so the screen keeps working on that region through all
	/// later calls.
	/// </summary>
	readonly Region _region = GameSession.Current.ActiveRegion;

	KText _header;
	FactionButton[] _items;
	ManageButton _manageButton;
	ManageRegion _manageControl;
	KSprite _repHint;

	/// <summary>
	/// Invoked when a faction card is pressed, before the flip-out starts; may be null.
	/// </summary>
	public System.Action OnPreviewClose;

	public override void Load()
	{
		GameSession.Current.State = GameSession.States.Audience;

		Faction[] facInfo = _region.Factions;

		_header = new GameObject("Header").AddComponent<KText>();
		_header.transform.parent = transform;
		_header.transform.localPosition = new Vector3(0f, 340f, -2f);
		_header.FontPath = "Fonts/MyriadPro";
		_header.FontSize = 34;
		_header.MaxWidth = Help.ScreenSize.x * 0.9f;
		_header.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_header.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
		_header.Text = LangLibrary.GetText ("Game.Audience");
		// Starts fully transparent; AnimateIn fades it to black.
		_header.Color = new Color(0f, 0f, 0f, 0f);
		_header.Load();

		_items = new FactionButton[facInfo.Length];

		// With more than three factions, two rows sit at y = +102 and y = -102; otherwise one row
		// sits at y = 0.
		float rowsMarign = facInfo.Length > 3 ? 102f : 0f;

		float offset = 0f;
		bool hasGreen = true;

		// c is the position within the current row. The first card of a row takes a start offset,
		// then each next card mirrors a negative offset to the right or steps a non-negative one
		// left by 204. Three factions give 0, -204, 204. Six give 0, -204, 204 in both rows. Five
		// give -102, 102, -306, then -102, 102.
		for (int i = 0, c = 0; i < facInfo.Length; i++, c++)
		{
			if (c == 0) {
				if (facInfo.Length <= 3 && facInfo.Length % 2 == 0 || 
				    facInfo.Length > 3 && i == 0) {
					offset = (facInfo.Length - 3) % 2 == 0 ? -102f : 0f;
				}
			}
			else if (c == IN_ROW) {
				// Reset to 0 and then raised by the loop, so the card after a row break is counted
				// as the second in its row.
				c = 0;
				if ((facInfo.Length - 3) % 2 == 0) {
					offset = -102f;
				}
				else {
					offset = 0f;
				}
			}
			else if (offset < 0f) {
				offset = -offset;
			}
			else {
				offset = -offset - FactionButton.SIZE - MARGIN * 2;
			}

			// Slot i shows the faction at FACTIONS_ORDER[i], so screen order can differ from the
			// region's array order; later checks read the faction from the button.
			var info = facInfo [GameConst.FACTIONS_ORDER [i]];

			_items[i] = new GameObject(info.Name).AddComponent<FactionButton>();
			_items[i].transform.parent = transform;
			_items[i].transform.localPosition = new Vector3(offset, i >= IN_ROW ? -rowsMarign : rowsMarign, 0f);
			_items[i].Load(info);
			_items[i].OnPressed += delegate(object sender, EventArgs e) {
				// Touch is switched off so that no second card can be picked while this one
				// animates.
				SceneController.Instance.TouchEnabled = false;

				FactionButton fButton = sender as FactionButton;
				fButton.State = KButton.States.Disabled;

				if (OnPreviewClose != null) {
					OnPreviewClose();
				}

				AchievementHandler mediatorAchievement = Player.RealPlayer.Achievements.FindAchievement ("Mediator");
				AchievementProgress.IncreaseBy (mediatorAchievement, 1);

				Gameplay.Instance.CentralButton.State = KButton.States.Disabled;

				// A faction with an active Plot trouble gets the Plot icon, the plot sound and a
				// lower-case plot header on its splash instead of its own big icon.
				bool isPlot = fButton.Faction.ActiveTrouble != null 
					&& fButton.Faction.ActiveTrouble.Type == FactionTrouble.Types.Plot;

				Destroy (
					target: fButton, 
					isPlot: isPlot, 
					callBack: delegate() {
						// Set again when the flip has finished, just before the Splash is created.
						SceneController.Instance.TouchEnabled = false;

						var splash = new GameObject("Splash").AddComponent<Splash>();
						splash.transform.parent = Gameplay.Instance.transform;
						splash.transform.position = Help.ScreenCenter;
						splash.Create(
							_region,
							fButton.Faction,
							fButton.Icon,
							isPlot ? "Audio/SFX/event_plot" : null
						);

						if (isPlot) {
							splash.Header.Text = LangLibrary.GetText ("Action.Plot").ToLower ();
						}
					}
				);
			};
				
			// The faction that had the previous audience in this region can't be picked again; its
			// card is disabled and shows the timer icon.
			if (_items[i].Faction.Id == _region.LastAudienceFaction)
			{
				_items[i].State = KButton.States.Disabled;
				_items[i].SetInactive();
			}

			// Stays true only if every faction's reputation is 3 or below, which is the range
			// FactionButton paints red; with no factions it stays true.
			hasGreen &= _items[i].Faction.Reputation <= 3;
		}

		if(hasGreen)
		{
			AchievementHandler tyrantAchievement = Player.RealPlayer.Achievements.FindAchievement ("Tyrant");
			AchievementProgress.IncreaseBy (tyrantAchievement, 1);
		}

		_manageButton = new GameObject("ManageButton").AddComponent<ManageButton>();
		_manageButton.transform.parent = transform;
		_manageButton.transform.localPosition = ManageButton.BUTTON_POS;
		_manageButton.Load("ManageIcon", "Region.Manage");
		_manageButton.NormalColor = Palette.SoftBrown;
		_manageButton.DisabledColor = Palette.SoftBrown;
		_manageButton.Color = Palette.SoftBrown;
		// Narrows the button by 100 and moves the label and icon left to fit.
		_manageButton.Size -= new Vector2 (100f, 0f);
		_manageButton.Label.transform.Translate (-45f, 0f, 0f);
		_manageButton.Icon.transform.Translate (-10f, 0f, 0f);
		// Locks the screen and disables touch, hides the cards without destroying the screen,
		// turns the button into a label, and only then builds the ManageRegion panel, whose close
		// callback is CloseManageControl.
		_manageButton.OnPressed += delegate(object _sender, EventArgs args) {
			if (Player.RealPlayer.ConstructionTutorialEnabled)
			{
				TutorialHand.DestroyHand ();
			}

			IsLocked = true;

			SceneController.Instance.TouchEnabled = false;
			Hide(
				callBack: delegate {
					SoundManager.Instance.PlaySfx ("Audio/SFX/window_open", restart: false);
					_manageButton.ToLabel(
						callback: delegate {
							SceneController.Instance.TouchEnabled = true;

							_manageControl = new GameObject("ManageRegion").AddComponent<ManageRegion>();
							_manageControl.transform.parent = transform;
							_manageControl.transform.position = _manageButton.transform.position;
							_manageControl.Load(_region, CloseManageControl);

							IsLocked = false;
						}	
					);
				},
				destroy: false
			);
		};

		_repHint = new GameObject("RepHint").AddComponent<KSprite>();
		_repHint.transform.parent = transform;
		// Midway between x = Size.x/2 and the right screen edge: width 1000 and button 400 give
		// 500 - 150 = 350, halfway between 200 and 500.
		_repHint.transform.localPosition = new Vector3(
			Help.ScreenSize.x * 0.5f - (Help.ScreenSize.x - _manageButton.Size.x) * 0.25f,
			_manageButton.transform.localPosition.y, -0.1f);
		var color = Palette.SoftGray;
		// Starts transparent; AnimateIn fades it in.
		color.a = 0f;
		_repHint.Color = color;
		_repHint.Load("Atlases/Gameplay/Gameplay", "RepHint");
		_repHint.gameObject.AddComponent<BoxCollider2D>().size = Help.TouchAreaMinSize;
		// Holding the hint shows reputation on every card and releasing it hides it; each handler
		// acts only when its gesture reaches Ended.
		_repHint.gameObject.AddComponent<PressGesture>().StateChanged += delegate(object sender, GestureStateChangeEventArgs e) {
			if (e.State != Gesture.GestureState.Ended)
			{
				return;
			}

			for (int i = 0; i < _items.Length; i++)
			{
				_items[i].ShowReputation();
			}
		};
		_repHint.gameObject.AddComponent<ReleaseGesture>().StateChanged += delegate(object sender, GestureStateChangeEventArgs e) {
			if (e.State != Gesture.GestureState.Ended)
			{
				return;
			}

			for (int i = 0; i < _items.Length; i++)
			{
				_items[i].HideReputation();
			}
		};

		base.Load();

		Gameplay.Instance.RootControl = this;

		// Registers the screen for back presses; OnDestroy frees the registration.
		BackButtonHelper.Instance.Add(this);

		// AnimateIn ends by re-enabling touch and clearing IsLocked.
		AnimateIn();

		ShowEventsNotifications();

		AdHelper.ShowStagedInterstitial();
	}

	/// <summary>
	/// With firstShow false, which is the return from the manage panel, it first reactivates the
	/// header and cards that Hide deactivated and skips the manage button, which ToButton has
	/// already restored. It then fades and flips everything in, re-enables touch, unlocks, and
	/// queues tutorial steps for the audience tutorial stages or for the construction tutorial.
	/// </summary>
	void AnimateIn(bool firstShow = true)
	{
		if (!firstShow)
		{
			_header.gameObject.SetActive(true);
			for (int i = 0; i < _items.Length; i++)
			{
				_items[i].gameObject.SetActive(true);
			}
		}
		
		_header.RunAction(new ActionColorTo(Color.black, 0.5f));

		for (int i = 0; i < _items.Length; i++)
		{
			Animations.VerticalFlipIn(_items[i]);
		}

		if (firstShow)
		{
			Animations.HorizontalFlipIn(_manageButton, 0.3f);
		}
		_repHint.RunAction(new ActionOpacityTo(1f, 0.4f));

		SceneController.Instance.TouchEnabled = true;
		IsLocked = false;

		// Stage 0 queues steps 7 to 11, pointing the hand at money, coins and turns, with the
		// store gesture and the manage button disabled.
		if(Player.RealPlayer.AudienceTutorialStep == 0) 
		{
			Gameplay.Instance.OpenStoreGesture.enabled = false;
			_manageButton.DisabledColor = Palette.WhiteTransparent;
			_manageButton.State = KButton.States.Disabled;

			TutorialControl.Instance.AddStep(
				num: 7, 
				handTarget: Help.Translate(Gameplay.Instance.MoneyPositon, 100f, -20f), 
				callback: delegate {
					Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
				}
			);

			TutorialControl.Instance.AddStep(
				num: 8, 
				handTarget: Help.Translate(Gameplay.Instance.CoinsPosition, 0f, -20f), 
				callback: null
			);

			TutorialControl.Instance.AddStep(
				num: 9, 
				handTarget: Help.Translate(Gameplay.Instance.TurnsPositon, 
					-10f, 
					-20f), 
				callback: null
			);
		
			TutorialControl.Instance.AddStep(
				num: 10, 
				callback: TutorialHand.DestroyHand
			);

			TutorialControl.Instance.AddStep(
				num: 11, 
				callback: null
			);
		}
		else if(Player.RealPlayer.AudienceTutorialStep == 1) 
		{
			Gameplay.Instance.OpenStoreGesture.enabled = false;
			_manageButton.DisabledColor = Palette.WhiteTransparent;
			_manageButton.State = KButton.States.Disabled;

			TutorialControl.Instance.AddStep(
				num: 14,
				callback: delegate {
					Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
				}
			);
		}
		else if (Player.RealPlayer.ConstructionTutorialEnabled)
		{
			TutorialControl.Instance.AddStep(
				num: 38, 
				handTarget: Help.Translate(_manageButton.transform.position, 0f, 30f), 
				flipHand: true, 
				callback: delegate {
					QuestControl.Instance.HideButton(true);
					Gameplay.Instance.CentralButton.State = KButton.States.Disabled;

					// Disables every card but writes back the color read beforehand, undoing any
					// color change the Disabled state makes.
					for(int i = 0; i < _items.Length; i++)
					{
						Color temp = _items[i].Color;
						_items[i].State = KButton.States.Disabled;
						_items[i].Color = temp;
					}
				});
		}
	}

	/// <summary>
	/// Shows one dialog for each pending event of a dialog type. Each dialog's handler removes its
	/// event from the region's list and, for some types, raises a player counter. A War event only
	/// starts the war effect and stays in the list. After the events, an active Cataclysm or Plague
	/// trouble starts its screen effect.
	/// </summary>
	void ShowEventsNotifications()
	{
		for (int i = 0; i < _region.Events.Count; i++)
		{
			switch (_region.Events[i].Type)
			{
				case RegionEvent.Types.Assassination:
				{
					// Held in a local so the handler removes this event, not whatever sits at
					// index i when the dialog closes.
					var e = _region.Events [i];

					// The last argument tells the dialog whether this region is the Home region.
					SceneController.Instance.DialogsPool.ShowDialog(
						Dialogs.Assasination(_region.Factions [e.Faction], 
							res => _region.Events.Remove (e),
							_region.Id == Regions.Instance.Home.Id)
					);
				}
				break;

				case RegionEvent.Types.Sabotage:
				{
					var e = _region.Events[i];

					SceneController.Instance.DialogsPool.ShowDialog(
						Dialogs.Sabotage(
							faction: _region.Factions[e.Faction],
							handler: res => _region.Events.Remove(e)
						)
					);
				}
				break;

				case RegionEvent.Types.Cataclysm:
                {
					var e = _region.Events[i];

					SceneController.Instance.DialogsPool.ShowDialog(
                        Dialogs.Cataclysm(
						handler: delegate(DialogResult res) 
						{
							_region.Events.Remove(e);
							Player.RealPlayer.Cataclysms += 1;
						})
                    );

					break;
                }

				case RegionEvent.Types.Plague:
                {
					var e = _region.Events[i];

					SceneController.Instance.DialogsPool.ShowDialog(
                        Dialogs.Plague(
						handler: delegate(DialogResult res) 
						{
							_region.Events.Remove(e);
							Player.RealPlayer.Plagues += 1;
						})
                    );
					
					break;
                }

				case RegionEvent.Types.WarVictory:
				{
					var e = _region.Events[i];

					SceneController.Instance.DialogsPool.ShowDialog(
						Dialogs.WarVictory(_region.Factions[e.Faction], 
						handler: delegate(DialogResult res) 
						{
							_region.Events.Remove(e);
							Player.RealPlayer.RevoltsCrushed += 1;
						})
					);

					break;
				}

				case RegionEvent.Types.War:
					Gameplay.Instance.StartWarEffect();
					break;
			}
		}

		if (_region.ActiveTrouble == null)
		{
			return;
		}

		switch (_region.ActiveTrouble.Type)
		{
			case RegionTrouble.Types.Cataclysm:
				Gameplay.Instance.StartCataclysmEffect();
				break;
			case RegionTrouble.Types.Plague:
				Gameplay.Instance.StartPlagueEffect();
				break;
		}
	}

	public void DisableAllButtons() {
		for (int i = 0; i < _items.Length; i++) {
			_items [i].State = KButton.States.Disabled;
		}
	}

	/// <summary>
	/// Re-enables the cards, skipping the previous audience faction and any faction still jailed
	/// (Jailed above 0).
	/// </summary>
	public void EnableAllButtons() {
		for (int i = 0; i < _items.Length; i++) {
			if (_items [i].Faction.Id != _region.LastAudienceFaction && _items[i].Faction.Jailed <= 0) {
				_items [i].State = KButton.States.Normal;
			}
		}
	}

	/// <summary>
	/// Exit path used when a faction is picked. It locks the screen, fades the header, and flips
	/// out the manage button and every other card. Of the two delegates given to Flip, the first
	/// runs callBack and then destroys the whole screen. The second swaps the card's icon for the
	/// faction's big icon, or Plot, at 0.625 scale above the label, hides the status badge and
	/// plays the fold sound.
	/// </summary>
	void Destroy(FactionButton target, bool isPlot, System.Action callBack = null)
	{
		IsLocked = true;

		target.StopAllActions();
		_header.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
		Animations.HorizontalFlipOut(_manageButton);

		for (int i = 0; i < _items.Length; i++)
		{
			if (_items[i] != target)
			{
				Animations.VerticalFlipOut(_items[i], null, Audio.FlipSfx);
			}
		}

		Animations.Flip(target, 0.5f, 
			delegate {
				if (callBack != null)
				{
					callBack();
				}
				// Resolves to UnityEngine.Object.Destroy, not this overload, because the argument
				// is a GameObject.
				Destroy(gameObject);
			},
			delegate {
				target.Icon.CollectionPath = "Atlases/Gameplay/Gameplay";
				target.Icon.SpriteName = (isPlot ? "Plot" : target.Faction.KeyName + "Big");
				target.Icon.ReloadSprite();

				target.Icon.transform.localPosition = new Vector3(0f, target.Label.Size.y, -5.5f);
				target.Icon.transform.localScale = 0.625f * Vector3.one;

				if (target.Status != null)
				{
					target.Status.gameObject.SetActive(false);
				}

				SoundManager.Instance.PlaySfx(
					"Audio/SFX/ui_icon_big_fold",
					restart: false
				);
			}
		);

		_repHint.RunAction(new ActionOpacityTo(0f, 0.4f));
	}

	/// <summary>
	/// Fades the header and hint and flips out every card. One card's flip-out carries the
	/// completion, which deactivates the header and cards, runs callBack and, when destroy is true,
	/// destroys the screen. With destroy false, the manage button stays on screen so the manage
	/// press can turn it into a label.
	/// </summary>
	void Hide(System.Action callBack, bool destroy = false)
	{
		_header.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));

		if (destroy)
		{
			Animations.HorizontalFlipOut(_manageButton);
		}

		// Only chooses whose flip-out callback does the cleanup; all cards flip out either way.
		int selectedIndex = Help.Random.Next(0, _items.Length);
		FactionButton target = _items[selectedIndex];

		for (int i = 0; i < _items.Length; i++)
		{
			if (i != selectedIndex)
			{
				Animations.VerticalFlipOut(_items[i], null, Audio.FlipSfx);
			}
		}

		Animations.VerticalFlipOut(
			target: target,
			sound: Audio.FlipSfx,
			callBack: delegate {
				_header.gameObject.SetActive(false);

				for(int i = 0; i < _items.Length; i++)
				{
					_items[i].gameObject.SetActive(false);
				}
				if (callBack != null)
				{
					callBack();
				}

				if (destroy)
				{
					Destroy(gameObject);
				}
			}
		);	

		_repHint.RunAction(new ActionOpacityTo(0f, 0.4f));
	}

	/// <summary>
	/// Closes an open manage panel without a callback, then hides and destroys the screen.
	/// </summary>
	public override void Close(System.Action callBack)
	{
		if (_manageControl != null)
		{
			Animations.HorizontalFlipOut(_manageButton);
			_manageControl.Close(null);
		}
	
		Hide(callBack, destroy: true);
	}
	
	public void SaveState(GameSession session)
	{
		
	}

	public void LoadState(GameSession session)
	{
		
	}

	/// <summary>
	/// Reverse of the manage press: locks, closes the panel, turns the label back into a button,
	/// then AnimateIn(false) brings the cards back and unlocks. The central button and eligible
	/// cards are enabled last.
	/// </summary>
	void CloseManageControl()
	{
		IsLocked = true;
		_manageControl.Close(
			delegate {
				SoundManager.Instance.PlaySfx(
					"Audio/SFX/window_open",
					restart: false
				);

				SceneController.Instance.TouchEnabled = false;
				_manageButton.ToButton(
					callback: delegate {
						SceneController.Instance.TouchEnabled = true;

						AnimateIn(firstShow: false);
						Gameplay.Instance.CentralButton.State = KButton.States.Normal;

						EnableAllButtons();
					}
				);
			}
		);
	}

	protected override void OnDestroy()
	{
		BackButtonHelper.Instance.Free(this);
		base.OnDestroy();
	}

	/// <summary>
	/// Back does nothing during a transition, closes the manage panel when one exists, and
	/// otherwise locks the screen and exits to the map.
	/// </summary>
	public Action OnBackButtonPressed
	{
		get
		{
			if (IsLocked)
			{
				return null;
			}
			if (_manageControl != null)
			{
				return CloseManageControl;
			}
			return delegate {
				IsLocked = true;
				Help.ExitToMap();
			};
		}
	}

}
