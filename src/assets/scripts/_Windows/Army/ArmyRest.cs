/*
 * Shows the army's rest state. While GameSession.Current.ArmyRest is above zero it shows a counter
 * of turns left and a restore button paid in stars, plus, when video ads are available, a second
 * restore button that needs a watched ad; otherwise it shows a ready label. OnRestore zeroes the
 * rest and either swaps the counter and buttons for the label in place or, when OnClose is set,
 * animates the whole panel out and calls OnClose. Hints appear while the player's ArmyHints flag
 * is on, and closing them clears it.
 */
using UnityEngine;

using System;

using static Alpha.Player;

public class ArmyRest : KGUI {

	HintControl _hints;
	SimpleCounter _counter;
	DialogButton _starsButton;
	ContextButton _adButton;
	KText _label;

	readonly Vector2 RESTORE_SIZE = new Vector2(300, 80);

	public Action OnClose;


	public ArmyRest() : base() {}

	public override void Load() {
		if(RealPlayer.ArmyHints) {
			_hints = new GameObject("Hints").AddComponent<HintControl>();
			_hints.transform.parent = transform;
			_hints.transform.localPosition = new Vector3(0, 0, 0);
			_hints.Load(true, new string[]{
				LangLibrary.GetText("Army.Hint1"),
				LangLibrary.GetText("Army.Hint2"),
				LangLibrary.GetText("Army.Hint3")
			});
			_hints.OnClose += () => RealPlayer.ArmyHints = false;
		}

		if(GameSession.Current.ArmyRest > 0) {
			_counter = new GameObject("Counter").AddComponent<SimpleCounter>();
			_counter.transform.parent = transform;
			_counter.transform.localPosition = new Vector3(0, 0, 0);
			_counter.Load(GameSession.Current.ArmyRest, LangLibrary.GetNumeral(GameSession.Current.ArmyRest, "Building.Turn") + " " + LangLibrary.GetText("Army.ToRestore"), true);
			_counter.transform.localPosition = new Vector3(0, -65, 0);

			_starsButton = new GameObject("StarsRestore").AddComponent<DialogButton>();
			_starsButton.transform.parent = transform;
			_starsButton.transform.localPosition = new Vector3(0, -155, 0);
			// The price is one star per rest turn, so 3 turns cost 3 stars.
			_starsButton.Load(LangLibrary.GetText("Army.Restore"), DialogButton.Resource.Stars, 1 * GameSession.Current.ArmyRest);
			_starsButton.Size = RESTORE_SIZE;
			_starsButton.OnPressed += OnRestore;

			if(AdHelper.HasVideoAds) {
				_adButton = new GameObject("AdsRestore").AddComponent<ContextButton>();
				_adButton.transform.parent = transform;
				_adButton.transform.localPosition = new Vector3(0, -155, 0);
				_adButton.NormalColor = Palette.MoneyGreen;
				_adButton.TextColor = Color.black;
				_adButton.Size = RESTORE_SIZE;
				_adButton.Load("AdIcon", LangLibrary.GetText("Army.Restore"));
				_adButton.Icon.Color = Palette.VungleGreen;
				// Restore runs only when the ad callback reports true.
				_adButton.OnPressed += (object sender, EventArgs e) => AdHelper.ShowVideoAds((bool res) => {
					if(!res) return;
					OnRestore(sender, e);
				});

				// With both buttons shown, each moves half a width plus 5 to its side, leaving a
				// 10-unit gap between them.
				_starsButton.transform.Translate(RESTORE_SIZE.x * -.5f - 5, 0, 0);
				_adButton.transform.Translate(RESTORE_SIZE.x * .5f + 5, 0, 0);
			}
		} else {
			LoadLabel();
		}

		base.Load();
	}

	void OnRestore(object sender, EventArgs e) {
		GameSession.Current.ArmyRest = 0;
		SoundManager.Instance.PlaySfx("Audio/SFX/recovery_army");

		// Without OnClose the panel stays and switches to the ready label once the counter,
		// flipping 0.1 s after the buttons, has gone.
		if(OnClose == null) {
			if(_adButton != null) Animations.HorizontalFlipOut(_adButton, 0, null);
			Animations.HorizontalFlipOut(_starsButton, 0, null);
			Animations.HorizontalFlipOut(_counter, .1f, () => {
				Destroy(_starsButton.gameObject);
				if(_adButton != null) Destroy(_adButton.gameObject);

				LoadLabel();
				Animations.HorizontalFlipIn(_label);

				Destroy(_counter.gameObject);
				if(_adButton != null) Destroy(_adButton.gameObject);
			});
		} else {
			AnimateOut(0, OnClose);
		}
	}

	void LoadLabel() {
		_label = new GameObject("Ready").AddComponent<KText>();
		_label.transform.parent = transform;
		_label.transform.localPosition = new Vector3(0, -60, -2);
		_label.FontPath = "Fonts/MyriadPro";
		_label.FontSize = 36;
		_label.Color = Palette.AlmostBlack;
		_label.Text = LangLibrary.GetText("Army.Ready");
		_label.Load();
	}

	public void AnimateIn(float delay) {
		if(_hints != null) {
			_hints.AnimateIn(delay += .1f);
		}
		// _label is null while the counter and buttons are shown, so it picks which controls to
		// flip in.
		if(_label == null) {
			Animations.HorizontalFlipIn(_counter, delay += .1f);
			Animations.HorizontalFlipIn(_starsButton, delay += .1f);
			if(_adButton != null) {
				// The ad button flips in with the same delay as the stars button.
				Animations.HorizontalFlipIn(_adButton, delay);
			}
		} else {
			Animations.HorizontalFlipIn(_label, delay);
		}
	}

	public void AnimateOut(float delay, Action callback = null) {
		if(_label == null) {
			if(_adButton != null) {
				Animations.HorizontalFlipOut(_adButton, delay += .1f);
			}
			Animations.HorizontalFlipOut(_starsButton, delay += .1f);
			Animations.HorizontalFlipOut(_counter, delay += .1f, () => {
				// When hints exist these callbacks stop here, and the hints' own flip-out callback
				// runs callback and destroys the panel, so that happens only once.
				if(_hints != null) return;

				if(callback != null) callback();
				Destroy(gameObject);
			});
		} else {
			Animations.HorizontalFlipOut(_label, delay, () => {
				if(_hints != null) return;

				if(callback != null) callback();
				Destroy(gameObject);
			});
		}

		if(_hints != null) {
			// The hints start at the delay reached by the last control above.
			_hints.AnimateOut(delay, () => {
				if(callback != null) callback();
				Destroy(gameObject);
			});
		}
	}
}
