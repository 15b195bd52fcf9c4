/*
 * Builds and shows a pop-up that announces a newly earned achievement. Show creates the host
 * GameObject, Load builds the visual tree and wires the share and close buttons, and AnimateIn
 * scales the background in and then spawns confetti. The children sit in a StackPanel parented to
 * the background sprite, so the panel's measured height decides the background height and the
 * close button position. Sharing takes a screenshot of the region from the icon down to the
 * description and passes it to ShareUtil. The confetti reference created during animation is kept
 * so OnDestroy can reset its layer.
 */
using System;
using Alpha;
using uxLib;
using uxLib.Social;
using UnityEngine;

public class AchievementDialog : BaseAnimationDialog
{
    /// <summary>
    /// Used as the stack panel margin, and counted twice when the background height is computed.
    /// </summary>
    public const int TOP_BOTTON_MARGIN = 20;
    public const int LEFT_RIGHT_MARGIN = 16;

    protected StackPanel _panel;
    private KSlicedSprite _back;
    private KText _title;
    private KSpriteButton _close;
    private KSprite _icon;
    private KText _text;
    private KText _description;
    private SocialButton _shareButton;
    private Rect _scrRect;

    private GameObject _confetti;

    /// <summary>
    /// Reads the background sprite, so it is only valid after Load has created _back.
    /// </summary>
    public override Vector2 Size { get { return _back.Size; } }

    public AchievementDialog()
    {
    }

    public static AchievementDialog Show(Achievement achievement, DialogHandler onClose = null)
    {
        // The component is added to a fresh GameObject, so each call makes an independent dialog.
        AchievementDialog dialog = new GameObject("Achievement").AddComponent<AchievementDialog>();
        dialog.Load(achievement);
        if (onClose != null)
            dialog.OnCloseHandler += onClose;
        // Set after Load, so the clip is in place before the base class plays any open sound.
        dialog.openSfx = SoundManager.Instance.GetClip("Audio/SFX/achievement");
        return dialog;
    }

