/*
 * Builds the main menu hub. Three icon buttons across the top open the achievements, statistics
 * and options pages. A logo sits in the centre. Below it are two skewed buttons, Campaign and
 * Scenarios, and a Facebook login button. Campaign may ask the player about an existing session
 * before StartGame switches to the Gameplay scene. The Facebook button gets a "V" badge when
 * MMPage reports a login and loses it on logout. On free builds, a coroutine adds an animated
 * promo button after a delay. Pressing back quits the application.
 */
using Alpha;
using IFacebook;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Страница с главным меню
/// </summary>
public class MMGeneralPage : MMPage
{
    MainMenuLogo _logo;
    KSpriteButton _btnAchievements;
    KSpriteButton _btnStatistic;
    KSpriteButton _btnOptions;
    KSkewedSimpleButton _btnCampaign;
    KSkewedSimpleButton _btnScenarios;
    KSpriteButton _btnFb;

    void Awake()
    {
        // The top row is split into quarters. The three icons sit at ScreenCenter.x - iw, at
        // ScreenCenter.x, and at ScreenCenter.x + iw. For a screen 720 wide with its centre at
        // 360, that gives x = 180, 360 and 540.
        float iw = Help.ScreenSize.x / 4f;
        Vector3 pos;
        pos.x = Help.ScreenCenter.x - iw;
        pos.y = _guiTopLevel;
        pos.z = 0f;

        _btnAchievements = new GameObject("AchievementsButton").gameObject.AddComponent<KSpriteButton>();
        _btnAchievements.transform.parent = this.transform;
        _btnAchievements.transform.localPosition = pos;
        _btnAchievements.CollectionPath = "Atlases/MainMenu/MainMenu";
        _btnAchievements.NormalSpritePath = "Achievements";
        _btnAchievements.NormalColor = Color.white;
        _btnAchievements.Load();
        _btnAchievements.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwithToPage(MainMenuPages.Achievements);
        };

