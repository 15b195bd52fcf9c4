/*
 * Touch button that can build a text label child, then attaches press, release and tap gestures
 * plus a 2D box collider. A press puts it in Pressed, a release returns it to Normal and plays the
 * click sound, and a tap raises OnPressed; none of these happen while Disabled. The State setter
 * dims the button and label alpha when Disabled. Sorting order and layer changes are passed on to
 * the label once it exists.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;

public class KButton : KGUI {
    /// <summary>
    /// Shared fallback played on release when ClickSfx is null.
    /// </summary>
    public static AudioClip ClickDefaultSfx = null;
    public AudioClip ClickSfx;
    public AudioClip InactiveClickSfx;

    protected States _state = States.Normal;
    public string FontPath = string.Empty;
    public int FontSize = 36;
    public TextLabel.HorizontalAlignment TextHorizontalAnchor;
    public TextLabel.VerticalAlignment TextVerticalAnchor;
    public float TextOffsetY;
    public float TextOffsetX;
    private KText _label;
    protected BoxCollider2D collider;
    public Color TextColor = new Color(1, 1, 1, 1);

    public float TransparencyFactor = 0.6f;

    private PressGesture _pressGesture;
    private ReleaseGesture _releaseGesture;
    private TapGesture _tapGesture;
    /// <summary>
    /// Holds text assigned before Load creates the label; Load copies it in.
    /// </summary>
    private string _text = string.Empty;

    public event EventHandler OnPressed;

    public override int SortingOrder {
        get { return base.SortingOrder; }
        set {
            base.SortingOrder = value;
            if(Label != null) {
                Label.SortingOrder = value;
            }
        }
    }

    public override int Layer {
        get { return base.Layer; }
        set {
            base.Layer = value;
            if(Label != null) {
                Label.Layer = value;
            }
        }
    }

    public virtual States State {
        get { return _state; }
        set {
            _state = value;
            if (_state == States.Disabled) {
                // Only alpha changes: Disabled uses TransparencyFactor, every other state is fully
                // opaque, and the label keeps its own RGB.
                Color = new Color(1, 1, 1, TransparencyFactor);
                if(Label != null) {
                    Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b,  TransparencyFactor);
                }
            } else {
                Color = new Color(1, 1, 1, 1);
                if(Label != null) {
                    Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, 1);
                }
            }
        }
    }

    public virtual string Text {
        get {
            return Label == null ? _text : Label.Text;
        }

        set {
            _text = value;
            if(Label != null) {
                Label.Text = value;
            }
        }
    }
    
    public KText Label {
        get {
            return _label;
        }
        
        // The protected setter lets subclasses supply their own label.
        protected set {
            _label = value;
        }
    }

    public override void Load() {
        // The label exists only when a font path is set; otherwise Label stays null and Text reads
        // from _text.
        if (FontPath != string.Empty) {
            _label = new GameObject("Label").AddComponent<KText>();
            _label.Layer = Layer;
            _label.transform.parent = gameObject.transform;
            _label.SortingOrder = SortingOrder;
            _label.transform.localPosition = new Vector3(TextOffsetX, TextOffsetY, -2.0f);
            _label.FontPath = FontPath;
            _label.FontSize = FontSize;
            _label.Text = _text;
            _label.Color = TextColor;
            _label.HorizontalAlignment = TextHorizontalAnchor;
            _label.VerticalAlignment = TextVerticalAnchor;
            _label.Load();
        }

        _pressGesture = gameObject.AddComponent<PressGesture>();
        _releaseGesture = gameObject.AddComponent<ReleaseGesture>();
        _tapGesture = gameObject.AddComponent<TapGesture>();
        // The collider is enlarged per axis to at least Help.TouchAreaMinSize; if that minimum
        // were 60x60, a 100x40 collider would become 100x60.
        collider = gameObject.AddComponent<BoxCollider2D>();

        //! min size for button
        collider.size = Vector3.Max(collider.size, Help.TouchAreaMinSize);
        
        // A press on a disabled button reacts only when InactiveClickSfx is set, running the
        // OnInactivePress hook and then playing that sound.
        _pressGesture.StateChanged += (sender, args) => {
            if(args.State == Gesture.GestureState.Ended) {
                if (State != States.Disabled) {
                    OnPress();
                } else if(InactiveClickSfx != null) {
                    OnInactivePress();
                    SoundManager.Instance.PlaySfx(InactiveClickSfx);
                }
            }
        };

        // The click sound comes from OnUnpress, so it plays on release rather than on press.
        _releaseGesture.StateChanged += (sender, args) => {
            if(args.State == Gesture.GestureState.Ended && State != States.Disabled) {
                OnUnpress();
            }
        };

        // OnPressed fires from the tap gesture, separate from the press/release pair that drives
        // the visual state.
        _tapGesture.StateChanged += (sender, args) => {
            if(args.State == Gesture.GestureState.Ended && OnPressed != null && State != States.Disabled) {
                InvokePress();
            }
        };

        // Runs last so that _isLoaded becomes true only after the label and gestures exist.
        base.Load();
    }

    public virtual void InvokePress() {
        if(OnPressed != null) {
            OnPressed(this, EventArgs.Empty);
        }
    }

    protected virtual void OnPress() {
        State = States.Pressed;
    }

    /// <summary>
    /// Empty hook for subclasses, called before the inactive sound plays.
    /// </summary>
    protected virtual void OnInactivePress() {
    }
    
    protected virtual void OnUnpress() {
        State = States.Normal;
        SoundManager.Instance.PlaySfx(ClickSfx != null ? ClickSfx : ClickDefaultSfx);
    }
    
    
    /// <summary>
    /// Class-based enumeration: states are compared by reference to these static instances, and the
    /// protected constructor lets subclasses define more.
    /// </summary>
    public class States{
        public static readonly States Normal = new States("Normal");
        public static readonly States Pressed = new States("Pressed");
        public static readonly States Disabled = new States("Disabled");

        protected States(string value) {
            Value = value;
        }

        public string Value { get; private set; }

        public override string ToString() {
            return Value;
        }
    }
}
