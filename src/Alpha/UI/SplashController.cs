/*
 * Animates the four stripe meshes of the splash prefab. Awake shifts them off-screen, AnimateIn
 * slides them back with ease-out, and AnimateOut spins them away with ease-in. Each panel animates
 * through its own action target. Each animation calls its optional callback after the last
 * right-panel action ends.
 */
using System;
using Alpha;
using UnityEngine;

public class SplashController : MonoBehaviour
{
    public MeshRenderer BackLeft;
    public MeshRenderer BackRight;
    public MeshRenderer FrontLeft;
    public MeshRenderer FrontRight;

    public ActionMeshRendererTarget _backLeftTarget;
    public ActionMeshRendererTarget _backRightTarget;
    public ActionMeshRendererTarget _frontLeftTarget;
    public ActionMeshRendererTarget _frontRightTarget;

    private void Awake()
    {
        _backLeftTarget = new ActionMeshRendererTarget(BackLeft, true);
        _backRightTarget = new ActionMeshRendererTarget(BackRight, true);
        _frontLeftTarget = new ActionMeshRendererTarget(FrontLeft, true);
        _frontRightTarget = new ActionMeshRendererTarget(FrontRight, true);

        // Each shift is half the screen width plus the panel's later slide distance. The AnimateIn
        // moves therefore leave each panel half a screen width from where it started. With a width
        // of 1920, front-left moves in x from -1810 to -960.
        float ofs = Help.ScreenSize.x*0.5f;

        BackLeft.transform.Translate(-580 - ofs, -300, 0);
        BackRight.transform.Translate(580 + ofs, -300, 0);

        FrontLeft.transform.Translate(-850 - ofs, -240, 0);
        FrontRight.transform.Translate(850 + ofs, -240, 0);

        transform.localScale = new Vector3(Help.TargetScreenScale.x, 1, 1);
    }

    /// <summary>
    /// Front panels start at once and back panels after 0.2 s, so the callback fires at 0.7 s, when
    /// the back-right slide ends.
    /// </summary>
    public void AnimateIn(Action callBack)
    {
        _frontLeftTarget.RunAction(new ActionEaseExponentialOut(
            new ActionPositionBy(new Vector3(850, 240, 0), 0.5f)));

        _frontRightTarget.RunAction(new ActionEaseExponentialOut(
            new ActionPositionBy(new Vector3(-850, 240, 0), 0.5f)));

        _backLeftTarget.RunAction(new ActionSequence(
            new ActionDelay(0.2f),
            new ActionEaseExponentialOut(
                new ActionPositionBy(new Vector3(580, 300, 0), 0.5f))));

        _backRightTarget.RunAction(new ActionSequence(
            new ActionDelay(0.2f),
            new ActionEaseExponentialOut(
                new ActionPositionBy(new Vector3(-580, 300, 0), 0.5f)),
            new ActionCallFunc(arg => { if (callBack != null) callBack(); })));
    }

    /// <summary>
    /// Left panels turn +90 and right panels -90 degrees around z. The front panels lag by 0.1 s,
    /// so the callback fires after 0.6 s.
    /// </summary>
    public void AnimateOut(Action callBack)
    {
        _backLeftTarget.RunAction(new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 90), 0.5f)));
        _backRightTarget.RunAction(new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, -90), 0.5f)));

        _frontLeftTarget.RunAction(new ActionSequence(
            new ActionDelay(0.1f), 
            new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 90), 0.5f))
        ));
        _frontRightTarget.RunAction(new ActionSequence(
            new ActionDelay(0.1f),
            new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, -90), 0.5f)),
            new ActionCallFunc(arg => { if (callBack != null) callBack(); })));
    }
}
