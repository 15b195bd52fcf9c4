using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

/// <summary>
/// Menu that scrolls its child objects like a carrousel
/// </summary>
public class CarrouselMenu : KGUI
{
    /// <summary>
    /// Style of object scrolling, linear or circular
    /// </summary>
    public enum ScrollStyle
    {
        Linear,
        Round
    }
    /// <summary>
    /// Scroll orientation between vertical or horizontal
    /// </summary>
    public enum ScrollOrientation
    {
        Horizontal,
        Vertical
    }
    /// <summary>
    /// Selected option has changed
    /// </summary>
    public event ListHandler SelectedChanged;

    /// <summary>
    /// Style of object scrolling, linear or circular
    /// </summary>
    public ScrollStyle Style;
    /// <summary>
    /// Size of the scrolling area with active touch control
    /// </summary>
    public Vector2 ColliderSize { get { return _colliderSize; } set { _colliderSize = value; UpdateCollider(); } }
    /// <summary>
    /// Z position of the scrolling collider
    /// </summary>
    public float ColliderZOffset { get { return _rCollider.transform.localPosition.z; } set { _rCollider.transform.localPosition = new Vector3(_rCollider.transform.localPosition.x, _rCollider.transform.localPosition.y, value); _lCollider.transform.localPosition = new Vector3(_lCollider.transform.localPosition.x, _lCollider.transform.localPosition.y, value); } }
    /// <summary>
    /// Distance between childs
    /// </summary>
    public float DistanceStep { get { return _distanceStep; } set { _distanceStep = value; UpdateLimit(); SetPositions(); } }
    /// <summary>
    /// Additional offset distance along z for each child
    /// </summary>
    public float ChildsZOffset;
    /// <summary>
    /// Scroll orientation between vertical or horizontal
    /// </summary>
    public ScrollOrientation Orientation { get { return _scrollOrientation; } set { _scrollOrientation = value; UpdateCollider(); } }
    /// <summary>
    /// Return selected object
    /// </summary>
    public KGUI Selected
    {
        get
        {
            // Null on an empty list.
            if (_childs != null && _childs.Count > 0)
                return _childs[_selectedIndex];
            return null;
        }
    }
    /// <summary>
    /// Return selected object index
    /// </summary>
    public int SelectedId
    {
        get
        {
            return _selectedIndex;
        }
    }
    /// <summary>
    /// Select an element from a index
    /// </summary>
    /// <param name="value">Index</param>
    public void SetSelection(int value)
    {
        _selectedIndex = value;
        UpdateLimit();
        SetPositions();
        Sort();
        UpdateChilds();
        // Raised even when the index did not change.
        if (SelectedChanged != null)
            SelectedChanged(Selected, _selectedIndex);
    }
    /// <summary>
    /// Total of childs
    /// </summary>
    public int Count { get { return _childs.Count; } }
    /// <summary>
    /// Get child element by index
    /// </summary>
    public KGUI this[int i] { get { return _childs[i]; } }
    /// <summary>
    /// Speed of scroll deceleration, lower value = more 'smooth' deceleration
    /// </summary>
    public float MomentumForce = 4f;
    /// <summary>
    /// Speed of snaping to childs, when scroll ends
    /// </summary>
    public float SnapPerSecond = 100;
    /// <summary>
    /// Speed of scroll to clicked child
    /// </summary>
    public float TapSwitchSpeed = 500;
    /// <summary>
    /// Minimal distance, when momentum will stop and snaping will start
    /// </summary>
    public float DeadZone = 1;
    /// <summary>
    /// Scale of childs at positions
    /// </summary>
    public float ScaleStep = 0.1f;
    /// <summary>
    /// Alpha value of echilds when useing scale
    /// </summary>
    public float ScaleToAlpha = 3;
    /// <summary>
    /// Max scale for childs
    /// </summary>
    public float MaxScale = 1;
    /// <summary>
    /// True if tap to object enabled
    /// </summary>
    public bool TapEnabled = true;
    /// <summary>
    /// True if user can interact with widget
    /// </summary>
    public bool UserInteractive = true;
    /// <summary>
    /// Additional offset distance along z for all elements
    /// </summary>
    public float ChildsZMargin = 0.1f;

