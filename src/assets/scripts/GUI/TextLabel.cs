using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text drawn with a font: lines of text wrapped by words to MaxWidth, placed by its alignments around the object's origin.
/// A glyph is FontSize * CHAR_WIDTH wide and a line FontSize * LINE_HEIGHT high.
/// </summary>
public class TextLabel : MonoBehaviour {
    // Center first: a label whose alignment nobody sets is centred on its object
    public enum HorizontalAlignment {
        Center,
        Left,
        Right
    }

    public enum VerticalAlignment {
        Center,
        Top,
        Bottom
    }

    public const float CHAR_WIDTH = 0.55f;
    public const float LINE_HEIGHT = 1.2f;

    [SerializeField]
    private string _text = string.Empty;
    [SerializeField]
    private Font _font;
    [SerializeField]
    private int _fontSize = 36;
    [SerializeField]
    private Color _color = Color.white;
    [SerializeField]
    private HorizontalAlignment _horizontal = HorizontalAlignment.Center;
    [SerializeField]
    private VerticalAlignment _vertical = VerticalAlignment.Center;
    [SerializeField]
    private float _maxWidth;

    /// <summary>
    /// Filled by Measure: one entry per drawn line, after splitting at newlines and wrapping.
    /// </summary>
    private readonly List<string> _lines = new List<string>();
    private Vector2 _size;
    /// <summary>
    /// _measured means _lines and _size are current; _dirty means the mesh is out of date. Rebuild
    /// clears the first and sets the second.
    /// </summary>
    private bool _measured;
    private bool _dirty = true;
    private Mesh _mesh;
    /// <summary>
    /// Kept so UpdateColors sizes its array to the current mesh, four vertices per line.
    /// </summary>
    private int _vertexCount;
    private MeshRenderer _renderer;

    public string Text {
        get {
            return _text;
        }

        set {
            // Null becomes empty, so Measure and Split never see null.
            _text = value ?? string.Empty;
            Rebuild();
        }
    }

    public Font Font {
        get {
            return _font;
        }

        set {
            _font = value;
        }
    }

    public int FontSize {
        get {
            return _fontSize;
        }

        set {
            _fontSize = value;
            Rebuild();
        }
    }

    public Color Color {
        get {
            return _color;
        }

        set {
            _color = value;
            UpdateColors();
        }
    }

    public HorizontalAlignment Horizontal {
        get {
            return _horizontal;
        }

        set {
            _horizontal = value;
            Rebuild();
        }
    }

    public VerticalAlignment Vertical {
        get {
            return _vertical;
        }

        set {
            _vertical = value;
            Rebuild();
        }
    }

    /// <summary>
    /// Width to wrap the text at, by words; 0 - no wrapping
    /// </summary>
    public float MaxWidth {
        get {
            return _maxWidth;
        }

        set {
            _maxWidth = value;
            Rebuild();
        }
    }

    /// <summary>
    /// Size of the text as it is laid out
    /// </summary>
    public Vector2 Size {
        get {
            // Reading Size brings the layout up to date even if Update has not run yet.
            Measure();
            return _size;
        }
    }

    public int SortingOrder {
        get {
            return Renderer.sortingOrder;
        }

        set {
            Renderer.sortingOrder = value;
        }
    }

    private MeshRenderer Renderer {
        get {
            if(_renderer == null) {
                _renderer = GetComponent<MeshRenderer>();
                if(_renderer == null) {
                    _renderer = gameObject.AddComponent<MeshRenderer>();
                }
            }
            return _renderer;
        }
    }

    /// <summary>
    /// Lays the text out again and rebuilds its mesh if anything has changed
    /// </summary>
    public void Update() {
        if(!_dirty) {
            return;
        }
        _dirty = false;
        Measure();
        BuildMesh();
    }

    /// <summary>
    /// Applied to every vertex as it is made; by default it leaves the vertex unchanged.
    /// </summary>
    protected virtual Vector3 Shape(Vector3 vertex) {
        return vertex;
    }

    /// <summary>
    /// Protected so subclasses can call it when something that changes their shape is altered.
    /// </summary>
    protected void Rebuild() {
        _measured = false;
        _dirty = true;
    }