    private void Load(Achievement achievement)
    {
        gameObject.layer = Dialog.LAYER;
        // Text blocks wrap at 85% of this width. With a 1000 px screen the dialog is 900 and the
        // wrap width is 765.
        float dialogWidth = Help.ScreenSize.x * 0.9f;

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.gameObject.layer = Dialog.LAYER;
        _back.Color = Palette.Rate;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        _panel = new GameObject("Panel").AddComponent<StackPanel>();
        _panel.transform.parent = _back.transform;
        _panel.transform.localPosition = new Vector3(0, 0, -0.1f);
        _panel.Layer = Dialog.LAYER;
        _panel.Margin = TOP_BOTTON_MARGIN;
        _panel.Offset = 40;
        _panel.ZOffset = -0.02f;
        _panel.Load();

        _title = new GameObject("Title").AddComponent<KText>();
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Color.white;
        _title.Text = LangLibrary.GetText("Achievement.NewTitle");
        _title.Load();

        _panel.AddChild(_title);

        _icon = new GameObject("Art").AddComponent<KSprite>();
        _icon.Load("Atlases/Achievements/Achievements", achievement.Name);
        _panel.AddChild(_icon);

        _text = new GameObject("Text").AddComponent<KText>();
        _text.FontPath = "Fonts/Rodchenko";
        _text.FontSize = 30;
        _text.Color = Color.black;
        _text.Text = LangLibrary.GetText(achievement.Caption);
        _text.MaxWidth = dialogWidth * 0.85f;
        _text.Load();

        _panel.AddChild(_text);

        _description = new GameObject("Text").AddComponent<KText>();
        _description.FontPath = "Fonts/MyriadPro";
        _description.FontSize = 30;
        _description.Color = Color.white;
        // The localized description is a format template, and the formatted achievement count
        // fills its {0} slot.
        _description.Text = string.Format(LangLibrary.GetText(achievement.Desctiption), Help.FormatMoney(achievement.Count));
        _description.MaxWidth = dialogWidth * 0.85f;
        _description.Load();

        _panel.AddChild(_description);

        _shareButton = new GameObject("Share").AddComponent<SocialButton>();
        _shareButton.FontPath = "Fonts/MyriadPro";
        _shareButton.FontSize = 30;
        _shareButton.Text = LangLibrary.GetText("Result.Share");
        _shareButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _shareButton.NormalSpritePath = "Rect";
        _shareButton.NormalColor = Palette.Facebook;
        _shareButton.Load();

        // Size is assigned after Load, so it replaces whatever size Load derived.
        _shareButton.Size = DialogButton.SIZE;

        _shareButton.OnPressed += (sender, e) =>
        {
            // The button stays in waiting mode until the asynchronous screenshot callback clears
            // it.
            _shareButton.Waiting = true;
            // The rect uses world positions taken at press time. It runs from 20 below the
            // description's bottom edge to 20 above the icon's top edge. Horizontally it spans 10%
            // to 90% of the screen, inset 2 on each side, so on a 1000 px screen x=102 and
            // width=796.
            _scrRect = new Rect(Help.ScreenSize.x * 0.1f + 2, _description.transform.position.y - _description.Size.y * 0.5f - 20,
                Help.ScreenSize.x * 0.8f - 4, _icon.transform.position.y - _description.transform.position.y + (_icon.Size.y + _description.Size.y) * 0.5f + 40);

            // Sharing happens inside the callback, because the texture exists only once the
            // capture completes.
            SceneController.Instance.TakeScreenshot(ViewType.World, _scrRect, (Texture2D tex) =>
            {
                ShareUtil.Instance.Share(string.Format(LangLibrary.GetText(achievement.Caption), LangLibrary.GetText(achievement.Caption)), tex);
                _shareButton.Waiting = false;
            });
        };

        _panel.AddChild(_shareButton);

        // Sort runs after every child is added. The title and description are nudged up 20 only
        // after it, so those offsets are not overwritten.
        _panel.transform.Translate(0, -10, 0);
        _panel.Sort();
        _title.transform.Translate(0, 20, 0);
        _description.transform.Translate(0, 20, 0);

        // A panel 600 high gives a background 600 + 40 + 50 = 690 high.
        _back.Size = new Vector2(dialogWidth, _panel.Size.y + TOP_BOTTON_MARGIN * 2 + 50);

        _close = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _close.transform.parent = _back.transform;
        _close.gameObject.layer = Dialog.LAYER;
        _close.CollectionPath = "Atlases/Gameplay/Gameplay";
        _close.NormalSpritePath = "CloseButton";
        _close.Load();

        _close.OnPressed += (sender, e) => { OnCloseHandler(DefaultCloseAnswer); };

        // The close button is placed in the top-right corner, relative to the background. For a
        // 900-wide dialog with a 50-wide button, x = 450 - 25 - 50 = 375.
        _close.transform.localPosition = new Vector3(dialogWidth * 0.5f - 25 - _close.Size.x, _panel.Size.y * 0.5f + 20 - _close.Size.y, -0.1f);
    }

    public override void AnimateIn()
    {
        // The steps run in order: ease-out scale to 1 over 0.7, spawn the confetti, wait 0.5, then
        // move the confetti.
        _back.RunAction(new ActionSequence(
                new ActionEaseExponentialOut(new ActionScaleTo(1.0f, 0.7f)),
            new ActionCallFunc((fu) =>
            {
                // The confetti is positioned at the icon, 3 units further along z, and moved onto
                // the dialog layer together with its children.
                _confetti = Instantiate(Resources.Load<GameObject>("Particles/Confetti")) as GameObject;
                _confetti.transform.position = _icon.transform.position + new Vector3(0, 0, 3f);
                RuntimeTools.SetLayer(_confetti, Dialog.LAYER, true);
            }),
            new ActionDelay(0.5f),
            new ActionCallFunc((fu) =>
            {
                // After the delay the confetti moves 25 units toward negative z, from +3 to -22
                // relative to the icon.
                _confetti.transform.Translate(0, 0, -25);
            })));

        base.AnimateIn();
    }

    protected override void OnDestroy()
    {
        // The null check covers a dialog destroyed before the animation spawned confetti. Only the
        // layer is reset here; the confetti object is not destroyed.
        if(_confetti != null)
            RuntimeTools.SetLayer(_confetti, 0, true);
        base.OnDestroy();
    }
}
