/*
 * Drives the map scene's central button, which flips between three icons and acts on the current
 * one when pressed. SetType, Show and Hide stop running actions and flip the button out. SetType
 * swaps the sprite once the flip-out ends, then flips the button back in unless it was hidden
 * meanwhile. _isFlipping is set when a flip starts and cleared only when a flip-in ends, so
 * presses do nothing in between and a hidden button ignores presses until shown again. Load also
 * builds a recruit badge that ShowNotification and HideNotification flip in and out.
 */
using UnityEngine;

/// <summary>
/// Central button on the map scene
/// </summary>
public class CentralButton : KSpriteButton
{
    /// <summary>
    /// Army opens the army hall; Map and EndTurn both exit to the map when pressed, and EndTurn
    /// also starts the bounce loop.
    /// </summary>
    public enum Types
    {
        Army,
        Map,
        EndTurn
	}
    /// <summary>
    /// Notification icon
    /// </summary>
    private KSprite _icon;
    /// <summary>
    /// Text of recruit counter
    /// </summary>
    private KText _counter;
    /// <summary>
    /// Flag of playing flip animation
    /// </summary>
    private bool _isFlipping;
    /// <summary>
    /// Flag of visibility
    /// </summary>
    private bool _isHidden;
    /// <summary>
    /// Current button icon's type
    /// </summary>
    private Types _type;

    /// <summary>
    /// Both fields are passed unchanged to Help.ExitToMap when the button is pressed as Map or
    /// EndTurn.
    /// </summary>
    public bool NextTurn;
    public int LastAudienceRegion = -1;

