/*
 * Shows the turn count in red beside the turns icon, with TurnsUpdater attached to its text, and
 * IncreaseEffect plays a pulse together with a sliding, fading copy of the counter.
 */
using UnityEngine;

/// <summary>
/// Counter of turns with turns icon
/// </summary>
public class TurnsCounter : Counter
{
    public override void Load()
    {
        Load<TurnsUpdater>(Palette.Red, "TurnsIcon");
    }
    /// <summary>
    /// Playing increase animation
    /// </summary>
    public void IncreaseEffect()
    {
        // Grows by 0.2 over 0.5, then eases back to scale 1.0 over 0.5.
        RunAction(new Alpha.ActionSequence(new Alpha.ActionScaleBy(0.2f, 0.5f, Alpha.Axes.All), new Alpha.ActionEaseExponentialOut(new Alpha.ActionScaleTo(1.0f, 0.5f, Alpha.Axes.All))));

        // A second loaded counter is spawned on top, slides 20 along x while fading, and is
        // destroyed when the fade ends.
        TurnsCounter turnEffect = new GameObject("TurnsEffect").AddComponent<TurnsCounter>();
        turnEffect.transform.parent = gameObject.transform;
        turnEffect.transform.position = transform.position;
        turnEffect.Load();

        turnEffect.RunAction(new Alpha.ActionPositionBy(20, 0, 0, 0.5f));

        Animations.FadeOnCam(turnEffect, () =>
        {
            Object.Destroy(turnEffect.gameObject);
        });
    }
    /// <summary>
    /// Changing color
    /// </summary>
    public override Color Color
    {
        get
        {
            return _text.Color;
        }
        set
        {
            _text.Color = new Color(_text.Color.r, _text.Color.g, _text.Color.b, value.a);
            _icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
        }
    }
}
