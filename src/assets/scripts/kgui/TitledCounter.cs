/*
 * Shows a formatted money counter with a smaller caption above it. Load configures the value text,
 * builds the caption as a child KText, and only then loads the base counter and the caption.
 * `_isLoaded` guards forwarding of sorting order and layer to the caption, which is null before
 * Load. Size and Color cover both texts.
 */
using UnityEngine;
using System;

public class TitledCounter : KCounterText
{
    /// <summary>
    /// Vertical gap between the counter and its caption, used both to place the caption and to
    /// compute Size.
    /// </summary>
    const float V_OFFSET = 20;

    /// <summary>
    /// Created in Load; null until then.
    /// </summary>
    KText _title;
    public string TitleText;
    public Color TextColor = Color.black;
    public Color TitleColor = Color.black;


    /// <summary>
    /// Forwards the order to the caption only once it exists.
    /// </summary>
    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;
            if (_isLoaded)
            {
                _title.SortingOrder = value;
            }
        }
    }


    /// <summary>
    /// Forwards the layer to the caption only once it exists.
    /// </summary>
    public override int Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            base.Layer = value;
            if (_isLoaded)
            {
                _title.Layer = value;
            }
        }
    }


    /// <summary>
    /// All properties are set before `base.Load()` and `_title.Load()`, so both texts are built
    /// with their final settings.
    /// </summary>
    public override void Load()
    {
        HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
        FontSize = 58;
        FontPath = "Fonts/Rodchenko";
        base.Color = TextColor;
        Formatter = Help.FormatMoney;
        // Reassigns Value through its own setter once Formatter has been set.
        Value = Value;

        // The caption is a child, so it moves with the counter and sits V_OFFSET above its origin.
        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0, V_OFFSET, 0);
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Top;
        _title.FontSize = 22;
        _title.FontPath = "Fonts/Rodchenko";
        _title.Color = TitleColor;
        _title.Text = TitleText;

        // The base counter loads first, then the caption.
        base.Load();
        _title.Load();
    }


    /// <summary>
    /// Gives the wider of the two texts, and the two heights plus the gap.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            Vector2 valSize = Label.Size;
            Vector2 titleSize = _title.Label.Size;
            // Example: value 120x60 and caption 80x25 give 120x105.
            return new Vector2(Math.Max(valSize.x, titleSize.x), valSize.y + titleSize.y + V_OFFSET);
        }
    }

    /// <summary>
    /// Size of the value text only, without the caption.
    /// </summary>
    public Vector3 InnerSize
    {
        get
        {
            return Label.Size;
        }
    }

    public float GetTitleHeight()
    {
        return _title.Label.Size.y;
    }

    public float GetTextHeight()
    {
        return Label.Size.y;
    }


    /// <summary>
    /// Only the alpha of the assigned color is used; each text keeps its own RGB.
    /// </summary>
    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            // Setting (1,0,0,0.5) leaves the counter's TextColor hue and the caption's TitleColor
            // hue, both at half opacity.
            base.Color = new Color(base.Color.r, base.Color.g, base.Color.b, value.a);
            _title.Color = new Color(_title.Color.r, _title.Color.g, _title.Color.b, value.a);
        }
    }
}
