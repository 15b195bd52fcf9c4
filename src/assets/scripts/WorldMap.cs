/*
 * Builds and runs the world map screen. Load instantiates the map prefab, restores the saved view
 * or snaps to the first region, and wires tap and pin handlers for each region pair; it then fades
 * the map in, after any scene transition has finished. After the fade, a pending missile takes
 * priority; otherwise touch is turned back on, popups and offers start, and tutorial steps are
 * queued. Selecting an owned region either shows dialogs for its pending events or zooms in and
 * swaps the map for the factions panel; other regions offer an invasion that closes the map and
 * opens a battle. The view is written to GameSession before leaving so the next Load can restore
 * it.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Alpha;

using TouchScript.Gestures;

/// <summary>
/// Класс необходимый для инициализации игрового сеанса. Состоит из заггрузки карты
/// отображения регионов и всего что с ними связанно.
/// </summary>
public class WorldMap : KGUI, IGameState
{
    /// <summary>
    /// Копия ссылки на экземпляр класса, необходимо для Temporary bugfix, который исправляет
    /// баг выброса регионов за пределы карты особенно на больших разрешениях
    /// </summary>
    private static WorldMap _activeMap;

    /// <summary>
    /// Created in Load; every other instance method reads it, so Load with parameters must run
    /// first.
    /// </summary>
    private MapController _controller;

    /// <summary>
    /// Handle of the wait for a scene transition; it is nulled when the wait ends, so OnDestroy
    /// only stops one that is still running.
    /// </summary>
    private Coroutine _waitForLoadingComplete;

    /// <summary>
    /// The popup on screen now, or null between popups.
    /// </summary>
    private AvatarMessage _popupMessage;

    /// <summary>
    /// Handle of the popup scheduling chain; each closed popup starts a new one and stores it here.
    /// </summary>
    private Coroutine _popupMessageCoroutine;

    /// <summary>
    /// Метод необходимо вызвать после того как будут подсчитаны очки, для обновления данных
    /// </summary>
    public static void UpdateGameplayData()
    {
        // Does nothing when no map is active, for example after Close or OnDestroy cleared the
        // reference.
        if( _activeMap == null ) return;

        _activeMap._controller.UpdateGameplayData();
    }

    public override void Load()
    {
        // The parameterless load is refused; callers must use the overload below.
        throw new System.NotSupportedException( "Loading WorldMap without parameters doesn't supported!" );
    }

    /// <summary>
    /// endTurn and lastAudienceRegion are only passed to EndTurn once setup is done. With animateIn
    /// true, the map starts fully transparent so the fade to white in AnimateIn is visible.
    /// </summary>
    public void Load( bool endTurn = false, int lastAudienceRegion = -1, bool animateIn = true )
    {
        // Touch stays off until the fade-in callback turns it back on, and that callback skips
        // this when a missile runs.
        SceneController.Instance.TouchEnabled = false;
        GameSession.Current.State = GameSession.States.Map;
                
        // Registered before anything here can lead to UpdateGameplayData, so that call reaches
        // this instance.
        _activeMap = this;

        GameObject prefab = (GameObject)Resources.Load( "Prefabs/Map" );

        _controller = ((GameObject)Instantiate( prefab )).GetComponent<MapController>();
        _controller.EnableEnvironment = true;
        _controller.EnableOilWells = true;
        if( animateIn ) _controller.Color = new Color( 1, 1, 1, 0 );
        // Parenting the map to this object means destroying this object also removes the map.
        _controller.gameObject.transform.parent = transform;

        base.Load();

        Gameplay.Instance.CentralButton.Show( CentralButton.Types.Army, () =>
        {
            CentralButton.RestoreUI();
        } );

        // The view is saved whenever either button is pressed, so leaving through them keeps the
        // position; OnDestroy removes both handlers.
        Gameplay.Instance.CentralButton.OnPressed += SaveMapPosition;
        Gameplay.Instance.Consul.OnPressed += SaveMapPosition;

        // Контейнер для спиртов
        if( GameSession.Current.MapScale.x > 0 )
        {
            // Reached only when a saved scale is positive, meaning SaveMapPosition stored a view
            // earlier.
            _controller.MapContent.Position = GameSession.Current.MapPosition;
            _controller.MapContent.AnchorPoint = GameSession.Current.MapAnchorPoint;
            _controller.MapContent.Scale = GameSession.Current.MapScale;
        }
        else
        {
            // Without a saved view, the map falls back to snapping to the first region.
            _controller.SnapToRegion( _controller.Regions[0], 1, false );
        }

        Region[] rg = Regions.Instance.All;

        // Regions are paired by index: controller region i goes with Regions.Instance.All[i], so
        // both arrays must be in the same order.
        for( int i = 0; i < _controller.Regions.Length; ++i )
        {
            // mr and dr are declared inside the loop body, so each handler below captures its own
            // region pair.
            int i_ = i;

            MapRegion mr = _controller.Regions[i_];
            Region dr = rg[i_];

            _controller.PrepareRegion( mr, dr );

            // The gesture reports every state change; only the Ended state counts as a tap, and
            // taps on unavailable regions are ignored.
            mr.Tap.StateChanged += ( sender, args ) =>
            {
                if( mr.Tap.State != Gesture.GestureState.Ended ) return;

                if( dr.State == Region.States.Unavailable ) return;

                OnRegionSelected( mr, dr );
            };

            // A pin press opens an info dialog. A positive close proceeds as a region selection,
            // using the region the dialog holds.
            mr.PinObject.OnPressed += ( sender, args ) =>
            {
                MapRegionInfo controller = new GameObject( "RegionInfo" ).AddComponent<MapRegionInfo>();
                controller.Load( _controller, dr.Id );
                controller.OnCloseHandler += ( result ) =>
                {
                    if( result == DialogResult.Positive )
                    {
                        OnRegionSelected( controller.MapRegion, controller.Region );
                    }
                };
                SceneController.Instance.DialogsPool.ShowDialog( controller );
            };
        }

        // A negative index means no such region. Otherwise the invaded region is recolored as
        // Available and the lost one as Owned, with the last argument 0.
        if( GameSession.Current.MapRegionInvaded >= 0 )
        {
            _controller.SetRegionColor( _controller.Regions[GameSession.Current.MapRegionInvaded], Region.States.Available, rg[GameSession.Current.MapRegionInvaded].Events, 0 );
        }

        if( GameSession.Current.MapRegionLost >= 0 )
        {
            _controller.SetRegionColor( _controller.Regions[GameSession.Current.MapRegionLost], Region.States.Owned, rg[GameSession.Current.MapRegionLost].Events, 0 );
        }

        _controller.PrepareMissiles();

        Gameplay.Instance.RootControl = this;

        // While a scene transition runs, the fade-in waits in a coroutine instead of starting now.
        if( SceneTranslatorManager.Instance.TransitionInProgress )
        {
            _waitForLoadingComplete = StartCoroutine( WaitForLoadingComplete() );
        }
        else
        {
            AnimateIn();
        }

        // EndTurn is called last, after the regions are wired and the fade has started or been
        // deferred.
        if( endTurn ) Gameplay.Instance.EndTurn( lastAudienceRegion );
    }

    /// <summary>
    /// Checks the transition once per frame and starts the fade when it is over.
    /// </summary>
    private IEnumerator WaitForLoadingComplete()
    {
        while( SceneTranslatorManager.Instance.TransitionInProgress ) yield return null;

        _waitForLoadingComplete = null;

        AnimateIn();
    }

    protected override void OnDestroy()
    {
        // The static reference is cleared only if it still points here, so a newer map stays
        // registered.
        if( _activeMap == this ) _activeMap = null;

        Gameplay.Instance.CentralButton.OnPressed -= SaveMapPosition;
        Gameplay.Instance.Consul.OnPressed -= SaveMapPosition;

        // Stops a pending wait so AnimateIn cannot run on a destroyed map.
        if( _waitForLoadingComplete != null ) StopCoroutine( _waitForLoadingComplete );

        base.OnDestroy();
    }

    private void OnRegionSelected( MapRegion mapRegion, Region dataRegion )
    {
        IsLocked = true;

        // NOTE: Tutorial 2
        if( Player.RealPlayer.MapTutorialEnabled || Player.RealPlayer.AudienceTutorialStep < 2 )
        {
            // The first selection ends the map tutorial: the hand is removed, the flag is cleared,
            // and the store gesture is turned back on after SetControlsEnabled(false) turned it
            // off.
            TutorialHand.DestroyHand();

            Player.RealPlayer.MapTutorialEnabled = false;

            Gameplay.Instance.OpenStoreGesture.enabled = true;
        }

        // The active region and view are stored before branching, so the dialogs and panels opened
        // next can rely on them.
        GameSession.Current.ActiveRegion = dataRegion;
        SaveMapPosition();
        // For an owned region, each PopularPassion or WarStarted event opens its own dialog. If
        // there is any such event, inTrouble stops the zoom into the region.
        if( dataRegion.State == Region.States.Owned )
        {
            bool inTrouble = false;
            for( int i = 0; i < dataRegion.Events.Count ; ++i )
            {
                switch( dataRegion.Events[i].Type )
                {
                case RegionEvent.Types.PopularPassion:
                {
                    // The event is copied out before the callback, because i has moved on by the
                    // time the dialog closes.
                    RegionEvent e = dataRegion.Events[i];
                    SceneController.Instance.DialogsPool.ShowDialog( 
                        Dialogs.PopularPassion( dataRegion.Factions[dataRegion.Events[i].Faction], ( res ) =>
                        {
                            // Positive applies +1 across the six-entry reputation pattern and
                            // negative applies -1. Cancel returns early, leaving the event in
                            // place so the dialog shows again on the next tap.
                            switch( res )
                            {
                            case DialogResult.Positive:
                                Help.ApplyReputationPattern( dataRegion, new int[]{1, 1, 1, 1, 1, 1}, false );
                                Player.RealPlayer.PopularPassionsAccepted++;
                                AchievementProgress.IncreaseBy( Player.RealPlayer.Achievements.FindAchievement("TrueLeader") );
                                break;
                            case DialogResult.Negative:
                                Help.ApplyReputationPattern( dataRegion, new int[]{-1, -1, -1, -1, -1, -1}, false );
                                Player.RealPlayer.PopularPassionsDeclined++;
                                break;
                            case DialogResult.Cancel:
                                return;
                            }

                            // After an accept or a decline, the faction's passion is reset and the
                            // event is removed.
                            dataRegion.Factions[e.Faction].PopularPassion = 0;
                            dataRegion.Events.Remove( e );

                            Gameplay.Instance.UpdateFactionsEvents( dataRegion );

                            _controller.UpdateGameplayData();
                        } ) );
                }
                    inTrouble = true;
                    break;
                case RegionEvent.Types.WarStarted:
                {
                    RegionEvent e = dataRegion.Events[i];
                    SceneController.Instance.DialogsPool.ShowDialog( 
                        Dialogs.StartWar( dataRegion.Factions[dataRegion.Events[i].Faction], ( res ) =>
                        {
                            // The dialog's own event is removed whatever the result.
                            dataRegion.Events.Remove( e );

                            // Faction lost
                            if( res != DialogResult.Positive )
                            {
                                // A non-positive result sets reputation to 5, clears the trouble,
                                // removes both WarStarted and War and counts a crushed revolt.
                                // Positive removes only WarStarted, so War stays.
                                dataRegion.Factions[e.Faction].Reputation = 5;

                                dataRegion.Factions[e.Faction].ActiveTrouble = null;
                                dataRegion.RemoveEvent( global::RegionEvent.Types.WarStarted, e.Faction );
                                dataRegion.RemoveEvent( global::RegionEvent.Types.War, e.Faction );
                                Player.RealPlayer.RevoltsCrushed++;
                            }
                            // Player lost
                            else
                            {
                                dataRegion.RemoveEvent( global::RegionEvent.Types.WarStarted, e.Faction );
                            }

                            _controller.UpdateGameplayData();
                        } ) );
                }
                    inTrouble = true;
                    break;
                }
            }

            // Pending event dialogs keep the map open; the zoom below happens only when there are
            // none.
            if( inTrouble ) return;

            // Both touch switches go off for the zoom; the map is destroyed at its end.
            UnityEngine.Input.multiTouchEnabled =
                SceneController.Instance.TouchEnabled = false;
            
            Gameplay.Instance.HideVungleButton();

            Events.Instance.Raise( new ConsulStateEvent( false, KButton.States.Disabled ) );
            SoundManager.Instance.PlaySfx( "Audio/SFX/window_open", false );
            _controller.HideGameplayData();
            // Zooms for 0.8 s, then puts the factions panel under Gameplay at screen center with z
            // -0.5, loads it and destroys the map.
            _controller.RunAction( new ActionSequence( new ActionFiniteTime[]
            {
                _controller.ActionZoomIntoRegion( mapRegion, 0.8f ),
                new ActionCallFunc( ( target ) =>
                {
                    AudienceFactions panel = new GameObject( "FractionsPanel" ).AddComponent<AudienceFactions>();
                    panel.transform.parent = Gameplay.Instance.transform;
                    panel.transform.position = new Vector3( Help.ScreenCenter.x, Help.ScreenCenter.y, -0.5f );
                    panel.Load();
                    Destroy( gameObject );
                })
            } ) );
            // Popups are hidden at once, not after the zoom.
            HidePopupMessages();
            Gameplay.Instance.CentralButton.SetType( CentralButton.Types.Map );
        }
        else
        {
            // Any region that is not owned offers an invasion; only a positive answer starts a
            // battle.
            SceneController.Instance.DialogsPool.ShowDialog( InvadeRegionDialog.Show( dataRegion, ( result ) =>
            {
                if( result != DialogResult.Positive ) return;

                StartCardBattle( dataRegion );
            } ) );
        }
    }

    /// <summary>
    /// The signature fits the OnPressed handlers so it can be subscribed; its parameters are
    /// ignored.
    /// </summary>
    public void SaveMapPosition( object sender = null, EventArgs eventArgs = null )
    {
        GameSession.Current.MapPosition = _controller.MapContent.Position;
        GameSession.Current.MapAnchorPoint = _controller.MapContent.AnchorPoint;
        GameSession.Current.MapScale = _controller.MapContent.Scale;
    }

    /// <summary>
    /// A missile battle passes true to LoadBattle along with the source region, and removes the
    /// missile from HitMissiles once the hall is loaded.
    /// </summary>
    public void StartCardBattle( Region dataRegion, Missile missile = null, Region sourceRegion = null )
    {
        SaveMapPosition();

        // Close fades out and destroys the map before the callback builds the ArmyHall.
        Close( () =>
        {
            ArmyHall hall = new GameObject( "Army" ).AddComponent<ArmyHall>();
            hall.transform.parent = Gameplay.Instance.transform;
            hall.transform.position = Help.ScreenCenter;
            hall.LoadBattle( dataRegion, missile != null, sourceRegion );
            if( missile != null )
            {
                GameSession.Current.HitMissiles.Remove( missile );
            }
        } );
    }

    /// <summary>
    /// Returns true when a missile animation has started, so the caller skips turning touch back
    /// on; the battle that follows closes the map.
    /// </summary>
    private bool ProcessMissiles()
    {
        MapMissile mm = _controller.ProcessMissiles();
        if( mm == null ) return false;

        SceneController.Instance.TouchEnabled = false;

        Missile m = mm.MissileData;

        _controller.SnapToRegion( _controller.Regions[m.Target], 1, true );

        // Timeline: wait 0.8 s; then raise the factor to 1 over 0.6 s while the opacity fades over
        // 0.3 s after a 0.3 s delay, so both end together; then start the battle and destroy the
        // missile, 1.4 s in total.
        mm.RunAction( new ActionSequence( new ActionFiniteTime[]
        {
            new ActionDelay( 0.8f ),
            new ActionUnion( new ActionFiniteTime[]
            {
                new ActionEaseSinIn( new MapMissile.ActionFactorTo( 1.0f, 0.6f ) ),
                new ActionSequence( new ActionFiniteTime[] {
                    new ActionDelay( 0.3f ),
                    new ActionEaseSinOut( new MapMissile.ActionOpacityTo( 0.0f, 0.3f ) )
                })
            }),
            new ActionCallFunc( ( target ) =>
            {
                StartCardBattle( Regions.Instance.All[m.Target], m, Regions.Instance.All[m.Origin] );
            }),
            new ActionDestroy( mm.gameObject )
        }) );

        return true;
    }

    private void AnimateIn()
    {
        // The player is read once and captured for the fade-in callback.
        Player player = Player.RealPlayer;

        _controller.RunAction( new ActionSequence( new ActionFiniteTime[]
        {
            new ActionEaseSinInOut( new ActionColorTo( Color.white, 0.5f ) ),
            new ActionCallFunc( ( target ) =>
            {
                _controller.UpdateGameplayData();
                // A missile takes precedence, and the rest of the callback is skipped.
                if( ProcessMissiles() ) return;
                UnityEngine.Input.multiTouchEnabled = true;
                SceneController.Instance.TouchEnabled = true;
                ShowPopupMessages();
                ShowOfferIfNecessary();
                // NOTE: Tutorial 6, 7
                if( player.RegionWarningTutorialEnabled || player.CataclysmTutorialEnabled ||
                    player.EpidemicTutorialEnabled || player.RebellionTutorialEnabled )
                {
                    // For each kind, the first matching region in array order is kept: warn needs
                    // a pin other than None or Info, and the others need their icon flag.
                    MapRegion warn = null, cat = null, epi = null, war = null;
                    for( int i = 0; i < _controller.Regions.Length; ++i )
                    {
                        MapRegion item = _controller.Regions[i];
                        if( warn == null && item.PinObject.Pin != MapRegionPins.None &&
                            item.PinObject.Pin != MapRegionPins.Info )
                        {
                            warn = item;
                        }
                        if( cat == null && (item.IconsObject.Icons & MapRegionIcons.Disasters) > 0 )
                        {
                            cat = item;
                        }
                        if( epi == null && (item.IconsObject.Icons & MapRegionIcons.Epidemics) > 0 )
                        {
                            epi = item;
                        }
                        if( war == null && (item.IconsObject.Icons & MapRegionIcons.Revolts) > 0 )
                        {
                            war = item;
                        }
                    }
                    // A tutorial flag is cleared only when a matching region exists, so it stays
                    // set for a later load if none does; each queued step snaps to its region.
                    if( warn != null && player.RegionWarningTutorialEnabled )
                    {
                        player.RegionWarningTutorialEnabled = false;
                        TutorialControl.Instance.AddStep( 6, () =>
                        {
                            _controller.SnapToRegion( warn, 1, true );
                        } );
                    }
                    if( cat != null && player.CataclysmTutorialEnabled )
                    {
                        player.CataclysmTutorialEnabled = false;
                        TutorialControl.Instance.AddStep( 48, () =>
                        {
                            _controller.SnapToRegion( cat, 1, true );
                        } );
                    }
                    if( epi != null && player.EpidemicTutorialEnabled )
                    {
                        player.EpidemicTutorialEnabled = false;
                        TutorialControl.Instance.AddStep( 49, () =>
                        {
                            _controller.SnapToRegion( epi, 1, true );
                        } );
                    }
                    if( war != null && player.RebellionTutorialEnabled )
                    {
                        player.RebellionTutorialEnabled = false;
                        TutorialControl.Instance.AddStep( 53, () =>
                        {
                            _controller.SnapToRegion( war, 1, true );
                        } );
                        // Rebellion adds a follow-up step 54 with no action.
                        TutorialControl.Instance.AddStep( 54 );
                    }
                }
                // NOTE: Tutorial 2
                if( player.MapTutorialEnabled )
                {
                    // The map tutorial queues steps 1 to 5, and step 5 points the hand at the
                    // first region's pin.
                    TutorialControl.Instance.AddStep( 1 );
                    TutorialControl.Instance.AddStep( 2 );
                    TutorialControl.Instance.AddStep( 3 );
                    TutorialControl.Instance.AddStep( 4 );
                    TutorialControl.Instance.AddStep( 5, () =>
                    {
                        ShowTutorialHand( _controller.Regions[0].PinObject.transform.position );
                    } );
                }
                // NOTE: Tutorial 3
                if( player.AudienceTutorialStep == 1 )
                {
                    // The hand is placed 10 left and 50 down from the first region's pin.
                    ShowTutorialHand( Help.Translate( _controller.Regions[0].PinObject.transform.position, -10, -50, 0 ) );
                }
                // NOTE: Tutorial 4
                if( player.AudienceTutorialStep == 2 && player.StoreTutorialEnabled )
                {
                    Gameplay.Instance.OpenStoreGesture.enabled = true;
                    // The store tutorial points step 44 near the coins, disables the consul,
                    // controls and every region, and then turns the store gesture on.
                    TutorialControl.Instance.AddStep( 44, Help.Translate( Gameplay.Instance.CoinsPosition, 0, -20, 0 ), () =>
                    {
                        Gameplay.Instance.Consul.State = KButton.States.Disabled;
                        SetControlsEnabled( false );
                        SetMapRegionsEnabled( false );
                        Gameplay.Instance.OpenStoreGesture.enabled = true;
                    } );
                }
                // NOTE: Tutorial 5
                if( GameSession.Current.Money > 100000 && player.WarTutorialStep == 0 && GameSession.Current.Turns == 4 )
                {
                    // This needs money above 100000, WarTutorialStep 0 and exactly turn 4; every
                    // region except index 1 is disabled.
                    SetControlsEnabled( false );
                    SetMapRegionsEnabled( false, 1 );
                    Gameplay.Instance.OpenStoreGesture.enabled = true;
                    _controller.SnapToRegion( _controller.Regions[1], -1, true );
                    TutorialControl.Instance.AddStep( 21, () =>
                    {
                        ShowTutorialHand( Help.Translate( _controller.Regions[1].PinObject.transform.position, 30, -70, 0 ) );
                    } );
                }
                // NOTE: Full end
                if( player.WarTutorialEnabled )
                {
                    Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
                }
            }
            )}));

        // This runs right away, before the fade ends: below audience step 2, controls go off and
        // every region except index 0 is disabled.
        if( player.AudienceTutorialStep < 2 )
        {
            SetControlsEnabled( false );
            SetMapRegionsEnabled( false, 0 );
        }
    }

    public void SetControlsEnabled( bool enabled )
    {
        _controller.MapContent.MapGesture.enabled =
            enabled;

        // The central button stays disabled while WarTutorialEnabled is set, even when enabling.
        Gameplay.Instance.CentralButton.State = ( enabled && !Player.RealPlayer.WarTutorialEnabled ? KButton.States.Normal : KButton.States.Disabled );
        // The consul is enabled only when BrokersBoard.IsAbleToOpen is also true.
        Gameplay.Instance.Consul.State = ( enabled && BrokersBoard.IsAbleToOpen ) ? KButton.States.Normal : KButton.States.Disabled;
        Gameplay.Instance.OpenStoreGesture.enabled = enabled;
        Help.QuestControlButtonVisible( enabled );
    }

    private void ShowTutorialHand( Vector3 position )
    {
        Gameplay.Instance.Consul.State = KButton.States.Disabled;
        TutorialHand.ShowHand( position );
    }

    /// <summary>
    /// The excluded index gets the opposite state: (false, 1) disables every region but turns
    /// region 1 on. The default -1 matches no index.
    /// </summary>
    public void SetMapRegionsEnabled( bool enabled, int exclude = -1 )
    {
        for( int i = 0; i < _controller.Regions.Length; ++i )
        {
            bool chk = ( i != exclude ? enabled : !enabled );
            _controller.Regions[i].Tap.enabled = chk;
            // Both the region's tap and its pin's TapGesture are switched, so neither way of
            // selecting stays active.
            _controller.Regions[i].PinObject.GetComponent<TapGesture>().enabled = chk;
        }
    }

    public override void Close( Action callBack )
    {
        // The static reference is cleared at once, so UpdateGameplayData stops reaching this map
        // during the fade.
        IsLocked = true;

        _activeMap = null;

        UnityEngine.Input.multiTouchEnabled = false;
        Gameplay.Instance.HideVungleButton();
        _controller.HideGameplayData();
        
        // Fades to transparent over 0.5 s, destroys the map, then runs the callback if one was
        // given.
        _controller.RunAction( new ActionSequence( new ActionFiniteTime[]
        {
            new ActionEaseSinInOut( new ActionColorTo( new Color( 1, 1, 1, 0 ), 0.5f ) ),
            new ActionCallFunc( ( target ) =>
        {
            Destroy( gameObject );
            if( callBack != null ) callBack();
        } ) } ) );
        HidePopupMessages();
    }

    private void ShowOfferIfNecessary()
    {
        // The offer appears only when it has not been dismissed and sale time remains; closing it
        // with any result marks it dismissed.
        if( !GameSession.Current.CoinsBundleOfferDismissed )
        {
            float remains = GameSession.Current.GetCoinsBundleSaleTime();
            if( remains > 0f )
            {
                CoinsBundleOfferDialog dialog = CoinsBundleOfferDialog.Create();
                dialog.OnCloseHandler += ( res ) =>
                {
                    GameSession.Current.CoinsBundleOfferDismissed = true;
                };
                SceneController.Instance.DialogsPool.ShowDialog( dialog );
            }
        }
        // The optional Gameplay button check runs whether or not the offer was shown.
        Gameplay.Instance.ShowVungleButtonIfAble();
    }

    private IEnumerator PopupMessageCoroutine( float delay )
    {
        // Waits the first delay, then keeps waiting in steps of the same delay while the war
        // tutorial is on.
        if( delay > 0 ) yield return new WaitForSeconds( delay );

        while( Player.RealPlayer.WarTutorialEnabled ) yield return new WaitForSeconds( delay );

        // Regions holding a missile take precedence and get threat text; only when there are none
        // are Available regions used, with neutral text.
        bool threat = false;

        Region[] rg = Regions.Instance.All;
        List<Region> regions = new List<Region>();

        for( int i = 0; i < rg.Length; ++i )
        {
            if( rg[i].Missile != null )
            {
                regions.Add( rg[i] );
                threat = true;
            }
        }

        if( !threat )
        {
            for( int i = 0; i < rg.Length; ++i )
            {
                if( rg[i].State == Region.States.Available )
                {
                    regions.Add( rg[i] );
                }
            }
        }

        // With no candidates, no popup is shown and no new coroutine starts, so the chain ends
        // here.
        if( regions.Count > 0 )
        {
            Region region = regions[Help.Random.Next( regions.Count )];

            _popupMessage = null;
            if( threat )
            {
                // The text key is built from the region id and a random message index below that
                // region's message count.
                _popupMessage = AvatarMessage.CreatePopup( LangLibrary.GetText(
                    string.Format( "Region{0}.ThreatMessage{1}", region.Id, Help.Random.Next( region.ThreatMessagesCount ) ) ),
                    Color.white, new Color32( 181, 0, 33, 255 ), region.DictatorAvatar );
            }
            else
            {
                _popupMessage = AvatarMessage.CreatePopup( LangLibrary.GetText(
                    string.Format( "Region{0}.NeutralMessage{1}", region.Id, Help.Random.Next( region.NeutralMessagesCount ) ) ),
                    Color.black, Color.white, region.DictatorAvatar );
            }

            // The popup sits under the top panel and moves down by the optional button's height
            // minus 40. For example, panel y 300, button height 100 and popup height 80 give 300 -
            // 60 - 40 = 200.
            float adShift = Gameplay.Instance.TopPanel.transform.localPosition.y;
            if( Gameplay.Instance.VungleButton != null )
                adShift -= Gameplay.Instance.VungleButton.Size.y - 40f;

            _popupMessage.transform.parent = Gameplay.Instance.TopPanel.transform.parent;
            // x is half the top panel width left of center plus 11, and z is -10.
            _popupMessage.transform.localPosition = new Vector3( -GameConst.GUI_TOP_PANEL_SIZE.x * 0.5f + 11, adShift - _popupMessage.Size.y * 0.5f, -10 );
            // When a popup closes, the next one is scheduled 30.0 to 59.9 s later, since Next(300,
            // 600) / 10.
            _popupMessage.ShowPopup( () =>
            {
                _popupMessage = null;
                _popupMessageCoroutine = StartCoroutine( PopupMessageCoroutine( Help.Random.Next( 300, 600 ) / 10f ) );
            } );
        }
    }

    private void ShowPopupMessages()
    {
        bool missileThreat = false;

        Region[] rg = Regions.Instance.All;
        for( int i = 0; i < rg.Length; ++i )
        {
            if( rg[i].Missile != null )
            {
                missileThreat = true;
                break;
            }
        }

        // The first popup comes after 1 s under missile threat, otherwise after 0.5 to 0.9 s.
        _popupMessageCoroutine = StartCoroutine( PopupMessageCoroutine( missileThreat ? 1f : Help.Random.Next( 5, 10 ) / 10f ) );
    }

    /// <summary>
    /// Stops the scheduling chain and hides the popup on screen, so no popup outlives the map.
    /// </summary>
    private void HidePopupMessages()
    {
        if( _popupMessageCoroutine != null )
        {
            StopCoroutine( _popupMessageCoroutine );
            _popupMessageCoroutine = null;
        }

        if( _popupMessage != null )
        {
            _popupMessage.HidePopup();
            _popupMessage = null;
        }
    }

    #region IGameState realisation

    /// <summary>
    /// Empty: the map's view lives in GameSession fields written by SaveMapPosition, not in these
    /// hooks.
    /// </summary>
    public void Update()
    {
    }

    public void SaveState( GameSession session )
    {
    }

    public void LoadState( GameSession session )
    {
    }

    #endregion //IGameState realisation
}
