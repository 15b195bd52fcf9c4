/*
 * Shows a list of hints one at a time, changed by swiping left or right, with a row of dots
 * marking the current hint and an optional close button. Load builds the dots, two text labels
 * that take turns being shown, a box collider sized to the text and a pan gesture. A horizontal
 * drag past PanDistance calls Switch, which fills the hidden label with the next or previous hint.
 * Switch slides that label in while the shown one slides out, and swaps the roles of _current and
 * _hided. _inAction blocks further swipes until the outgoing slide ends; closing fades the
 * control, invokes OnClose and destroys the object.
 */
using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Help list of panning hints
/// </summary>
public class HintControl : KGUI
{
    #region Constants
    private const int DotsMargin = 20;
    /// <summary>
    /// Serves both as the horizontal gap between dots and as the drag distance, in local units,
    /// that triggers a switch.
    /// </summary>
    private const float PanDistance = 20f;
    /// <summary>
    /// Height of the hint text above the row of dots.
    /// </summary>
    private const float VOffset = 30f;
    #endregion

    #region Fields
    private string[] _hints;
    private KSprite[] _dots;
    private KText _fstHint;
    private KText _sndHint;
    private KText _hided;
    private KText _current;
    private BoxCollider2D _collider;
    private KSpriteButton _closeButton;
    /// <summary>
    /// Index of the shown hint and of the filled dot; it wraps around at both ends of _hints.
    /// </summary>
    private int _activeHintId;

    private readonly Color COLOR = Palette.SoftGray;
    /// <summary>
    /// Horizontal drag summed since the current gesture began.
    /// </summary>
    private float _panStartedIn;
    /// <summary>
    /// Set once a drag has switched, so one gesture moves at most one hint.
    /// </summary>
    private bool _panExecuted;
    private bool _inAction;

    /// <summary>
    /// Called when hints are closed
    /// </summary>
    public Action OnClose;
	#endregion


    #region Props

    /// <summary>
    /// Hint control setting sorting order
    /// </summary>
    public override int SortingOrder
    {
        get { return base.SortingOrder; } 
        set
        {
            base.SortingOrder = value;
            // Here and in the other setters, the null checks let the setter run before Load
            // creates the children; until then only the base value changes.
            if (_fstHint != null)
                _fstHint.SortingOrder = value;
            if (_sndHint != null)
                _sndHint.SortingOrder = value;
            if (_closeButton != null)
                _closeButton.SortingOrder = value;

            if (_dots == null)
                return;

            for (var i = 0; i < _dots.Length; i++)
                _dots[i].SortingOrder = value;
        }
    }

    /// <summary>
    /// Sorting layer
    /// </summary>
    public override int Layer
    {
        set
        {
            base.Layer = value;
            if (_fstHint != null)
                _fstHint.gameObject.layer = value;
            if (_sndHint != null)
                _sndHint.gameObject.layer = value;
            if (_closeButton != null)
                _closeButton.Layer = value;

            if (_dots == null)
                return;

            for (var i = 0; i < _dots.Length; i++)
                _dots[i].gameObject.layer = value;
        }
        get { return base.Layer; }
    }

    #endregion
    #region Public methods

    /// <summary>
    /// Hint control loading see overload
    /// </summary>
    public override void Load()
    {
        throw new NotSupportedException("Loading HintControl without parameters doesn't supported!");
    }

