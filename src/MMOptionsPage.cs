/*
 * Builds the options page and keeps all of its text in sync with the chosen language. Five flag
 * buttons set the language and move a selector sprite under the chosen flag. Under them are an
 * audio control and a column of four wide buttons: Facebook login/logout, restore purchases, reset
 * hints, and a graphics-quality toggle. UpdateText re-reads every localized string. It runs at the
 * end of Awake and after each language change, so it needs every field created first. The Facebook
 * button's text follows MMPage's login hooks, with a flip animation when the state changes.
 */
using Alpha;
using IFacebook;
using SmartLocalization;
using System;
using UnityEngine;
using uxLib;
using uxLib.InAppPurchases;

/// <summary>
/// Страница с настройками
/// </summary>
public class MMOptionsPage : MMPage
{
    KText _title;
    AudioControl _audioControl;
    KSlicedButton _btnRestoreIap;
    KSlicedButton _btnResetHints;
    KSlicedButton _btnQuality;
    KSlicedButton _btnFb;
    ContextButton _backButton;
    KSprite _selectorSprite;

    void Awake()
    {
        _title = CreateHeader(LangLibrary.GetText("Settings.Title"));

        KSprite icon = new GameObject("PageIcon").AddComponent<KSprite>();
        icon.transform.parent = this.transform;
        icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel, -1f);
        icon.Load("Atlases/MainMenu/MainMenu", "Settings");

