/*
 * Builds and animates a reward popup on top of BaseAnimationDialog. The two static factories each
 * add the component to a new GameObject and call a content loader. Each content loader first calls
 * Load to create the shared layout, then fills in the icon, caption and body text. Load creates
 * _sprite, _caption and _text, so it has to run before anything sets them. AnimateIn scales the
 * back panel, drops confetti at the icon and later moves it forward. OnDestroy moves that confetti
 * back to layer 0.
 */
using UnityEngine;
using System;
using Alpha;

public class RewardDialog : BaseAnimationDialog
{
    protected KSlicedSprite _back;
    protected DialogButton _button;
    protected KSprite _sprite;
    protected KText _caption;
    protected KText _text;

    public RewardDialog() {}

    public static RewardDialog CreateRegionInvadedReward(int value, DialogHandler onClose = null) {
        RewardDialog dialog = new GameObject("RewardDialog").AddComponent<RewardDialog>();
        dialog.LoadRegionInvadedReward(value, onClose);
        return dialog;
    }

    public static RewardDialog CreateWorldInvadedReward(int value, DialogHandler onClose = null) {
        RewardDialog dialog = new GameObject("RewardDialog").AddComponent<RewardDialog>();
        dialog.LoadWorldInvadedReward(value, onClose);
        return dialog;
    }

    /// <summary>
    /// The localized body text is a format string; the reward value is passed through
    /// Help.FormatMoney and inserted into it.
    /// </summary>
    public void LoadRegionInvadedReward(int value, DialogHandler onClose = null) {
        Load(onClose);
        _sprite.Load("Atlases/Dialogs/Dialogs", "MoneyBigIcon");
        _caption.Text = LangLibrary.GetText("RewardDialog.RegionInvadedCaption").ToUpper();
        _text.Text = string.Format(LangLibrary.GetText("RewardDialog.RegionInvadedText"), 
                                   Help.FormatMoney(value));
    }

    public void LoadWorldInvadedReward(int value, DialogHandler onClose = null) {
        Load(onClose);
        _sprite.Load("Atlases/Dialogs/Dialogs", "CoinsBigIcon");
        _caption.Text = LangLibrary.GetText("RewardDialog.WorldInvadedCaption").ToUpper();
        _text.Text = LangLibrary.GetText("RewardDialog.WorldInvadedText");
        
        // Builds a badge showing the raw value and attaches it to the icon. text.Load runs before
        // rect.Build because the rectangle is sized from text.Size. For example, a 60x30 text
        // gives a 110x70 rectangle.
        RectMesh rect = new GameObject("rect").AddComponent<RectMesh>();
        
        KText text = new GameObject("text").AddComponent<KText>();
        text.gameObject.layer = Dialog.LAYER;
        text.transform.parent = rect.transform;
        // The small negative z puts the number just in front of its rectangle.
        text.transform.localPosition = new Vector3(0, 0, -0.1f);
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 30;
        text.Color = Color.black;
        text.Text = value.ToString();
        text.Load();
        
        rect.Build(text.Size + new Vector2(50, 40), Palette.MoneyGreen);
        
        rect.gameObject.layer = Dialog.LAYER;
        rect.transform.parent = _sprite.transform;
        // The badge sits up and to the right of the icon's centre and is tilted 30 degrees
        // clockwise.
        rect.transform.localPosition = new Vector3(100, 40, 0.1f);
        rect.transform.localRotation = Quaternion.Euler(0, 0, -30);
    }
    
    /// <summary>
    /// Sets up the 520x620 panel and every child widget, and wires the close handlers.
    /// </summary>
    public void Load(DialogHandler onClose = null) {
        base.Load();
        Layer = Dialog.LAYER;
        _size = new Vector2(520, 620);
            
        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.gameObject.layer = Dialog.LAYER;
        _back.Load("Atlases/Dialogs/Dialogs", "RedBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _back.Size = new Vector2(_size.x, _size.y);
            
        _button = new GameObject("button").AddComponent<DialogButton>();
        _button.transform.parent = transform;
        _button.gameObject.layer = Dialog.LAYER;
        _button.Load(LangLibrary.GetText("RewardDialog.TakeReward"), DialogButton.Resource.None,
                     -1, Palette.ButtonsBlue);
        // Pressing the button closes the dialog with DefaultCloseAnswer. Any onClose added below
        // runs through the same OnCloseHandler.
        _button.OnPressed += (sender, e) => {
            OnCloseHandler(DefaultCloseAnswer);
        };
        // Places the button 40 units above the bottom edge. With a button 80 high, the y value is
        // -310 + 40 + 40 = -230.
        _button.transform.localPosition = new Vector3(0, -_size.y * 0.5f + 
                                                      _button.Size.y * 0.5f + 20 + 20, -0.2f);
                    
        _sprite = new GameObject("icon").AddComponent<KSprite>();
        _sprite.transform.parent = transform;
        // Puts the icon 100 below the top edge: 310 - 100 = 210.
        _sprite.transform.localPosition = new Vector3(0, _size.y * 0.5f - 100, -0.2f);
        _sprite.gameObject.layer = Dialog.LAYER;
        
        _caption = new GameObject("caption").AddComponent<KText>();
        _caption.gameObject.layer = Dialog.LAYER;
        _caption.transform.parent = transform;
        _caption.transform.localPosition = new Vector3(0, 0, -4f);
        _caption.FontPath = "Fonts/Rodchenko";
        _caption.FontSize = 40;
        _caption.Color = Color.white;
        
        _text = new GameObject("text").AddComponent<KText>();
        _text.gameObject.layer = Dialog.LAYER;
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0, -95, -2f);
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 26;
        _text.Color = Color.white;
        // Body text wraps at 80% of the panel width, which is 416.
        _text.MaxWidth = _size.x * 0.8f;
        
        // A null onClose is skipped, so only the button wiring stays attached.
        if (onClose != null) {
            OnCloseHandler += onClose;
        }
    }

    public override void AnimateIn() {         
        // The back panel eases up to full scale over 0.7 seconds. Then confetti appears, and after
        // another 0.5 seconds it is pushed 25 units toward the camera side.
        _back.RunAction(new ActionSequence(
            new ActionEaseExponentialOut(new ActionScaleTo(1, 0.7f)),
            new ActionCallFunc((fu) => {
                // The confetti is placed 3 units behind the icon in z and put on the dialog layer.
                _confetti = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(
                    "Particles/Confetti")) as GameObject;
                _confetti.transform.position = _sprite.transform.position + 
                    new Vector3(0, 0, 3);
                Alpha.RuntimeTools.SetLayer(_confetti, Dialog.LAYER, true);
            }),
            new ActionDelay(0.5f),
            new ActionCallFunc((fu) => {
                _confetti.transform.Translate(0, 0, -25);
            })
        ));
        base.AnimateIn();
    }
    
    /// <summary>
    /// Stays null until the first ActionCallFunc in AnimateIn runs, which is why OnDestroy checks
    /// it.
    /// </summary>
    private GameObject _confetti = null;
    
    protected override void OnDestroy() {
        if (_confetti != null) {
            // Only confetti that was actually spawned is moved back to layer 0; it is not
            // destroyed here.
            Alpha.RuntimeTools.SetLayer(_confetti, 0, true);
        }
        base.OnDestroy();
    }
}
