/*
 * Button drawn as a sliced "Rect" sprite tinted by state, with the label wrapped to 90% of its
 * width and the collider sized to match. The pressed tint is derived from the normal color unless
 * it is set explicitly. Load creates the sprite before the base button builds the label and
 * collider, and the Color accessors load the button on first use.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSimpleButton")]
public class KSimpleButton : KButton {
	public static readonly Vector2 DEFAULT_SIZE = new Vector2(235, 75);
	private const float COLOR_SHIFT = 0.1f;
	private Color _normalColor = Palette.Red;
	private Color? _pressedColor;
	
	protected KSlicedSprite _sprite;

	public Color NormalColor {
		get {
			return _normalColor;
		}

		set {
			_normalColor = value;
			// Clearing the cached tint makes PressedColor derive again from the new normal color.
			_pressedColor = null;
		}
	}

	public Color PressedColor {
		get {
			if(!_pressedColor.HasValue) {
				// Each RGB channel gains 0.1 and alpha is kept, so normal (0.5, 0.2, 0.2) gives
				// (0.6, 0.3, 0.3).
				_pressedColor = new Color(_normalColor.r + COLOR_SHIFT, _normalColor.g + COLOR_SHIFT, _normalColor.b + COLOR_SHIFT, _normalColor.a);
			}
			return _pressedColor.Value;
		}

		set {
			_pressedColor = value;
		}
	}

    public override int SortingOrder {
        get { return base.SortingOrder; }
        set {
            base.SortingOrder = value;
            if(_isLoaded) {
                _sprite.GetComponent<Renderer>().sortingOrder = value;
            }
        }
    }

    public override int Layer {
        get { return base.Layer; }
        set {
            base.Layer = value;
            if(_isLoaded) {
                _sprite.gameObject.layer = value;
                if(Label != null) {
                    Label.gameObject.layer = value;
                }
            }
        }
    }
    
    /// <summary>
    /// Replaces KButton's alpha dimming without calling it, so Disabled shows NormalColor at its
    /// own alpha.
    /// </summary>
    public override States State {
        get {
            return _state;
        }
        
        set {
            _state = value;
            if (_state == States.Pressed) {
                if(_sprite != null) {
                    _sprite.Color = PressedColor;
                }
            } else {
                if(_sprite != null) {
                    _sprite.Color = NormalColor;
                }
            }
        }
    }
    
    public override Vector2 Size {
        get {
            return _size;
        }
        
        set {
            _size = value;
            
            if(Label != null) {
                // The wrap width truncates: a width of 235 gives 211.
                Label.MaxWidth = (int)(_size.x * 0.9f);
            }
            
            if(_sprite != null) {
                _sprite.Size = _size;
            }
            
            if(GetComponent<Collider2D>() != null) {
                ((BoxCollider2D)GetComponent<Collider2D>()).size = new Vector2(_size.x, _size.y);
            }
        }
    }

    public override void Load() {
	    LoadSprite();

	    base.Load();
	    
	    if(FontPath != string.Empty) {
            Label.MaxWidth = (int)(_size.x * 0.9f);
	    }
        // Reassigning pushes the stored order to the sprite renderer, which the setter skipped
        // before loading.
        SortingOrder = SortingOrder;
    }

    protected virtual void LoadSprite() {
        _sprite = gameObject.AddComponent<KSlicedSprite>();
        _sprite.Load("Atlases/Gameplay/Gameplay", "Rect");
        _sprite.Size = Size;
        _sprite.Color = _normalColor;
    }

    public override Color Color {
        get {
	        // Reading or setting Color before Start forces Load.
	        if(!_isLoaded) {
		        Load();
	        }
	        
            return _sprite.Color;
        }

        set {
			if(!_isLoaded) {
				Load();
			}
            
            if(_sprite != null) {
                _sprite.Color = value;
            }
            if(Label != null) {
                // The label takes only the new alpha and keeps its own RGB.
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
            }
        }
    }
}