        _backButton = CreateBackButton();
        _backButton.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwithToPage(MainMenuPages.General);
        };

        // y tracks the upper rows and steps downward. pos tracks the button column, which starts
        // at 230 and grows upward.
        float y = _guiHeaderLevel - 100f;
        float pos = 230f;
       
        // The selector starts hidden. The first LangButton that matches the player's stored
        // language places it and makes it visible.
        _selectorSprite = new GameObject("CurrentLocale").AddComponent<KSprite>();
        _selectorSprite.transform.parent = this.transform;
        _selectorSprite.Load("Atlases/MainMenu/MainMenu", "CurrentLocale");
        _selectorSprite.Visible = false;
        // The first argument names both the flag sprite and the GameObject. The second is the
        // language code that gets stored and applied, so "zh" displays a flag but switches to
        // "zh-CHS".
        LangButton("ru", "ru", new Vector3(Help.ScreenCenter.x - 200f, y));
        LangButton("de", "de", new Vector3(Help.ScreenCenter.x - 100f, y));
        LangButton("en", "en", new Vector3(Help.ScreenCenter.x, y));
        LangButton("ja", "ja", new Vector3(Help.ScreenCenter.x + 100f, y));
        LangButton("zh", "zh-CHS", new Vector3(Help.ScreenCenter.x + 200f, y));

        y -= 140f;
        _audioControl = AudioControl.Create(-1f);
        _audioControl.transform.parent = this.transform;
        _audioControl.transform.localPosition = new Vector3(Help.ScreenCenter.x, y, -1f);
        _audioControl.Load();

        Vector2 s = new Vector2(380, 75);
        _btnFb = new GameObject("FbButton").AddComponent<KSlicedButton>();
        _btnFb.transform.parent = this.transform;
        _btnFb.transform.localPosition = new Vector3(Help.ScreenCenter.x, pos, 0f);
        _btnFb.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnFb.NormalSpritePath = "Rect";
        _btnFb.FontPath = "Fonts/MyriadPro";
        _btnFb.FontSize = 30;
        _btnFb.Text = string.Empty;
        _btnFb.NormalColor = Palette.Facebook;
        _btnFb.Load();
        // Size is set after Load, and the later steps read back this 380 by 75 size.
        _btnFb.Size = s;
        _btnFb.OnPressed += OnFbButtonPressed;
        _btnFb.Label.transform.Translate(15f, 0f, 0f);
        UpdateFbStatus(false, true);

        // Each column button sits 75 + 20 above the one before it. That puts Facebook at 230,
        // restore at 325, reset hints at 420 and quality at 515.
        pos += _btnFb.Size.y + 20f;
        KSprite fbIcon = new GameObject("Icon").AddComponent<KSprite>();
        fbIcon.Load("Atlases/MainMenu/MainMenu", "Fb2");
        fbIcon.transform.parent = _btnFb.transform;
        // The icon is 80 units in from the button's left edge (-190 + 80 = -110). It is lowered by
        // half the height difference plus 1. A 50-high icon gives y = -12.5 + 1 = -11.5.
        fbIcon.transform.localPosition = new Vector3(s.x * -0.5f + 80f, (s.y - fbIcon.Size.y) * -0.5f + 1f, -.1f);

        #region IAP
        _btnRestoreIap = new GameObject("RestoreButton").AddComponent<KSlicedButton>();
        _btnRestoreIap.transform.parent = this.transform;
        _btnRestoreIap.transform.localPosition = new Vector3(Help.ScreenCenter.x, pos, 0f);
        _btnRestoreIap.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnRestoreIap.NormalSpritePath = "Rect";
        _btnRestoreIap.FontPath = "Fonts/MyriadPro";
        _btnRestoreIap.FontSize = 30;
        _btnRestoreIap.Text = LangLibrary.GetText("IAP.RestorePurchases");
        _btnRestoreIap.NormalColor = Palette.MoneyGreen;
        _btnRestoreIap.TextColor = Palette.AlmostBlack;
        _btnRestoreIap.Load();
        _btnRestoreIap.Size = s;
        _btnRestoreIap.OnPressed += OnRestoreIapPressed;
        #endregion

        #region Reset hints
        pos += _btnRestoreIap.Size.y + 20f;
        _btnResetHints = new GameObject("ResetHintsButton").AddComponent<KSlicedButton>();
        _btnResetHints.transform.parent = this.transform;
        _btnResetHints.transform.localPosition = new Vector3(Help.ScreenCenter.x, pos, 0f);
        _btnResetHints.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnResetHints.NormalSpritePath = "Rect";
        _btnResetHints.FontPath = "Fonts/MyriadPro";
        _btnResetHints.FontSize = 30;
        _btnResetHints.Text = LangLibrary.GetText("Settings.ResetHints");
        _btnResetHints.NormalColor = Color.white;
        _btnResetHints.TextColor = Palette.AlmostBlack;
        _btnResetHints.Load();
        _btnResetHints.Size = s;
        _btnResetHints.OnPressed += delegate(object sender, System.EventArgs e)
        {
            // With a session in progress, the reset happens only if the confirm dialog returns
            // Negative. With no session, the same four steps run at once. Either way the game ends
            // up in the Gameplay scene through MMGeneralPage.StartGame.
            if (GameSession.Current != null)
            {
                SceneController.Instance.DialogsPool.ShowDialog(Dialogs.ResetGame((DialogResult res) =>
                {
                    if (res == DialogResult.Negative)
                    {
                        Help.ResetGame(false);
                        Player.RealPlayer.ResetHints();
                        Player.RealPlayer.ResetTutorial();
                        MMGeneralPage.StartGame();
                    }
                }));
            }
            else
            {
                Help.ResetGame(false);
                Player.RealPlayer.ResetHints();
                Player.RealPlayer.ResetTutorial();
                MMGeneralPage.StartGame();
            }
        };
        #endregion

        #region Quality
        pos += _btnResetHints.Size.y + 20f;
        _btnQuality = new GameObject("QualityButton").AddComponent<KSlicedButton>();
        _btnQuality.transform.parent = this.transform;
        _btnQuality.transform.localPosition = new Vector3(Help.ScreenCenter.x, pos, 0f);
        _btnQuality.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnQuality.NormalSpritePath = "Rect";
        _btnQuality.FontPath = "Fonts/MyriadPro";
        _btnQuality.FontSize = 30;
        _btnQuality.Text = LangLibrary.GetText("Settings.Graphic");
        _btnQuality.NormalColor = Color.white;
        _btnQuality.Load();
        _btnQuality.Size = s;
        _btnQuality.OnPressed += (object sender, System.EventArgs args) =>
        {
            // The graphics setting is flipped first, so the animated update that follows shows the
            // new value.
            Player.RealPlayer.SimpleGraphic = !Player.RealPlayer.SimpleGraphic;
            UpdateQualityButton();
        };
        // The first call is not animated, so the button shows the stored setting right away. This
        // call replaces the generic text set above.
        UpdateQualityButton(false);
        #endregion

        UpdateText();
    }

    /// <summary>
    /// Shows a waiting dialog at once, then asks the IAP manager to restore purchases. The callback
    /// closes the dialog with Positive on success or Negative on failure. A restored NoAds product
    /// sets the player's flag before the dialog closes.
    /// </summary>
    void OnRestoreIapPressed(object sender, System.EventArgs e)
    {
        // show waiting dialog
        var dlg = WaitingDialog.Create(null);
        SceneController.Instance.DialogsPool.ShowDialogImmediate(dlg);

        // restore
        uxIapManager.Instance.RestorePurchases((object sndr, IapEventArgs args) =>
        {
            if (args.IsSucceeded)
            {
                // Проверка покупки NoAds
                if (args.FindProduct(uxAssembly.Instance.IAP_NoAds) != null)
                {
                    Player.RealPlayer.IsNoAdsPurchased = true;
                }

                // close waiting dialog as succeeded
                dlg.SetDialogResult(DialogResult.Positive);
            }
            else
            {
                dlg.SetDialogResult(DialogResult.Negative);
            }
        });
    }

    /// <summary>
    /// Creates one flag button at pos and returns it. The press handler captures pos, so the
    /// selector moves to this flag's position. The handler then stores and applies the language
    /// code and refreshes all text.
    /// </summary>
    KSpriteButton LangButton(string locale, string language, Vector3 pos)
    {
        KSpriteButton btn = new GameObject(locale).AddComponent<KSpriteButton>();
        btn.transform.parent = this.transform;
        btn.transform.localPosition = pos;
        btn.CollectionPath = "Atlases/MainMenu/MainMenu";
        btn.NormalSpritePath = locale;
        btn.Load();
        btn.OnPressed += (object sender, System.EventArgs args) =>
        {
            _selectorSprite.Visible = true;
            _selectorSprite.StopAllActions();
            _selectorSprite.RunAction(new ActionEaseElasticOut(new ActionPositionTo(pos.x, pos.y, .1f, 0.3f),  0.7853982f));
            Player.RealPlayer.Language = language;
            LanguageManager.Instance.ChangeLanguage(language);
            UpdateText();
        };
        // Only the first matching flag places the selector on startup, because later calls see
        // that it is already visible.
        if (!_selectorSprite.Visible && Player.RealPlayer.Language == language)
        {
            _selectorSprite.transform.localPosition = btn.transform.localPosition;
            _selectorSprite.transform.Translate(0f, 0f, 0.1f);
            _selectorSprite.Visible = true;
        }
        return btn;
    }

    /// <summary>
    /// Re-reads every localized string on the page, along with the back button, the audio control,
    /// quest texts and faction names. The Facebook text is picked from the current login state.
    /// </summary>
    void UpdateText()
    {
        _title.Text = LangLibrary.GetText("Settings.Title");
        _btnRestoreIap.Text = LangLibrary.GetText("IAP.RestorePurchases");
        _btnResetHints.Text = LangLibrary.GetText("Settings.ResetHints");
        _btnQuality.Text = LangLibrary.GetText("Settings.Graphic");
        _btnFb.Text = UnityFacebook.Instance.IsLoggedIn ? LangLibrary.GetText("Settings.Logout") : LangLibrary.GetText("Settings.Login");
        _backButton.UpdateView();
        _audioControl.UpdateText();
        // The generic "Settings.Graphic" text set a few lines above is overwritten here with the
        // simple or high graphics text.
        UpdateQualityButton(false);

        QuestControl.Instance.UpdateLocalization();
        Regions.UpdateFactionNames();
    }

    /// <summary>
    /// Without animation, the quality button's sprite, label colour and text are set straight from
    /// the SimpleGraphic setting. With animation, the button is disabled and flipped horizontally.
    /// The non-animated update and the re-enable are passed to the flip as two callbacks.
    /// </summary>
    void UpdateQualityButton(bool animate = true)
    {
        _btnQuality.StopAllActions();
        if (!animate)
        {
            if (Player.RealPlayer.SimpleGraphic)
            {
                _btnQuality.NormalSpritePath = "TransparentButton";
                _btnQuality.NormalColor = Color.white;
                _btnQuality.Label.Color = Color.white;
                _btnQuality.Text = LangLibrary.GetText("Settings.SimpleGraphic");
            }
            else
            {
                _btnQuality.NormalSpritePath = "Rect";
                _btnQuality.NormalColor = Color.white;
                _btnQuality.Label.Color = Palette.AlmostBlack;
                _btnQuality.Text = LangLibrary.GetText("Settings.HighGraphic");
            }
            _btnQuality.State = _btnQuality.State;
            return;
        }
        _btnQuality.State = KButton.States.Disabled;
        Animations.HorizontalFlip(_btnQuality, 0f,
            new Action(() =>
            {
                UpdateQualityButton(false);
            }),
            new Action(() =>
            {
                _btnQuality.State = KButton.States.Normal;
            }));
    }

    protected override void OnFbLoggedIn(bool animate)
    {
        // With animation, the button is disabled during the flip, its text changes in the first
        // callback, and it is re-enabled in the second. Without animation, only the text changes.
        if (animate)
        {
            _btnFb.State = KButton.States.Disabled;
            Animations.HorizontalFlip(_btnFb, 0f,
                new Action(() =>
                {
                    _btnFb.Text = LangLibrary.GetText("Settings.Logout");
                }),
                new Action(() =>
                {
                    _btnFb.State = KButton.States.Normal;
                }));
        }
        else
        {
            _btnFb.Text = LangLibrary.GetText("Settings.Logout");
        }
    }

    protected override void OnFbLoggedOut(bool animate)
    {
        if (animate)
        {
            _btnFb.State = KButton.States.Disabled;
            Animations.HorizontalFlip(_btnFb, 0f,
                new Action(() =>
                {
                    _btnFb.Text = LangLibrary.GetText("Settings.Login");
                }),
                new Action(() =>
                {
                    _btnFb.State = KButton.States.Normal;
                }));
        }
        else
        {
            _btnFb.Text = LangLibrary.GetText("Settings.Login");
        }
    }
}
