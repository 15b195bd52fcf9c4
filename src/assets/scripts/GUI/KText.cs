/*
 * Widget that shows text through an Alpha.TextLabelEx on the same object, found or added the first
 * time Label is read. Font, size, text, alignment, wrapping width, colour and sorting order are
 * passed through to the label. Only the font path, the margin and the colour are also kept here.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KText")]
public class KText : KGUI {
    private string _fontPath = string.Empty;
    private Vector2 _margin = Vector2.zero;
    private Alpha.TextLabelEx _label;

    /// <summary>
    /// The label that draws the text, on the same object
    /// </summary>
    public Alpha.TextLabelEx Label {
        get {
            if(_label == null) {
                _label = GetComponent<Alpha.TextLabelEx>();
                if(_label == null) {
                    _label = gameObject.AddComponent<Alpha.TextLabelEx>();
                }
                // The label takes the sorting order only when it is first found or added; later
                // changes go through the SortingOrder setter.
                _label.SortingOrder = base.SortingOrder;
            }
            return _label;
        }
    }

    public string FontPath {
        get {
            return _fontPath;
        }

        set {
            // Null counts as empty, and an empty path clears the font instead of loading one.
            _fontPath = value ?? string.Empty;
            Label.Font = _fontPath == string.Empty ? null : Resources.Load<Font>(_fontPath);
        }
    }

    public int FontSize {
        get {
            return Label.FontSize;
        }

        set {
            Label.FontSize = value;
        }
    }

    public string Text {
        get {
            return Label.Text;
        }

        set {
            Label.Text = value;
        }
    }

    public TextLabel.HorizontalAlignment HorizontalAlignment {
        get {
            return Label.Horizontal;
        }

        set {
            Label.Horizontal = value;
        }
    }

    public TextLabel.VerticalAlignment VerticalAlignment {
        get {
            return Label.Vertical;
        }

        set {
            Label.Vertical = value;
        }
    }

    /// <summary>
    /// Width to wrap the text at; 0 - one line a paragraph
    /// </summary>
    public float MaxWidth {
        get {
            return Label.MaxWidth;
        }

        set {
            Label.MaxWidth = value;
        }
    }

    /// <summary>
    /// Space around the text, on each side
    /// </summary>
    public Vector2 Margin {
        get {
            return _margin;
        }

        set {
            _margin = value;
        }
    }

    public override Vector2 Size {
        get {
            // The margin counts on both sides, so a 100x20 label with margin (5, 3) gives 110x26.
            return Label.Size + _margin * 2;
        }
    }

    public override Color Color {
        get {
            return Label.Color;
        }

        set {
            _color = value;
            Label.Color = value;
        }
    }

    public override int SortingOrder {
        get {
            return base.SortingOrder;
        }

        set {
            base.SortingOrder = value;
            Label.SortingOrder = value;
        }
    }

    public override void Load() {
        // Reading Label makes sure the label exists before base.Load; its text is then assigned to
        // itself, which runs the label's Text setter once.
        var label = Label;
        label.Text = label.Text;

        base.Load();
    }
}
