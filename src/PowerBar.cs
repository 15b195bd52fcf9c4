/*
 * Draws a dark-red sliced bar with a counter badge showing "value / 9" and a row of nine cross
 * sprites, lit white up to the current value. Value clamps and recolours. IsPlayer flips the bar
 * and swaps the badge colours before it applies a new power. Reserve, NotEnough and Free recolour
 * only the lit crosses, for previews.
 */
using Alpha;
using System;
using UnityEngine;

public class PowerBar : KSlicedSprite
{
    private const float X_SIZE = 22;
    private const int MAX = 9;

    private KSlicedSprite _countBack;
    private KText _counter;
    private KSlicedSprite _shadow;
    private KSprite[] _crosses;

    private int _value;
    public int Value
    {
        get { return _value; }
        set
        {
            // Clamped to 0..9, e.g. 12 becomes 9 and -3 becomes 0. Before Load the value is only
            // stored, and Load reapplies it at its end.
            _value = value < 0 ? 0 : value > MAX ? MAX : value;
            if (_counter == null) return;
            _counter.Text = string.Format("{0} / {1}", _value, MAX);
            for (int i = 0; i < MAX; i++)
                _crosses[i].RunAction(new ActionColorTo(i < _value ? Color.white : Color.black, 0.5f));
        }
    }

    private bool _isPlayer;
    public void IsPlayer(bool value, int power, bool force = false)
    {
        // Skips when ownership is unchanged unless forced; the colours and the new power are
        // applied in the flip's callback.
        if (!force && _isPlayer == value) return;
        _isPlayer = value;
        Action callback = () =>
        {
            if (_isPlayer)
            {
                _countBack.Color = Palette.LightGreen;
                _counter.Color = Color.black;
            }
            else
            {
                _countBack.Color = Palette.Red;
                _counter.Color = Color.white;
            }
            Value = power;
        };
        Animations.HorizontalFlip(this, 0, callback);
    }

    public override void Load()
    {
        const float borders = 0.45833334f;
        Load("Atlases/Cards/Cards", "ManaBar");
        Color = Palette.DarkRed;
        SetBorder(borders, borders, borders, borders);
        _countBack = new GameObject("CountBack").AddComponent<KSlicedSprite>();
        _countBack.transform.parent = transform;
        _countBack.Load("Atlases/Cards/Cards", "ManaBar");
        _countBack.SetBorder(borders, borders, borders, borders);
        _countBack.Size = new Vector2(79, 53);
        _shadow = new GameObject("Shadow").AddComponent<KSlicedSprite>();
        _shadow.transform.parent = transform;
        _shadow.Color = new Color(1, 1, 1, 0.8f);
        _shadow.Load("Atlases/Cards/Cards", "ManaBarShadow");
        const float _shadowBorder = 0.42372882f;
        _shadow.SetBorder(_shadowBorder, _shadowBorder, _shadowBorder, _shadowBorder);
        _counter = new GameObject("Counter").AddComponent<KText>();
        _counter.transform.parent = _countBack.transform;
        _counter.transform.localPosition = new Vector3(0, -2.5f, -0.1f);
        _counter.FontPath = "Fonts/Rodchenko";
        _counter.FontSize = 28;
        _counter.Load();
        var crossesBar = new GameObject("CrossesBar");
        crossesBar.transform.parent = transform;
        _crosses = new KSprite[MAX];
        for (int i = 0; i < MAX; i++)
        {
            var subsprite = new GameObject(i.ToString()).AddComponent<KSprite>();
            subsprite.transform.parent = crossesBar.transform;
            subsprite.transform.localPosition = new Vector3(X_SIZE*i, 0, 0);
            subsprite.Color = Color.black;
            subsprite.Load("Atlases/Cards/Cards", "Cross");
            _crosses[i] = subsprite;
        }
        // The bar is 79 + 220 = 299 wide, so the badge sits at (79 - 299) * 0.5 - 1 = -111, flush
        // with the left end, and the crosses start at 79 - 149.5 + 22 = -48.5, spaced 22 apart.
        Size = new Vector2(_countBack.Size.x + 220, 44);
        _shadow.transform.localPosition = new Vector3(0, -18, 0.1f);
        // The shadow is 26 wider than the bar but never smaller than its own sprite bounds.
        _shadow.Size = Vector2.Max(new Vector2(Size.x + 26, Size.y), _shadow.Sprite.GetBounds().size);
        _countBack.transform.localPosition = new Vector3((_countBack.Size.x - Size.x)*0.5f - 1, 0, -0.1f);
        crossesBar.transform.localPosition = new Vector3(_countBack.Size.x - Size.x*0.5f + X_SIZE, 0, -0.1f);
        Value = _value;
    }

    public void Reserve(int x)
    {
        // Greys the highest lit crosses going downwards, e.g. value 5 and x 2 grey indices 4 and
        // 3; an x above the value greys every lit cross.
        for (int i = _value - 1; x > 0 && i >= 0; i--, x--)
            _crosses[i].RunAction(new ActionColorTo(Palette.ButtonsGray, 0.2f));
    }

    public void NotEnough()
    {
        for (int i = 0; i < _value; i++)
            _crosses[i].RunAction(new ActionColorTo(Palette.Red, 0.2f));
    }

    public void Free()
    {
        // Returns the lit crosses to white after Reserve or NotEnough.
        for (int i = 0; i < _value; i++)
            _crosses[i].RunAction(new ActionColorTo(Color.white, 0.2f));
    }
}
