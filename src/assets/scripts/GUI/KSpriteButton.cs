/*
 * Button drawn by a tk2d sprite from a Resources collection, with a touch collider sized to the
 * sprite's bounds. Its state picks both the sprite and the colour: pressed darkens the normal
 * colour, and disabled fades it and can swap to DisabledSpritePath. The label's alpha follows the
 * state. FadeIn and FadeOut animate the button's opacity through actions run on itself.
 */
using System;
using Alpha;
using UnityEngine;

[AddComponentMenu("K HUD/KSpriteButton")]
public class KSpriteButton : KButton {
    private const float PRESSED_FACTOR = 0.8f;

    public string CollectionPath = string.Empty;
    public string NormalSpritePath = string.Empty;
    public string DisabledSpritePath = string.Empty;

    private Color _normalColor = Color.white;
    private Color? _pressedColor;
    private Color? _disabledColor;

    protected tk2dSpriteCollectionData _data;
    protected tk2dSprite _sprite;

    public Color NormalColor {
        get {
            return _normalColor;
        }

        set {
            _normalColor = value;
        }
    }

    /// <summary>
    /// Colour of the pressed button; darker normal colour unless set
    /// </summary>
    public Color PressedColor {
        get {
            if(_pressedColor.HasValue) {
                return _pressedColor.Value;
            }
            // Multiplies each channel by 0.8 and keeps alpha, so white gives (0.8, 0.8, 0.8, 1).
            return new Color(_normalColor.r * PRESSED_FACTOR, _normalColor.g * PRESSED_FACTOR, _normalColor.b * PRESSED_FACTOR, _normalColor.a);
        }

        set {
            _pressedColor = value;
        }
    }

    /// <summary>
    /// Colour of the disabled button; half-transparent normal colour unless set
    /// </summary>
    public Color DisabledColor {
        get {
            if(_disabledColor.HasValue) {
                return _disabledColor.Value;
            }
            return new Color(_normalColor.r, _normalColor.g, _normalColor.b, _normalColor.a * TransparencyFactor);
        }

        set {
            _disabledColor = value;
        }
    }

    public override States State {
        get {
            return _state;
        }

        set {
            _state = value;
            UpdateSprite();
        }
    }

    public override Color Color {
        get {
            // Reads the sprite's current colour, or the normal colour before Load; the next State
            // change replaces a colour set here.
            return _sprite != null ? _sprite.color : _normalColor;
        }

        set {
            _color = value;
            if(_sprite != null) {
                _sprite.color = value;
            }
            if(Label != null) {
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
            }
        }
    }

    public override Vector2 Size {
        get {
            if(_sprite == null) {
                // Before Load the stored size is reported; after it, the sprite's bounds as Abs
                // values.
                return _size;
            }
            var size = _sprite.GetBounds().size;
            return new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));
        }
    }

    public override int SortingOrder {
        get {
            return base.SortingOrder;
        }

        set {
            base.SortingOrder = value;
            if(_sprite != null) {
                _sprite.SortingOrder = value;
            }
        }
    }

    public override void Load() {
        // The sprite is loaded first so that Size, used for the collider below, measures its
        // bounds rather than the stored size.
        LoadSprite();

        base.Load();

        // Vector3.Max keeps the touch area at least Help.TouchAreaMinSize on each axis, even for a
        // smaller sprite.
        collider.size = Vector3.Max(Size, Help.TouchAreaMinSize);
        _sprite.SortingOrder = base.SortingOrder;
        UpdateSprite();
    }

    /// <summary>
    /// Adds a new tk2dSprite component on each call and shows the normal sprite in the normal
    /// colour.
    /// </summary>
    protected virtual void LoadSprite() {
        _data = Resources.Load<tk2dSpriteCollectionData>(CollectionPath);
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(_data, NormalSpritePath);
        _sprite.color = _normalColor;
    }

    /// <summary>
    /// Scales the button's sprite only, not its label
    /// </summary>
    public void SetInternalScale(float x, float y, float z) {
        if(_sprite != null) {
            // Sets the tk2d sprite's own scale, not the transform's; the collider keeps the size
            // Load gave it.
            _sprite.scale = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Shows the button from transparent after a delay
    /// </summary>
    public void FadeIn(float delay, float duration) {
        var c = Color;
        // Alpha starts at zero, so nothing shows during the delay and the fade runs from
        // transparent to opaque.
        Color = new Color(c.r, c.g, c.b, 0);
        RunAction(new ActionSequence(new ActionDelay(delay), new ActionOpacityTo(1f, duration)));
    }

    /// <summary>
    /// Hides the button to transparent after a delay, then calls back
    /// </summary>
    public void FadeOut(float delay, float duration, Action callback = null) {
        // The callback is wrapped so a null one is allowed; it runs after the delay and the fade,
        // since the sequence keeps their order.
        RunAction(new ActionSequence(new ActionDelay(delay), new ActionOpacityTo(0f, duration), new ActionCallFunc(arg => {
            if(callback != null) {
                callback();
            }
        })));
    }

    /// <summary>
    /// Shows the sprite and colour of the current state
    /// </summary>
    private void UpdateSprite() {
        if(_sprite == null) {
            return;
        }

        // Each update starts from the normal sprite and colour, so leaving Disabled brings the
        // normal sprite back.
        string spriteName = NormalSpritePath;
        Color color = _normalColor;
        if(_state == States.Pressed) {
            color = PressedColor;
        } else if(_state == States.Disabled) {
            color = DisabledColor;
            if(!string.IsNullOrEmpty(DisabledSpritePath)) {
                spriteName = DisabledSpritePath;
            }
        }

        // An empty name leaves the sprite as it is.
        if(!string.IsNullOrEmpty(spriteName)) {
            _sprite.SetSprite(_data, spriteName);
        }
        _sprite.color = color;

        if(Label != null) {
            // Alpha becomes TransparencyFactor while disabled and 1 otherwise, replacing what the
            // Color setter gave the label.
            Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, _state == States.Disabled ? TransparencyFactor : 1);
        }
    }
}