    /// <summary>
    /// Hint control loading 
    /// </summary>
    /// <param name="canBeClosed">Flag if hints can be closed</param>
    /// <param name="hints">Hints list</param>
    public void Load(bool canBeClosed, params string[] hints)
    {
        // hints must hold at least one entry, since both labels read _hints[0] and the final size
        // reads _dots[0].
        _activeHintId = 0;
        _hints = hints;

        _dots = new KSprite[_hints.Length];
        for (var i = 0; i < _dots.Length; i++)
        {
            var dot = new GameObject("dot").AddComponent<KSprite>();
            dot.transform.parent = transform;
            // Dots are centred on the control: with four hints they land at x -30, -10, 10 and 30.
            dot.transform.localPosition = new Vector3(PanDistance*((_dots.Length - 1)*-0.5f + i), 0, 0);

            dot.gameObject.layer = Layer;
            dot.SortingOrder = SortingOrder;
            // Only the first dot starts filled, matching _activeHintId 0.
            dot.Load("Atlases/Gameplay/Gameplay", i == 0 ? "HintDot" : "HintEmptyDot");
            _dots[i] = dot;
        }

        _fstHint = new GameObject("First").AddComponent<KText>();
        _fstHint.transform.parent = transform;
        _fstHint.VerticalAlignment = TextLabel.VerticalAlignment.Top;
        _fstHint.gameObject.layer = Layer;
        _fstHint.SortingOrder = SortingOrder;
        _fstHint.FontPath = "Fonts/MyriadPro";
        _fstHint.FontSize = 30;
        _fstHint.MaxWidth = Help.ScreenSize.x * 0.9f;
        _fstHint.Text = "1. " + _hints[0];
        _fstHint.Load();
        _fstHint.ActionsLocalMode = true;
        // The first label starts as the shown one, raised VOffset above the dots.
        _fstHint.transform.localPosition = new Vector3(0, VOffset, -2f);

        _sndHint = new GameObject("Second").AddComponent<KText>();
        _sndHint.transform.parent = transform;
        _sndHint.transform.localPosition = new Vector3(0, 0, 0);
        _sndHint.VerticalAlignment = TextLabel.VerticalAlignment.Top;
        _sndHint.gameObject.layer = Layer;
        _sndHint.SortingOrder = SortingOrder;
        _sndHint.FontPath = "Fonts/MyriadPro";
        _sndHint.FontSize = 30;
        _sndHint.MaxWidth = Help.ScreenSize.x * 0.9f;
        _sndHint.Text = "1. " + _hints[0];
        _sndHint.Load();
        _sndHint.ActionsLocalMode = true;
        // The second label starts hidden; Switch overwrites its text before showing it.
        _sndHint.gameObject.SetActive(false);

        // Assigned after the labels and dots exist, so the Color setter reaches them.
        Color = COLOR;

        _collider = gameObject.AddComponent<BoxCollider2D>();
        // The touch area spans the screen width and the label height plus 40. It is shifted up so
        // it covers the text above the dots.
        _collider.size = new Vector2(Help.ScreenSize.x, _fstHint.Size.y + 40f);
        _collider.offset = new Vector2(0, _fstHint.Size.y * 0.5f + PanDistance);

        var pan = gameObject.AddComponent<TouchScript.Gestures.PanGesture>();
        pan.StateChanged += delegate(object sender, TouchScript.Gestures.GestureStateChangeEventArgs args){
            if (args.State == TouchScript.Gestures.Gesture.GestureState.Began)
            {
                // Each new drag starts counting from zero and may switch again.
                _panStartedIn = 0;
                _panExecuted = false;
            }
            else if (args.State == TouchScript.Gestures.Gesture.GestureState.Changed) 
            { 
                // Once a switch has happened, or while a slide is running, the rest of the drag is
                // ignored.
                if (_panExecuted || _inAction)
                    return;

                _panStartedIn += pan.LocalDeltaPosition.x;
                // Dragging right past 20 goes to the previous hint and dragging left past -20 goes
                // to the next; for example, deltas of 8, 9 and 5 sum to 22 and call Switch(false).
                if (_panStartedIn > PanDistance)
                {
                    _panExecuted = true;
                    Switch(false);
                }
                else if (_panStartedIn < -PanDistance)
                {
                    _panExecuted = true;
                    Switch(true);
                }
            }
        };

        if (canBeClosed)
        {   
            _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
            _closeButton.transform.parent = transform;
            _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
            _closeButton.NormalSpritePath = "HintClose";
            _closeButton.NormalColor = _color;
            _closeButton.Load();
            // Puts the close button at the right edge of the text area, which is 90% of the screen
            // width, level with the dots.
            _closeButton.transform.localPosition = new Vector3((Help.ScreenSize.x*0.9f - _closeButton.Size.x)*0.5f, 0, 0);
            _closeButton.OnPressed += delegate
                              {
                                  // Fades to alpha 0 over 0.3 s, then calls OnClose and destroys
                                  // the control, so OnClose runs while the object still exists.
                                  RunAction(new ActionSequence(
                                                    new ActionEaseExponentialIn(new ActionColorTo(new Color(_color.r, _color.g, _color.b, 0), 0.3f)),
                                                    new ActionCallFunc(delegate
                                                                           {
                                                                               if (OnClose != null)
                                                                                   OnClose();
                                                                               Destroy(gameObject);
                                                                           })));
                              };
        }

        _current = _fstHint;
        _hided = _sndHint;

        base.Load();

        // The size is the label size plus the VOffset gap and the dot row. It is written through
        // base.Size because this class's Size setter throws.
        base.Size = _fstHint.Size + new Vector2(0, VOffset + _dots[0].Size.y);
    }


