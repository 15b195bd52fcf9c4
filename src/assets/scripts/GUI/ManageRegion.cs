/*
 * Builds the panel for managing one region: the building status block, optional swipe hints, a
 * hire button, a back button and, outside the home region, a leave button. In the home region the
 * hire button buys security for the current game session. Elsewhere it hires a mayor for 10 turns
 * and sits beside the leave button. Once security is bought, or while a mayor has turns left, the
 * hire button becomes a disabled label. Load ends by calling AnimateIn, which staggers the parts
 * in and queues one-off tutorial steps; Close runs AnimateOut, which calls the callback and then
 * destroys the panel.
 */
using Alpha;
using UnityEngine;

/// <summary>
/// Manage region contains a possibility to manage the region (hire mayor or buy a buildings)
/// </summary>
public class ManageRegion : KGUI
{
    #region Fields
    private Region _region;
    private BuildingsStatus _buildings;
	private HintControl _hints;
    private HireButton _hire;
    private KSpriteButton _leave;
    private ContextButton _home;
    /// <summary>
    /// Shared y position of the hire and leave buttons.
    /// </summary>
    private float _hireY = -495f;
    #endregion

	#region Public methods
    /// <summary>
    /// Not supported method
    /// </summary>
    /// <exception cref="System.NotSupportedException">If method can not be called</exception>
    public override void Load()
    {
        throw new System.NotSupportedException("Loading ManageRegion without parameters doesn't supported!");
    }

    /// <summary>
    /// ManageRegion loader
    /// </summary>
    /// <param name="region">Region to manage</param>
    /// <param name="onClose">On close action</param>
    public void Load(Region region, System.Action onClose)
    {
        _region = region;

		_buildings = new GameObject("Buildings").AddComponent<BuildingsStatus>();
        _buildings.transform.parent = transform;
        _buildings.Load(_region, true);

        // Shifts the status block down by half its height plus 50.
        _buildings.transform.localPosition = new Vector3(0, _buildings.Size.y*-0.5f - 50f, 0);

        if (Player.RealPlayer.ManageHints)
        {
            _hints = new GameObject("Hints").AddComponent<HintControl>();
            _hints.transform.parent = transform;
            _hints.Load(true,
                        LangLibrary.GetText("Manage.Hint1"),
                        LangLibrary.GetText("Manage.Hint2"),
                        LangLibrary.GetText("Manage.Hint3"),
                        LangLibrary.GetText("Manage.Hint4"));
            // The hints go below the status block: from its position, down by half its height plus
            // 150.
            _hints.transform.localPosition = _buildings.transform.localPosition - new Vector3(0, _buildings.Size.y*0.5f + 150f, 0);
            // Closing the hints clears the player's flag, so later panels skip them.
            _hints.OnClose += () => Player.RealPlayer.ManageHints = false;
        }

        if (_region.Id == Regions.Instance.Home.Id)
        {
            _hire = new GameObject("Hire").AddComponent<HireButton>();
            _hire.transform.parent = transform;
            _hire.Load(HireTarget.Security);
            _hire.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/hiring_bodyguard");
            _hire.transform.localPosition = new Vector3(0, _hireY, 0);

            // A press handler is attached only while security is unbought; otherwise the button is
            // disabled at once and gets no handler.
            if (!GameSession.Current.SecurityBought)
            {
                _hire.OnPressed += delegate
                                       {
                                           SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuySecurity(delegate(DialogResult res){
                                               // Only Ok buys. The flag is set immediately, but the
                                               // button text changes only after the button has
                                               // flipped out.
                                               if (res != DialogResult.Ok)
                                                   return;
                                               GameSession.Current.SecurityBought = true;
                                               Animations.HorizontalFlipOut(_hire, 0, delegate
                                                                                          {
                                                                                              SetSecurityBought();
                                                                                              Animations.HorizontalFlipIn(_hire);
                                                                                              Player.RealPlayer.SecurityHired += 1;
                                                                                          });
                                               // The achievement is credited at once, before the
                                               // flip-out finishes.
                                               AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Untouchable"), 1);

                                           }));
                                       };
            }
            else {
                SetSecurityBought();
            }
        }
        else
        {
            _hire = new GameObject("Hire").AddComponent<HireButton>();
            _hire.transform.parent = transform;
            _hire.Load(HireTarget.Mayor);
            _hire.transform.localPosition = new Vector3(0, _hireY, 0);

            // While a mayor has turns left, the button shows a countdown and gets no handler.
            if (_region.MayorLeft <= 0)
            {
                _hire.OnPressed += delegate
                                       {
                                           SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuyMayor(delegate(DialogResult res){
                                                    // Any result other than Cancel hires the mayor for
                                                    // 10 turns, and the countdown shows after the button
                                                    // flips back in.
                                                    if (res == DialogResult.Cancel)
                                                        return;
                                                    _region.MayorLeft = 10;
                                                    Animations.HorizontalFlipOut(_hire, 0, delegate
                                                                                               {
                                                                                                   LoadMayorLeft();
                                                                                                   Animations.HorizontalFlipIn(_hire);
                                                                                                   Player.RealPlayer.MayorsHired += 1;
                                                                                               });
                                                }));
                                       };
            }
            else
            {
                LoadMayorLeft();
            }

