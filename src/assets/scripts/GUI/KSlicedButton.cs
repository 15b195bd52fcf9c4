/*
 * Button drawn by a tk2d sliced sprite that Load adds to the object, stretched to Size, with a
 * touch collider at least Help.TouchAreaMinSize. Setting State recolours the sprite for normal,
 * pressed or disabled and sets the label's alpha. Color, Size, SortingOrder and the borders go
 * straight to the sprite once it exists and are only kept in fields before then.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSlicedButton")]
public class KSlicedButton : KButton {
    private const float COLOR_SHIFT = 0.1f;
    private const float BORDER = 0.5f;

    public string CollectionPath = string.Empty;
    public string NormalSpritePath = string.Empty;

    private Color _normalColor = Color.white;
    private Color? _disabledColor;
    private float _borderTop = BORDER;
    private float _borderBottom = BORDER;

    protected tk2dSlicedSprite _sprite;

    public Color NormalColor {
        get {
            return _normalColor;
        }

        set {
            _normalColor = value;
        }
    }

    /// <summary>
    /// Colour of the pressed button: the normal one, lighter
    /// </summary>
    public Color PressedColor {
        get {
            // Adds 0.1 to each colour channel and keeps alpha, so normal (0.5, 0.5, 0.5, 1) gives
            // (0.6, 0.6, 0.6, 1).
            return new Color(_normalColor.r + COLOR_SHIFT, _normalColor.g + COLOR_SHIFT, _normalColor.b + COLOR_SHIFT, _normalColor.a);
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

    public float BorderTop {
        get {
            return _borderTop;
        }

        set {
            _borderTop = value;
            UpdateBorder();
        }
    }

    public float BorderBottom {
        get {
            return _borderBottom;
        }

        set {
            _borderBottom = value;
            UpdateBorder();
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
        // Reads the sprite's current colour, or the normal colour before Load; a colour set here
        // stays on the sprite only until the next State change replaces it.
        get {
            return _sprite != null ? _sprite.color : _normalColor;
        }

        set {
            _color = value;
            if(_sprite != null) {
                _sprite.color = value;
            }
            if(Label != null) {
                // Only the label's alpha follows the button's colour.
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
            }
        }
    }

    public override Vector2 Size {
        get {
            return _size;
        }

        set {
            _size = value;

            if(_sprite != null) {
                _sprite.dimensions = _size;
            }

            if(collider != null) {
                // Vector3.Max takes the larger value on each axis, so a small button still gets a
                // touch area of at least Help.TouchAreaMinSize.
                collider.size = Vector3.Max(_size, Help.TouchAreaMinSize);
            }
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
        // A button with no size set gets KSimpleButton.DEFAULT_SIZE.
        if(_size == Vector2.zero) {
            _size = KSimpleButton.DEFAULT_SIZE;
        }

        _sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        _sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        _sprite.SetSprite(Resources.Load<tk2dSpriteCollectionData>(CollectionPath), NormalSpritePath);
        _sprite.dimensions = _size;
        // Borders set before Load were only stored; they reach the sprite here.
        UpdateBorder();

        base.Load();

        collider.size = Vector3.Max(_size, Help.TouchAreaMinSize);
        // The sprite takes the sorting order the button holds, then UpdateSprite gives it the
        // colour of the current state.
        _sprite.SortingOrder = base.SortingOrder;
        UpdateSprite();
    }

    private void UpdateBorder() {
        if(_sprite != null) {
            // Left and right borders are always BORDER; only top and bottom can be set.
            _sprite.SetBorder(BORDER, _borderBottom, BORDER, _borderTop);
        }
    }

    /// <summary>
    /// Shows the colour of the current state
    /// </summary>
    private void UpdateSprite() {
        if(_sprite == null) {
            return;
        }

        if(_state == States.Pressed) {
            _sprite.color = PressedColor;
        } else if(_state == States.Disabled) {
            _sprite.color = DisabledColor;
        } else {
            _sprite.color = _normalColor;
        }

        if(Label != null) {
            // The label's alpha becomes TransparencyFactor while disabled and 1 otherwise,
            // replacing any alpha the Color setter gave it.
            Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, _state == States.Disabled ? TransparencyFactor : 1);
        }
    }
}
