/*
 * Progress bar drawn as a clipped sprite placed over the base sprite, where Value sets the visible
 * fraction of the bar's width. Values are stored as given and clamped only when drawn. Boost
 * animates Value over 40 frames and then runs an optional callback.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("K HUD/KProgressBar")]
public class KProgressBar : KSprite {
	private tk2dClippedSprite _bar;
	
	private float _value = 0f;
	
	public override int SortingOrder {
		get {
			return base.SortingOrder;
		}
		set {
			base.SortingOrder = value;
			
			if(_bar != null) {
				_bar.SortingOrder = value;
			}
		}
	}
	
	public override int Layer {
		get {
			return base.Layer;
		}
		set {
			base.Layer = value;
			
			if(_bar != null) {
				_bar.gameObject.layer = value;
			}
		}
	}

    public Color BarColor {
        get {
            return _bar.color;
        }

        set {
            _bar.color = value;
        }
    }
		
	[HideInInspector]
	public float Value {
		get {
			return _value;
		}
		
		set {
			// Before Load the value is only stored; Load applies it.
			_value = value;
			if(_isLoaded) {
				UpdateBar();	
			}
		}
	}
	
	private void UpdateBar() {
		// The clip width is Value clamped to 0..1, so 1.3 shows a full bar and -0.2 an empty one.
		_bar.ClipRect = new Rect(_bar.ClipRect.x, _bar.ClipRect.y, Value > 1f ? 1f : (Value < 0 ? 0 : Value), 1);
	}

    public override void Load(string collection, string sprite) {
        var sColl = Resources.Load(collection, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		
		_bar = new GameObject("Bar").AddComponent<tk2dClippedSprite>();
		_bar.transform.parent = this.transform;
		_bar.SortingOrder = SortingOrder;

        _bar.gameObject.layer = gameObject.layer;
        _bar.transform.localPosition = new Vector3(0, 0, -0.1f);

		_bar.SetSprite(sColl, sprite);
		// Called directly because _isLoaded stays false until base.Load below.
		UpdateBar();

        base.Load(collection, sprite);
    }

    public void Boost(float boostValue, System.Action callback = null) {
        StartCoroutine(SoftUpdate(boostValue, callback));
    }
    
    IEnumerator SoftUpdate(float boostValue, System.Action callback) {
        var start = Value;
        var end = start + boostValue;

        // Each frame adds 0.025 to the lerp factor, reaching the end on frame 40; Value 0.2
        // boosted by 0.5 reads 0.45 at frame 20 and 0.7 at the end.
        short prgrss = 1;
        while(prgrss <= 40) {
            Value = Mathf.Lerp(start, end, prgrss * 0.025f);
            yield return null;
            prgrss++;
        }

        if(callback != null) {
            callback();
        }
    }
}
