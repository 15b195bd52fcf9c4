/*
 * Runs the main menu over a map background and moves between its pages by sliding animations.
 * Awake flags the session as being in the main menu, places a small version label, opens the
 * General page, starts the menu music and registers the controller with the back-button helper;
 * OnDestroy unregisters it. SwithToPage builds the requested page and gives it an entry offset,
 * then slides the new page in while the old one slides out and is destroyed. At the same time it
 * animates the map's zero-position offset. _inSwitchAction is true while a slide is running, and
 * back presses are ignored until it clears.
 */
using System;
using UnityEngine;

public class MainMenuController : MapAsBackground, IBackCatcher
{
    private MMPage _currentPageObject;
    private KText _txtVersion;
    /// <summary>
    /// True from the start of a page slide until the new page's entry callback runs.
    /// </summary>
    private bool _inSwitchAction;

    public System.Action OnBackButtonPressed {
        // Each get returns a new delegate that forwards back presses to the current page, doing
        // nothing mid-transition or when no page exists.
        get {  return delegate { if (this._inSwitchAction) return; if (this._currentPageObject == null) return; this._currentPageObject.OnBackButtonPressed(this); }; }
    }

    public MainMenuController()
    {
    }

    protected override void Awake()
    {
        if (GameSession.Current != null)
        {
            GameSession.Current.OnMainMenu = true;
        }

        this._txtVersion = new GameObject("version").AddComponent<KText>();
        this._txtVersion.transform.parent = base.transform;
        this._txtVersion.FontPath = "Fonts/MyriadPro";
        this._txtVersion.FontSize = 22;
        this._txtVersion.Text = "v1.2";
        this._txtVersion.Load();
        Vector3 screenSize = Help.ScreenSize;
        // Places the label's centre half its size plus a 10-unit margin in from the left screen
        // origin and from y zero.
        screenSize.x = this._txtVersion.Size.x * 0.5f + 10f + Help.TargetScreenZero.x;
        screenSize.y = this._txtVersion.Size.y * 0.5f + 10f;
        this._txtVersion.transform.localPosition = screenSize;
        // On this first call no page exists yet, so SwithToPage places the General page directly
        // without animating.
        this.SwithToPage(MainMenuPages.General);
        base.Awake();
        SoundManager.Instance.PlayMusic("Audio/BGM/menu_theme");
        Help.QuestControlButtonVisible(true);
        // Paired with Free in OnDestroy so the helper never keeps a destroyed controller.
        BackButtonHelper.Instance.Add(this);
    }

    protected override void OnDestroy()
    {
        BackButtonHelper.Instance.Free(this);
        base.OnDestroy();
    }

