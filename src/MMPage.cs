/*
 * Serves as the shared base for every main-menu page. It holds the controller reference, two
 * standard GUI heights, and helpers that build a header and a back button. Each frame, Update
 * compares the Facebook login state with a static flag shared by all pages. On any change it calls
 * the OnFbLoggedIn or OnFbLoggedOut hook, which subclasses override to update their own views.
 * Subclasses build their GUI in Awake. Their button handlers read _mm only when pressed, so Load
 * must have been called by then.
 */
using Alpha;
using IFacebook;
using UnityEngine;

/// <summary>
/// Базовая страница главного меню
/// </summary>
public abstract class MMPage : KGUI
{
    protected MainMenuController _mm;
    /// <summary>
    /// For a screen 1280 high, the top level is 1180 and the header level is 1060.
    /// </summary>
    protected float _guiTopLevel = Help.ScreenSize.y - 100f;
    protected float _guiHeaderLevel = Help.ScreenSize.y - 220f;
    /// <summary>
    /// This flag is static, so one value is shared by all page instances. Every page's Update
    /// compares against it and updates it.
    /// </summary>
    static bool _fbIsLoggedIn;

    public virtual void Load(MainMenuController mm)
    {
        _mm = mm;
    }

    protected KText CreateHeader(string text)
    {
        KText header = new GameObject("Header").AddComponent<KText>();
        header.transform.parent = this.transform;
        header.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiHeaderLevel, -4f);
        header.FontPath = "Fonts/Rodchenko";
        header.FontSize = 80;
        header.Color = Color.white;
        header.Text = text;
        header.Load();
        return header;
    }

    protected ContextButton CreateBackButton()
    {
        ContextButton b = new GameObject("BackButton").AddComponent<ContextButton>();
        b.transform.parent = this.transform;
        // The back button sits at a fixed height of 130, centred horizontally.
        b.transform.localPosition = new Vector3(Help.ScreenCenter.x, 130f, 0f);
        b.Load("HomeIcon", "Game.Back");
        return b;
    }

    /// <summary>
    /// Re-enables touch once a page has finished entering. Overrides must call this base version.
    /// </summary>
    protected internal virtual void OnEnterTransitionComplete(bool effect)
    {
        SceneController.Instance.TouchEnabled = true;
    }

    protected internal virtual void OnBackButtonPressed(MainMenuController mm)
    {
        mm.SwithToPage(MainMenuPages.General);
    }

    protected virtual void Update()
    {
        UpdateFbStatus(true);
    }

    protected void OnFbButtonPressed(object sender, System.EventArgs eventArgs)
    {
        // When logged in, a confirm dialog is shown, and only a Positive result logs out. When
        // logged out, a login is started with the stored permissions. The login callback clears
        // the player's first-login flag the first time a login succeeds. The new state reaches the
        // page views through Update's polling, not through these callbacks.
        if (UnityFacebook.Instance.IsLoggedIn)
        {
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.FbLogout((DialogResult res) =>
            {
                if (res == DialogResult.Positive)
                {
                    UnityFacebook.Instance.Logout();
                }
            }));
        }
        else
        {
            UnityFacebook.Instance.Login(UnityFacebook.Instance.Permissions, delegate()
            {
                // При первом входе в Facebook сбрасывается флаг первого входа.
                if (UnityFacebook.Instance.IsLoggedIn && global::Alpha.Player.RealPlayer.FBFirstLogin)
                {
                    // Обработка первого входа в FB игрока
                    global::Alpha.Player.RealPlayer.FBFirstLogin = false;
                }
            });
        }
    }

    /// <summary>
    /// A hook fires only when force is set or the live login state differs from the shared flag.
    /// The flag is updated before the hook runs. Pages call this with force during setup so their
    /// views match the state they start with.
    /// </summary>
    protected void UpdateFbStatus(bool animate, bool force = false)
    {
        if (force || UnityFacebook.Instance.IsLoggedIn != _fbIsLoggedIn)
        {
            _fbIsLoggedIn = UnityFacebook.Instance.IsLoggedIn;
            if (_fbIsLoggedIn)
                OnFbLoggedIn(animate);
            else
                OnFbLoggedOut(animate);
        }
    }

    protected virtual void OnFbLoggedIn(bool animate)
    {
    }

    protected virtual void OnFbLoggedOut(bool animate)
    {
    }
}
