/*
 * Simple button whose skew is stored and passed to its label's text label once that label exists.
 */
using UnityEngine;

/// <summary>
/// Simple button whose label is skewed
/// </summary>
[AddComponentMenu("K HUD/KSkewedSimpleButton")]
public class KSkewedSimpleButton : KSimpleButton {
    private Vector2 _skew = Vector2.zero;

    public Vector2 Skew {
        get {
            return _skew;
        }

        set {
            _skew = value;
            if(Label != null) {
                Label.Label.Skew = value;
            }
        }
    }

    public override void Load() {
        base.Load();

        // Re-applies a skew set before Load, when Label was still missing.
        Skew = _skew;
    }
}
