// Stand-in for 2D Toolkit's tk2dTextMesh: a text component holding its text, font, colour, scale, anchor and maxChars (sorting order kept on its MeshRenderer). Nothing is drawn; a text measures about 0.6 x line height per character and one line height per line.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    /// <summary>Line height used when there is no font.</summary>
    private const float DefaultLineHeight = 32f;
    private const float CharWidth = 0.6f;

    private string _text = "";
    private tk2dFontData _font;
    private Color _color = Color.white;
    private Vector3 _scale = Vector3.one;
    private TextAnchor _anchor = TextAnchor.LowerLeft;
    private int _maxChars = 16;
    private MeshRenderer _renderer;

    protected void Awake()
    {
        EnsureRenderer();
    }

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    public tk2dFontData font
    {
        get { return _font; }
        set { _font = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public TextAnchor anchor
    {
        get { return _anchor; }
        set { _anchor = value; }
    }

    /// <summary>How many characters the mesh can show (2D Toolkit's default is 16); the rest of the text is not shown or measured.</summary>
    public int maxChars
    {
        get { return _maxChars; }
        set { _maxChars = value; }
    }

    public int SortingOrder
    {
        get { return EnsureRenderer().sortingOrder; }
        set { EnsureRenderer().sortingOrder = value; }
    }

    /// <summary>Applies the changes (tk2d rebuilds the mesh here; there is no mesh to build).</summary>
    public void Commit()
    {
    }

    /// <summary>Local bounds the given text would have with this mesh's font, scale and anchor.</summary>
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        float lineHeight = _font != null && _font.lineHeight > 0f ? _font.lineHeight : DefaultLineHeight;
        int lines = 1, longest = 0, current = 0, shown = 0;
        foreach (char c in str ?? "")
        {
            if (++shown > _maxChars)
                break;
            if (c == '\n')
            {
                lines++;
                current = 0;
                continue;
            }
            current++;
            if (current > longest)
                longest = current;
        }
        float w = longest * CharWidth * lineHeight * _scale.x;
        float h = lines * lineHeight * _scale.y;

        int column, row;
        AnchorPlace(_anchor, out column, out row);
        Vector3 center = new Vector3(-column * w * 0.5f, -row * h * 0.5f, 0f);
        return new Bounds(center, new Vector3(Mathf.Abs(w), Mathf.Abs(h), 0f));
    }

    // column -1/0/1 left to right, row -1/0/1 bottom to top
    private static void AnchorPlace(TextAnchor anchor, out int column, out int row)
    {
        switch (anchor)
        {
            case TextAnchor.UpperLeft: column = -1; row = 1; break;
            case TextAnchor.UpperCenter: column = 0; row = 1; break;
            case TextAnchor.UpperRight: column = 1; row = 1; break;
            case TextAnchor.MiddleLeft: column = -1; row = 0; break;
            case TextAnchor.MiddleCenter: column = 0; row = 0; break;
            case TextAnchor.MiddleRight: column = 1; row = 0; break;
            case TextAnchor.LowerLeft: column = -1; row = -1; break;
            case TextAnchor.LowerCenter: column = 0; row = -1; break;
            default: column = 1; row = -1; break;
        }
    }

    private MeshRenderer EnsureRenderer()
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<MeshRenderer>();
            if (_renderer == null)
                _renderer = gameObject.AddComponent<MeshRenderer>();
        }
        return _renderer;
    }
}
