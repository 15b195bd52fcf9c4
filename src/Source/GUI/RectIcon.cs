/*
 * A RectMesh with a KSprite icon centered just in front of it. Once Build has created the icon,
 * the Layer and SortingOrder setters also apply their values to it.
 */
using UnityEngine;

public class RectIcon : RectMesh {
  KSprite _icon;
  
  #region Constructors
  
  public int Layer {
    get {
      return gameObject.layer;
    }
    set {
      gameObject.layer = value;
      // Before Build there is no icon, so only the rect changes; Build later copies the current
      // values.
      if (_icon != null) {
        _icon.Layer = value;
      }
    }
  }
  
  public override int SortingOrder {
    get {
      return base.SortingOrder;
    }
    set {
      if (_icon != null) {
        _icon.SortingOrder = value;
      }
      base.SortingOrder = value;
    }
  }
  
  public void Build(Vector3 size, Color color, string collection, string iconName) {
    base.Build(size, color);
    _icon = new GameObject("Icon").AddComponent<KSprite>();
    _icon.transform.parent = transform;
    _icon.gameObject.layer = Layer;
    _icon.SortingOrder = SortingOrder;
    // A z of -0.1 draws the icon in front of the rect.
    _icon.transform.localPosition = new Vector3(0, 0, -0.1f);
    _icon.Load(collection, iconName);
  }
  
  #endregion
}