        pos.x += iw;
        _btnStatistic = new GameObject("StatisticButton").gameObject.AddComponent<KSpriteButton>();
        _btnStatistic.transform.parent = this.transform;
        _btnStatistic.transform.localPosition = pos;
        _btnStatistic.CollectionPath = "Atlases/MainMenu/MainMenu";
        _btnStatistic.NormalSpritePath = "Stats";
        _btnStatistic.NormalColor = Color.white;
        _btnStatistic.Load();
        _btnStatistic.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwithToPage(MainMenuPages.Statistic);
        };

        pos.x += iw;
        _btnOptions = new GameObject("OptionsButton").gameObject.AddComponent<KSpriteButton>();
        _btnOptions.transform.parent = this.transform;
        _btnOptions.transform.localPosition = pos;
        _btnOptions.CollectionPath = "Atlases/MainMenu/MainMenu";
        _btnOptions.NormalSpritePath = "Settings";
        _btnOptions.NormalColor = Color.white;
        _btnOptions.Load();
        _btnOptions.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwithToPage(MainMenuPages.Options);
        };

        // pos is reused for the whole central column. Each later button steps down from this
        // point.
        pos = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y - 40f); // верхняя точка центра экрана
        _logo = GameObject.Instantiate<MainMenuLogo>(Resources.Load<MainMenuLogo>("Prefabs/MainMenuLogo"));
        _logo.transform.parent = this.transform;
        // The logo is moved one unit along z from the column point.
        _logo.transform.localPosition = Help.Translate(pos, 0f, 0f, -1f);

        // The campaign and scenario buttons take the logo's width. Because of that, the x shift on
        // the next lines is (w - w) * 0.5 = 0.
        Vector2 buttonSize = new Vector2(_logo.Size.x, 80f);
        pos.y -= 110f;
        pos.x -= (_logo.Size.x - buttonSize.x) * 0.5f;

        _btnCampaign = new GameObject("Campaign").gameObject.AddComponent<KSkewedSimpleButton>();
        _btnCampaign.transform.parent = this.transform;
        _btnCampaign.transform.localPosition = pos;
        _btnCampaign.Size = buttonSize;
        _btnCampaign.Skew = new Vector2(0f, .12f);
        _btnCampaign.NormalColor = Color.yellow;
        _btnCampaign.FontPath = "Fonts/Rodchenko";
        _btnCampaign.FontSize = 40;
		_btnCampaign.TextColor = Color.black;
        _btnCampaign.Text = LangLibrary.GetText("MainMenu.Campaign");
        _btnCampaign.Load();
        _btnCampaign.Label.transform.Translate(0f, -3f, -4f);
        _btnCampaign.OnPressed += delegate(object sender, EventArgs args)
        {
            if (GameSession.Current != null)
            {
                // A session already exists, so the player chooses first. Cancel does nothing.
                // Negative resets the game before starting. Any other result starts with the
                // current session.
                SceneController.Instance.DialogsPool.ShowDialog(Dialogs.StartGame((DialogResult res) =>
                {
                    if (res == DialogResult.Cancel)
                        return;

                    if (res == DialogResult.Negative)
                        Help.ResetGame(true);

                    StartGame();
                }));
            }
            else
            {
                StartGame();
            }
        };

        // Scenarios sits one button height under Campaign, with no gap between them.
        pos.y -= buttonSize.y;
        _btnScenarios = new GameObject("Scenarios").gameObject.AddComponent<KSkewedSimpleButton>();
        _btnScenarios.transform.parent = this.transform;
        _btnScenarios.transform.localPosition = pos;
        _btnScenarios.Size = buttonSize;
        _btnScenarios.Skew = new Vector2(0f, .12f);
        _btnScenarios.NormalColor = Palette.Facebook;
        _btnScenarios.FontPath = "Fonts/Rodchenko";
        _btnScenarios.FontSize = 40;
        _btnScenarios.Text = LangLibrary.GetText("MainMenu.Scenarios");
        _btnScenarios.Load();
        _btnScenarios.Label.transform.Translate(0f, -3f, -4f);

        // The Facebook button is loaded before it is positioned, because its x depends on its own
        // loaded Size.
        _btnFb = new GameObject("Fb").gameObject.AddComponent<KSpriteButton>();
        _btnFb.CollectionPath = "Atlases/MainMenu/MainMenu";
        _btnFb.NormalSpritePath = "Fb1";
        _btnFb.NormalColor = Color.white;
		_btnFb.PressedColor = Palette.Teal;
        _btnFb.Load();
        pos.y -= 130f;
        // With a logo 500 wide and a button 100 wide, x = ScreenCenter.x - 200.
        pos.x = Help.ScreenCenter.x - (_logo.Size.x - _btnFb.Size.x) * 0.5f;
        _btnFb.transform.parent = this.transform;
        _btnFb.transform.localPosition = pos;
        _btnFb.OnPressed += OnFbButtonPressed;
        // This forced call must come after _btnFb exists, because OnFbLoggedIn parents the "V"
        // badge to it. It applies the current login state without animation.
        UpdateFbStatus(false, true);

        // The Scenarios button has no OnPressed handler. Here it gets a lock prefab as a child,
        // and its 2D collider is turned off, so touches do not reach it.
        GameObject forDemo = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("lock"));
        forDemo.transform.parent = _btnScenarios.transform;
        forDemo.transform.localPosition = new Vector3(-206f, -28f, -2f);
        forDemo.transform.localScale = new Vector3(.7f, .7f, .7f);
		_btnScenarios.GetComponent<Collider2D>().enabled = false;

		if (uxAssembly.Instance.IsFree)
		{
			StartCoroutine(ShowCrossPromo());
		}
    }

    public static void StartGame()
    {
        SoundManager.Instance.StopMusic();
        // The scene translator gets 1 when there is no current session and 0 when one exists.
        SceneTranslatorManager.Instance.SwitchScene("Gameplay", new VerticalSceneTranslator(GameSession.Current == null ? 1f : 0f));
    }

    /// <summary>
    /// Runs when the page finishes its entry transition. The logo animation always runs. The
    /// staggered bubble animations run only when effect is true.
    /// </summary>
    protected internal override void OnEnterTransitionComplete(bool effect)
    {
        _logo.RunAction(new ActionEaseExponentialInOut(_logo.CreateActionValueTo(1f, 0.8f)));

        if (effect)
        {
            Animations.MMBubble(_btnAchievements, 0.1f);
            Animations.MMBubble(_btnStatistic, 0.2f);
            Animations.MMBubble(_btnOptions, 0.3f);
            Animations.MMBubble(_btnCampaign, 0.1f);
            Animations.MMBubble(_btnScenarios, 0.3f);
            Animations.MMBubble(_btnFb, 0.4f);
        }

        // The base call turns touch back on. It comes after the animations have been started.
        base.OnEnterTransitionComplete(effect);
    }

    /// <summary>
    /// Runs only on free builds. After 2 seconds it stops unless the player's CrossyMazeQueued flag
    /// is set. Otherwise it adds a button near the lower right that grows in with an elastic scale
    /// and then pulses.
    /// </summary>
    IEnumerator ShowCrossPromo()
    {
        yield return new WaitForSeconds(2f);

        if (!Player.RealPlayer.CrossyMazeQueued)
            yield break;

        var btn = new GameObject("CrossyMaze").AddComponent<KSpriteButton>();
        btn.CollectionPath = "Atlases/MainMenu/MainMenu";
        btn.NormalSpritePath = "CrossyMaze";
        btn.Load();
        btn.transform.parent = this.transform;
        btn.OnPressed += (sender, args) =>
        {
            // Clearing the flag stops the coroutine from showing this button again. Then the store
            // URL opens, and the button disables itself, shrinks to 0 and is destroyed.
            Player.RealPlayer.CrossyMazeQueued = false;
            Application.OpenURL(uxAssembly.Instance.GetApplicationHttpUrl("com.ixlaria.fiftycolors"));
            btn.StopAllActions();
            btn.State = KButton.States.Disabled;
            btn.RunAction(new ActionSequence(
                new ActionEaseExponentialOut(new ActionScaleTo(0f, 0.5f, Axes.All)),
                new ActionDestroy(btn)
            ));
        };

        var txt = new GameObject("Text").AddComponent<KText>();
        txt.transform.parent = btn.transform;
        txt.transform.localPosition = new Vector3(-48f, -65f, -1f);
        txt.transform.localRotation = Quaternion.Euler(0f, 0f, 7f);
        txt.FontPath = "Fonts/Rodchenko";
        txt.FontSize = 24;
        txt.Color = Color.white;
        txt.Text = "MORE FUN!";
        txt.Load();

        // x keeps the button's centre half a width plus 100 units inside Help.TargetScreenMax.x. y
        // puts its lower edge 50 units up. For a 200 by 200 button, y = 150.
        Vector3 p = new Vector3(Help.TargetScreenMax.x - btn.Size.x * 0.5f - 100f, btn.Size.y * 0.5f + 50f, -1f);
        // The button starts at scale 0, so it is invisible until the scale-up action runs.
        btn.transform.localScale = new Vector3(0f, 0f, 0f);
        btn.transform.localPosition = p;
        btn.RunAction(new ActionSequence(
            new ActionEaseElasticOut(new ActionScaleTo(1f, 0.5f, Axes.All), 0.7853982f)
            , new ActionCallFunc(delegate { btn.RunAction(RuntimeTools.CreatePulseAction(0, 0f, 0f)); })
        ));
    }

    /// <summary>
    /// Overrides MMPage's default, which returns to the general page. On the main menu itself, back
    /// quits the application.
    /// </summary>
    protected internal override void OnBackButtonPressed(MainMenuController mm)
    {
        Application.Quit();
    }

    protected override void OnFbLoggedIn(bool animate)
    {
        // The badge's GameObject name "V" is the key OnFbLoggedOut uses to find it, so the two
        // names must match.
        KSprite icon = new GameObject("V").AddComponent<KSprite>();
        icon.transform.parent = _btnFb.transform;
        icon.transform.localPosition = new Vector3(0f, -45f, -1f);
        icon.Load("Atlases/MainMenu/MainMenu", "Connected");
        if (animate)
            Animations.DropDown(icon);
    }

    protected override void OnFbLoggedOut(bool animate)
    {
        // The badge is found by name. It may not exist, for example on the forced first call when
        // the player is not logged in. In that case nothing happens.
        Transform ticket = _btnFb.transform.FindChild("V");
        if (ticket == null)
            return;

        KSprite sprite = ticket.GetComponent<KSprite>();
        if (animate)
        {
            // When animated, the badge fades out first and is destroyed in the completion
            // callback. Otherwise it is destroyed at once.
            Animations.FadeOut(sprite, 0f, 2f, () => 
            {
                UnityEngine.Object.Destroy(sprite.gameObject);
            });
        }
        else
        {
            UnityEngine.Object.Destroy(sprite.gameObject);
        }
    }
}