    /// <summary>
    /// Changing button's icon
    /// </summary>
    /// <param name="value">New icon's type</param>
    public void SetType(Types value, System.Action action = null)
    {
        // Asking for the current type does nothing, so Show(Types) resets _type to force a flip.
        if (_type == value) return;

        // The state is reset to Normal before the flip, so the sprite picked afterwards is the
        // normal one unless the state turns Disabled during the flip-out.
        _state = States.Normal;
        _type = value;
        _isFlipping = true;
        // Stopping actions here also ends a Bounce loop left from an earlier EndTurn state.
        StopAllActions();

        Animations.VerticalFlipOut(this, 0, null, () =>
        {
            switch (_type)
            {
                case Types.Army:
                    NormalSpritePath = "ArmyButton";
                    // Raises ConsulStateEvent with Normal when BrokersBoard.IsAbleToOpen holds,
                    // otherwise Disabled.
                    Events.Instance.Raise(new ConsulStateEvent(true, BrokersBoard.IsAbleToOpen ? States.Normal : States.Disabled));
                    break;
                case Types.Map:
                    NormalSpritePath = "MapButton";
                    break;
                case Types.EndTurn:
                    NormalSpritePath = "EndTurnButton";
                    Bounce();
                    break;
            };

            _sprite.SetSprite(_data, _state == States.Disabled ? DisabledSpritePath : NormalSpritePath);

            if (action != null)
            {
                action();
            }

            // While hidden the button stays flipped out and _isFlipping stays true, so presses are
            // ignored until Show.
            if (!_isHidden)
            {
                Animations.VerticalFlipIn(this, 0, () =>
                {
                    _isFlipping = false;
                });
            }
        });
    }
    /// <summary>
    /// Restore button to default position and icon
    /// </summary>
    public static void RestoreUI()
    {
        // Places the button horizontally centred at height 130 with depth -10.
        Gameplay.Instance.CentralButton.transform.position = new Vector3(Help.ScreenCenter.x, 130, -10);

        Gameplay.Instance.ShowTopPanel();
        Gameplay.Instance.ShowBottomPanel();
    }
    /// <summary>
    /// Loading without parameters is not supported
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading CenterButton without parameters doesn't supported!");
    }
    /// <summary>
    /// Loading with parameters
    /// </summary>
    /// <param name="type">Initial icon type</param>
    public void Load(Types type)
    {
        _type = type;

        CollectionPath = "Atlases/Gameplay/Gameplay";
        // Only Army gets its own sprite here; an initial Map or EndTurn both start with MapButton.
        NormalSpritePath = type == Types.Army ? "ArmyButton" : "MapButton";

        _icon = new GameObject("StatusBack").AddComponent<KSprite>();
        _icon.transform.parent = gameObject.transform;
        _icon.Color = Palette.LightGreen;
        _icon.transform.localPosition = new Vector3(57.0f, -32.0f, -0.1f);
        _icon.Load("Atlases/Gameplay/Gameplay", "ButtonCounter");

        _counter = new GameObject("StatusText").AddComponent<KText>();
        _counter.transform.parent = _icon.gameObject.transform;
        _counter.FontPath = "Fonts/Rodchenko";
        _counter.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _counter.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _counter.FontSize = 36;
        _counter.Color = Color.black;
        _counter.transform.localPosition = new Vector3(0, -3, -0.1f);
        _counter.Text = "!";
        _counter.Load();

        // Zero x scale plus an inactive object keep the badge hidden until ShowNotification flips
        // it in.
        _icon.transform.localScale = new Vector3(0, 1, 1);
        _icon.gameObject.SetActive(false);

        OnPressed += (sender, args) =>
        {
            // Presses during any flip, or while hidden, are dropped.
            if (_isFlipping) return;

            switch (_type)
            {
                case Types.Army:
                    // The army hall is built only after the root control finishes closing, and the
                    // button then switches to Map so the next press exits to the map.
                    Gameplay.Instance.RootControl.Close(() =>
                    {
                        ArmyHall army = new GameObject("Army").AddComponent<ArmyHall>();
                        army.transform.parent = Gameplay.Instance.transform;
                        army.transform.position = Help.ScreenCenter;
                        army.LoadManage();

                        SetType(Types.Map);
                    });
                    break;
                case Types.Map:
                case Types.EndTurn:
                    SoundManager.Instance.PlaySfx("Audio/SFX/click_map");
                    Help.ExitToMap(NextTurn, LastAudienceRegion);
                    break;
            };
        };
        base.Load();
    }
    /// <summary>
    /// Showing notification about available recruit
    /// </summary>
    public void ShowNotification()
    {
        _icon.gameObject.SetActive(true);
        Animations.VerticalFlipIn(_icon);
    }
    /// <summary>
    /// Hiding recruit notification 
    /// </summary>
    public void HideNotification()
    {
        Animations.VerticalFlipOut(_icon, 0, null, () =>
        {
            _icon.gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// Showing without flipping using default parameters
    /// </summary>
    public void Show()
    {
        _isHidden = false;
        _isFlipping = true;
        StopAllActions();

        Animations.VerticalFlipIn(this, 0, () =>
        {
            _isFlipping = false;
        });
    }
    /// <summary>
    /// Showing with new icon type
    /// </summary>
    /// <param name="value">New icon's type</param>
    public void Show(Types value, System.Action action = null)
    {
        _isHidden = false;
        StopAllActions();
        // An out-of-range value never equals the requested type, so SetType always flips even if
        // the type is unchanged.
        _type = (Types)(-1);
        SetType(value, action);
    }
    /// <summary>
    /// Hide button
    /// </summary>
    public void Hide(System.Action callBack = null)
    {
        _isHidden = true;
        _isFlipping = true;
        StopAllActions();

        Animations.VerticalFlipOut(this, 0, null, callBack);
    }
    /// <summary>
    /// Start endless bounce animation
    /// </summary>
    public void Bounce()
    {
        // Loops forever: a pause of 5, an eased scale up to 1.17 over 0.7, then a bounce back to
        // 1.0 over 0.4, until StopAllActions in SetType, Show or Hide ends it.
        RunAction(new Alpha.ActionRepeatForever(
            new Alpha.ActionSequence(
                new Alpha.ActionDelay(5),
                new Alpha.ActionEaseElasticOut(
                    new Alpha.ActionEaseBackIn(
                        new Alpha.ActionScaleTo(1.17f, 0.7f, Alpha.Axes.All), 1.70158f), 0.7853982f),
                new Alpha.ActionEaseBounceOut(
                    new Alpha.ActionScaleTo(1.0f, 0.4f, Alpha.Axes.All)))));
    }
    /// <summary>
    /// Changed color
    /// </summary>
    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            // Only alpha is passed to the badge and its text; their own colours stay.
            base.Color = value;
            _icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
            _counter.Color = new Color(_counter.Color.r, _counter.Color.g, _counter.Color.b, value.a);
        }
    }
}