    /// <summary>
    /// childs of widget
    /// </summary>
    protected List<KGUI> _childs = new List<KGUI>();
    /// <summary>
    /// Logic position of childs
    /// </summary>
    protected List<float> _positions = new List<float>();
    /// <summary>
    /// Logic order of indexes
    /// </summary>
    protected List<int> _indexes = new List<int>();

    /// <summary>
    /// Size of collider
    /// </summary>
    [SerializeField]
    private Vector2 _colliderSize = Help.TargetScreenSize;
    /// <summary>
    /// Step size between childs
    /// </summary>
    [SerializeField]
    private float _distanceStep = 100;
    /// <summary>
    /// Scroll orientation between vertical or horizontal
    /// </summary>
    [SerializeField]
    private ScrollOrientation _scrollOrientation = ScrollOrientation.Vertical;
    /// <summary>
    /// Index of selected child
    /// </summary>
    protected int _selectedIndex;
    /// <summary>
    /// collider of swipe area
    /// </summary>
    private BoxCollider2D _rCollider;
    /// <summary>
    /// collider of swipe area
    /// </summary>
    private BoxCollider2D _lCollider;
    /// <summary>
    /// momentum pan gesture
    /// </summary>
    private PanGesture _pan;
    /// <summary>
    /// top logic position limit of childs
    /// </summary>
    private int _max;
    /// <summary>
    /// bottom logic position limit of childs
    /// </summary>
    private int _min;
    /// <summary>
    /// logic limit of childs
    /// </summary>
    private float _limit;
    /// <summary>
    /// momentum process
    /// </summary>
    private Coroutine _momentum;
    /// <summary>
    /// snap process
    /// </summary>
    private Coroutine _snaping;

    /// <summary>
    /// Called when serialized values have changed
    /// </summary>
    private void OnValidate()
    {
        UpdateLimit();
        SetPositions();
        Sort();
        UpdateChilds();
        // In the editor OnValidate can run before Awake has created the colliders.
        if (_rCollider != null && _lCollider != null)
            UpdateCollider();
    }

