/*
 * Button that latches: a press only moves Normal to Pressed, and release plays the click sound
 * without returning to Normal, so it stays pressed until State is set elsewhere. Entering Pressed
 * after load triggers a bounce, and a button already Pressed at load gets its pressed color.
 */
using UnityEngine;
using TouchScript.Gestures;

public class KComboButton : KIconButton {
    public override void Load() {
	    base.Load();

        if(State == States.Pressed) {
            _sprite.Color = PressedColor;
        }
    }

    protected override void OnPress() {
        if(State == States.Normal) {
            State = States.Pressed;
        }
    }

    public override States State {
        get {
            return base.State;
        }

        set {
            base.State = value;
            // The _isLoaded check keeps a state set before loading from animating.
            if(_isLoaded && State == States.Pressed) {
                Animations.XBounce(this, 0.2f);
            }
        }
    }

    protected override void OnUnpress() {
        SoundManager.Instance.PlaySfx(ClickSfx != null ? ClickSfx : ClickDefaultSfx);
    }
}