    /// <summary>
    /// Animate hint appear
    /// </summary>
    /// <param name="delay">Animation delay</param>
    public void AnimateIn(float delay = 0)
    {
        // Delays accumulate: from delay 0 with four dots, the dots flip in at 0.1 to 0.4, and the
        // text and close button appear at 0.7.
        for (var i = 0; i < _dots.Length; i++)
            Animations.HorizontalFlipIn(_dots[i], delay += 0.1f);
        delay += 0.2f;
        Animations.FastShow(_current, _current.Size.y, delay+=0.1f);
        _current.Label.Update();

        if (_closeButton != null)
            Animations.VerticalFlipIn(_closeButton, delay);
    }

    /// <summary>
    /// Animate hint disappear
    /// </summary>
    /// <param name="delay">Animation delay</param>
    /// <param name="callback">Animation callback</param>
    public void AnimateOut(float delay, Action callback = null)
    {
        // This mirrors AnimateIn: from delay 0 with four dots, the close button goes at 0.1, the
        // dots at 0.2 to 0.5, and the text hides at 0.7. Only the text hide receives the callback.
        if (_closeButton != null)
            Animations.VerticalFlipOut(_closeButton, delay += 0.1f);
        for (var i = 0; i < _dots.Length; i++)
            Animations.HorizontalFlipOut(_dots[i], delay += 0.1f);
        delay += 0.2f;
        Animations.FastHide(_current, _current.Size.y, delay, callback);
    }
    #endregion

    #region Private methods
    private void Switch(bool toTheRight)
    {
        _inAction = true;
        // Whichever label is visible now becomes the one to hide, and the other receives the new
        // hint.
        if (_fstHint.Visible)
        {
            _hided = _fstHint;
            _current = _sndHint;
        }
        else
        {
            _hided = _sndHint;
            _current = _fstHint;
        }

        _dots[_activeHintId].SpriteName = "HintEmptyDot";
        // The index wraps: with four hints, moving left from 0 goes to 3, and moving right from 3
        // goes to 0.
        _activeHintId += toTheRight ? 1 : -1;
        if (_activeHintId < 0)
            _activeHintId = _hints.Length - 1;
        else if (_activeHintId > _hints.Length - 1)
            _activeHintId = 0;
        _dots[_activeHintId].SpriteName = "HintDot";

        _current.Text = string.Format("{0}. {1}", _activeHintId + 1, _hints[_activeHintId]);

        // The touch area is resized to the new text height.
        _collider.size = new Vector2(Help.ScreenSize.x, _current.Size.y + 40f);
        _collider.offset = new Vector2(0, _current.Size.y*0.5f + PanDistance);

        // The old label slides a full screen width away and fades out over 0.2 s; it moves
        // leftwards when moving right. Only when the fade ends is it hidden and _inAction cleared,
        // which re-enables swiping.
        _hided.RunAction(new ActionEaseExponentialIn(new ActionPositionBy(new Vector3(Help.ScreenSize.x * (toTheRight ? -1 : 1), 0, 0), 0.2f)));
        _hided.RunAction(new ActionSequence(
                            new ActionEaseExponentialIn(new ActionColorTo(new Color(_color.r, _color.g, _color.b, 0), 0.2f)),
                            new ActionCallFunc(delegate { _hided.Visible = false; _inAction = false; })));

        // The new label starts a screen width off on the opposite side, fully transparent, then
        // slides to the centre while fading in over 0.2 s.
        _current.transform.localPosition = new Vector3(Help.ScreenSize.x * (toTheRight ? 1 : -1), VOffset, 0);
        _current.Color = new Color(_color.r, _color.g, _color.b, 0);
        _current.Visible = true;
        _current.RunAction(new ActionEaseExponentialIn(
            new ActionUnion(new ActionPositionTo(new Vector3(0, VOffset, -2f), 0.2f),
                            new ActionColorTo(new Color(_color.r, _color.g, _color.b, 1), 0.2f))));
        base.Size = _current.Size + new Vector2(0, VOffset + _dots[0].Size.y);
    }
	#endregion
    #region Not supported methods and props

    /// <summary>
    /// Size getter
    /// </summary>
    public override Vector2 Size
    {
        // The size follows the shown hint, so outside writes are refused, while this class writes
        // base.Size itself.
        set { throw new NotImplementedException("You can not set the size of HintControl!"); }
        get { return base.Size; }
    }

    /// <summary>
    /// Color setter and getter setter setting all hints in a row
    /// </summary>
    public override Color Color
    {
        set
        {
            // Applies the same colour, alpha included, to both labels, the close button and every
            // dot.
            base.Color = value;
            if (_fstHint != null)
                _fstHint.Color = value;
            if (_sndHint != null)
                _sndHint.Color = value;
            if (_closeButton != null)
                _closeButton.Color = value;
            if (_dots == null)
                return;

            for (var i = 0; i < _dots.Length; i++)
                _dots[i].Color = value;
        } 
        
        get { return base.Color; }
    }
    #endregion

}