    /// <summary>
    /// Layer of widget
    /// </summary>
    public override int Layer
    {
        get
        {
            return gameObject.layer;
        }
        set
        {
            gameObject.layer = value;
            // Colliders follow the widget's layer so touches on that layer still reach them. Awake
            // must have run first.
            _rCollider.gameObject.layer = value;
            _lCollider.gameObject.layer = value;
        }
    }
    /// <summary>
    /// Inits vars
    /// </summary>
    protected virtual void Awake()
    {
        _rCollider = new GameObject("Right").AddComponent<BoxCollider2D>();
        _rCollider.transform.parent = transform;
        _rCollider.transform.Translate(0, 0, -0.2f);

        _lCollider = new GameObject("Left").AddComponent<BoxCollider2D>();
        _lCollider.transform.parent = transform;
        _lCollider.transform.Translate(0, 0, -0.2f);

        _pan = gameObject.AddComponent<PanGesture>();
        _pan.StateChanged += (sender, args) =>
        {
            if (!UserInteractive) return;

            float delta = Orientation == ScrollOrientation.Horizontal ? _pan.LocalDeltaPosition.x : _pan.LocalDeltaPosition.y;

            switch (args.State)
            {
                // A new touch stops momentum and snapping so the finger takes over the positions.
                case Gesture.GestureState.Began:
                    if (_momentum != null) StopCoroutine(_momentum);
                    if (_snaping != null) StopCoroutine(_snaping);
                    break;
                case Gesture.GestureState.Changed:
                    Scroll(CorrectDelta(delta));
                    break;
                case Gesture.GestureState.Ended:
                    if (_momentum != null) StopCoroutine(_momentum);
                    if (_snaping != null) StopCoroutine(_snaping);
                    // Release velocity is the last frame's delta divided by the frame time.
                    _momentum = StartCoroutine(Momentum(CorrectDelta(delta) / Time.deltaTime));
                    break;
            };
        };

        TapGesture rTap = _rCollider.gameObject.AddComponent<TapGesture>();
        rTap.StateChanged += (sender, args) =>
        {
            if (UserInteractive && TapEnabled && rTap.State == Gesture.GestureState.Ended && _snaping == null)
            {
                // The right half steps to the next child, wrapping from last to first. Ignored
                // while a snap is running.
                _snaping = StartCoroutine(Snap(_selectedIndex == _childs.Count - 1 ? 0 : _selectedIndex + 1, TapSwitchSpeed));
            }
        };

        TapGesture lTap = _lCollider.gameObject.AddComponent<TapGesture>();
        lTap.StateChanged += (sender, args) =>
        {
            if (UserInteractive && TapEnabled && lTap.State == Gesture.GestureState.Ended && _snaping == null)
            {
                // The left half steps to the previous child, wrapping from first to last.
                _snaping = StartCoroutine(Snap(_selectedIndex == 0 ? _childs.Count - 1 : _selectedIndex - 1, TapSwitchSpeed));
            }
        };
    }
    /// <summary>
    /// Loading widget
    /// </summary>
    public void Start()
    {
        // Setup runs once unless JumpTo clears the flag.
        if (_isLoaded) return;

        if (Orientation == ScrollOrientation.Horizontal)
        {
            // The pan locks to the scroll axis only here. Changing Orientation later moves the
            // colliders, but this axis stays until Start runs again, as JumpTo forces.
            _pan.ThresholdAxis = SimplePanGesture.Axis.OnlyX;
        }
        else
        {
            _pan.ThresholdAxis = SimplePanGesture.Axis.OnlyY;
        }
        SetPositions();
        Sort();
        UpdateChilds();
        UpdateCollider();

        _isLoaded = true;
    }
    /// <summary>
    /// Size of the content. That is not the same as the area with applied be scale
    /// </summary>
    public override Vector2 Size
    {
        get { return _colliderSize; }
    }
    /// <summary>
    /// Update scroll collider
    /// </summary>
    private void UpdateCollider()
    {
        if (Orientation == ScrollOrientation.Horizontal)
        {
            // The area is split into two halves, each centered a quarter of the size from the
            // middle. Width 1000 gives two 500-wide colliders at x = ±250. In vertical mode
            // "Right" is the upper half.
            float halfWidth = _colliderSize.x * 0.5f;

            _rCollider.offset = new Vector2(halfWidth * 0.5f, 0);
            _rCollider.size = new Vector2(halfWidth, _colliderSize.y);

            _lCollider.offset = new Vector2(halfWidth * -0.5f, 0);
            _lCollider.size = new Vector2(halfWidth, _colliderSize.y);
        }
        else
        {
            float halfHeight = _colliderSize.y * 0.5f;

            _rCollider.offset = new Vector2(0, halfHeight * 0.5f);
            _rCollider.size = new Vector2(_colliderSize.x, halfHeight);

            _lCollider.offset = new Vector2(0, halfHeight * -0.5f);
            _lCollider.size = new Vector2(_colliderSize.x, halfHeight);
        }
    }
    /// <summary>
    /// Adding childs to scroll
    /// </summary>
    /// <param name="childs">Childs ot add</param>
    public void AddChilds(params KGUI[] childs)
    {
        for (int i = 0; i < childs.Length; i++)
        {
            _childs.Add(childs[i]);
            childs[i].transform.parent = transform;
            // Provisional values; SetPositions below relays every child around the selection.
            _positions.Add(_positions.Count == 0 ? 0 : (_positions[_positions.Count - 1] + _distanceStep));
            _indexes.Add(_indexes.Count == 0 ? 0 : (_indexes[_indexes.Count - 1] + 1));
        }
        UpdateLimit();
        SetPositions();
        Sort();
        UpdateChilds();
    }
    /// <summary>
    /// Remove all childs from scroll widget
    /// </summary>
    /// <param name="destroyChilds">If true, childs will be destroyed</param>
    /// <param name="newParent">New parent to childs</param>
    public void Clear(bool destroyChilds = false, Transform newParent = null)
    {
        for (int i = 0; i < _childs.Count; i++)
        {
            if (destroyChilds)
            {
                Destroy(_childs[i].gameObject);
            }
            else
            {
                // Undoes the scale and alpha that UpdateChilds applied, so a reused child keeps no
                // carrousel look.
                _childs[i].transform.parent = newParent;
                _childs[i].transform.localScale = new Vector3(1, 1, 1);
                _childs[i].Color = Color.white;
            }
        }

        // _selectedIndex is left as is; SetPositions resets it when it no longer fits.
        _childs.Clear();
        _positions.Clear();
        _indexes.Clear();
    }
    /// <summary>
    /// get position of child
    /// </summary>
    /// <param name="element">child</param>
    /// <param name="position">position</param>
    /// <returns>true if the child was found</returns>
    public bool GetPositionOf(KGUI element, out float position)
    {
        for (int i = 0; i < _childs.Count; i++)
        {
            if (_childs[i] == element)
                return GetPositionOf(i, out position);
        }

        position = 0;
        return false;
    }
    /// <summary>
    /// get position of child
    /// </summary>
    /// <param name="idx">index of child</param>
    /// <param name="position">position</param>
    /// <returns>true if the index is valid</returns>
    public bool GetPositionOf(int idx, out float position)
    {
        if (idx >= 0 && idx < _positions.Count)
        {
            // World coordinate along the scroll axis plus the raw logic offset. Round-style
            // pull-in and transform scale are not applied.
            position = (Orientation == ScrollOrientation.Horizontal ? transform.position.x : transform.position.y) + _positions[idx];
            return true;
        }

        position = 0;
        return false;
    }
    /// <summary>
    /// Update limits of function stopping
    /// </summary>
    private void UpdateLimit()
    {
        // Half the child count plus one, in steps. With 6 children and step 100 this is (3 + 1) *
        // 100 = 400, so Sort wraps positions outside ±400. Mathf.RoundToInt rounds .5 to even, so
        // 5 children give 2, not 3.
        _limit = (Mathf.RoundToInt(_childs.Count * 0.5f) + 1) * _distanceStep;
    }
    /// <summary>
    /// Fetch positions to childs, using selectedIndex
    /// </summary>
    protected virtual void SetPositions()
    {
        // An out-of-range selection, including any selection on an empty list, falls back to 0.
        if (_selectedIndex < 0 || _selectedIndex >= _childs.Count)
            _selectedIndex = 0;

        _min = 0;
        _max = _positions.Count - 1;

        int counter = 0;

        // Lays children out relative to the selected one. With 5 children, selected 2 and step
        // 100, horizontal positions are -200, -100, 0, 100, 200. Vertical ones are negated, so the
        // first child sits on top.
        int currentIdx = -_selectedIndex;

        while (counter < _positions.Count)
        {
            _indexes[counter] = currentIdx;

            if (Orientation == ScrollOrientation.Horizontal)
            {
                _positions[counter] = currentIdx * _distanceStep;
            }
            else
            {
                _positions[counter] = -currentIdx * _distanceStep;
            }

            counter++;

            currentIdx = counter - _selectedIndex;
        }
    }
    /// <summary>
    /// Resorting of childs depending on visibility limit
    /// </summary>
    protected virtual void Sort()
    {
        int t = _min;
        int b = _max;
        int i = 0;

        // Each pass checks one slot from the low end (t, starting at _min) and one from the high
        // end (b, starting at _max), wrapping around the list, for at most half the count passes.
        // A slot past -_limit moves to one step beyond the highest position and becomes the new
        // _max. The mirror case below does the reverse. This is what makes the list loop
        // endlessly.
        while (i < _positions.Count / 2)
        {
            if (t >= _positions.Count)
                t = 0;
            if (b < 0)
                b = _positions.Count - 1;

            if (_positions[t] < -_limit)
            {
                _positions[t] = _positions[_max] + _distanceStep;

                // When the moved slot was the lowest one, a full scan finds the new lowest before
                // later passes read _positions[_min].
                if (_min == t)
                {
                    for (int k = 0; k < _positions.Count; k++)
                    {
                        if (_positions[k] < _positions[_min])
                            _min = k;
                    }
                }
                _max = t;
            }

            if (_positions[b] > _limit)
            {
                _positions[b] = _positions[_min] - _distanceStep;

                // Same rescan for the highest slot after it has moved to the low end.
                if (_max == b)
                {
                    for (int k = 0; k < _positions.Count; k++)
                    {
                        if (_positions[k] > _positions[_max])
                            _max = k;
                    }
                }
                _min = b;
            }

            i++;
            t++;
            b--;
        }

        // Indexes are rebuilt from positions after wrapping, so an index is the signed step count
        // from center: position -200 with step 100 gives -2.
        for (int k = 0; k < _indexes.Count; k++)
            _indexes[k] = (int)System.Math.Round(_positions[k] / _distanceStep);

        // Must run after wrapping so the nearest-to-center test sees final positions.
        CheckSelectedIndex();
    }
    /// <summary>
    /// Check childs positions for nearest to center
    /// </summary>
    protected void CheckSelectedIndex()
    {
        int prevId = _selectedIndex;

        for (int i = 0; i < _positions.Count; i++)
        {
            // Strict comparison keeps the current selection on ties.
            if (Mathf.Abs(_positions[i]) < Mathf.Abs(_positions[_selectedIndex]))
                _selectedIndex = i;
        }

        // Fires only on an actual change. SetSelection raises its own event regardless.
        if (prevId != _selectedIndex && SelectedChanged != null)
            SelectedChanged(_childs[_selectedIndex], _selectedIndex);
    }
    /// <summary>
    /// Correction of positions delta
    /// </summary>
    /// <param name="delta">position delta</param>
    /// <returns>corrected position</returns>
    protected virtual float CorrectDelta(float delta)
    {
        // Identity here; subclasses may reshape pan and momentum deltas.
        return delta;
    }
    /// <summary>
    /// Update childs position, scale and alpha depend on their positions
    /// </summary>
    protected virtual void UpdateChilds()
    {
        for (int i = 0; i < _childs.Count; i++)
        {
            KGUI v = _childs[i];

            // Distance from center in steps, times ScaleStep. Position 200, step 100 and ScaleStep
            // 0.1 give steps 0.2 and scale 0.8 * MaxScale. At steps >= 1 the scale is 0 and the
            // child is hidden.
            float steps = Mathf.Abs(_positions[i]) / DistanceStep * ScaleStep;
            float scale = ((steps > 1 ? 0 : (1 - steps))) * MaxScale;

            bool shw = scale > 0;

            // Round style multiplies the offset by the child's scale, pulling far children toward
            // center.
            float p = _positions[i] * (Style == ScrollStyle.Round ? scale : 1);
            // Children farther from center by index sit deeper along z, on top of a common
            // ChildsZMargin.
            float z = ChildsZMargin + Mathf.Abs(_indexes[i] * ChildsZOffset);

            shw = shw && IsPositionInside(p);

            v.gameObject.SetActive(shw);

            if (shw)
            {
                v.transform.localPosition = Orientation == ScrollOrientation.Vertical ? new Vector3(0, p, z) : new Vector3(p, 0, z);
                // Only x and y are scaled; the child's own z scale is kept.
                v.transform.localScale = new Vector3(scale, scale, v.transform.localScale.z);

                // Fade grows with the square of ScaleToAlpha. Steps 0.1 with the default 3 gives 1
                // - 0.1 * 9 = 0.1.
                float alpha = 1 - steps * Mathf.Pow(ScaleToAlpha, 2);
                v.Color = new Color(v.Color.r, v.Color.g, v.Color.b, alpha);
            }
        }
    }
    /// <summary>
    /// Is position inside been drawn area
    /// </summary>
    /// <param name="pos">handred position</param>
    /// <returns>true if position inside been drawn area</returns>
    protected bool IsPositionInside(float pos)
    {
        if (Orientation == ScrollOrientation.Vertical)
            return Mathf.Abs(pos) * 2 - DistanceStep < ColliderSize.y;
        return Mathf.Abs(pos) * 2 - DistanceStep < ColliderSize.x;
    }
    /// <summary>
    /// Scroll carrousel for delta factor
    /// </summary>
    /// <param name="delta">delta factor</param>
    protected void Scroll(float delta)
    {
        for (int i = 0; i < _positions.Count; i++)
            _positions[i] += delta;
        Sort();
        UpdateChilds();
    }
    /// <summary>
    /// Momentum process
    /// </summary>
    /// <param name="impulse">Momentum's impuls</param>
    private IEnumerator Momentum(float impulse)
    {
        // impulse is a speed in units per second. At zero it only starts a snap, and the negative
        // branch below does not loop.
        if (impulse == 0)
        {
            _snaping = StartCoroutine(Snap(_selectedIndex, SnapPerSecond));
        }

        if (impulse > 0)
        {
            while (impulse > 0)
            {
                // Each frame moves impulse * deltaTime and cuts impulse by MomentumForce times
                // that move. Speed therefore falls by MomentumForce * deltaTime per frame: 4 *
                // 0.02 = 8% at 50 fps.
                float delta = CorrectDelta(impulse * Time.deltaTime);
                impulse -= delta * MomentumForce;

                Scroll(delta);

                yield return new WaitForEndOfFrame();

                // Once per-frame motion drops under DeadZone, momentum hands off to snapping onto
                // the current selection.
                if (delta < DeadZone)
                {
                    _snaping = StartCoroutine(Snap(_selectedIndex, SnapPerSecond));
                    impulse = 0;
                }
            }
        }
        else
        {
            while (impulse < 0)
            {
                float delta = CorrectDelta(impulse * Time.deltaTime);
                impulse -= delta * MomentumForce;

                Scroll(delta);

                yield return new WaitForEndOfFrame();

                if (delta > -DeadZone)
                {
                    _snaping = StartCoroutine(Snap(_selectedIndex, SnapPerSecond));
                    impulse = 0;
                }
            }
        }
        // Cleared so later code sees no running momentum.
        _momentum = null;
    }
    /// <summary>
    /// Snap current selection
    /// </summary>
    /// <param name="element">Element which snaping</param>
    /// <param name="time">Time of snaping</param>
    public bool SnapTo(KGUI element, float time, System.Action callback = null)
    {
        for (int i = 0; i < _childs.Count; i++)
            if (_childs[i] == element)
            {
                SnapTo(i, time, callback);
                return true;
            }
        return false;
    }
    /// <summary>
    /// Snap current selection
    /// </summary>
    /// <param name="i">Element which snaping</param>
    /// <param name="time">Time of snaping</param>
    public void SnapTo(int i, float time, System.Action callback = null)
    {
        // Speed is chosen so the target covers its current distance in about time seconds: 300
        // units over 0.5 s gives 600 per second. i must be a valid index.
        _snaping = StartCoroutine(Snap(i, Mathf.Abs(_positions[i]) / time, callback));
    }
    /// <summary>
    /// Jump to child by selection
    /// </summary>
    /// <param name="i">Index of childs</param>
    public void JumpTo(int i)
    {
        SetSelection(i);
        // Clearing the flag lets Start re-apply axis, layout and colliders.
        _isLoaded = false;
        Start();
    }
    /// <summary>
    /// Snaping process
    /// </summary>
    /// <param name="toElement">Target element of snaping</param>
    /// <param name="speed">Speed of snaping</param>
    private IEnumerator Snap(int toElement, float speed, System.Action callback = null)
    {
        // Moves the target toward zero at speed units per second. Within DeadZone the last step
        // lands exactly on 0, which ends the loop. A target already at 0 finishes at once and
        // still runs the callback.
        if (_positions[toElement] > 0)
        {
            while (_positions[toElement] > 0)
            {
                if (_positions[toElement] > DeadZone)
                    Scroll(-speed * Time.deltaTime);
                else
                    Scroll(-_positions[toElement]);
                yield return null;
            }
        }
        else
        {
            while (_positions[toElement] < 0)
            {
                if (_positions[toElement] < -DeadZone)
                    Scroll(speed * Time.deltaTime);
                else
                    Scroll(-_positions[toElement]);
                yield return null;
            }
        }
        _snaping = null;

        if (callback != null)
            callback();
    }
}
