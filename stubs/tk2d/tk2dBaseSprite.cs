// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite component holding its collection, sprite, colour, scale and sorting order (kept on the MeshRenderer it requires); nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        UpperLeft,
        UpperCenter,
        UpperRight
    }

    private tk2dSpriteCollectionData _collection;
    private int _spriteId;
    private Color _color = Color.white;
    private Vector3 _scale = Vector3.one;
    private MeshRenderer _renderer;

    protected void Awake()
    {
        EnsureRenderer();
    }

    public tk2dSpriteCollectionData Collection
    {
        get { return _collection; }
        set { _collection = value; }
    }

    /// <summary>The definition of the current sprite, or null without a collection.</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return _collection == null ? null : _collection.Definition(_spriteId); }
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

    /// <summary>Mirrored horizontally (a negative x scale).</summary>
    public bool FlipX
    {
        get { return _scale.x < 0f; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
    }

    /// <summary>Mirrored vertically (a negative y scale).</summary>
    public bool FlipY
    {
        get { return _scale.y < 0f; }
        set { _scale.y = value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y); }
    }

    public int SortingOrder
    {
        get { return EnsureRenderer().sortingOrder; }
        set { EnsureRenderer().sortingOrder = value; }
    }

    /// <summary>Shows the named sprite of the current collection; false when the sprite has no collection.</summary>
    public bool SetSprite(string spriteName)
    {
        if (_collection == null)
            return false;
        _spriteId = _collection.GetSpriteIdByName(spriteName);
        return true;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        _collection = newCollection;
        _spriteId = newSpriteId;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        _collection = newCollection;
        return SetSprite(spriteName);
    }

    /// <summary>Bounds of the sprite's mesh in the object's local space (sprite scale included).</summary>
    public virtual Bounds GetBounds()
    {
        Vector3 center = Vector3.zero;
        Vector3 size = new Vector3(tk2dSpriteDefinition.BlankSize, tk2dSpriteDefinition.BlankSize, 0f);
        tk2dSpriteDefinition def = CurrentSprite;
        if (def != null && def.boundsData != null && def.boundsData.Length >= 2)
        {
            center = def.boundsData[0];
            size = def.boundsData[1];
        }
        return new Bounds(Scaled(center), Abs(Scaled(size)));
    }

    protected Vector3 Scaled(Vector3 v)
    {
        return new Vector3(v.x * _scale.x, v.y * _scale.y, v.z * _scale.z);
    }

    protected static Vector3 Abs(Vector3 v)
    {
        return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
    }

    /// <summary>Offset of the centre of a w x h box from its anchor point (column -1/0/1 left to right, row -1/0/1 bottom to top).</summary>
    internal static Vector3 AnchorOffset(int column, int row, float w, float h)
    {
        return new Vector3(-column * w * 0.5f, -row * h * 0.5f, 0f);
    }

    internal static void AnchorPlace(Anchor anchor, out int column, out int row)
    {
        int i = (int)anchor;
        column = i % 3 - 1;
        row = i / 3 - 1;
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
