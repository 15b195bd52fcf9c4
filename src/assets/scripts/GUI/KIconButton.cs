/*
 * Extends the simple button with a KSprite icon child loaded from CollectionPath and IconName, and
 * forwards sorting order, layer and colour to that icon. The icon exists only after Load, so
 * values set earlier reach just the base; Load then copies them over.
 */
using UnityEngine;
using TouchScript.Gestures;

public class KIconButton : KSimpleButton {
    public string CollectionPath;
    public string IconName;
    public KSprite Icon;
    public override int SortingOrder {
        get {
            return base.SortingOrder;
        }
        
        set {
            base.SortingOrder = value;
            if(Icon != null) {
                Icon.SortingOrder = value;
            }
        }
    }
    
    public override int Layer {
        get {
            return base.Layer;
        }
        
        set {
            base.Layer = value;
            if(Icon != null) {
                Icon.Layer = value;
            }
        }
    }

    /// <summary>
    /// Hides the inherited FontPath; reads always return an empty string.
    /// </summary>
    [System.Obsolete("Hide text 'case you don't need it if you use this button")]
    public new string FontPath {
        get {
            return string.Empty;
        }
    }

    public override void Load() {
	    base.Load();
	    
	    Icon = new GameObject("Icon").AddComponent<KSprite>();
	    Icon.transform.parent = this.transform;
	    // The icon sits 0.1 toward negative z from the button, ahead of its face.
	    Icon.transform.localPosition = new Vector3(0, 0, -0.1f);
	    // These are copied explicitly because the setters skipped the icon while it was still
	    // null.
	    Icon.SortingOrder = SortingOrder;
	    Icon.Layer = Layer;
	    Icon.Load(CollectionPath, IconName);
    }
    
    public override Color Color {
	    get {
		    return base.Color;
	    }

	    set {
		    base.Color = value;
		    if(Icon != null) {
			    Icon.Color = value;
		    }
	    }
    }
}
