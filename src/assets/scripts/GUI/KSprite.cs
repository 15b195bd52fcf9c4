/*
 * Widget drawn by a tk2d sprite on the same object, made by CreateSprite on the first Load and
 * loaded from a Resources sprite collection by path and name. Colour, sorting order and sprite
 * name are held in fields and passed to the sprite once it exists. Derived classes replace
 * CreateSprite to draw with another tk2d sprite type.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSprite")]
public class KSprite : KGUI {
    public string CollectionPath = string.Empty;
    [SerializeField]
    private string _spriteName = string.Empty;
    private tk2dSpriteCollectionData _data;
    private tk2dBaseSprite _sprite;

    /// <summary>
    /// The tk2d sprite that draws this one, on the same object
    /// </summary>
    public tk2dBaseSprite Sprite {
        get {
            return _sprite;
        }
    }

    /// <summary>
    /// Sprite's name in the collection; a loaded sprite shows the new one at once
    /// </summary>
    public string SpriteName {
        get {
            return _spriteName;
        }

        set {
            _spriteName = value;
            if(_sprite != null) {
                // Uses the collection from the last load, not CollectionPath.
                _sprite.SetSprite(_data, _spriteName);
            }
        }
    }

    public override Color Color {
        get {
            return _color;
        }

        set {
            _color = value;
            if(_sprite != null) {
                _sprite.color = value;
            }
        }
    }

    public override Vector2 Size {
        get {
            // Before loading there is nothing to measure, so the size is zero; Abs keeps each
            // dimension non-negative.
            if(_sprite == null) {
                return Vector2.zero;
            }
            var size = _sprite.GetBounds().size;
            return new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));
        }
    }

    public override int SortingOrder {
        get {
            return base.SortingOrder;
        }

        set {
            base.SortingOrder = value;
            if(_sprite != null) {
                _sprite.SortingOrder = value;
            }
        }
    }

    public override void Load() {
        // Without both a collection path and a sprite name, only the base loads and no sprite is
        // made.
        if(!string.IsNullOrEmpty(CollectionPath) && !string.IsNullOrEmpty(_spriteName)) {
            Load(CollectionPath, _spriteName);
        } else {
            base.Load();
        }
    }

    public virtual void Load(string collection, string sprite) {
        CollectionPath = collection;
        _spriteName = sprite;

        // The sprite is made once; later calls load into the same component.
        if(_sprite == null) {
            _sprite = CreateSprite();
        }

        _data = Resources.Load<tk2dSpriteCollectionData>(collection);
        _sprite.SetSprite(_data, sprite);
        _sprite.color = Color;
        _sprite.SortingOrder = SortingOrder;

        base.Load();
    }

    /// <summary>
    /// Loads the sprite again from CollectionPath and SpriteName
    /// </summary>
    public void ReloadSprite() {
        if(_sprite == null) {
            Load(CollectionPath, _spriteName);
            return;
        }
        _data = Resources.Load<tk2dSpriteCollectionData>(CollectionPath);
        // Colour and sorting order are left as they are, since the sprite already has them.
        _sprite.SetSprite(_data, _spriteName);
    }

    protected virtual tk2dBaseSprite CreateSprite() {
        return gameObject.AddComponent<tk2dSprite>();
    }
}
