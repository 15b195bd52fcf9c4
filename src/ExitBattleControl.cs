/*
 * Builds a dark-red bottom panel with a rotated open button, a localized exit message, and exit
 * and auto-battle buttons side by side, then slides the panel between positions. Pressing the open
 * button calls OpenOrClose, which uses _opened to choose Open or Close; each one moves the panel,
 * resizes the open button's collider and runs an optional callback when the slide ends. AnimateIn
 * and AnimateOut move the whole panel from or to y = -235. Load has to run first, because it
 * creates _collider and the child views.
 */
using Alpha;
using UnityEngine;

public class ExitBattleControl : KGUI
{
    private KMesh _back;
    private KSpriteButton _openButton;
    private KText _text;

    public override void Load()
    {
        //Background
        _back = new GameObject("Back").AddComponent<KMesh>();
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0, -137, -0.1f);
        _back.Load(new Vector2(Help.TargetScreenSize.x, 270), Palette.DarkRed);
        _back.ActionsLocalMode = true;
            
        //Open Button
        _openButton = new GameObject("OpenButton").AddComponent<KSpriteButton>();
        _openButton.transform.parent = _back.transform;
        _openButton.transform.localPosition = new Vector3(0, 165, 0.1f);
        // Rotated by -90 degrees, the button's local x runs along the screen's vertical, which is
        // why Open swaps the collider's axes.
        _openButton.transform.Rotate(0, 0, -90);
        _openButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _openButton.NormalSpritePath = "QuestButton";
        _openButton.NormalColor = _openButton.DisabledColor = Palette.DarkRed;
        _openButton.FontPath = "Fonts/MyriadPro";
        _openButton.FontSize = 115;
        _openButton.Text = "...";
        _openButton.Load();
        _openButton.Label.transform.Translate(0, 40, 0);
        _openButton.Label.Color = Palette.Red;
        _openButton.OnPressed += (sender, e) => OpenOrClose(null);

        //Text
        _text = new GameObject("Text").AddComponent<KText>();
        _text.transform.parent = _back.transform;
        _text.transform.localPosition = new Vector3(0, -35, -0.1f);
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 36;
        _text.MaxWidth = Help.TargetScreenSize.x*0.9f;
        _text.Color = Color.white;
        _text.Text = LangLibrary.GetText("Battle.ExitText");
        _text.Load();
        
        //Exit button
        ExitButton = new GameObject("ExitButton").AddComponent<DialogButton>();
        ExitButton.transform.parent = _back.transform;
        ExitButton.transform.localPosition = new Vector3(0, 60, -0.1f);
        ExitButton.Load(LangLibrary.GetText("Battle.Exit"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        ExitButton.Size = new Vector2(280, 76);
        ExitButton.Label.MaxWidth = ExitButton.Size.x;
        
        //Auto button
        AutobattleButton = new GameObject("AutoBattleButton").AddComponent<DialogButton>();
        AutobattleButton.transform.parent = _back.transform;
        AutobattleButton.transform.localPosition = new Vector3(0, 60, -0.1f);
        AutobattleButton.Load(LangLibrary.GetText("Battle.Auto"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        AutobattleButton.Size = new Vector2(280, 76);
        AutobattleButton.Label.MaxWidth = AutobattleButton.Size.x;
        
        //Move buttons
        ExitButton.transform.Translate(AutobattleButton.Size.x * -0.5f - 10, 0, 0);
        AutobattleButton.transform.Translate(ExitButton.Size.x * 0.5f + 10, 0, 0);
        
        //Collider
        _collider = _openButton.GetComponent<BoxCollider2D>();
        base.Load();
    }
    
    public void OpenOrClose(System.Action callback)
    {
        if (_opened)
            Close(callback);
        else
            Open(callback);
    }
    
    public ExitBattleControl()
    {
        
    }
    
    public DialogButton ExitButton;
    public DialogButton AutobattleButton;
    
    private bool _opened;
    private BoxCollider2D _collider;

    public void Open(System.Action callback = null)
    {
        _opened = true;
        // The collider grows to the screen height plus 500 by the screen width, both in the
        // rotated button's local axes, and is shifted by 250 less the screen centre's y.
        _collider.size = new Vector2(Help.TargetScreenSize.y + 500, Help.TargetScreenSize.x);
        _collider.offset = new Vector2(-Help.ScreenCenter.y + 250, 0);
        // 1.70158 is the usual back-easing overshoot amount; the callback runs only after the
        // 0.3-second slide to y = 100 has ended.
        _back.RunAction(new ActionSequence(
            new ActionEaseBackIn(new ActionPositionTo(0, 100, -0.1f, 0.3f), 1.70158f),
            new ActionCallFunc(t => { if (callback != null) callback(); })));
    }
    public override void Close(System.Action callback)
    {
        _opened = false;
        // Restores the collider to the button's own size and centre before the panel slides back
        // to y = -135.
        _collider.size = _openButton.Size;
        _collider.offset = Vector2.zero;
        _back.RunAction(new ActionSequence(
            new ActionEaseBackIn(new ActionPositionTo(0, -135, -0.1f, 0.3f), 1.70158f),
            new ActionCallFunc(t => { if (callback != null) callback(); })));
    }
    
    public void AnimateIn(float delay = 0)
    {
        // The open button stays disabled until the 0.5-second slide from y = -235 up to -137 ends.
        _openButton.State = KButton.States.Disabled;
        _back.transform.localPosition = new Vector3(0, -235, 0);
        _back.RunAction(new ActionSequence(
            new ActionDelay(delay), 
            new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(0, -137, 0), 0.5f)),
            new ActionCallFunc(argh => _openButton.State = KButton.States.Normal)));
    }

    public float AnimateOut(float delay = 0)
    {
        _back.RunAction(new ActionSequence(
            new ActionDelay(delay),
            new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(0, -235, 0), 0.5f))));
        // Returns the time at which the slide ends, e.g. a delay of 0.2 gives 0.7, so callers can
        // time later steps.
        return delay + 0.5f;
    }
}