    /// <summary>
    /// pageOffset is where the new page starts before sliding to the origin, and the old page moves
    /// by its negation, so both travel the same way; mapOffset is the map offset target for the
    /// same half-second.
    /// </summary>
    public void SwithToPage(MainMenuPages page)
    {
        MMPage nextPage = null;
        Vector2 mapOffset = Vector2.zero;
        Vector3 pageOffset = Vector3.zero;
        switch (page)
        {
            case MainMenuPages.General:
                nextPage = new GameObject("MenuPage").AddComponent<MMGeneralPage>();
                pageOffset = Vector3.zero;
                // The General page enters from the side the map is currently shifted toward. For
                // example, after Achievements leaves the map offset at (200, 0), x is positive, so
                // General starts one screen width to the right and slides left.
                if (this._mapZeroPositionOffest.x < 0f)
                {
                    pageOffset.x = -Help.TargetScreenSize.x;
                }
                else if (this._mapZeroPositionOffest.x > 0f)
                {
                    pageOffset.x = Help.TargetScreenSize.x;
                }
                if (this._mapZeroPositionOffest.y < 0f)
                {
                    pageOffset.y = -Help.TargetScreenSize.y;
                }
                else if (this._mapZeroPositionOffest.y > 0f)
                {
                    pageOffset.y = Help.TargetScreenSize.y;
                }
                // General sits at z -5 both when placed directly and as the slide target.
                pageOffset.z = -5f;
                this._txtVersion.StopAllActions();
                this._txtVersion.RunAction(new Alpha.ActionEaseExponentialIn(new Alpha.ActionOpacityTo(1f, 0.5f)));
                break;
            case MainMenuPages.Achievements:
                nextPage = new GameObject("MenuPage").AddComponent<MMAchievementsPage>();
                pageOffset = new Vector3(-Help.TargetScreenSize.x, 0f, 0f);
                mapOffset = new Vector2(200f, 0f);
                this._txtVersion.StopAllActions();
                this._txtVersion.RunAction(new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(0f, 0.5f)));
                break;
            case MainMenuPages.Statistic:
                nextPage = new GameObject("MenuPage").AddComponent<MMStatisticPage>();
                pageOffset = new Vector3(0f, Help.TargetScreenSize.y, 0f);
                mapOffset = new Vector2(0f, -200f);
                this._txtVersion.RunAction(new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(0f, 0.5f)));
                break;
            case MainMenuPages.Arena:
                nextPage = new GameObject("MenuPage").AddComponent<MMArenaPage>();
                pageOffset = new Vector3(0f, -Help.TargetScreenSize.y, 0f);
                mapOffset = new Vector2(0f, 200f);
                this._txtVersion.RunAction(new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(0f, 0.5f)));
                break;
            case MainMenuPages.Options:
                nextPage = new GameObject("MenuPage").AddComponent<MMOptionsPage>();
                pageOffset = new Vector3(Help.TargetScreenSize.x, 0f, 0f);
                mapOffset = new Vector2(-200f, 0f);
                this._txtVersion.RunAction(new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(0f, 0.5f)));
                break;
        }
        nextPage.Load(this);
        // First page only: placed at the origin at once, told its entry finished immediately
        // (true), and no slide or map animation runs.
        if (this._currentPageObject == null)
        {
            this._currentPageObject = nextPage;
            this._currentPageObject.transform.parent = base.transform;
            this._currentPageObject.transform.localPosition = new Vector3(0f, 0f, pageOffset.z);
            this._currentPageObject.OnEnterTransitionComplete(true);
            return;
        }
        // Touch input is turned off for the transition.
        Alpha.SceneController.Instance.TouchEnabled = false;
        MMPage previousPage = this._currentPageObject;
        // The outgoing page slides off opposite to the incoming offset and destroys its own
        // GameObject when the slide ends.
        previousPage.RunAction(new Alpha.ActionSequence(new Alpha.ActionFiniteTime[]
        {
			new Alpha.ActionEaseExponentialInOut(new Alpha.ActionPositionBy(-pageOffset, 0.5f)),
			new Alpha.ActionDestroy(previousPage.gameObject)
		}));
        this._inSwitchAction = true;
        this._currentPageObject = nextPage;
        this._currentPageObject.transform.parent = base.transform;
        this._currentPageObject.transform.localPosition = pageOffset;
        this._currentPageObject.RunAction(new Alpha.ActionSequence(new Alpha.ActionFiniteTime[]
        {
			new Alpha.ActionEaseExponentialInOut(new Alpha.ActionPositionTo(0f, 0f, pageOffset.z, 0.5f)),
			new Alpha.ActionCallFunc(delegate(Alpha.IActionTarget target)
			{
				// Runs once the slide ends; it reports a completed animated entry (false) and
				// reopens back-button handling.
				this._currentPageObject.OnEnterTransitionComplete(false);
				this._inSwitchAction = false;
			})
		}));
        // Moves the background map toward this page's offset so it drifts along with the page
        // slide.
        base.RunAction(new Alpha.ActionEaseExponentialInOut(new MapAsBackground.ActionMapZeroPositionOffestTo(this, mapOffset, 0.5f)));
    }
}
