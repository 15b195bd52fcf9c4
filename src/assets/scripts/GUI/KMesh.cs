/*
 * Plain colored rectangle backed by a RectMesh; it must be loaded with Load(size, color), because
 * the parameterless Load throws.
 */
using UnityEngine;

public class KMesh : KGUI {
   private RectMesh _mesh;
   private int _sortingOrder;

    public override int SortingOrder {
        get {
            return _sortingOrder;
        }

        set {
            // The order is kept locally and applied when the mesh is created, because the mesh
            // does not exist before Load.
            _sortingOrder = value;
            if(_mesh != null) {
                _mesh.SortingOrder = value;
            }
        }
    }
   
    public override void Load() {
        throw new System.NotSupportedException("Loading KMesh without parameters doesn't supported!");
    }

    public void Load(Vector2 size, Color color) {
        _mesh = gameObject.AddComponent<RectMesh>();
        _mesh.SortingOrder = _sortingOrder;
        _mesh.Build(size, color);

        base.Load();
    }

    public override Vector2 Size {
        get {
            // Size and Color read the mesh directly, so Load(size, color) must have run first.
            return _mesh.Size;
        }
        
        set {
            _mesh.Size = value;
        }
    }

    public override Color Color {
        get {
            return _mesh.Color;
        }

        set {
            _mesh.Color = value;
        }
    }
}
