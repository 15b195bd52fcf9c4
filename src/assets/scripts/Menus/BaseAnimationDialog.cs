/*
 * Slides and scales a dialog on and off screen, plays a sound when it opens and closes, and hands
 * control to the base Dialog behavior once each half-second exponential ease ends. Opening starts
 * the dialog squashed to zero width, 0.6 screen widths off to one side, and eases it to the screen
 * center. The normal and fast variants enter and leave from opposite sides.
 */
using UnityEngine;
using Alpha;

public class BaseAnimationDialog : Dialog
{
    /// <summary>
    /// Each clip is loaded on its first use and reused after that.
    /// </summary>
    protected AudioClip openSfx;
    protected AudioClip closeSfx;

    public override void AnimateIn()
    {
        if (openSfx == null)
            openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");

        SoundManager.Instance.PlaySfx(openSfx, true);

    	transform.localScale = new Vector3(0,1,1);
        transform.localPosition = new Vector3(Help.TargetScreenSize.x * -0.6f, 0, 0);
        // base.AnimateIn runs only after the ease has finished, so the base open logic waits until
        // the dialog has reached the center.
        RunAction(new ActionSequence(
            new ActionEaseExponentialInOut(new ActionUnion(
                new ActionScaleTo(1, 0.5f, Axes.All),
                new ActionPositionTo(Help.ScreenCenter, 0.5f))), 
            new ActionCallFunc((target) => { base.AnimateIn(); })));
    }

    public override void FastAnimateIn()
    {
        if (openSfx == null)
            openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");

        SoundManager.Instance.PlaySfx(openSfx, true);

        transform.localScale = new Vector3(0, 1, 1);
        transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.6f, 0, 0);
        RunAction(new ActionSequence(
            new ActionEaseExponentialInOut(new ActionUnion(
                new ActionScaleTo(1, 0.5f, Axes.All),
                new ActionPositionTo(Help.ScreenCenter, 0.5f))),
            new ActionCallFunc((target) => { base.FastAnimateIn(); })));
    }
    
    public override void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        if (closeSfx == null)
            closeSfx = SoundManager.Instance.GetClip("Audio/SFX/window_close");

        SoundManager.Instance.PlaySfx(closeSfx, true);

        // The base close logic, with the caller's afterClose, runs only when the slide-out ends,
        // so the dialog stays visible while it moves.
        RunAction(new ActionSequence(
            new ActionEaseExponentialInOut(new ActionUnion(
                new ActionScaleTo(0, 1, 0.5f, Axes.All),
                new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * 0.6f, 0, 0), 0.5f))),
            new ActionCallFunc((target) => { base.AnimateOut(afterClose);  })));
    }

    public override void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        // The base close runs at once with JustShowNext, so the next dialog appears while this one
        // slides away. This dialog then destroys its own game object when the tween ends, and no
        // close sound plays.
        base.FastAnimateOut(CloseBehavior.JustShowNext);
        RunAction(new ActionSequence(
            new ActionEaseExponentialInOut(new ActionUnion(
                new ActionScaleTo(0, 1, 0.5f, Axes.All),
                new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * -0.6f, 0, 0), 0.5f))),
            new ActionCallFunc((target) => { Destroy(gameObject);  })));
    }
}
