// Stand-in for 2D Toolkit's tk2dClippedSprite: a sprite showing only the part inside ClipRect (x, y, width, height as fractions of the sprite, from its lower left corner).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
    private Rect _clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return _clipRect; }
        // The rect is only stored here; 2D Toolkit rebuilds the clipped mesh when it is set.
        set { _clipRect = value; }
    }

    public override Bounds GetBounds()
    {
        Bounds full = base.GetBounds();
        Vector3 min = full.min;
        Vector3 size = full.size;
        float x0 = min.x + size.x * Mathf.Clamp01(_clipRect.x);
        float y0 = min.y + size.y * Mathf.Clamp01(_clipRect.y);
        float x1 = min.x + size.x * Mathf.Clamp01(_clipRect.x + _clipRect.width);
        float y1 = min.y + size.y * Mathf.Clamp01(_clipRect.y + _clipRect.height);
        return new Bounds(new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, full.center.z), new Vector3(Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0), 0f));
    }
}
