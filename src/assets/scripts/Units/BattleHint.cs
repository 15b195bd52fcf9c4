/*
 * Shows a tappable yellow text banner at a given world position that scales and fades in, then
 * closes itself after three seconds or on tap, fading out and destroying its GameObject. Load
 * builds the background mesh and the text, sizes the background from the measured text and starts
 * the intro. Update counts down _lifeTime, and Refresh lets a caller reuse a hint that is still
 * showing. The _closing flag, set by AnimateOut, stops the countdown, makes the tap handler ignore
 * further taps and makes Refresh refuse.
 */
using UnityEngine;

using System;

using Alpha;
using TouchScript.Gestures;

public class BattleHint : KGUI {

	KMesh _back;
	KText _text;

	bool _closing;
	/// <summary>
	/// Seconds left before the hint closes itself; Refresh resets it to the same 3.
	/// </summary>
	float _lifeTime = 3;

	public BattleHint() : base() {}

	public override void Load() {
		throw new NotSupportedException("Can't load BattleHint without parameters!");
	}

	public void Load(string text, Vector3 position) {
		gameObject.transform.position = position;


		_back = new GameObject("Back").AddComponent<KMesh>();
		_back.transform.parent = transform;
		_back.transform.localPosition = new Vector3(0, 0, 0);

		_text = new GameObject("Text").AddComponent<KText>();
		_text.transform.parent = _back.transform;
		_text.transform.localPosition = new Vector3(0, 0, -.1f);
		_text.FontPath = "Fonts/Rodchenko";
		_text.FontSize = 42;
		_text.Text = text;
		_text.Color = Palette.AlmostBlack;
		_text.MaxWidth = Help.ScreenSize.x * .7f;
		_text.Load();

		// The background is 80% of screen width, wider than the 70% text wrap, and 40 units taller
		// than the laid-out text, giving 20 units of padding above and below.
		_back.Load(new Vector2(Help.ScreenSize.x * .8f, _text.Size.y + 40), Palette.FreeYellow);

		BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();
		col.size = _back.Size;
		TapGesture tap = gameObject.AddComponent<TapGesture>();
		tap.StateChanged += (sender, e) => {
			if(tap.State != Gesture.GestureState.Ended || _closing) return;
			AnimateOut();
		};

		base.Load();

		AnimateIn();
	}

	void Update() {
		if(_closing) return;

		_lifeTime -= Time.deltaTime;
		if(_lifeTime <= 0) AnimateOut();
	}

	/// <summary>
	/// Returns false once the hint has started closing, so the caller must create a new hint
	/// instead.
	/// </summary>
	public bool Refresh(string text) {
		if(_closing) return false;

		_text.Text = text;
		_back.Size = new Vector2(Help.ScreenSize.x * .8f, _text.Size.y + 40);
		_lifeTime = 3;

		return true;
	}

	public override Color Color {
		get {
			return _back.Color;
		}
		set {
			// Only alpha is taken from value; each part keeps its own RGB, so fades don't recolor
			// the yellow back or the dark text.
			_back.Color = new Color(_back.Color.r, _back.Color.g, _back.Color.b, value.a);
			_text.Color = new Color(_text.Color.r, _text.Color.g, _text.Color.b, value.a);
		}
	}

	void AnimateIn() {
		Color = Palette.WhiteTransparent;
		// Starts flat (y and z scale 0) so the union below grows it to full size while fading to
		// opaque over 0.25 s.
		transform.localScale = new Vector3(.7f, 0, 0);
		RunAction(new ActionEaseExponentialOut(new ActionUnion(
			new ActionOpacityTo(1, .25f),
			new ActionScaleTo(1, .25f)
		)));
	}

	void AnimateOut() {
		// Set before the animation so Update and the tap handler don't start a second close during
		// the 0.25 s fade.
		_closing = true;

		RunAction(new ActionSequence(
			new ActionEaseExponentialIn(new ActionUnion(
				new ActionOpacityTo(0, .25f),
				new ActionScaleTo(.7f, 0, .25f)
			)),
			new ActionCallFunc(delegate(IActionTarget arg) {
				Destroy(gameObject);
			})
		));
	}
}
