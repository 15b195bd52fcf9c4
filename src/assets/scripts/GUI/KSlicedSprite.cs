/*
 * Sprite drawn by a tk2d sliced sprite, which KSprite creates through CreateSprite. Anchor, size
 * and borders are kept in fields until the sprite exists. The first Load applies them, and after
 * that they are set on the sprite directly.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSlicedSprite")]
public class KSlicedSprite : KSprite {
    private float _borderLeft = 0.5f;
    private float _borderBottom = 0.5f;
    private float _borderRight = 0.5f;
    private float _borderTop = 0.5f;
    private tk2dBaseSprite.Anchor _anchor = tk2dBaseSprite.Anchor.MiddleCenter;

    private tk2dSlicedSprite SlicedSprite {
        get {
            // Null before the first Load; CreateSprite makes this cast succeed after it.
            return Sprite as tk2dSlicedSprite;
        }
    }

    /// <summary>
    /// Point of the sprite at the object's origin; the centre unless set
    /// </summary>
    public tk2dBaseSprite.Anchor Anchor {
        get {
            return SlicedSprite != null ? SlicedSprite.anchor : _anchor;
        }

        set {
            // Stored so that the first Load can apply it.
            _anchor = value;
            if(SlicedSprite != null) {
                SlicedSprite.anchor = value;
            }
        }
    }

    /// <summary>
    /// Size of the sprite, stretched between its borders
    /// </summary>
    public override Vector2 Size {
        get {
            return SlicedSprite != null ? SlicedSprite.dimensions : _size;
        }

        set {
            _size = value;
            if(SlicedSprite != null) {
                SlicedSprite.dimensions = value;
            }
        }
    }

    /// <summary>
    /// Borders of the slices, as parts of the source sprite
    /// </summary>
    public void SetBorder(float left, float bottom, float right, float top) {
        _borderLeft = left;
        _borderBottom = bottom;
        _borderRight = right;
        _borderTop = top;
        if(SlicedSprite != null) {
            SlicedSprite.SetBorder(left, bottom, right, top);
        }
    }

    public override void Load(string collection, string sprite) {
        // Taken before base.Load, which creates the sprite on the first call; later loads only
        // change the sprite and keep its slicing.
        bool first = Sprite == null;

        base.Load(collection, sprite);

        if(first) {
            SlicedSprite.SetBorder(_borderLeft, _borderBottom, _borderRight, _borderTop);
            SlicedSprite.anchor = _anchor;
            // A zero size means none was set, so the sprite keeps its own dimensions and Size
            // reports them.
            if(_size != Vector2.zero) {
                SlicedSprite.dimensions = _size;
            } else {
                _size = SlicedSprite.dimensions;
            }
        }
    }

    protected override tk2dBaseSprite CreateSprite() {
        return gameObject.AddComponent<tk2dSlicedSprite>();
    }
}
