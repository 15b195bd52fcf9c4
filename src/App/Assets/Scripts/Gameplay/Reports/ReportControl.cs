/*
 * Shows the end-of-turn report screen, with the region's building header above a six-row table of
 * faction reputation. The public Load(Answer, ...) credits any star coins and then builds the
 * layout through the private Load. It then fills each row's pending change and starts the table's
 * value animation. SaveState and LoadState keep the six per-row changes in the game session so
 * that the screen can be rebuilt with silent bonuses. Closing fades everything out and then
 * destroys the object, which also releases the back-button registration taken in Load.
 */
using Alpha;
using UnityEngine;

public class ReportControl : KGUI, IBackCatcher, IGameState
{
    private const float DELAY = 0.08f;
    private const int BOTTOM_BAR_HEIGHT = 240;
    private const int TOP_BAR_HEIGHT = 180;

    public static readonly Vector3 BONUS_OFFSET = new Vector3(27, 0, -1.1f);

    private KText _title;
    private BuildingsStatus _header;
    private ReportTable _table;
    /// <summary>
    /// Read when the component is added, so the report always describes the region that was active
    /// at that moment.
    /// </summary>
    private Region _region = GameSession.Current.ActiveRegion;
    /// <summary>
    /// The screen needs an Answer or saved changes, so the parameterless KGUI entry point is
    /// blocked.
    /// </summary>
    public override void Load()
    {
        throw new System.NotSupportedException("You can't load ReportControl without parameters!");
    }

    public void Load(Answer answer, bool isActiveConsul = false, int starGained = 0)
    {
        // Star coins and "Starkeeper" achievement progress are credited before any UI is built;
        // zero or negative values add nothing.
        if (starGained > 0)
        {
            Player.RealPlayer.StarCoins += starGained;
            AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Starkeeper"), starGained);
        }

        // This must run before the loop, because the loop uses the _table it creates.
        Load(false);

		for (int i = 0; i < 6; i++)
		{
			// Precedence groups this as (isActiveConsul && rep <= 0) || jailed > 0 ? 0 : rep. With
			// an active consul a change of -2 becomes 0, and without one it stays -2. A jailed
			// faction always gets 0.
			_table[i].Changes = isActiveConsul && answer.Reputation[GameConst.FACTIONS_ORDER[i]] <= 0 || _region.Factions[GameConst.FACTIONS_ORDER[i]].Jailed > 0 ? 0 : answer.Reputation[GameConst.FACTIONS_ORDER[i]];
		}
		// The region's pending changes are cleared only after every row has taken its value.
		_region.ResetReputationChanges();

		_table.UpdateValues(answer, 0.72f, isActiveConsul);
        Help.SaveMark(answer.Mark);
    }

    /// <summary>
    /// Shared by a fresh report and a restored one; silentBonuses and changes are passed straight
    /// to the table.
    /// </summary>
    private void Load(bool silentBonuses, int[] changes = null)
	{
		// Marks the session as being in the report state so that SaveState/LoadState apply to this
		// screen.
		GameSession.Current.State = GameSession.States.Report;

        BackButtonHelper.Instance.Add(this);

        transform.position = new Vector3(0,0, -5);

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
		_title.FontPath = "Fonts/Rodchenko";
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _title.FontSize = 30;
        _title.Color = new Color(0,0,0,0);
        _title.Text = LangLibrary.GetText("Report.Title");
        _title.Load();
        _title.transform.localPosition = new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y- TOP_BAR_HEIGHT + _title.Size.y,-4);

        _header = new GameObject("Header").AddComponent<BuildingsStatus>();
        _header.transform.parent = transform;
        _header.Load(_region, false);
        _header.transform.localPosition = new Vector3(Help.ScreenCenter.x,
			Help.TargetScreenMax.y - TOP_BAR_HEIGHT - _header.Size.y / 2, -0.1f);

        // Splits the space left under both bars and the header into six equal rows. For example,
        // height 1920 and header 300 give (1920 - 420 - 300) / 6 = 200.
        FactionReport.Height = (int)((Help.TargetScreenSize.y - BOTTOM_BAR_HEIGHT - TOP_BAR_HEIGHT - _header.Size.y)/6);
        FactionReport.Width = (int)(Help.TargetScreenSize.x);

        _table = new GameObject("Table").AddComponent<ReportTable>();
        _table.transform.parent = transform;
        // Puts the table's origin at the centre of the first row, just below the header.
        _table.transform.localPosition = new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y - TOP_BAR_HEIGHT - _header.Size.y - FactionReport.Height/2, -0.1f);
        _table.Create(_region, silentBonuses, changes);

        base.Load();

        AnimateIn();

        Gameplay.Instance.RootControl = this;
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_stats_window_appear");

        AdHelper.ShowStagedInterstitial(0f);
    }

    private void AnimateIn(System.Action callBack = null)
    {
        _title.RunAction(new ActionColorTo(new Color(0,0,0,1), 0.5f));

        _header.AnimateIn(DELAY);

        _table.AnimateIn(DELAY, null, 0.16f);

        // Runs the audience tutorial only once: the step is advanced, the consul button and store
        // gesture are disabled, and tutorial step 13 is queued.
        if (Player.RealPlayer.AudienceTutorialStep == 0)
        {
            Player.RealPlayer.AudienceTutorialStep++;
            Gameplay.Instance.Consul.State = KButton.States.Disabled;
            Gameplay.Instance.OpenStoreGesture.enabled = false;
            TutorialControl.Instance.AddStep(13);
        }
    }

    private void AnimateOut(System.Action callback)
    {
        _title.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.5f));

        _header.AnimateOut(DELAY);

        // The callback runs before the object is destroyed, when the table's animation ends.
        _table.AnimateOut(DELAY, () =>
        {
            if (callback != null)
            {
                callback();
            }
            Destroy(gameObject);
        }, 0.16f);
    }

    public override void Close(System.Action callBack)
    {
        AnimateOut(callBack);
    }

    protected override void OnDestroy()
    {
        // Balances BackButtonHelper.Add from Load.
        BackButtonHelper.Instance.Free(this);

        base.OnDestroy();
    }
        
    public void SaveState(GameSession session)
    {
        for (int i = 0; i < 6; i++)
        {
            // One key per row index, 0–5, which LoadState reads back in the same order.
            session.AddValue("ReputationChanges" + i, _table[i].Changes);
        }
    }
    public void LoadState(GameSession session)
    {
        int[] changes = new int[6];
        for (int i = 0; i < 6; i++)
        {
            // Each of the six keys must exist in the session, or the lookup fails.
            changes[i] = (int)session.StateValues["ReputationChanges" + i].Value;
        }

        Load(true, changes);
    }

    public System.Action OnBackButtonPressed
    {
        get
        {
            // Returning null means the back button is ignored while the screen is locked or while
            // the central button is not in its Normal state.
            if (IsLocked || Gameplay.Instance.CentralButton.State != KButton.States.Normal)
            {
                return null;
            }
            return () =>
            {
                // Locks first so that a second press cannot start another exit.
                IsLocked = true;
                Help.ExitToMap(false, -1);
            };
        }
    }
}
