/*
 * Base for GUI elements: it stores the sorting order, maps the layer onto the GameObject, and runs
 * Load once. Start calls Load only if code has not already done so, which lets elements be
 * configured and loaded early. Subclasses override Load and finish with base.Load to mark loading
 * done. The class also places elements in screen coordinates and runs an optional destroy
 * callback.
 */
using UnityEngine;
using TouchScript.Gestures;

public class KGUI : ActionObject {
    private int _sortingOrder = 0;
    public bool IsLocked;
    protected bool _isLoaded;
    protected System.Action _onDestroy;

    public virtual int SortingOrder {
        get {
            return _sortingOrder;
        }
        
        set {
            _sortingOrder = value;
        }
    }
    
    public virtual int Layer {
        get {
            return gameObject.layer;
        }
        
        set {
            gameObject.layer = value;
        }
    }

    public virtual void Load() {
        _isLoaded = true;
    }
    
    protected virtual void Start () {
        if(!_isLoaded) {
            Load();
        }
    }
    
    /// <summary>
    /// Per axis, values above 1 are absolute, negative values count back from the far edge, and
    /// values from 0 to 1 are screen fractions; with a width of 1024, x 0.5 gives 512, x -100 gives
    /// 924 and x 1 gives 1024.
    /// </summary>
    public void NativePosition(float x, float y, float z = 0) {
        float newX;
        
        if(x > 1f) {
            newX = x;
        } else if (x < 0) {
            newX = Help.ScreenSize.x + x;
        } else {
            newX = Help.ScreenSize.x * x;
        }
        
        float newY;
        
        if(y > 1) {
            newY = y;
        } else if (y < 0) {
            newY = Help.ScreenSize.y + y;
        } else {
            newY = Help.ScreenSize.y * y;
        }
        
        gameObject.transform.position = new Vector3(newX, newY, z);
    }

    public void NativePosition(Vector3 v) {
        NativePosition(v.x, v.y, v.z);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if(_onDestroy != null) {
            _onDestroy();
        }
    }
    
    /// <summary>
    /// Does nothing by default, including not calling callBack.
    /// </summary>
    public virtual void Close(System.Action callBack) {
    }
}
