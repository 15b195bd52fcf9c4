/*
 * Builds the in-game screen's shared interface (background, top panel with money, coins and turn
 * counters, bottom buttons) and then restores the saved session by creating the screen control
 * that matches GameSession.Current.State. EndTurn runs the turn simulation over every owned
 * region: reputation decay, random region troubles, faction events through UpdateFactionsEvents,
 * and income and expenses. It then resolves and launches missiles and calls CheckTurnConditions,
 * which shows at most one reward or game-over dialog at a time and calls itself again from each
 * dialog's callback. Other members animate the panels, run weather effects, choose background
 * music from region events and handle the back key. All of them read and write shared game state
 * through GameSession.Current, Player.RealPlayer and Regions.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;

public class Gameplay : UnityObject, IBackCatcher {

	/// <summary>
	/// Music category last chosen by SetMusic. The field Bgm starts at None, and OpenWorldMap only
	/// calls UpdateMusic while it is still None.
	/// </summary>
	public enum BGM {
		None,
		Std,
		Battle,
		War,
		Event
	}

	/// <summary>
	/// Assigned in Awake, which Unity runs before Start, so other objects can reach this screen
	/// through it.
	/// </summary>
	public static Gameplay Instance;

	private KMesh _back;
	private ShurikenMesh _fade;
	private Counter _money;
	private Counter _coins;
	private TurnsCounter _turns;
	private KSpriteButton _menuButton;
	private KGUI _loading;

	/// <summary>
	/// The screen currently in charge. The coins tap checks it for WorldMap, Consul closes it
	/// before opening BrokersBoard, GoBack saves its state, and the back key reads its lock through
	/// a KGUI cast.
	/// </summary>
	public IGameState RootControl;
	public QuestControl QuestControl;
	public KSprite QuestButtonStar;
	public CounterButton Consul;
	public CounterButton AvatarButton;
	public CentralButton CentralButton;
	public tk2dSlicedSprite TopPanel;
	public  Gesture OpenStoreGesture;

	public Vector3 CoinsPosition { get { return _coins.transform.position; } }
	public Vector3 MoneyPositon { get { return _money.transform.position; } }
	public Vector3 TurnsPositon { get { return _turns.transform.position; } }

	/// <summary>
	/// True while a CheckTurnConditions dialog waits for an answer. Calls made in that time return
	/// at once, so only one condition dialog chain runs.
	/// </summary>
	private bool _turnConditionsInCheck;

	/// <summary>
	/// Lets HideTopPanel and ShowTopPanel skip repeated calls, and tells Start's error path whether
	/// the panel must be brought back.
	/// </summary>
	private bool _topPanelHided;

	public void Awake() {
		Instance = this;
	}

	public void Start() {
		// Builds the interface in a fixed order. Later steps parent objects to earlier ones, for
		// example the counters to TopPanel and the fade to the back.
		gameObject.transform.position = Help.ScreenCenter;

		_back = new GameObject("Back").AddComponent<KMesh>();
		_back.transform.parent = transform;
		_back.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, 10f);
		_back.Load(Help.TargetScreenSize, Color.white);

		_fade = new GameObject("Fade").AddComponent<ShurikenMesh>();
		_fade.transform.parent = _back.transform;
		_fade.ScreenWidth = Help.TargetScreenMax.x;
		_fade.ScreenHeight = Help.TargetScreenMax.y;
		// The fade covers 70% of the screen and is nudged 0.01 toward the camera side so it sits
		// just in front of the background.
		_fade.Build(_back.transform.position, Help.TargetScreenMax * 0.7f, Palette.LightGray);
		_fade.transform.Translate(new Vector3(0f, 0f, -0.01f));

		TopPanel = new GameObject("TopPanel").AddComponent<tk2dSlicedSprite>();
		TopPanel.transform.parent = transform;
		// The panel sits 63 units below the counters' row (top minus 62). ShowTopPanel animates
		// back to this same -62 - 63 offset.
		TopPanel.transform.position = new Vector3(Help.TargetScreenZero.x, Help.TargetScreenMax.y - 62f - 63f, -10f);
		TopPanel.Collection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Gameplay/Gameplay");
		TopPanel.SetSprite("TopPanel");
		TopPanel.dimensions = GameConst.GUI_TOP_PANEL_SIZE;
		TopPanel.SetBorder(0.3f, 0f, 0.3f, 0f);

		_money = new GameObject("Money").AddComponent<Counter>();
		_money.transform.parent = TopPanel.transform;
		_money.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.13f, Help.TargetScreenMax.y - 62f, -11f);
		_money.Load<MoneyUpdater>(Palette.AlmostBlack, "MoneyIcon");

		_coins = new GameObject("Coins").AddComponent<Counter>();
		_coins.transform.parent = TopPanel.transform;
		_coins.transform.position = new Vector3(Help.ScreenCenter.x + 40f, Help.TargetScreenMax.y - 62f, -11f);
		_coins.Load<CoinsUpdater>(Palette.Gold, "CoinsIcon");

		// Gives the tap gesture a hit area around the coins counter. With center offset (-145, 5)
		// and size 400x80, it spans x from -345 to 55 and y from -35 to 45 relative to the
		// counter.
		BoxCollider2D collider = _coins.gameObject.AddComponent<BoxCollider2D>();
		collider.offset = new Vector2(-145, 5);
		collider.size = new Vector2(400, 80);
		OpenStoreGesture = _coins.gameObject.AddComponent<TapGesture>();
		// Only the Ended state acts, so one tap opens the store once. If the store tutorial is
		// active on the world map, opening the store ends the tutorial and re-enables the map.
		OpenStoreGesture.StateChanged += (sender, e) => {
			if (e.State != Gesture.GestureState.Ended) {
				return;
			}

			Alpha.SceneController.Instance.DialogsPool.ShowDialog(BlackMarketDialog.Create());
			if (Player.RealPlayer.StoreTutorialEnabled && RootControl is WorldMap) {
				Player.RealPlayer.StoreTutorialEnabled = false;
				TutorialHand.DestroyHand();
				WorldMap worldMap = RootControl as WorldMap;
				worldMap.SetControlsEnabled(true);
				worldMap.SetMapRegionsEnabled(true);
			}
		};

		_turns = new GameObject("Turns").AddComponent<TurnsCounter>();
		_turns.transform.parent = TopPanel.transform;
		_turns.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.865f, Help.TargetScreenMax.y - 62f, -11f);
		_turns.Load();

		_menuButton = new GameObject("MenuButton").AddComponent<KSpriteButton>();
		_menuButton.transform.parent = transform;
		_menuButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_menuButton.NormalSpritePath = "QuestButton";
		_menuButton.NormalColor = _menuButton.DisabledColor = Palette.Gray;
		_menuButton.FontPath = "Fonts/MyriadPro";
		_menuButton.FontSize = 115;
		_menuButton.Text = "...";
		_menuButton.Load();
		// The label is shifted and turned 90 degrees, then the whole button is mirrored on x. Its
		// x is placed so the button's left half reaches 20 units past the left screen edge.
		_menuButton.Label.transform.Translate(-38f, 0 ,-5f);
		_menuButton.Label.transform.Rotate(0f, 0f, 90f);
		_menuButton.transform.position = new Vector3(Help.TargetScreenZero.x + _menuButton.Size.x * 0.5f - 20f, 130, -10);
		_menuButton.SetInternalScale(-1f, 1f, 1f);
		_menuButton.OnPressed += (sender, e) => {
				GoBack();
		};

		Consul = new GameObject("ConsulButton").AddComponent<CounterButton>();
		Consul.transform.parent = transform;
		Consul.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.75f, 130, -10);
		Consul.Load<ConsulUpdater>("ConsulButton");
		// In the Question state, Consul spends a charge after confirmation, or offers to add 10
		// charges when none are left. Spending disables touch and the button and counts toward the
		// Brain achievement. In any other state it closes RootControl and builds a BrokersBoard
		// only once that close finishes.
		Consul.OnPressed += (sender, e) => {
			if (GameSession.Current.State == GameSession.States.Question) {
				if (Player.RealPlayer.Consul > 0) {
					Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.UseConsul(res => {
						if (res!= DialogResult.Yes) {
							return;
						}

						Alpha.SceneController.Instance.TouchEnabled = false;
						Consul.State = KButton.States.Disabled;

						Player.RealPlayer.Consul--;
						Player.RealPlayer.ConsulUsed++;
						AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Brain"), 1);
					}));
				} else {
					Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuyConsul(res => {
						if (res != DialogResult.Yes) {
							return;
						}

						Player.RealPlayer.Consul += 10;
					}));
				}
			} else {
				Consul.State = KButton.States.Disabled;
				RootControl.Close(() => {
					BrokersBoard bb = new GameObject("BrokersBoard").AddComponent<BrokersBoard>();
					bb.transform.parent = transform;
					bb.Load();
				});
			}
		};

		// Starts at zero width before Show and stays Disabled. LoadSave later raises a
		// ConsulStateEvent for the restored screen.
		Consul.transform.localScale = new Vector3(0f, 1f, 1f);
		Consul.Show();
		Consul.State = KButton.States.Disabled;

		// Loaded before its button exists, then parented to AvatarButton at 0.55 scale, slightly
		// in front. The avatar dialog refreshes it whatever the result.
		Avatar avatar = new GameObject("Avatar").AddComponent<Avatar>();
		avatar.Load(-1, -1, -1, -1);

		AvatarButton = new GameObject("AvatarButton").AddComponent<CounterButton>();
		AvatarButton.transform.parent = transform;
		AvatarButton.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.25f, 130, -10);
		AvatarButton.Load("AvatarButton");
		AvatarButton.DisableCounter();
		AvatarButton.OnPressed += (sender, e) => {
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(AvatarDialog.Show(result => {
				avatar.UpdateView();
			}));
		};
		AvatarButton.Show();

		avatar.transform.parent = AvatarButton.transform;
			avatar.transform.localPosition = new Vector3(0f, 0f, -0.1f);
;		avatar.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);

		CentralButton = new GameObject("CentralButton").AddComponent<CentralButton>();
		CentralButton.transform.parent = transform;
		CentralButton.transform.position = new Vector3(Help.ScreenCenter.x, 130, -10f);
		// Like Consul, it starts at zero width; LoadSave then sets the type for the restored
		// state.
		CentralButton.Load(global::CentralButton.Types.Map);
		CentralButton.transform.localScale = new Vector3(0f, 1f, 1f);
		CentralButton.Show();
		QuestManager.Instance.RefreshQuests();
		UnityFacebook.Instance.UpdateLeaderboard();

		SoundManager.Instance.PlayMusic("Audio/BGM/map_theme");
		BackButtonHelper.Instance.Add(this);

		// The home-invasion tutorial only starts when there is no session yet. In that case
		// ResetGame runs first. An existing session is always restored as saved.
		bool tutorialStart = Player.RealPlayer.HomeInvasionTutorialEnabled;
		if (GameSession.Current == null) {
			Help.ResetGame(true);
		} else {
			tutorialStart = false;
		}

		// If restoring throws, any half-built screen kept in _loading is destroyed and the
		// interface is reset onto a world map without animation. The finally block keeps _loading
		// set only during this step.
		try {
			LoadSave(tutorialStart);
		} catch (Exception) {
			Debug.LogError("Can't load old game state. Loading map instead...");
			if (_loading != null) {
				Destroy(_loading.gameObject);
			}
			if (_topPanelHided) {
				ShowTopPanel();
			}
			ShowBottomPanel();
			ShowBack();
			OpenWorldMap(false, -1, false);
			Events.Instance.Raise(new ConsulStateEvent(true, KButton.States.Normal));
		} finally {
			_loading = null;
		}
		GameSession.Current.OnMainMenu = false;
	}

	/// <summary>
	/// A tutorial start forces the Army state. Each case builds the screen for the saved state,
	/// sets the central button and raises a ConsulStateEvent. Army, Question, Report and
	/// BrokersBoard record their screen in _loading for Start's error path.
	/// </summary>
	private void LoadSave(bool tutorialStart = false) {
		if (tutorialStart) {
			GameSession.Current.State = GameSession.States.Army;
		}

		switch (GameSession.Current.State) {
			case GameSession.States.Map: {
				OpenWorldMap(false, -1, false);
				Events.Instance.Raise(new ConsulStateEvent(true, KButton.States.Normal));
			}
			break;

			case GameSession.States.Audience: {
				AudienceFactions af = new GameObject("FractionsPanel").AddComponent<AudienceFactions>();
				af.transform.parent = transform;
				af.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.5f);
				af.Load();
				CentralButton.SetType(global::CentralButton.Types.Map);
				Events.Instance.Raise(new ConsulStateEvent(false, KButton.States.Disabled));
			}
			break;

			case GameSession.States.Army: {

				ArmyHall hall = new GameObject("Army").AddComponent<ArmyHall>();
				_loading = hall;
				hall.transform.parent = transform;
				hall.transform.position = Help.ScreenCenter;

				if (tutorialStart) {
						hall.LoadTutorialBattle();
				}
				else {
					hall.LoadState(GameSession.Current);
				}

				CentralButton.SetType(global::CentralButton.Types.Map);
			}
			break;

			case GameSession.States.Question: {
				QuestionControl control = new GameObject("Question").AddComponent<QuestionControl>();
				_loading = control;
				control.transform.parent = transform;
				control.LoadState(GameSession.Current);
				CentralButton.SetType(global::CentralButton.Types.Map);
				CentralButton.State = KButton.States.Disabled;

				// Consul is disabled during the home-invasion tutorial or while a plot is loaded;
				// otherwise it is usable.
				Events.Instance.Raise(new ConsulStateEvent(
					false, (Player.RealPlayer.HomeInvasionTutorialEnabled || control.IsPlotLoaded) ? KButton.States.Disabled : KButton.States.Normal));
			}
			break;

			case GameSession.States.Report: {
				ReportControl report = new GameObject("Report").AddComponent<ReportControl>();
				_loading = report;
				report.transform.parent = transform;
				report.LoadState(GameSession.Current);
				CentralButton.SetType(global::CentralButton.Types.EndTurn);
				Events.Instance.Raise(new ConsulStateEvent(false, KButton.States.Disabled));
			}
			break;

			// The result screen hides the whole GUI, and the turn check below is skipped for it.
			case GameSession.States.Result: {
				ResultControl results = new GameObject("Result").AddComponent<ResultControl>();
				results.transform.parent = transform;
				results.Load();
				HideGui();
			}
			break;

			case GameSession.States.BrokersBoard: {
				BrokersBoard board = new GameObject("BrokersBoard").AddComponent<BrokersBoard>();
				_loading = board;
				board.transform.parent = transform;
				board.LoadState(GameSession.Current);
				Events.Instance.Raise(new ConsulStateEvent(true, KButton.States.Disabled));
			}
			break;
		}

		// Pending rewards or game-over conditions are shown again right after a save is loaded.
		if (GameSession.Current.State != GameSession.States.Result) {
			CheckTurnConditions();
		}
	}

	#region Work with view

	/// <summary>
	/// At most one optional button exists at a time; ShowVungleButtonIfAble refuses while this
	/// field is non-null.
	/// </summary>
	private KSpriteButton _optionalButton;

	/// <summary>
	/// Resets the central button's turn and audience data for the new map. Music is only chosen
	/// here while Bgm is still None, because Start plays a track without setting Bgm.
	/// </summary>
	public void OpenWorldMap(bool endTurn = false, int lastAudienceRegion = -1, bool animateIn = true) {
		WorldMap map = new GameObject("TheMap").AddComponent<WorldMap>();
		map.transform.parent = transform;
		map.Load(endTurn, lastAudienceRegion, animateIn);
		CentralButton.NextTurn = false;
		CentralButton.LastAudienceRegion = -1;
		QuestManager.Instance.CheckQuests();

		if (Bgm == BGM.None) {
			UpdateMusic();
		}
	}

	/// <summary>
	/// Advances one turn. regions is a snapshot of owned regions taken before any region can be
	/// lost this turn, and the missile code below reuses it.
	/// </summary>
	public void EndTurn(int lastAudienceRegion = -1) {
		GameSession.Current.Turns++;
		Player.RealPlayer.TotalTurns++;
		GameSession.Current.ArmyRest--;

		_turns.IncreaseEffect();

		var regions = Regions.Instance.All.Where(r => r.State == Region.States.Owned).ToArray();
		if (regions.Length == Regions.Instance.All.Length) {
			AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Invader"), 1);
		}

		int mayors = 0;
		for (int i = 0; i < regions.Length; i++) {
			Region region = regions[i];

			// The region whose audience was just held keeps this turn's reputation changes.
			if (region.Id != lastAudienceRegion) {
				region.ResetReputationChanges();
			}

			// A region with no serving mayor (other than the audience region) loses 1 reputation
			// on one random faction whose reputation is positive. For example, with reputations
			// 0,5,0,2,0,0 either the second or the fourth faction drops. Every other case
			// decrements MayorLeft.
			if (region.Id != lastAudienceRegion && region.MayorLeft <= 0) {
				Faction[] factions = region.Factions.Where(f => f.Reputation > 0).ToArray();
				if(factions.Length > 0) {
					if(factions.Length == 1) {
						factions[0].Reputation--;
					} else {
						factions[Help.Random.Next(factions.Length)].Reputation--;
					}
				}
			} else {
				region.MayorLeft--;
			}

			// From turn 15, a region with no trouble and past its SafeZoneUntil turn has a 3%
			// chance per turn to get one. Its type is the enum value 0 or 1.
			if (region.ActiveTrouble == null && GameSession.Current.Turns >= 15 && region.SafeZoneUntil < GameSession.Current.Turns && Help.Random.NextDouble() < 0.03f) {
				region.ActiveTrouble = new RegionTrouble((RegionTrouble.Types)(byte)Help.Random.Next(2));
				switch (region.ActiveTrouble.Type) {
					case RegionTrouble.Types.Cataclysm: {

						// Cataclysm caps each faction's reputation at 10, lowers every built
						// building by one level and rechecks the jail.
						for (int j = 0; j < region.Factions.Length; j++) {
							if (region.Factions[j].Reputation > 10) {
								region.Factions[j].Reputation = 10;
							}
						}

						region.AddEvent(RegionEvent.Types.Cataclysm);
						foreach (Building building in region.Builded) {
							building.Level--;
						}

						region.Jail.CheckJailedFactions(region);
					} break;

					case RegionTrouble.Types.Plague: {
						region.AddEvent(RegionEvent.Types.Plague);
					} break;
				}
			}

			// This also runs for a trouble created just above. Both kinds end once StartedTurn + 5
			// is reached; for example, one started at turn 20 is cleared at turn 25.
			if (region.ActiveTrouble != null) {
				switch (region.ActiveTrouble.Type) {
					case RegionTrouble.Types.Plague: {
						if (region.ActiveTrouble.StartedTurn + 5 <= GameSession.Current.Turns) {
							region.ActiveTrouble = null;
						} else {
							// Draws 3 distinct indices out of 0..5 by removing each pick from the
							// pool, so no faction loses reputation twice in one turn.
							List<int> preIndexes = new List<int> { 0, 1, 2, 3, 4, 5 };
							int[] randomIndexes = new int[3];
							for (int j = 0; j < randomIndexes.Length; j++) {
								int randomIndex = Help.Random.Next(0, preIndexes.Count);
								randomIndexes[j] = preIndexes[randomIndex];
								preIndexes.RemoveAt(randomIndex);
							}

							// Randomize 3 factions reputation
							for (int j = 0; j < randomIndexes.Length; j++) {
								region.Factions[randomIndexes[j]].Reputation--;
							}
						}
					} break;

					case RegionTrouble.Types.Cataclysm: {
						if (region.ActiveTrouble.StartedTurn + 5 <= GameSession.Current.Turns) {
							region.ActiveTrouble = null;
							AchievementProgress.IncreaseBy(
								Player.RealPlayer.Achievements.FindAchievement("Armageddon"), 1);
						}
					} break;
				}
			}

			region.Jail.Update(region);
			region.AgitpropTower.Agitate(region);
			UpdateFactionsEvents(region);

			// Oil income plus 20000 for each reputation point above 10 per faction: a faction at
			// 13 adds 60000. allHasFive stays true only when all six factions are above 10.
			int income = region.OilDerrick.Mine();
			Player.RealPlayer.MoneyFromOil += income;

			bool allHasFive = true;
			for (int j = 0; j < 6; j++) {
				if (region.Factions[j].ActiveTrouble == null) {
					region.Factions[j].PopularPassion++;
				}

				if (region.Factions[j].Reputation > 10) {
					income += (region.Factions[j].Reputation - 10) * 20000;
					Player.RealPlayer.FactionIncome++;
				} else {
					allHasFive = false;
				}

				if (region.Factions[j].Reputation == 19) {
					AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Adored"), 1);
				}
			}

			if (allHasFive) {
				AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Favorite"), 1);
			}

			// A negative extra outcome counts as income: -50000 adds 50000 here. A positive one is
			// added to outcome below, and both are cleared this turn.
			if (region.AdditionalOutcome < 0) {
				income -= region.AdditionalOutcome;
			}

			// Only positive income goes through the bank, which may change the amount.
			if (income > 0) {
				income = region.Bank.Income(income);
				Player.RealPlayer.TotalMoneyIncome += income;
			}

			// Upkeep is 100000, plus 100000 per faction at war and 20000 per faction with jailed
			// members. One war and two jailed factions give 240000.
			int outcome = 1 * 100000;
			for (int j = 0; j < 6; j++) {
				if (region.Factions[j].ActiveTrouble != null && region.Factions[j].ActiveTrouble.Type == FactionTrouble.Types.War) {
					outcome += 1 * 100000;
				}

				if (region.Factions[j].Jailed > 0) {
					outcome += 1 * 20000;
				}
			}

			if (region.AdditionalOutcome > 0) {
				outcome += region.AdditionalOutcome;
			}
			region.AdditionalOutcome = 0;

			GameSession.Current.MoneySpend += outcome;

			// Net income can be negative and lowers Money; CheckTurnConditions handles Money at or
			// below zero.
			income -= outcome;
			region.LastIncome = income;
			GameSession.Current.Money += income;

			// Mayors are counted after this turn's decrement; 5 or more serving mayors award
			// Leader.
			if (region.MayorLeft > 0) {
				mayors++;
			}
		}

		if (mayors >= 5) {
			AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Leader"), 1);
		}

		// Missiles due by this turn hit across all regions, and each target gets 5 turns of war
		// safety.
		for (int i = 0; i < Regions.Instance.All.Length; i++) {
			Region region = Regions.Instance.All[i];
			if (region.Missile != null && region.Missile.HitTurn <= GameSession.Current.Turns) {
				GameSession.Current.HitMissiles.Add(region.Missile);
				region.Missile = null;
				region.WarSafeZone = 5;
			}
		}

		// New missiles only target regions in the Available state. A safe-zone turn is used up
		// first. From turn 15 there is a 5% chance, launched from a random owned region, or from
		// id 0 when at most one region is owned.
		for (int i = 0; i < Regions.Instance.All.Length; i++) {
			Region region = Regions.Instance.All[i];
			if (region.State != Region.States.Available) {
				continue;
			}

			if (region.WarSafeZone > 0) {
				region.WarSafeZone--;
			} else if (region.Missile == null && GameSession.Current.Turns >= 15 && Help.Random.NextDouble() <= 0.05f) {
				int from = 0;
				if (regions.Length > 1) {
					from = regions[Help.Random.Next(regions.Length)].Id;
				}

				region.Missile = new Missile(region.Id, from);
			}
		}

		// Monarch and Patriot grow by 1 on every completed turn, before the music update and the
		// save.
		CheckTurnConditions();

		AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Monarch"), 1);
		AchievementProgress.IncreaseBy(Player.RealPlayer.Achievements.FindAchievement("Patriot"), 1);

		UpdateMusic();
		AppDelegate.SaveStates();
	}

	/// <summary>
	/// Per faction, starts a new trouble or advances the active one. Checks without a trouble run
	/// in priority order: assassination attempt, war at the reputation cap, plot at 3 or less, then
	/// popular passion. After a region-wide reputation pattern is applied, the whole method
	/// restarts and this call returns, so the remaining factions are evaluated in the new pass.
	/// </summary>
	public void UpdateFactionsEvents(Region region) {
		for (int i = 0; i < 6; i++) {
			Faction faction = region.Factions[i];
			if (faction.ActiveTrouble == null) {
				if (faction.JailedCounter >= 2 && faction.Jailed <= 0) {
					faction.PopularPassion = 0;
					faction.JailedCounter = 0;
					faction.ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
					region.AddEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
				} else if (faction.Reputation >= GameConst.REPUTATION_MAX_TWICE) {
					faction.StartWar();
					region.AddEvent(RegionEvent.Types.WarStarted, faction.Id);
					region.AddEvent(RegionEvent.Types.War, faction.Id);
				} else if (faction.Reputation <= 3) {
					faction.PopularPassion = 0;
					faction.Warnings++;
					faction.ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Plot);
					region.AddEvent(RegionEvent.Types.PlotWarning, faction.Id);
				} else if (faction.PopularPassion == 10) {
					for (int j = 0; j < region.Factions.Length; j++) {
						if (region.Factions[j] == faction) {
							continue;
						}

						region.Factions[j].PopularPassion -= 5;
					}
					region.AddEvent(RegionEvent.Types.PopularPassion, faction.Id);
				} else if (faction.PopularPassion == 11) {
					faction.PopularPassion = 0;
					region.RemoveEvent(RegionEvent.Types.PopularPassion, faction.Id);
					Help.ApplyReputationPattern(region, new[] { -1, -1, -1, -1, -1, -1 }, false);
					UpdateFactionsEvents(region);
					return;
				}
			} else {
				// WarStarted is shown only for the turn a war begins. At exactly 10 reputation the
				// war is won and all factions gain 1. At 0 it is lost: home ends the game after
				// the dialog, and any other region is lost.
				switch (faction.ActiveTrouble.Type) {
					case FactionTrouble.Types.War: {
						region.RemoveEvent(RegionEvent.Types.WarStarted, faction.Id);
						if (faction.Reputation == 10) {
							faction.ActiveTrouble = null;
							faction.ReputationChanges = 0;
							region.RemoveEvent(RegionEvent.Types.War, faction.Id);
							region.AddEvent(RegionEvent.Types.WarVictory, faction.Id);
							Help.ApplyReputationPattern(region, new[] { 1, 1, 1, 1, 1, 1 }, false);
							UpdateFactionsEvents(region);
							return;
						} else if (faction.Reputation == 0) {
							if (region.Id == Regions.Instance.Home.Id) {
								UnityFacebook.Instance.UpdateLeaderboard();
								Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarDefeat(faction, region, res => {
									Player.RealPlayer.RevoltsSucceded++;
									Help.EndGame();
								}));
								return;
							} else {
								region.Lost(); // Region captured by enemy
								Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarDefeat(faction, region, res => {
									Player.RealPlayer.RevoltsSucceded++;
								}));
							}
						}
					} break;

					// An attempt that lasts 5 turns fails and awards Castro. If reputation falls
					// to 3 or less first, home gets an Assassination event, which
					// CheckTurnConditions turns into the fatal dialog. Bought security is used up
					// and counted. Elsewhere a serving mayor is removed, or else a random building
					// drops to level 0.
					case FactionTrouble.Types.Attempt: {
						if (faction.ActiveTrouble.StartedTurn + 5 <= GameSession.Current.Turns) {
							region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
							faction.ActiveTrouble = null;
							AchievementProgress.IncreaseBy(
								Player.RealPlayer.Achievements.FindAchievement("Castro"), 1);
						} else if (faction.Reputation <= 3) {
							if (region.Id == Regions.Instance.Home.Id) {
								if (GameSession.Current.SecurityBought) {
									GameSession.Current.SecurityBought = false;
									Player.RealPlayer.SecurityKilled++;
									region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
									region.AddEvent(RegionEvent.Types.Assassination, faction.Id);
									AchievementProgress.IncreaseBy(
										Player.RealPlayer.Achievements.FindAchievement("StoneWall"), 1);
								} else {
									region.AddEvent(RegionEvent.Types.Assassination, faction.Id);
								}
							} else {
								if (region.MayorLeft > 0) {
									region.MayorLeft = 0;
									region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
									region.AddEvent(RegionEvent.Types.Assassination, faction.Id);
								} else {
									Building[] buildings = region.Builded;
									if (buildings.Length > 0) {
										buildings[Help.Random.Next(buildings.Length)].Level = 0;
									}
									region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
									region.AddEvent(RegionEvent.Types.Sabotage, faction.Id);
								}
							}
							faction.ActiveTrouble = null;
						}
					} break;

					// A plot ends if reputation rises above 3; otherwise it becomes a war 3 turns
					// after it started.
					case FactionTrouble.Types.Plot: {
						if (faction.Reputation > 3) {
							faction.ActiveTrouble = null;
							region.RemoveEvent(RegionEvent.Types.PlotWarning, faction.Id);
						} else if (GameSession.Current.Turns >= faction.ActiveTrouble.StartedTurn + 3) {
							faction.StartWar();
							region.RemoveEvent(RegionEvent.Types.PlotWarning, faction.Id);
							region.AddEvent(RegionEvent.Types.WarStarted, faction.Id);
							region.AddEvent(RegionEvent.Types.War, faction.Id);
						}
					} break;
				}
			}

			// The overflow warning shows only while reputation is strictly between the warning
			// zone and the cap.
			if (faction.Reputation < GameConst.REPUTATION_MAX_TWICE && faction.Reputation > GameConst.OVERFLOW_WARNING_ZONE) {
				region.AddEvent(RegionEvent.Types.OverflowWarning, faction.Id);
			} else {
				region.RemoveEvent(RegionEvent.Types.OverflowWarning, faction.Id);
			}
		}
	}

	/// <summary>
	/// Checks in order: invaded-region reward, world conquest, loss of the capital, assassination
	/// at home, money at or below zero. Only the first pending one shows a dialog. Its callback
	/// clears the flag and calls this again for the next. The game-over paths leave the flag set,
	/// so nothing else is shown.
	/// </summary>
	private void CheckTurnConditions() {
		if (_turnConditionsInCheck) {
			return;
		}

		if (GameSession.Current.MapRegionInvaded >= 0) {
			_turnConditionsInCheck = true;
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(RewardDialog.CreateRegionInvadedReward(300000, result => {
				GameSession.Current.MapRegionInvaded = -1;
				GameSession.Current.Money += 300000;
				_turnConditionsInCheck = false;
				CheckTurnConditions();
			}));
			return;
		}

		if (!GameSession.Current.WorldInvaded && Regions.Instance.CheckWorldInvaded()) {
			_turnConditionsInCheck = true;
			// Two dialogs are queued; the 350 star coins are granted once, because WorldInvaded is
			// then set.
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(WorldDominationDialog.Show());
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(RewardDialog.CreateWorldInvadedReward(350, result => {
				GameSession.Current.WorldInvaded = true;
				Player.RealPlayer.StarCoins += 350;
				_turnConditionsInCheck = false;
				CheckTurnConditions();
			}));
			return;
		}

		if(GameSession.Current.MapRegionLost >= 0) {
			GameSession.Current.MapRegionLost = -1;
		}

		if (Regions.Instance.Home.State != Region.States.Owned) {
			_turnConditionsInCheck = true;
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Revolution(RevolutionReason.LostCapital, end => {
				Help.EndGame();
			}));
			return;
		}

		for (int i = 0; i < Regions.Instance.Home.Events.Count; i++) {
			RegionEvent regionEvent = Regions.Instance.Home.Events[i];
			if (regionEvent.Type != RegionEvent.Types.Assassination) {
				continue;
			}

			_turnConditionsInCheck = true;
			// The event's Faction value is used directly as an index into the home region's
			// factions.
			Faction faction = Regions.Instance.Home.Factions[regionEvent.Faction];
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.AssasinationFatal(faction, res => {
				if (res == DialogResult.Yes) {
					Regions.Instance.Home.RemoveEvent(RegionEvent.Types.Assassination, faction.Id);
					Regions.Instance.Home.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
					WorldMap.UpdateGameplayData();
					Player.RealPlayer.SecurityHired++;
					_turnConditionsInCheck = false;
					CheckTurnConditions();
				} else {
					Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Revolution(RevolutionReason.WasKilled, end => {
						Help.EndGame();
					}));
				}
			}));
			return;
		}

		if (GameSession.Current.Money <= 0) {
			_turnConditionsInCheck = true;
			// Integer division yields a loan that always lifts Money above zero. Money 0 gives 1
			// (1,000,000). Money -2,500,000 gives 3, leaving 500,000.
			int multiplier = GameSession.Current.Money / (-1000000) + 1;
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.NoMoney(multiplier, res => {
				if (res == DialogResult.Yes) {
					GameSession.Current.Money += 1000000 * multiplier;
					_turnConditionsInCheck = false;
					CheckTurnConditions();
				} else {
					Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Revolution(RevolutionReason.NoMoney, end => {
						Help.EndGame();
					}));
				}
			}));
			return;
		}
	}

	#region Vungle

	/// <summary>
	/// Needs two turns since the last reward and available video ads. The initial -2 allows it from
	/// turn 0; a reward on turn 7 allows the next on turn 9.
	/// </summary>
	public bool IsAbleToShowVungle {
		get { return _lastVungleTurn <= GameSession.Current.Turns - 2 && AdHelper.HasVideoAds; }
	}

	private int _lastVungleTurn = -2;

	public VungleButton VungleButton {
		get { return _optionalButton as VungleButton; }
	}

	public bool ShowVungleButtonIfAble() {
		if (!IsAbleToShowVungle || _optionalButton != null) {
			return false;
		}

		_optionalButton = new GameObject("Vungle").AddComponent<VungleButton>();
		_optionalButton.transform.parent = TopPanel.transform;
		// Placed relative to the money counter, which also receives the 100000 bonus animation.
		_optionalButton.transform.localPosition = _money.transform.localPosition + new Vector3(75, -71, -0.1f);
		_optionalButton.Load();
		_optionalButton.OnPressed += (sender, e) => {
			AdHelper.ShowVideoAds(res => {
				if (res) {
					_lastVungleTurn = GameSession.Current.Turns;
					Help.ShowMoneyBonus(100000, _money.transform, _optionalButton.transform.position - new Vector3(0, 55, 0));
					GameSession.Current.Money += 100000;

					HideVungleButton();
				}
			});
		};
		_optionalButton.FadeIn(1f, 1.2f);
		return true;
	}

	/// <summary>
	/// The field is not cleared, but a destroyed Unity object compares equal to null. So a new
	/// button is only refused while the 1.2 s fade-out lasts.
	/// </summary>
	public void HideVungleButton() {
		if (_optionalButton != null) {
			_optionalButton.FadeOut(0f, 1.2f, () => {
				Destroy(_optionalButton.gameObject);
			});
		}
	}

	#endregion

	/// <summary>
	/// The hide target is 138 units above the shown position (+75 against -63), reached with an
	/// ease-back motion.
	/// </summary>
	public void HideTopPanel() {
		if (_topPanelHided) {
			return;
		}

		(new ActionTk2dBaseSpriteTarget(TopPanel)).RunAction(new ActionEaseBackIn(new ActionPositionTo(-Help.TargetScreenCenter.x, Help.ScreenCenter.y - 62f + 75f, -10f, .4f)));
		_topPanelHided = true;
	}

	public void ShowTopPanel() {
		if (!_topPanelHided) {
			return;
		}

		(new ActionTk2dBaseSpriteTarget(TopPanel)).RunAction(new ActionEaseBounceOut(new ActionPositionTo(-Help.TargetScreenCenter.x, Help.ScreenCenter.y - 62f - 63, -10f, .7f)));
		_topPanelHided = false;
	}

	/// <summary>
	/// The menu button is disabled at once so it cannot be pressed during its 0.5 s fade, and it is
	/// deactivated when the fade ends.
	/// </summary>
	public void HideBottomPanel() {
		AvatarButton.Hide();
		CentralButton.Hide();
		Consul.Hide();
		global::QuestControl.Instance.HideButton(true);
		_menuButton.State = KButton.States.Disabled;
		_menuButton.RunAction(new ActionSequence(
			new ActionOpacityTo(0f, .5f),
			new ActionCallFunc(t => {
				_menuButton.gameObject.SetActive(false);
			})
		));
	}

	public void ShowBottomPanel() {
		AvatarButton.Show();
		CentralButton.Show();
		Consul.Show();
		Help.QuestControlButtonVisible(true);
		_menuButton.gameObject.SetActive(true);
		_menuButton.State = KButton.States.Normal;
		_menuButton.RunAction(new ActionOpacityTo(1f, .3f));
	}

	/// <summary>
	/// Stopping running actions first keeps an unfinished ShowBack fade from fighting this one. The
	/// back is deactivated after its 1 s fade.
	/// </summary>
	public void HideBack() {
		_back.StopAllActions();
		_fade.StopAllActions();
		_fade.RunAction(new ActionEaseExponentialIn(new ActionOpacityTo(0f, .7f)));
		_back.RunAction(new ActionSequence(
			new ActionEaseExponentialIn(new ActionOpacityTo(0f, 1f)),
			new ActionCallFunc(fu=> {
				_back.gameObject.SetActive(false);
			})
		));
	}

	/// <summary>
	/// The back is activated before fading in, and callback runs when the 1.5 s fade of the overlay
	/// ends.
	/// </summary>
	public void ShowBack(Action callback = null) {
		_back.StopAllActions();
		_fade.StopAllActions();
		_back.gameObject.SetActive(true);
		_back.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(1f, 1f)));
		_fade.RunAction(new ActionSequence(
			new ActionEaseExponentialOut(new ActionOpacityTo(1f, 1.5f)),
			new ActionCallFunc(arg => { if (callback != null) { callback(); } })
		));
	}

	/// <summary>
	/// Fades the counters and panel to transparent white and removes the optional ad button.
	/// ShowGui restores them but does not bring that button back.
	/// </summary>
	public void HideGui() {
		(new ActionTk2dBaseSpriteTarget(TopPanel)).RunAction(new ActionColorTo(Palette.WhiteTransparent, .5f));
		_money.RunAction(new ActionColorTo(Palette.WhiteTransparent, .5f));
		_turns.RunAction(new ActionColorTo(Palette.WhiteTransparent, .5f));
		_coins.RunAction(new ActionColorTo(Palette.WhiteTransparent, .5f));
		_menuButton.RunAction(new ActionSequence(
			new ActionOpacityTo(0f, .5f),
			new ActionCallFunc(t => {
					_menuButton.gameObject.SetActive(false);
			})
		));
		_menuButton.State = KButton.States.Disabled;
		AvatarButton.Hide();
		CentralButton.Hide();
		Consul.Hide();
		global::QuestControl.Instance.HideButton(true);
		HideVungleButton();
	}

	public void ShowGui() {
		(new ActionTk2dBaseSpriteTarget(TopPanel)).RunAction(new ActionColorTo(Color.white, .5f));
		_money.RunAction(new ActionColorTo(Color.white, .5f));
		_turns.RunAction(new ActionColorTo(Color.white, .5f));
		_coins.RunAction(new ActionColorTo(Color.white, .5f));
		_menuButton.gameObject.SetActive(true);
		_menuButton.RunAction(new ActionColorTo(Palette.Gray, .5f));
		_menuButton.State = KButton.States.Normal;
		AvatarButton.Show();
		CentralButton.Show();
		Consul.Show();
		Help.QuestControlButtonVisible(true);
	}

	/// <summary>
	/// Shows the menu button instantly: pending fades are stopped and alpha is forced to 1.
	/// </summary>
	public void ShowMenuButton() {
		_menuButton.StopAllActions();
		_menuButton.State = KButton.States.Normal;
		_menuButton.gameObject.SetActive(true);
		Color color = _menuButton.Color;
		color.a = 1f;
		_menuButton.Color = color;
	}


	/// <summary>
	/// Effect objects are created lazily. The flags below keep a running effect from being started
	/// twice.
	/// </summary>
	private Rain _rain;
	private Clouds _clouds;
	private FallingBombsEffect _bombShadows;

	private ShurikenMesh _rainFog;
	private ShurikenMesh _plagueFog;

	private bool _isRaining;
	private bool _isPlague;
	private bool _isBombing;

	public void StartCataclysmEffect() {
		if (_isRaining) {
			return;
		}

		_isRaining = true;

		// The rain object is reused between cataclysms; stopping only halts it. A new mist is
		// generated on each start.
		if (_rain == null) {
			_rain = Instantiate(Resources.Load<GameObject>("Particles/Rain")).GetComponent<Rain>();
			_rain.transform.parent = transform;
			_rain.transform.Translate(0f, 0f, -9f);
		}
		_rain.StartEffect();
		_rainFog = Help.GenerateMist(Palette.Fog);
	}

	public void StopCataclysmEffect() {
		_isRaining = false;
		if (_rain != null) {
			_rain.StopEffect();
		}

		if (_rainFog != null) {
			Help.Dispel(_rainFog);
		}
	}

	public void StartPlagueEffect() {
		if (_isPlague) {
			return;
		}
		_isPlague = true;

		if (_clouds == null) {
			_clouds = Instantiate(Resources.Load<GameObject>("Particles/Clouds")).GetComponent<Clouds>();
			_clouds.transform.parent = transform;
			_clouds.transform.Translate(0f, 0f, -9f);
		}
		_clouds.StartEffect();
		_plagueFog = Help.GenerateMist(Palette.PlagueFog);
	}

	public void StopPlagueEffect() {
		_isPlague = false;
		if (_plagueFog != null) {
			Help.Dispel(_plagueFog);
		}

		// Unlike rain, the clouds are destroyed on stop and rebuilt on the next plague.
		if (_clouds != null) {
			_clouds.Destroy();
			_clouds = null;
		}
	}

	public void StartWarEffect() {
		if (_isBombing) {
			return;
		}
		_isBombing = true;

		if (_bombShadows == null) {
			_bombShadows = new GameObject("FallingBombsEffect").AddComponent<FallingBombsEffect>();
			_bombShadows.transform.parent = transform;
			// Subtracting the parent's local position places emission across the screen width,
			// starting one bomb height above the top edge.
			_bombShadows.transform.localPosition = new Vector3(_bombShadows.EmissionWidth * 0.5f - _bombShadows.transform.parent.localPosition.x, Help.TargetScreenMax.y + _bombShadows.BombSize.y - _bombShadows.transform.parent.localPosition.y, -9f);
		}
		_bombShadows.EmissionEnabled = true;
	}

	public void StopWarEffect() {
		_isBombing = false;
		if (_bombShadows != null) {
			_bombShadows.EmissionEnabled = false;
		}
	}

	public void StopAllEffects() {
		StopCataclysmEffect();
		StopPlagueEffect();
		StopWarEffect();
	}

	#endregion

	/// <summary>
	/// Runs on this object's coroutine, so the callback is dropped if the object is deactivated or
	/// destroyed before the delay ends.
	/// </summary>
	public void DelayedInvoke(Action callback, float delay) {
		StartCoroutine(DelayedInvokeCoroutine(callback, delay));
	}

	private IEnumerator DelayedInvokeCoroutine(Action callback, float delay) {
		yield return new WaitForSeconds(delay);
		if (callback != null) {
			callback();
		}
	}

	#region Music

	public BGM Bgm;
	/// <summary>
	/// Any War event in any region wins at once. Otherwise a Cataclysm or Plague event selects
	/// Event music, and the default is Std.
	/// </summary>
	public void UpdateMusic() {
		bool hasEvent = false;
		for (int i = 0; i < Regions.Instance.All.Length; i++) {
			Region region = Regions.Instance.All[i];
			for (int j = 0; j < region.Events.Count; j++) {
				if (region.Events[j].Type == RegionEvent.Types.War) {
					SetMusic(BGM.War);
					return;
				} else if (region.Events[j].Type == RegionEvent.Types.Cataclysm || region.Events[j].Type == RegionEvent.Types.Plague) {
					hasEvent = true;
				}
			}
		}

		if (hasEvent) {
			SetMusic(BGM.Event);
		} else {
			SetMusic(BGM.Std);
		}
	}

	/// <summary>
	/// Same category is a no-op. None and Std pick one of two tracks at random, for example 0.7
	/// picks ambient_music.
	/// </summary>
	public void SetMusic(BGM value) {
		if (Bgm == value) {
			return;
		}

		string path = string.Empty;
		switch (value) {
			case BGM.None:
			case BGM.Std: {
				path = Help.Random.NextDouble() > 0.5 ? "Audio/BGM/ambient_music" : "Audio/BGM/map_theme";
			} break;

			case BGM.Battle: {
				path = Audio.CombatBgm;
			} break;

			case BGM.Event: {
				path = "Audio/BGM/plague_theme";
			} break;

			case BGM.War: {
				path = "Audio/BGM/war_theme";
			} break;
		}

		Bgm = value;
		SoundManager.Instance.PlayMusic(path);
	}

	#endregion

	#region Back

	/// <summary>
	/// Only a Yes answer leaves: the tutorial hand is removed and the current screen's state saved
	/// before switching to the main menu.
	/// </summary>
	public void GoBack() {
		Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.ExitGame(result => {
			if (result != DialogResult.Yes) {
				return;
			}
			TutorialHand.DestroyHand();

			if (RootControl != null) {
				RootControl.SaveState(GameSession.Current);
			}
			SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0));
		}));
	}

	/// <summary>
	/// Back is ignored while any dialog is open or the current screen is locked; otherwise it asks
	/// to exit like the menu button.
	/// </summary>
	public Action OnBackButtonPressed {
		get {
			return () => {
				if (Alpha.SceneController.Instance.DialogsPool.Count > 0 ||
					(RootControl != null && ((RootControl as KGUI).IsLocked))) {
					return;
				}

				GoBack();
			};
		}
	}

	#endregion
}