    private void Measure() {
        if(_measured) {
            return;
        }
        _measured = true;
        _lines.Clear();

        // Empty text gives no lines and zero size, so BuildMesh makes an empty mesh.
        if(string.IsNullOrEmpty(_text)) {
            _size = Vector2.zero;
            return;
        }

        float charWidth = _fontSize * CHAR_WIDTH;
        // Removing \r makes CRLF and LF text split the same way; each \n starts a line even
        // without wrapping, and an empty paragraph still takes up a line's height.
        foreach(var paragraph in _text.Replace("\r", string.Empty).Split('\n')) {
            if(_maxWidth <= 0) {
                _lines.Add(paragraph);
                continue;
            }

            string line = string.Empty;
            // Repeated spaces give empty words, which still add their separating spaces.
            foreach(var word in paragraph.Split(' ')) {
                string candidate = line.Length == 0 ? word : line + " " + word;
                // A word wider than MaxWidth is never split; it goes on a line of its own. With
                // charWidth 11 and MaxWidth 100, "hello world" is 121 wide, so it breaks into
                // "hello" and "world".
                if(line.Length > 0 && candidate.Length * charWidth > _maxWidth) {
                    _lines.Add(line);
                    line = word;
                } else {
                    line = candidate;
                }
            }
            _lines.Add(line);
        }

        int longest = 0;
        foreach(var line in _lines) {
            longest = Mathf.Max(longest, line.Length);
        }
        // The width comes from the longest line's character count and the height from the line
        // count.
        _size = new Vector2(longest * charWidth, _lines.Count * _fontSize * LINE_HEIGHT);
    }

    /// <summary>
    /// One quad a line, as wide as the line's glyphs
    /// </summary>
    private void BuildMesh() {
        var filter = GetComponent<MeshFilter>();
        if(filter == null) {
            filter = gameObject.AddComponent<MeshFilter>();
        }
        if(_mesh == null) {
            _mesh = new Mesh();
            filter.sharedMesh = _mesh;
        }

        float charWidth = _fontSize * CHAR_WIDTH;
        float lineHeight = _fontSize * LINE_HEIGHT;

        // top is the y of the first line's top edge: 0 hangs the text below the origin, size.y
        // makes the last line end at 0, and half centres it.
        float top;
        switch(_vertical) {
            case VerticalAlignment.Top:
                top = 0;
                break;
            case VerticalAlignment.Bottom:
                top = _size.y;
                break;
            default:
                top = _size.y * 0.5f;
                break;
        }

        var vertices = new Vector3[_lines.Count * 4];
        var uv = new Vector2[_lines.Count * 4];
        var triangles = new int[_lines.Count * 6];
        for(int i = 0; i < _lines.Count; i++) {
            // Each line's own width is used, so short lines in centred or right-aligned text line
            // up on their own.
            float width = _lines[i].Length * charWidth;
            float left;
            switch(_horizontal) {
                case HorizontalAlignment.Left:
                    left = 0;
                    break;
                case HorizontalAlignment.Right:
                    left = -width;
                    break;
                default:
                    left = width * -0.5f;
                    break;
            }
            float y = top - i * lineHeight;

            vertices[i * 4] = Shape(new Vector3(left, y - lineHeight, 0));
            vertices[i * 4 + 1] = Shape(new Vector3(left, y, 0));
            vertices[i * 4 + 2] = Shape(new Vector3(left + width, y, 0));
            vertices[i * 4 + 3] = Shape(new Vector3(left + width, y - lineHeight, 0));

            // Each line's quad takes the whole 0-1 UV range, however many characters it holds.
            uv[i * 4] = new Vector2(0, 0);
            uv[i * 4 + 1] = new Vector2(0, 1);
            uv[i * 4 + 2] = new Vector2(1, 1);
            uv[i * 4 + 3] = new Vector2(1, 0);

            triangles[i * 6] = i * 4;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4;
            triangles[i * 6 + 4] = i * 4 + 2;
            triangles[i * 6 + 5] = i * 4 + 3;
        }

        _mesh.Clear();
        // Set before UpdateColors below, so the colour array matches the new vertex count.
        _vertexCount = vertices.Length;
        _mesh.vertices = vertices;
        _mesh.uv = uv;
        _mesh.triangles = triangles;
        UpdateColors();
        _mesh.RecalculateBounds();
    }

    private void UpdateColors() {
        if(_mesh == null) {
            return;
        }
        var colors = new Color[_vertexCount];
        for(int i = 0; i < colors.Length; i++) {
            colors[i] = _color;
        }
        _mesh.colors = colors;
    }
}
