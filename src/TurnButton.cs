/*
 * A button with a background and an icon, whose background darkens while pressed and turns to face
 * left or right.
 */
using Alpha;

public class TurnButton : KButton
{
    private KSprite _back;
    private KSprite _icon;

    public override States State
    {
        get { return base.State; }
        set
        {
            base.State = value;
            // Pressed tints the background to 80% grey; every other state restores white.
            if (value == States.Pressed)
                _back.Color = new UnityEngine.Color(0.8f, 0.8f, 0.8f, 1);
            else
                _back.Color = UnityEngine.Color.white;
        }
    }

    public override void Load()
    {
        base.Load();
        _back = new UnityEngine.GameObject("Back").AddComponent<KSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = UnityEngine.Vector3.zero;
        _back.Load("Atlases/Gameplay/Gameplay", "TurnButton");
        _icon = new UnityEngine.GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.transform.localPosition = new UnityEngine.Vector3(0, 0, -0.1f);
        _icon.Load("Atlases/Gameplay/Gameplay", "TurnIcon");
    }

    private ActionInterval _rotateAction;
    public void Switch(bool left)
    {
        // Stops the previous rotation so that two rotations don't overlap. Only the background
        // turns; the icon keeps still.
        if (_rotateAction != null)
            _back.StopAction(_rotateAction);
        // Left turns the background to 0 degrees and right to 180, over 0.4 seconds.
        _rotateAction = new ActionEaseExponentialOut(new ActionRotateTo(new UnityEngine.Vector3(0, 0, left ? 0 : 180), 0.4f));
        _back.RunAction(_rotateAction);
    }
}
