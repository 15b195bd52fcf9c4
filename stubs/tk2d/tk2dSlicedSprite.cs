// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced sprite stretched to its dimensions (in units) around its anchor.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    private Vector2 _dimensions = new Vector2(50f, 50f);
    private Anchor _anchor = Anchor.LowerLeft;

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public Anchor anchor
    {
        get { return _anchor; }
        set { _anchor = value; }
    }

    public void SetBorder(float left, float bottom, float right, float top)
    {
    }

    public override Bounds GetBounds()
    {
        float w = _dimensions.x * scale.x;
        float h = _dimensions.y * scale.y;
        int column, row;
        AnchorPlace(_anchor, out column, out row);
        return new Bounds(AnchorOffset(column, row, w, h), Abs(new Vector3(w, h, 0f)));
    }
}
