/*
 * Provides reusable animation presets for UI or sprite objects that implement IActionTarget. Each
 * preset builds a chain of delay, tween, easing and callback steps and hands it to
 * target.RunAction. Several presets first force a start state, such as alpha 0, scale 0 or an
 * offset position, before queueing the tween back. Optional Action arguments run at fixed points
 * in the chain, usually at the end. Any tween colour built from target.Color takes the RGB the
 * target has when the method is called, so a colour change during the delay is overwritten.
 */
using System;
using Alpha;
using UnityEngine;

public static class Animations
{
    #region elastic

    /// <summary>
    /// Waits, tweens to the colour over 0.2 seconds, then invokes callback. ApplyColor is the same
    /// chain with a 0.5 second tween.
    /// </summary>
    public static void ApplyColorFast(IActionTarget target, Color color, float delay = 0.0f, Action callback = null)
    {
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionColorTo(color, 0.2f), new ActionCallFunc(arg =>
                {
                    if (callback != null)
                        callback();
                })));
    }

    public static void ApplyOnlyColor(IActionTarget target, Color color, float delay = 0.0f, Action action = null)
    {
        // Unlike ApplyColorFast, the callback runs before the colour step, straight after the
        // delay, and ActionDyeHard is used in place of ActionColorTo.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg =>
                {
                    if (action != null)
                        action();
                }), new ActionDyeHard(color, 0.2f)));
    }

    public static void ApplyColor(IActionTarget target, Color color, float delay = 0.0f, Action callback = null)
    {
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionColorTo(color, 0.5f), new ActionCallFunc(arg =>
        {
            if (callback != null)
                callback();
        })));
    }


    public static void FlyAway(IActionTarget target, float delay = 0.0f, Action action = null, Action callBack = null)
    {
        // Hides the target at once, so it stays invisible during the delay. The colour steps below
        // read target.Color after this line, so their RGB matches and only alpha differs.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f);
        // First chain: after delay, run action, snap alpha to 1 in 0.01 seconds, then rise 30
        // units on y over 1 second with exponential-out easing.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg =>
                {
                    if (action != null)
                        action();
                }), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1.0f), 0.01f), new ActionEaseExponentialOut(new ActionPositionBy(0.0f, 30.0f, 0.0f, 1.0f))));
        // Second, separate chain: starting at delay + 1.5 it fades alpha to 0 over 0.5 seconds, so
        // callBack fires at delay + 2.0, for example at 2.0 seconds when delay is 0.
        target.RunAction(new ActionSequence(new ActionDelay(delay + 1.5f), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f), 0.5f), new ActionCallFunc(arg =>
        {
            if (callBack != null)
                callBack();
        })));
    }
    #endregion

    public static void BlowRight(IActionTarget target, float delay, float zOffset, Action callBack = null)
    {
        // Duration is 1.0 to 1.5 seconds and is shared by rotation and movement so both end
        // together.
        float dutarion = (1.0f + UnityEngine.Random.Range(0.0f, 0.5f));
        // The integer overloads of UnityEngine.Random.Range exclude the maximum, so rotation is 20
        // to 59 degrees and the y jitter is -40 to 39. The end x is 100 past
        // Help.TargetScreenMax.x, and z is replaced by zOffset.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionUnion(new ActionRotateBy(new Vector3(0, 0, UnityEngine.Random.Range(20, 60)), dutarion), new ActionPositionTo(new Vector3(Help.TargetScreenMax.x + 100, target.Position.y + (float)UnityEngine.Random.Range(-40, 40), zOffset), dutarion)), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void DropDown(IActionTarget target, float delay = 0, Action action = null, Action callBack = null)
    {
        // Starts invisible and four times larger, so the drop reads as falling onto the screen.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f);
        target.Scale = new Vector3(4.0f, 4.0f, 4.0f);

        // After the delay and action, fades to full opacity in 0.3 seconds while scaling to 1 with
        // bounce easing over 0.6 seconds. callBack runs when both have finished.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg =>
                {
                    if (action != null)
                        action();
                }), new ActionUnion(new ActionOpacityTo(1.0f, 0.3f), new ActionEaseBounceOut(new ActionScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.6f, Axes.All))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    #region Bouce

    public static void Bubble(IActionTarget target)
    {
        // Runs a 0.2 second ScaleBy with back-in easing, then settles back to scale 1.0 over 0.2
        // seconds with bounce easing. There is no callback.
        target.RunAction(new ActionSequence(new ActionEaseBackIn(new ActionScaleBy(0.3f, 0.2f, Axes.All), 1.70158f), new ActionEaseBounceOut(new ActionScaleTo(1.0f, 0.2f, Axes.All))));
    }

    public static void GoTo(IActionTarget target, Vector3 position, float delay = 0.0f)
    {
        // Moves to an absolute position over 0.4 seconds with bounce-out easing.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBounceOut(new ActionPositionTo(position, 0.4f))));
    }

    public static void XBounce(IActionTarget target, float x)
    {
        // Squashes while stretching, for example x = 0.2 gives scale (1.2, 0.9, 1.0) over 0.3
        // seconds. It then bounces back to uniform 1.0 over 0.3 seconds.
        target.RunAction(new ActionSequence(new ActionEaseElasticIn(new ActionScaleTo(new Vector3(1.0f + x, 1.0f - (x / 2.0f), 1.0f), 0.3f, Axes.All), (-Mathf.PI) / 4.0f), new ActionEaseBounceOut(new ActionScaleTo(1.0f, 0.3f, Axes.All))));
    }

    public static void MMFlyIn(IActionTarget target, float width, float delay = 0)
    {
        // The current position is the end point, so callers place the target where it should land.
        Vector3 pos = target.Position;
        // Offsets left by half of screen width plus width, and down by 60. For example, with a
        // screen width of 800 and width 200 the start is 500 left and 60 below the end point.
        target.Position += new Vector3((Help.TargetScreenSize.x + width) * (-0.5f), -60, 0.0f);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseElasticOut(new ActionPositionTo(pos, 0.5f), Mathf.PI / 4.0f)));
    }

    public static void MMBubble(IActionTarget target, float delay)
    {
        // Starts at zero scale, so the target is not visible until the delay ends.
        target.Scale = new Vector3(0.0f, 0.0f, 0.0f);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionScaleTo(1.0f, 0.5f, Axes.All), 1.70158f)));
    }

    #endregion

    #region Transparent
    public static void FadeOut(IActionTarget target, float delay, float scaleFactor = 2, Action callBack = null, float callBackDelay = 0.0f)
    {
        // Grows to scaleFactor while fading alpha to 0 over 0.7 seconds. Both use back-out easing,
        // and callBack runs callBackDelay seconds after that. The target is left faded and scaled.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionUnion(new ActionScaleTo(scaleFactor, 0.7f, Axes.All), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f), 0.7f)), 1.70158f), new ActionDelay(callBackDelay), new ActionCallFunc(fu =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void FadeIn(IActionTarget target, float delay, float scaleFactor = 2, Action callBack = null, float callBackDelay = 0.0f)
    {
        // FadeIn mirrors FadeOut: it forces alpha 0 and scale scaleFactor now, then eases to scale
        // 1 and alpha 1.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f);
        target.Scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionUnion(new ActionScaleTo(1.0f, 0.7f, Axes.All), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1.0f), 0.7f)), 1.70158f), new ActionDelay(callBackDelay), new ActionCallFunc(fu =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }
    #endregion

    #region Rotation

    public static void Shake(IActionTarget target)
    {
        // Rotates +5, -10, then +5 degrees on z over 0.4 seconds, so the net rotation is zero.
        target.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionRotateBy(new Vector3(0.0f, 0.0f, 5.0f), 0.1f)), new ActionEaseExponentialInOut(new ActionRotateBy(new Vector3(0.0f, 0.0f, -10.0f), 0.2f)), new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0.0f, 0.0f, 5.0f), 0.1f))));
    }
    #endregion

    public static void Flip(IActionTarget target, float delay = 0.0f, Action callBack = null, Action action = null)
    {
        // Issues two chains together, each spanning 0.7 seconds after delay. This one fades out
        // while moving to Help.ScreenCenter.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionUnion(new ActionEaseExponentialIn(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f), 0.7f)), new ActionEaseExponentialInOut(new ActionPositionTo(Help.ScreenCenter + new Vector3(0.0f, 0.0f, 0.0f), 0.7f)))));
        // The other collapses x to 0 over 0.35 seconds and runs action at that midpoint. It then
        // grows to 1.6 over 0.35 seconds and calls callBack, so both chains end at delay + 0.7.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0.0f, 1.3f, 1.3f), 0.35f, Axes.All)), new ActionCallFunc(arg =>
                {
                    if (action != null)
                        action();
                }), new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1.6f, 1.6f, 1.6f), 0.35f, Axes.All)), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void VerticalFlip(IActionTarget target, float delay = 0.0f, Action action = null, Action callback = null, float scale = 1.0f)
    {
        // Chains the halves: action runs when the target is edge-on, then the flip-in starts with
        // no delay. Because delay here is a float, the random delay in the halves is not used.
        VerticalFlipOut(target, delay, Audio.FlipSfx, () =>
        {
            if(action != null)
                action();
            VerticalFlipIn(target, 0.0f, callback, scale);
        });
    }

    public static void VerticalFlipIn(IActionTarget target, float? delay = null, Action callBack = null, float scale = 1.0f)
    {
        // Collapses x to 0 immediately, with y and z at scale.
        target.Scale = new Vector3(0.0f, scale, scale);
        // A null delay picks a random start of 0 to 0.3 seconds, which staggers several targets
        // flipping at once.
        target.RunAction(new ActionSequence(new ActionDelay(delay != null ? (float)delay : UnityEngine.Random.Range(0.0f, 0.3f)), new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(scale, scale, scale), 0.3f, Axes.All)), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void VerticalFlipOut(IActionTarget target, float? delay = null, string sound = null, Action callBack = null)
    {
        // Keeps the current y scale, so only x collapses. y and z are both set to this value, for
        // example scale (2, 1.5, 1) tweens to (0, 1.5, 1.5).
        float scale = target.Scale.y;
        // A null delay picks 0 to 0.5 seconds, and the optional sound plays once the delay ends,
        // just as the collapse starts.
        target.RunAction(new ActionSequence(new ActionDelay(delay != null ? (float)delay : UnityEngine.Random.Range(0.0f, 0.5f)), new ActionCallFunc(arg =>
                {
                    if (sound != null)
                        SoundManager.Instance.PlaySfx(sound, false);
                }), new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0.0f, scale, scale), 0.3f, Axes.All)), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void HorizontalFlipIn(IActionTarget target, float delay = 0, Action callBack = null, float scale = 1.0f)
    {
        // Horizontal variants collapse y instead of x.
        target.Scale = new Vector3(scale, 0.0f, scale);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(scale, scale, scale), 0.3f, Axes.All)), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void HorizontalFlipOut(IActionTarget target, float delay = 0, Action callBack = null)
    {
        // The end scale is a fixed (1, 0, 1) whatever the current scale is, unlike
        // VerticalFlipOut.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(1.0f, 0.0f, 1.0f), 0.3f, Axes.All)), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void HorizontalFlip(IActionTarget target, float delay = 0, Action action = null, Action callback = null)
    {
        // action runs while the target is flat, then the flip-in restores default scale 1 and runs
        // callback afterwards.
        HorizontalFlipOut(target, delay, () =>
        {
            if (action != null)
                action();
            Action a = callback;
            HorizontalFlipIn(target, 0.0f, a);
        });
    }

    public static void Stamp(IActionTarget target, Action callBack = null)
    {
        // Starts invisible and at 1.5 scale.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f);
        Vector3 org = target.Position;
        // Mirrors the offset from screen centre at twice its distance. For example, with centre
        // (400, 300) and org (500, 350) it starts at (600, 400), then moves back to org.
        target.Position = new Vector3(Help.ScreenCenter.x + (org.x - Help.ScreenCenter.x) * 2, Help.ScreenCenter.y + (org.y - Help.ScreenCenter.y) * 2, org.z);
        target.Scale = new Vector3(1.5f, 1.5f, 1.5f);
        // Position, scale and alpha tween together over 0.7 seconds with exponential-in easing.
        target.RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionUnion(new ActionPositionTo(org, 0.7f), new ActionScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.7f, Axes.All), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1.0f), 0.7f))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void Void(IActionTarget target, float delay = 0, Action action = null, Action callBack = null)
    {
        // After the delay, action runs, then scale drops to 0 and alpha to 0 over 0.4 seconds. The
        // target is left in that state.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg =>
                {
                    if (action != null)
                        action();
                }), new ActionUnion(new ActionEaseBackIn(new ActionScaleTo(0.0f, 0.4f, Axes.All), 1.70158f), new ActionEaseExponentialIn(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f), 0.4f))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void ShadeVoid(IActionTarget target, float delay = 0, Action callback = null)
    {
        // After Void ends, resets scale to 1 and colour to Palette.WhiteTransparent, then starts a
        // 0.2 second tween to Palette.MiddleGray. callback is invoked right away, not after that
        // tween.
        Void(target, delay, null, callBack: () =>
        {
            target.Scale = new Vector3(1, 1, 1);
            target.Color = Palette.WhiteTransparent;
            ApplyColorFast(target, Palette.MiddleGray);
            if (callback != null)
                callback();
        });
    }

    #region Offscreen

    public static void Bomb(IActionTarget target, float transparent, float delay)
    {
        // The target is shifted by +400 on x and y, then moved by pos back to where it was.
        Vector3 pos = new Vector3(-400, -400, 0);
        target.Position -= pos;
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f);
        // transparent is the final alpha, not a flag.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialOut(new ActionUnion(new ActionPositionBy(pos, 0.5f), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, transparent), 0.5f)))));
    }

    public static void MagneticBlowUp(IActionTarget target, Vector3 collapsePoint, Action callBack = null)
    {
        // In the first 2 seconds it moves 30% of the way from the current position toward
        // collapsePoint, with a random z rotation. In the next second it rotates again and uses
        // ActionPositionRandom around collapsePoint.
        target.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionUnion(new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-45, 45)), 2.0f), new ActionPositionTo(Vector3.Lerp(target.Position, collapsePoint, 0.3f), 2.0f))), new ActionEaseExponentialOut(new ActionUnion(new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-90, 90)), 1.0f), new ActionPositionRandom(collapsePoint, 300.0f, 100.0f, 1.0f))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }
    #endregion

    #region Mono

    public static void FastShow(IActionTarget target, float startOffset, float delay, Action callBack = null)
    {
        // The target is moved down by startOffset and fades in while rising back. For example, y =
        // 200 and startOffset = 50 starts at 150 and ends at 200.
        Vector3 pos = new Vector3(0.0f, startOffset, 0.0f);
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f);
        target.Position -= pos;
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionUnion(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1.0f), 0.5f), new ActionPositionBy(pos, 0.5f))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void FastHide(IActionTarget target, float startOffset, float delay, Action callBack = null)
    {
        // Fades out while moving down by startOffset from the current position, and does not
        // restore it. From y = 200 with offset 50 it ends at 150.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionUnion(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0.0f), 0.5f), new ActionPositionBy(new Vector3(0.0f, -startOffset, 0.0f), 0.5f))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void FadeOnCam(IActionTarget target, Action callBack = null)
    {
        // Doubles the scale while tweening to Palette.WhiteTransparent over 0.5 seconds with no
        // delay.
        target.RunAction(new ActionSequence(new ActionUnion(new ActionScaleTo(2.0f, 0.5f, Axes.All), new ActionColorTo(Palette.WhiteTransparent, 0.5f)), new ActionCallFunc(fu =>
            {
                if (callBack != null)
                    callBack();
            })));
    }

    public static void FlyToBar(IActionTarget target, Vector3 position, float delay, Action action = null, Action callBack = null)
    {
        // The Vector3 parameter is a copy, so raising the target 25 units does not change the
        // caller's value.
        position.y += 25;
        // A separate chain fades to transparent in 0.03 seconds starting at delay + 0.57, so it
        // finishes at delay + 0.6, when the 0.6 second drop ends.
        target.RunAction(new ActionSequence(new ActionDelay(delay + 0.57f), new ActionColorTo(Palette.WhiteTransparent, 0.03f)));
        // action runs when the delay ends. The drop to position then uses ActionPositionDropTo
        // inside two easing wrappers, and callBack follows.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(fu =>
                {
                    if (action != null)
                        action();
                }), new ActionEaseExponentialIn(new ActionEaseSinIn(new ActionPositionDropTo(position, 0.6f, 0.95f, false))), new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    #endregion
}
