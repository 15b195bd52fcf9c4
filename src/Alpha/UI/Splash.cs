/*
 * Shows a timed faction splash: a title and the lower-cased faction name fade in over an animated
 * stripe prefab with an icon, then everything animates away and the object is removed. Create
 * builds the pieces, takes the root control, locks input and starts AnimateIn, whose header
 * sequence calls Destroy about 1.1 s later. When the stripes finish leaving, a callback stored by
 * Close runs if one was set; otherwise a question for the same faction is loaded and touch is
 * re-enabled.
 */
using System;
using Alpha;
using UnityEngine;

public class Splash : KGUI, IGameState
{
    private KText _title;
    public KText Header;
    private SplashController _controller;
    private KSprite _icon;
    private Faction _faction;
    private string _sfxPath;
    private bool _animateIcon;
    /// <summary>
    /// Set by Close; if present when the exit animation ends, it runs instead of loading the next
    /// question.
    /// </summary>
    private Action _replacement;

    public void Create(Region region, Faction faction, KSprite icon, string sfx)
    {
        _faction = faction;
        _sfxPath = sfx;

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.FontPath = "Fonts/MyriadPro";
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _title.FontSize = 30;
        _title.Text = LangLibrary.GetText("Action.Audience");
        // Starts fully transparent so AnimateIn can fade it to black.
        _title.Color = new Color(0, 0, 0, 0);
        _title.transform.localPosition = new Vector3(0, 300, -0.3f);

        _controller =
            (Instantiate(Resources.Load("Prefabs/Splash")) as GameObject).GetComponent<SplashController>();
        _controller.transform.parent = transform;
        _controller.transform.localPosition = new Vector3(0, -300, 0);

        Header = new GameObject("Header").AddComponent<KText>();
        Header.transform.parent = transform;
        Header.FontPath = "Fonts/Rodchenko";
        Header.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        Header.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        Header.FontSize = 40;
        Header.Text = _faction.Name.ToLower();
        Header.Color = Palette.WhiteTransparent;
        Header.transform.localPosition = new Vector3(0, -125, -0.3f);

        _icon = icon;
        _icon.transform.parent = transform;
        _icon.transform.Translate(0, 0, -5.5f);

        Gameplay.Instance.RootControl = this;
        IsLocked = true;

        AnimateIn();
    }

    private void AnimateIn()
    {
        _controller.AnimateIn(null);
        _title.RunAction(new ActionColorTo(Color.black, 0.3f));
        // Sets the splash's lifetime: wait 0.3 s, fade to white over 0.3 s, hold 0.5 s, so Destroy
        // begins about 1.1 s after AnimateIn.
        Header.RunAction(new ActionSequence
        (
            new ActionDelay(0.3f),
            new ActionColorTo(Color.white, 0.3f),
            new ActionDelay(0.5f),
            new ActionCallFunc(arg => Destroy())
        ));

        // A custom sound is fetched and played with the true flag; without one the default
        // stripes-in sound plays.
        if (!string.IsNullOrEmpty(_sfxPath))
        {
            AudioClip clip = SoundManager.Instance.GetClip(_sfxPath);
            SoundManager.Instance.PlaySfx(clip, true);
        }
        else
        {
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_in", false);
        }
    }

    private void LoadNextQuestion(Faction faction)
    {
        var q = new GameObject("Question").AddComponent<QuestionControl>();
        q.transform.parent = Gameplay.Instance.transform;

        q.LoadNew(faction);
    }

    private void Destroy()
    {
        Animations.Void(_icon);

        _title.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
        Header.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f));

        // This runs once the last stripe rotation ends, 0.6 s after AnimateOut starts (0.1 s delay
        // plus 0.5 s).
        _controller.AnimateOut(() =>
        {
            // A pending Close callback takes priority: it runs and the splash is destroyed, with
            // no question loaded and touch left unchanged.
            if (_replacement != null)
            {
                _replacement();
                Destroy(gameObject);
                return;
            }

            LoadNextQuestion(_faction);
            SceneController.Instance.TouchEnabled = true;
            Destroy(gameObject);
        });

        // Only a null path gets the default exit sound.
        if (_sfxPath == null)
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_out", false);
    }

    #region Сохранение и загрузка состояния
    
    /// <summary>
    /// Does not close at once; the callback is kept and invoked when the splash's own exit
    /// animation finishes.
    /// </summary>
    public override void Close(Action callBack)
    {
        _replacement = callBack;
    }

    public void SaveState(GameSession session)
    {
    }

    public void LoadState(GameSession session)
    {
         
    }
    #endregion
}