            _leave = new GameObject("LeaveRegion").AddComponent<KSpriteButton>();
            _leave.transform.parent = transform;
            _leave.CollectionPath = "Atlases/Gameplay/Gameplay";
            _leave.NormalSpritePath = "LeaveButton";
            _leave.Load();

            _leave.OnPressed += delegate
                                   {
                                       SceneController.Instance.DialogsPool.ShowDialog(Dialogs.LeaveRegion(delegate(DialogResult res){
                                                                                                               // On Ok the region is lost and effects stop; the
                                                                                                               // world map opens only after the root control has
                                                                                                               // finished closing.
                                                                                                               if (res != DialogResult.Ok)
                                                                                                                   return;
                                                                                                               _region.Lost();
                                                                                                               Player.RealPlayer.RegionsLeaved += 1;
                                                                                                               Gameplay.Instance.StopAllEffects();
                                                                                                               Gameplay.Instance.RootControl.Close(delegate{Gameplay.Instance.OpenWorldMap(false, -1, true);});
                                       }));
                                        
                                   };
            // The leave button mirrors the hire x, which is 0 here, and sits 1 higher; then the
            // two move apart. For example, a 300-wide hire button and a 100-wide leave button end
            // at x 75 and -175, with 50 between their edges.
            _leave.transform.localPosition = new Vector3(_hire.transform.localPosition.x*-1f, _hireY + 1f, 0);
            _leave.transform.Translate(_hire.Size.x*-0.5f - 25f, 0, 0);
            _hire.transform.Translate(_leave.Size.x*0.5f + 25f, 0, 0);
        }

        _home = new GameObject("HomeButton").AddComponent<ContextButton>();
        _home.transform.parent = transform;
        _home.Load("HomeIcon", "Game.Back");
        _home.transform.localPosition = new Vector3(0, -655f, 0);
        // onClose may be null; this handler does not close the panel itself.
        _home.OnPressed += delegate{
				if(onClose != null)
					onClose();
		};
        base.Load();

        // Load finishes by animating in, so callers need not call AnimateIn.
        AnimateIn();
    }

    /// <summary>
    /// Close the panel with animation
    /// </summary>
    /// <param name="callBack">Callback after closing</param>
    public override void Close(System.Action callBack)
    {
        // Closing always goes through the out-animation, which also destroys the panel.
        AnimateOut(callBack);
    }

    private void SetSecurityBought()
    {
        // Gray disabled state; UpdateText also resizes the button to the new text.
        _hire.DisabledColor = Palette.Gray;
        _hire.State = KButton.States.Disabled;
        _hire.UpdateText(LangLibrary.GetText("Manage.SecurityBought"));
    }

    private void LoadMayorLeft()
    {
        _hire.DisabledColor = Palette.InactiveMayor;
        _hire.State = KButton.States.Disabled;
        // The text is the number of turns left, then the turn word in the form GetNumeral picks
        // for that count, then the localized "left" text.
        _hire.UpdateText(string.Format("{0} {1} {2}", _region.MayorLeft, LangLibrary.GetNumeral(_region.MayorLeft, "Building.Turn"), LangLibrary.GetText("Manage.Left")));
    }

    private void PostLoad()
    {
        if (_leave != null)
        {
            _leave.ActionsLocalMode = true;
            _hire.transform.Translate(_leave.Size.x * 0.5f + 10f, 0, 0);
            _leave.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(_hire.Size.x * -0.5f - 10f, _hireY, 0, 0.3f)));
        }

        Animations.HorizontalFlipIn(_hire, 0);
    }
    #endregion

    #region Animations
    public void AnimateIn()
    {
        // Delays accumulate by 0.1: in a non-home region with hints, the buildings go at 0.1,
        // hints 0.2, leave 0.3, hire 0.4 and home 0.5.
        var delay = 0f;
        _buildings.AnimateIn(delay += 0.1f);
        if (_hints != null)
            _hints.AnimateIn(delay += 0.1f);
        if (_leave != null)
            Animations.HorizontalFlipIn(_leave, delay += 0.1f);
        Animations.HorizontalFlipIn(_hire, delay += 0.1f);
        Animations.HorizontalFlipIn(_home, delay += 0.1f);
       
        // Each tutorial flag is cleared before its steps are queued, so the steps are queued only
        // once for the player.
        if (Player.RealPlayer.ConstructionTutorialEnabled)
        {
            Player.RealPlayer.ConstructionTutorialEnabled = false;

            TutorialControl.Instance.AddStep(RawText.BaseTutorial.AfterBackgroundChoice);
            // The tutorial pointers target world positions 40 above the oil derrick and bank
            // entries of the status block.
            TutorialControl.Instance.AddStep(RawText.BaseTutorial.EnterregionFirstLevel, Help.Translate(_buildings.OilDerricksTransform.position, 0, 40f, 0), true, null);
            TutorialControl.Instance.AddStep(RawText.BaseTutorial.EnterregionFirstPart, Help.Translate(_buildings.BankTransform.position, 0, 40f, 0), true, delegate{TutorialHand.DestroyHand();});
            TutorialControl.Instance.AddStep(RawText.BaseTutorial.EnterregionSecondMessage);
        }

        // The security or mayor hint is queued only for the kind of hire button this panel built.
        if (_hire.HireTarget == HireTarget.Security && Player.RealPlayer.SecurityTutorialEnabled)
        {
            Player.RealPlayer.SecurityTutorialEnabled = false;
            TutorialControl.Instance.AddStep(RawText.BaseTutorial.SecurityHint, Help.Translate(_hire.transform.position, 0, 30f, 0), true, delegate { TutorialHand.DestroyHand(); });
        }

        if (_hire.HireTarget == HireTarget.Mayor && Player.RealPlayer.MayorTutorialEnabled)
        {
            Player.RealPlayer.MayorTutorialEnabled = false;
            TutorialControl.Instance.AddStep(RawText.BaseTutorial.MayorHint, Help.Translate(_hire.transform.position, 0, 30f, 0), true, delegate { TutorialHand.DestroyHand(); });
        }
    }

    public void AnimateOut(System.Action callback = null)
    {
        // The status block starts at 0 and the rest follow in 0.1 steps; with hints and a leave
        // button, home flips out last, at 0.4.
        float delay = 0;
        _buildings.AnimateOut(delay);
        if (_hints != null)
            _hints.AnimateOut(delay += 0.1f);
        if (_leave != null)
            Animations.HorizontalFlipOut(_leave, delay += 0.1f);
        Animations.HorizontalFlipOut(_hire, delay += 0.1f);
        // The callback runs from the last flip-out, before the panel object is destroyed.
        Animations.HorizontalFlipOut(_home, delay += 0.1f, delegate
        {
        	if (callback != null)
                callback();
        	
        	Destroy(gameObject);
        });

    }
    #endregion
}
