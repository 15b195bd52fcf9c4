/*
 * Runs a card-army screen in one of three phases: managing and upgrading cards, picking a hand
 * before an attack, and a turn-based card battle against a computer-controlled army. The loaders
 * (LoadManage, LoadBattle, LoadTutorialBattle, LoadState) build the needed views and then call
 * Load, which registers the page and animates in whatever exists. During picking, drag handlers
 * move clones from the picker into the player hand and charge faction reputation. StartBattle then
 * swaps to the battle layout. In battle the battleState setter hands control between touch
 * handlers and Update, which runs AITurnCoroutine; _busy serializes actions, and IsBattleEnded is
 * polled to trigger Win or Loose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using UnityEngine;
using CCG;

/// <summary>
/// Serves as the back-button target through OnBackButtonPressed and as a persistable game state
/// through SaveState and LoadState.
/// </summary>
public class ArmyHall : KGUI, IBackCatcher, IGameState
{
	public enum State
	{
		Manage,
		Prepare,
		Battle
	}
	
	/// <summary>
	/// Whose move it is in battle; assigning it through the battleState property also switches
	/// input, hero highlight and the power bar.
	/// </summary>
	private enum BattleState
	{
		PlayerTurn,
		EnemyTurn
	}
	
	/// <summary>
	/// A dragged card is moved by -15 on z while held, and a card landing in a slot is moved back
	/// by the same amount once its animation ends.
	/// </summary>
	private const int DRAG_Z_OFFSET = 15;
	private const float CARD_DRAG_SCALE = 1.2f;
	/// <summary>
	/// Position of the battle hint popup, relative to this page's transform.
	/// </summary>
	private static readonly Vector3 HINT_OFFSET = new Vector3(0f, -505f, -30f);
	/// <summary>
	/// The attack button is placed 100 units right of the central button; when both are shown, the
	/// central button is shifted 100 units left so they sit side by side.
	/// </summary>
	private const float CENTRAL_BUTTON_OFFSET = 100f;
	/// <summary>
	/// When the hand switches to battle mode it is lowered by 170 units, below the party row.
	/// </summary>
	private const float BATTLE_HAND_OFFSET = -170f;
	
	/// <summary>
	/// Both armies start with 3 power; EndTurn raises the incoming side's MaxPower by one and
	/// refills Power to it.
	/// </summary>
	private Army _player = new Army { IsPlayer = true, MaxPower = 3, Power = 3 };
	private Army _enemy = new Army { IsPlayer = false, MaxPower = 3, Power = 3 };
	/// <summary>
	/// _region is the region being fought for; _enemyRegion supplies enemy strength and card levels
	/// and defaults to _region.
	/// </summary>
	private Region _region; 
	private Region _enemyRegion;
	private CardPicker _cards;
	private ArmyRest _rest;
	private KSpriteButton _startBattle;
	private MapAsBackground _battleBack;
	private BattleSplashController _splash;
	private CardsSplashController _cardsSplash;
	private TurnButton _turnButton;
	private PowerBar _powerBar;
	private KSprite _endBattleArt;
	private KText _resultTitle;
	private KText _resultDescription;
	private ExitBattleControl _exitControl;
	/// <summary>
	/// View currently being dragged or played; null when no drag is in progress, and every drop
	/// path sets it back to null.
	/// </summary>
	private CardView _activeCard;
	
	private bool _isManage;
	private bool _forcedInvasion;
	private bool _isRaining;
	/// <summary>
	/// True while an attack, card play or AI step is being resolved; Update starts no AI run and
	/// taps are ignored while it is set, and the battleState setter clears it.
	/// </summary>
	private bool _busy;
	private bool _isBattle;
	/// <summary>
	/// Seconds left before an idle move hint; reset to 10 whenever IsIdle changes, and to 5 or 10
	/// by ShowMoveVariant.
	/// </summary>
	private float _idleTimer;
	private BattleState _battleState;

	private bool _idle;
	/// <summary>
	/// Number of cards added to the hand during picking; the CardsTook property keeps the attack
	/// button in step with it.
	/// </summary>
	private int _cardsTook;

	/// <summary>
	/// Seconds AITurnCoroutine waits before its first move; Update zeroes it after each start, so
	/// only the first run of an enemy turn waits.
	/// </summary>
	private float _enemyTurnDelay;
	private bool _autoBattle;
	/// <summary>
	/// Running AI coroutine, or null; Update starts no new run while it is set, and Win and Loose
	/// stop it.
	/// </summary>
	private Coroutine _activeAI;
	private BattleHint _popupHint;
	private CardPointer _aim;
	/// <summary>
	/// Set when the exit button is pressed while the AI is acting; the next read of IsBattleEnded
	/// turns it into a loss, so the running AI loop stops at its own check.
	/// </summary>
	private bool _forceEnded;
	private bool _battleEnded;
	/// <summary>
	/// Outcome kept only so SaveState can replay Win or Loose after a restore.
	/// </summary>
	private bool _battleResult;
	
	/// <summary>
	/// Every assignment clears _busy and recomputes idleness, so setting it also releases whatever
	/// action was in progress.
	/// </summary>
	private BattleState battleState
	{
		get { return _battleState; }
		set
		{
			_battleState = value;
			_busy = false;
			
			// Only the player's turn marks the page idle; the getter adds the remaining
			// conditions.
			IsIdle = _battleState == BattleState.PlayerTurn;
			
			// Before LoadHeroes creates the turn button, only the state and flags change and no
			// view is touched.
			if (_turnButton != null)
			{
				if (_battleState == BattleState.PlayerTurn)
				{
					// Reading IsBattleEnded is not passive: when the battle is over it calls Win
					// or Loose itself, and the turn controls are then left as they were.
					if (IsBattleEnded)
					{
						return;
					}
					_turnButton.Switch(true);
					_powerBar.IsPlayer(true, _player.Power);
					_player.Hero.Active = true;
					_enemy.Hero.Active = false;
					_player.Hand.SetAbleToPlay(true);
				}
				else
				{
					if (IsBattleEnded)
					{
						return;
					}
					// Gives the player one second to see the turn pass before the AI moves; Update
					// reads and then zeroes it.
					_enemyTurnDelay = 1f;
					_player.Party.Disable();
					_turnButton.Switch(false);
					_powerBar.IsPlayer(false, _enemy.Power);
					_player.Hero.Active = false;
					_enemy.Hero.Active = true;
					_player.Hand.SetAbleToPlay(false);
				}
			}
		}
	}
	
	public bool IsIdle
	{
		get
		{
			// All five conditions must hold, so the idle hint never runs during the AI's turn,
			// auto battle, after the end or outside battle.
			return _idle && _isBattle && !_battleEnded && !_autoBattle && battleState == BattleState.PlayerTurn;
		}
		private set
		{
			// The timer is reset only on a change, so repeated IsIdle = true calls from drop
			// handlers do not postpone a running countdown.
			if (_idle != value)
			{
				_idle = value;
			    _idleTimer = 10f;
			}
		}
	}
	
	/// <summary>
	/// Besides storing the count, the setter enables or disables the attack button once
	/// LoadAttackButton has created it.
	/// </summary>
	public int CardsTook
	{
		get { return _cardsTook; }
		set
		{
			_cardsTook = value;
			if (_startBattle == null)
			{
				return;
			}
			
			// Zero cards disables the attack button; any other count enables it, and it is written
			// only when it is not already Normal.
			if (_cardsTook == 0)
			{
				_startBattle.State = KButton.States.Disabled;
			}
			else if (_startBattle.State != KButton.States.Normal)
			{
				_startBattle.State = KButton.States.Normal;
			}
		}
	}
	
	/// <summary>
	/// Shared last step of every loader: it assumes the views are already built, because AnimateIn
	/// only animates the ones that exist. The zone-change listener added here is removed in
	/// OnDestroy.
	/// </summary>
	public override void Load()
	{
		GameSession.Current.State = GameSession.States.Army;
		BackButtonHelper.Instance.Add(this);
		Gameplay.Instance.RootControl = this;
		base.Load();
		Gameplay.Instance.Consul.Hide();
		Gameplay.Instance.AvatarButton.Hide();
		Events.Instance.AddListener<CardZoneChangedEvent>(OnCardZoneChanged);
		AnimateIn();
	}
	
	/// <summary>
	/// Manage mode has only the picker and the rest panel; tapping a card opens the upgrade or
	/// unlock dialog and no drag handlers are installed.
	/// </summary>
	public void LoadManage()
	{
		_isManage = true;
		LoadCardsPicker();
		LoadArmyRest();
		_cards.SetCardsTap(OnCardUpgradeTap, false);
		Load();
	}

	/// <summary>
	/// Builds a fixed tutorial battle on the home region and skips picking: three set cards per
	/// side, 30 HP heroes and the player moving first. No exit control is loaded, so
	/// OnBackButtonPressed returns null throughout.
	/// </summary>
	public void LoadTutorialBattle()
	{
		_region = _enemyRegion = Regions.Instance.Home;
		_forcedInvasion = true;
		_isBattle = true;

		Gameplay.Instance.CentralButton.Hide();
		LoadBattleGUI();
		LoadHeroes();
		// false skips random enemy cards, because the fixed enemy cards are added below.
		LoadEnemyHand(false);
		LoadEnemyParty();
		LoadPlayerHand();
	    LoadPlayerParty();
		_player.HandView.SetMode(true);
		_player.HandView.transform.Translate(0f, BATTLE_HAND_OFFSET, 0f);
		
		var playerCardTypes = new[] { Card.Type.Airplane, Card.Type.Machinegunman, Card.Type.Dog };
		var enemyCardTypes = new[] { Card.Type.Fox, Card.Type.Hater, Card.Type.Nurse };
		
		for (var i = 0; i < playerCardTypes.Length; i++)
		{
			// Card types index CardsLibrary.Cards by their integer value.
			var card = new Card(CardsLibrary.Cards[(int) playerCardTypes[i]])
			{
				Army = _player,
				OnPlay = Card.OnCardPlay
			};

			_player.Hand.Add(card);
			var cachedView = card.ForceView(true);
			// The player's cards get the battle handlers at once, so they can be dropped straight
			// onto party slots.
			cachedView.OnTap = OnCardViewTap;
			cachedView.OnDrag = OnCardDrag;
			cachedView.OnDrop = OnCardPlayDrop;
		}
		
		for (var i = 0; i < enemyCardTypes.Length; i++)
		{
			var card = new Card(CardsLibrary.Cards[(int) enemyCardTypes[i]])
			{
				Level = 1,
				Army = _enemy,
				OnPlay = Card.OnCardPlay
			};

			_enemy.Hand.Add(card);
			var cachedView = card.ForceView(true);
			// Enemy hand cards stay hidden; DoAIPlayCard reveals each one when it is played.
			cachedView.Hide();
		}
		
		_enemy.PartyView.SetCardsTapHandler(OnCardViewTap);
		
		_player.Hand.SetAbleToPlay(true);
		_enemy.Hand.SetAbleToPlay(false);

		_player.Hero.HP = 30;
		_enemy.Hero.HP = 30;

		// Set after LoadHeroes has created the turn button, so the setter turns on player controls
		// and sets the power bar.
		battleState = BattleState.PlayerTurn;
		Load();
		Gameplay.Instance.ShowMenuButton();
	}

	/// <summary>
	/// Enters the picking phase before an attack on target. A forced invasion hides the central
	/// button and moves the attack button into its place. With no army rest left, picking starts at
	/// once. Otherwise the ArmyRest panel comes first and the picking views are built only when it
	/// closes.
	/// </summary>
	public void LoadBattle(Region target, bool forcedInvasion = false, Region enemyRegion = null)
	{
		_isManage = false;
		_forcedInvasion = forcedInvasion;
		_region = target;
		_enemyRegion = enemyRegion == null ? target : enemyRegion;
		LoadCardsPicker();
		if (_forcedInvasion)
		{
			// The attack button starts 100 units right of the central button, so moving it back by
			// 100 puts it exactly where the hidden central button was.
			LoadDeckModeStuff();
			Gameplay.Instance.CentralButton.Hide();
			_startBattle.transform.Translate(-CENTRAL_BUTTON_OFFSET, 0f, 0f);
		}
		else if (GameSession.Current.ArmyRest <= 0)
		{
			LoadDeckModeStuff();
			Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map,
				() => Gameplay.Instance.CentralButton.transform.Translate(-CENTRAL_BUTTON_OFFSET, 0f, 0f));
		}
		else
		{
			LoadArmyRest();
			// Builds the picking UI only after the rest panel closes, then flips in the attack
			// button and slides the central button left beside it.
			_rest.OnClose = () =>
			{
				LoadDeckModeStuff();
				if (_player.HandView != null)
				{
					_player.HandView.AnimateIn();
				}
				Animations.VerticalFlipIn(_startBattle, 0.4f);
				Animations.VerticalFlip(Gameplay.Instance.CentralButton,
					0f,
					() => Gameplay.Instance.CentralButton.transform.Translate(-CENTRAL_BUTTON_OFFSET, 0f, 0f));
			};
			Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map);
		}

		_cards.SetCardsTap(OnCardUpgradeTap, false);
		Load();
	}

	/// <summary>
	/// Needs _cards to exist, so LoadCardsPicker must run first. Creates an empty hand in picking
	/// mode, a disabled attack button, and the picker's drag, drop and failed-drag handlers.
	/// </summary>
	private void LoadDeckModeStuff()
	{
		LoadPlayerHand();
		if (_player.HandView != null)
		{
			_player.HandView.SetMode(false);
		}
		LoadAttackButton();
		// The false argument passed to these setters is the same one used when OnCardsUpdated
		// reinstalls them.
		_cards.SetCardsDrag(OnCardPickDrag, false);
		_cards.SetCardsDrop(OnCardPickDrop, false);
		_cards.SetCardsDragFailed(OnCardDragFailed, false);
	}

	/// <summary>
	/// Hides the gameplay panels and adds a map background snapped to _region, placed so the screen
	/// center lines up. onlyBack is used when a finished battle is restored, where only the
	/// backdrop behind the result screen is needed.
	/// </summary>
	public void LoadBattleGUI(bool onlyBack = false)
	{
		Gameplay.Instance.HideTopPanel();
		Gameplay.Instance.HideBottomPanel();
		Gameplay.Instance.HideBack();
		_battleBack = new GameObject("Back").AddComponent<MapAsBackground>();
		_battleBack.transform.parent = Gameplay.Instance.transform;
		_battleBack.transform.localPosition = Vector3.zero;
		_battleBack.Map.transform.Translate(-Help.ScreenCenter);
		_battleBack.Map.SnapToRegion(_battleBack.Map.Regions[_region.Id], -1f, false);
		_battleBack.MoveAround = false;
		if (onlyBack)
		{
			return;
		}
		_powerBar = new GameObject("PowerBar").AddComponent<PowerBar>();
		_powerBar.transform.parent = transform;
		_powerBar.transform.position = new Vector3(Help.ScreenCenter.x, Help.TargetScreenSize.y - 35f, -25f);
		// The power bar starts from the player's current power, 3 at the start of a battle.
		_powerBar.Value = _player.Power;
		_powerBar.Load();
	}
	
	/// <summary>
	/// Must run before LoadEnemyHand, which uses the enemy hero's HP as its card budget. Builds
	/// both heroes, the player's from home reputation and the enemy's from the enemy region's
	/// power, plus the turn button between them.
	/// </summary>
	public void LoadHeroes()
	{
		_player.Hero = new ArmyHero(true, Regions.Instance.Home.TotalReputation)
		{
			Army = _player
		};
		_player.HeroView = _player.Hero.CreateView();
		_player.HeroView.transform.parent = transform;
		_player.HeroView.transform.localPosition = new Vector3(-160f, 110f, -1f);

		
		_enemy.Hero = new ArmyHero(false, _enemyRegion.TotalPower)
		{
			Army = _enemy
		};
		_enemy.HeroView = _enemy.Hero.CreateView(_enemyRegion);
		_enemy.HeroView.transform.parent = transform;
		_enemy.HeroView.transform.localPosition = new Vector3(160f, 110f, -1f);

		_turnButton = new GameObject("TurnButton").AddComponent<TurnButton>();
		_turnButton.transform.parent = transform;
		_turnButton.transform.localPosition = new Vector3(0f, 110f, -1f);
		_turnButton.Load();
		_turnButton.OnPressed += (sender, e) =>
		{
			// Presses during the enemy turn are ignored, so the player cannot end the AI's turn.
			if (battleState != BattleState.PlayerTurn)
			{
				return;
			}
			EndTurn(_player, _enemy);
		};
	}

	/// <summary>
	/// Resolves a turn change: unfreezes the side that just acted, untaps the incoming side, raises
	/// its MaxPower by one and refills its Power, then runs the acting side's end-of-turn effects.
	/// Example: the player ends turn while the enemy has MaxPower 3, so the enemy starts with 4 of
	/// 4.
	/// </summary>
	private void EndTurn(Army activePlayer, Army enemy)
	{
		activePlayer.Party.Unfreeze();
		enemy.Party.Untap();
		enemy.MaxPower++;
		enemy.Power = enemy.MaxPower;
		activePlayer.Party.ApplyToAllUnits(c => c.OnEndOfTurn(c, enemy, null, null), c => c.OnEndOfTurn != null);
	    // Flipped after the power refill so that the setter's power bar update shows the new
	    // total.
	    battleState = activePlayer.IsPlayer ? BattleState.EnemyTurn : BattleState.PlayerTurn;
	    // Home invasion tutorial: when the turn returns to the player at step 1, points at the
	    // first occupied party slot.
	    if (battleState == BattleState.PlayerTurn 
            && Alpha.Player.RealPlayer.HomeInvasionTutorialStep == 1)
	    {
		    var index = -1;
		    CardView firstInParty = null;
	        for (var i = 0; i < _player.PartyView.Cards.Count; ++i)
	        {
	            if (_player.PartyView.Cards[i] != null)
	            {
		            firstInParty = _player.PartyView.Cards[i];
		            index = i;
		            break;
	            }
	        }
	        if (firstInParty != null)
	        {
	            TutorialControl.Instance.AddStep(
	                30, 
	                index >= _player.PartyView.Cards.Count / 2, 
	                firstInParty.transform.position.Translate(0f, -70f),
                    false,
                    null,
                    () => TutorialHand.DestroyHand());
            }
	    }
	}
	
	/// <summary>
	/// Creates the card picker above the page center; its Reputation and Factions are used by
	/// picking and auto-build.
	/// </summary>
	private void LoadCardsPicker()
	{
		_cards = new GameObject("CardsPicker").AddComponent<CardPicker>();
		_cards.transform.parent = transform;
		_cards.transform.localPosition = new Vector3(0f, 200f, 0f);
		_cards.Load();
	}
	
	/// <summary>
	/// The rest panel is shown in manage mode and, in LoadBattle, before picking when rest is left.
	/// </summary>
	private void LoadArmyRest()
	{
		_rest = new GameObject("Rest").AddComponent<ArmyRest>();
		_rest.transform.parent = transform;
		_rest.transform.localPosition = new Vector3(0f, -135f, 0f);
		_rest.Load();
	}
	
	/// <summary>
	/// Replaces the player hand with a new empty collection and view, so anything already in
	/// _player.Hand is dropped. The hand's auto-build button runs AutoBuildCoroutine.
	/// </summary>
	private void LoadPlayerHand()
	{
		_player.Hand = new CardsCollection(_player, CardsCollection.Type.Hand);
		_player.HandView = new GameObject("PlayerHand").AddComponent<ArmyHandView>();
		_player.HandView.transform.parent = transform;
		_player.HandView.transform.localPosition = new Vector3(0f, -200f, -5f);
		_player.HandView.Load(_player.Hand);
		_player.HandView.OnAutoBuild += () => StartCoroutine(AutoBuildCoroutine());
	}
	
	/// <summary>
	/// Adds at most one random card per home faction, six factions in all, skipping jailed factions
	/// and factions at war. A faction's pool holds unlocked cards of positive cost it can still
	/// afford, each repeated by its level. Touch is blocked during the run, and callback runs at
	/// the end.
	/// </summary>
	private IEnumerator AutoBuildCoroutine(Action callback = null)
	{
		Player.RealPlayer.CheckNewCards();
		SceneController.Instance.TouchEnabled = false;
		IsLocked = true;
		for (var i = 0; i < 6; ++i)
		{
			// Index i is used for both Factions and _cards.Reputation, so the picker's reputation
			// slots follow the home faction order.
			var f = Regions.Instance.Home.Factions[i];
			if (f.Jailed > 0 || (f.ActiveTrouble != null && f.ActiveTrouble.Type == FactionTrouble.Types.War))
			{
				continue;
			}
			var cardsToAdd = f.Cards.Where(c => c.Cost <= _cards.Reputation[i] && c.Cost > 0 && !c.Locked).ToList();
			if (cardsToAdd.Count <= 0)
			{
				continue;
			}
			// Counted before expansion so that the copies appended below are not expanded again.
			// Example: A at level 1 and B at level 3 give [A, B, B, B], so B is chosen with odds 3
			// in 4.
			var cardCount = cardsToAdd.Count;
			for (var j = 0; j < cardCount; ++j)
			{
				var level = cardsToAdd[j].Level;
				while (level > 1)
				{
					cardsToAdd.Add(cardsToAdd[j]);
					--level;
				}
			}
			var card = new Card(cardsToAdd[Help.Random.Next(cardsToAdd.Count)])
			{
				Army = _player,
				OnPlay = Card.OnCardPlay,
			};
			_player.Hand.Add(card);
			var cachedView = card.View as CardView;
			// Hand handlers, so an auto-built card can still be dragged out of the hand and
			// refunded by OnCardHandDrop.
			cachedView.OnDrag = OnCardDrag;
			cachedView.OnDrop = OnCardHandDrop;
			// Reputation is spent and availability recalculated just as for a manual drop, so the
			// picker greys out cards the faction can no longer afford.
			_cards.Reputation[i] -= card.Data.Cost;
			_cards.RecalculateCardsAvailability(i);
			_cards.UpdateReputation(_cards.Factions.SelectedId);
			CardsTook++;
			SoundManager.Instance.PlaySfx("Audio/SFX/window_app", false);
			// A 0.1 s gap per added card paces the sound and the insertion animation.
			yield return new WaitForSeconds(0.1f);
		}
		SceneController.Instance.TouchEnabled = true;
		IsLocked = false;
		if (callback != null)
		{
			callback();
		}
	}
	
	/// <summary>
	/// With generateCards, uses the enemy hero's HP as a budget and keeps drawing random cards with
	/// 0 &lt; cost &lt;= remaining budget. Example: budget 5 and a cost-3 draw leave 2, and the
	/// loop ends when no card fits. The positive-cost filter ensures the budget shrinks on each
	/// pass, so the loop ends.
	/// </summary>
	private void LoadEnemyHand(bool generateCards = true)
	{
		_enemy.Hand = new CardsCollection(_enemy, CardsCollection.Type.Hand);
		if (generateCards)
		{
			var rep = _enemy.Hero.HP;
			CardData[] cardsToAdd;
			while ((cardsToAdd = CardsLibrary.Cards.Where(c => c.Cost <= rep && c.Cost > 0).ToArray()).Length > 0)
			{
				var card = new Card(cardsToAdd[Help.Random.Next(cardsToAdd.Length)])
				{
					Level = Help.Random.Next(_enemyRegion.MinLevel, _enemyRegion.MaxLevel + 1),
					Army = _enemy,
					OnPlay = Card.OnCardPlay
				};
				rep -= card.Data.Cost;
				_enemy.Hand.Add(card);
			}
		}
		_enemy.HandView = new GameObject("EnemyHand").AddComponent<ArmyHandView>();
		_enemy.HandView.transform.parent = transform;
		// Rotated 180 degrees and placed at the top, so the enemy hand faces the player from
		// across the table.
		_enemy.HandView.transform.Rotate(0f, 0f, 180f);
		_enemy.HandView.transform.localPosition = new Vector3(0f, 550f, -10f);
		_enemy.HandView.Load(_enemy.Hand);
		// Generated cards arrive in random order; the view is sorted once after loading.
		_enemy.HandView.Sort();
	}

    /// <summary>
    /// Player party row sits just above the lowered battle hand; the ArmyPartyView slots are used
    /// as drop targets.
    /// </summary>
    private void LoadPlayerParty()
	{
		_player.Party = new CardsCollection(_player, CardsCollection.Type.Party);
		_player.PartyView = new GameObject("PlayerParty").AddComponent<ArmyPartyView>();
		_player.PartyView.transform.parent = transform;
		_player.PartyView.transform.localPosition = new Vector3(0f, -130f, -4f);
		_player.PartyView.Load(_player.Party);
	}
	
	/// <summary>
	/// Enemy party row near the top; its card views are the hit targets checked in OnCardHitDrop.
	/// </summary>
	private void LoadEnemyParty()
	{
		_enemy.Party = new CardsCollection(_enemy, CardsCollection.Type.Party);
		_enemy.PartyView = new GameObject("EnemyParty").AddComponent<ArmyPartyView>();
		_enemy.PartyView.transform.parent = transform;
		_enemy.PartyView.transform.localPosition = new Vector3(0f, 330f, -3f);
		_enemy.PartyView.Load(_enemy.Party);
	}
	
	/// <summary>
	/// The attack button starts disabled until CardsTook becomes positive. At war tutorial step 4
	/// the press advances the step and shows tutorial step 29, which then runs StartBattle.
	/// </summary>
	private void LoadAttackButton()
	{
		_startBattle = new GameObject("Attack").AddComponent<KSpriteButton>();
		_startBattle.transform.parent = transform;
		_startBattle.transform.position = Gameplay.Instance.CentralButton.transform.position + new Vector3(CENTRAL_BUTTON_OFFSET, 0, 0);
		_startBattle.CollectionPath = "Atlases/Gameplay/Gameplay";
		_startBattle.NormalSpritePath = "AttackButton";
		_startBattle.Load();
		_startBattle.State = KButton.States.Disabled;
		_startBattle.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/button_battle");
		_startBattle.OnPressed += (sender, e) =>
		{
			if (Player.RealPlayer.WarTutorialStep == 4)
			{
				++Player.RealPlayer.WarTutorialStep;
				TutorialControl.Instance.AddStep(
					29,
					StartBattle);
			}
			else
			{
				StartBattle();
			}
		};
	}

	/// <summary>
	/// Auto-builds first, so any faction still able to afford a card adds one, then locks input and
	/// runs a chain of callbacks. The picker leaves; the battle backdrop and hand mode appear; a
	/// title and splash play; then heroes, the enemy hand, both parties and the exit control are
	/// built. Input unlocks only once the enemy party has animated in. A forced invasion gives the
	/// enemy the first move.
	/// </summary>
	private void StartBattle()
	{
		StartCoroutine(AutoBuildCoroutine(() =>
		{
			SceneController.Instance.TouchEnabled = false;
			IsLocked = true;
			GameSession.Current.BattlesCount++;
			// Records the final hand size, which includes the auto-built cards.
			GameSession.Current.LastArmySize = _player.Hand.Count;
			_startBattle.State = KButton.States.Disabled;
			_cards.AnimateOut(() =>
			{
				Gameplay.Instance.SetMusic(Gameplay.BGM.Battle);
				LoadBattleGUI();
				// The power bar is collapsed to zero height here; IsPlayer shows it again once a
				// turn begins.
				_powerBar.transform.localScale = new Vector3(1f, 0f, 1f);
				_player.HandView.SetCardsDropHandler(OnCardPlayDrop);
				_player.HandView.SetCardsTapHandler(OnCardViewTap);
				_player.HandView.AnimateOut(0f, () =>
				{
					Destroy(_cards.gameObject);
					_player.HandView.SetMode(true);
					_player.HandView.transform.Translate(0f, BATTLE_HAND_OFFSET, 0f);
					var title = new GameObject("Title").AddComponent<KText>();
					title.transform.parent = transform;
					title.transform.localPosition = new Vector3(0f, 350f, 0f);
					title.FontSize = 36;
					title.FontPath = "Fonts/Rodchenko";
					title.Color = Palette.WhiteTransparent;
					title.Text = string.Format("{0} {1}", LangLibrary.GetText("Battle.For"), _region.NameForBattle);
					title.Load();
					Animations.ApplyColor(title, Color.white);
					_splash = Instantiate(Resources.Load<GameObject>("Prefabs/BattleSplash")).GetComponent<BattleSplashController>();
					_splash.transform.parent = transform;
					_splash.transform.localPosition = new Vector3(0f, -240f, -5f);
					_splash.AnimateIn(() =>
					{
						Animations.ApplyColor(title, Palette.WhiteTransparent, 1.5f);
						_splash.AnimateOut(1f, () =>
						{
							Destroy(title.gameObject);
							LoadHeroes();
							// Generates the random enemy hand, which needs LoadHeroes above to
							// have set the enemy hero's HP.
							LoadEnemyHand();
							LoadEnemyParty();
							LoadPlayerParty();
							_enemy.HandView.AnimateIn();
							_player.PartyView.AnimateIn(0.5f);
							_player.HandView.AnimateIn(0.5f);
							Animations.VerticalFlipIn(_player.HeroView);
							Animations.VerticalFlipIn(_enemy.HeroView, 0.2f);
							Animations.VerticalFlipIn(_turnButton, 0.4f);
							_enemy.PartyView.AnimateIn(0.3f, () =>
							{
								if (_forcedInvasion)
								{
									battleState = BattleState.EnemyTurn;
									_powerBar.IsPlayer(false, _enemy.Power, true);
								}
								else
								{
									battleState = BattleState.PlayerTurn;
								}
								
								SceneController.Instance.TouchEnabled = true;
								IsLocked = false;
								Destroy(_splash.gameObject);
							});
							LoadExitControl();
							// _isBattle is set only now, so Update cannot start the AI while the
							// splash is still playing.
							_isBattle = true;
							// Sets the rest counter that LoadBattle checks before picking starts.
							GameSession.Current.ArmyRest = 6;
						});
					});
					// One battle in ten gets the rain effect; _isRaining is saved so a restore
					// brings it back.
					if (Help.Random.NextDouble() < 0.1)
					{
						_isRaining = true;
						Gameplay.Instance.StartCataclysmEffect();
					}
				});
			});
			Animations.VerticalFlipOut(_startBattle, 0.3f, null, () => Destroy(_startBattle.gameObject));
		}));
	}

	/// <summary>
	/// Exit during auto battle or the enemy turn only sets _forceEnded, so the running AI loop
	/// reaches IsBattleEnded and the loss happens there; otherwise the loss is immediate. The auto
	/// button toggles auto battle and runs time at 1.5x while it is on.
	/// </summary>
	private void LoadExitControl()
	{
		_exitControl = new GameObject("ExitControl").AddComponent<ExitBattleControl>();
		_exitControl.transform.parent = transform;
		_exitControl.transform.localPosition = new Vector3(0f, -Help.ScreenCenter.y, -20f);
		_exitControl.Load();
		_exitControl.ExitButton.OnPressed += (sender, e) =>
		{
			if (_autoBattle || battleState == BattleState.EnemyTurn)
			{
				_forceEnded = true;
			}
			else
			{
		        Loose();
			}
			_exitControl.Close(null);
		};
		_exitControl.AutobattleButton.OnPressed += (sender, e) =>
		{
			if (_autoBattle)
			{
				_autoBattle = false;
				Time.timeScale = 1f;
				_exitControl.Close(() => _exitControl.AutobattleButton.Text = LangLibrary.GetText("Battle.Auto"));
			}
			else
			{
				_autoBattle = true;
				Time.timeScale = 1.5f;
				_exitControl.Close(() => _exitControl.AutobattleButton.Text = LangLibrary.GetText("Battle.Manual"));
			}
		};
		_exitControl.AnimateIn(0f);
	}

	/// <summary>
	/// Two jobs per frame. The idle hint counts down only for players with fewer than two card
	/// battles and outside the home invasion tutorial. The AI starts when battle is running and
	/// free, either on the enemy turn or, in auto battle, on the player's turn with the AI playing
	/// for the player.
	/// </summary>
	private void Update()
	{
		if (IsIdle && _idleTimer > 0f && !Player.RealPlayer.HomeInvasionTutorialEnabled && Player.RealPlayer.CardBattles < 2)
		{
		    _idleTimer -= Time.deltaTime;
		    // Runs once per countdown; ShowMoveVariant sets the timer positive again, so the hint
		    // repeats while the player stays idle.
		    if (_idleTimer < 0f)
		    {
		        ShowMoveVariant();
		    }
		}
		
		if (_activeAI != null || !_isBattle || _busy || _battleEnded || (battleState != BattleState.EnemyTurn && !_autoBattle))
		{
			return;
		}
		
		// Marked busy before the coroutine starts, so no second run begins on the next frame.
		_busy = true;
		
		if (battleState == BattleState.EnemyTurn)
		{
			_activeAI = StartCoroutine(AITurnCoroutine(_enemy, _player, _enemyTurnDelay));
		}
		else
		{
			// Auto battle on the player's turn has no delay and swaps the roles, so the AI plays
			// the player's army.
			_activeAI = StartCoroutine(AITurnCoroutine(_player, _enemy));
		}

		_enemyTurnDelay = 0f;
	}
	
	/// <summary>
	/// Chooses an idle hint. The scan stops at the first available hand card that is inside the
	/// screen by a 40-unit margin; if none is, it keeps the last available card and which edge it
	/// is near. An off-screen card gets a swipe hint on the hand, an on-screen card gets a drag
	/// toward the nearest empty party slot, and otherwise the hint points at the turn button.
	/// </summary>
	private void ShowMoveVariant()
	{
	    Transform cardToBeMoved = null;
        Transform partyCardSlot = null;
        cardToBeMoved = null;
        partyCardSlot = null;
        int dir = 0;
        var cards = _player.HandView.Cards;
	    for (var i = 0; i < cards.Count; ++i)
	    {
	        if (cards[i] != null && cards[i].Available)
	        {
	            cardToBeMoved = cards[i].transform;
	            if (cardToBeMoved.transform.position.x < Help.TargetScreenZero.x + 40f)
	            {
	                // Left-edge cards give dir -1 and right-edge cards give 1, and the scan goes
	                // on looking for a fully visible card.
	                dir = -1;
	            }
	            else if (cardToBeMoved.transform.position.x > Help.TargetScreenMax.x - 40f)
	            {
	                dir = 1;
	            }
	            else
	            {
	                dir = 0;
	                break;
	            }
	        }
	    }
	    if (cardToBeMoved != null)
	    {
	        if (dir != 0)
	        {
	            _idleTimer = 5f;
	            // The swipe runs from dir * 40 to -dir * 40 around the hand, so the hint moves
	            // opposite to the side the card is on.
	            TutorialHand.ShowHand(_player.HandView.transform.position.Translate(dir * 40f), 
                    _player.HandView.transform.position.Translate(dir * -40f),
	                1,
                    false);
	            return;
	        }
	        cards = _player.PartyView.Cards;
	        var bestDistance = float.MaxValue;
	        for (var i = 0; i < cards.Count; ++i)
	        {
	            // Slots and Cards share indexes, so slot i is free when cards[i] is null; the
	            // nearest free slot is picked by horizontal distance only.
	            var distance = Mathf.Abs(cardToBeMoved.transform.position.x - _player.PartyView.Slots[i].transform.position.x);
	            if (cards[i] == null && distance < bestDistance)
	            {
	                bestDistance = distance;
	                partyCardSlot = _player.PartyView.Slots[i].transform;
	            }
	        }
	        if (partyCardSlot != null)
	        {
	            _idleTimer = 5f;
	            TutorialHand.ShowHand(cardToBeMoved.position.Translate(-20f, 30f),
	                partyCardSlot.position,
	                1,
                    false);
	            return;
	        }
        }
	    // A longer 10 s wait once only ending the turn is left to suggest.
	    _idleTimer = 10f;
	    TutorialHand.ShowHand(_turnButton.transform.position,
	        2,
            false);
	}
	
	/// <summary>
	/// Plays one full turn for activePlayer. Before each move it checks IsBattleEnded, which may
	/// itself start Win or Loose, and stops if auto battle was switched off during the player's
	/// turn. Simulation.Execute runs on a worker task while the coroutine polls each frame, so the
	/// main thread keeps animating. After each move it waits for _busy to clear. EndTurn is called
	/// only when the AI chose to end and the battle is not over.
	/// </summary>
	private IEnumerator AITurnCoroutine(Army activePlayer, Army enemy, float delay = 0)
	{
        yield return new WaitForSeconds(delay);
        var battleEnded = false;
        var work = true;
	    var endedByAI = false;
		while (work)
		{
		    battleEnded = IsBattleEnded;
            if (battleEnded || (!_autoBattle && battleState == BattleState.PlayerTurn))
		    {
		        break;
		    }
		    
            ExecuteDelegate eD = Simulation.Execute;
            // The opponent is passed first and the acting army second.
            var iAsyncResult = System.Threading.Tasks.Task.Run(() => eD(enemy, activePlayer)); // delegates' BeginInvoke is Mono-only
            while (!iAsyncResult.IsCompleted)
            {
                yield return null;
            }
		    var selectedAction = iAsyncResult.Result;
		    if (selectedAction.Move != Node.Action.Type.EndTurn)
		    {
		        _busy = true;
		        if (selectedAction.Move == Node.Action.Type.Play)
		        {
		            // For Play, Source indexes the acting hand and Target is the party slot; any
		            // other move is an attack from party slot Source.
		            DoAIPlayCard(activePlayer.Hand[selectedAction.Source], selectedAction.Target,
		                selectedAction.AbilitiesData);
		        }
		        else
		        {
		            var attacker = activePlayer.Party[selectedAction.Source];
		            // A Target of -1 means the opposing hero, anything else an opposing party
		            // slot.
		            var target = selectedAction.Target == -1 
                        ? enemy.Hero
		                : (IUnit) enemy.Party[selectedAction.Target];
		            DoAIHit(attacker, target);
		        }
		        // Each move's animation and callbacks clear _busy, so waiting here keeps moves
		        // from overlapping.
		        while (_busy)
		        {
		            yield return null;
		        }
		    }
		    else
		    {
		        endedByAI = true;
		        work = false;
		    }
		}
		if (!battleEnded && endedByAI)
		{
			EndTurn(activePlayer, enemy);
		}
		_activeAI = null;
    }
    
    /// <summary>
    /// An Uncontrollable attacker has an even chance of having its target replaced by a random one
    /// from the target's own army. _busy is cleared only in the hit callback, after the attacker's
    /// party has refreshed who can still attack.
    /// </summary>
    private void DoAIHit(Card source, IUnit target)
    {
        if (source.Have(Ability.Uncontrollable) && Help.Random.NextDouble() > 0.5)
        {
            target = target.Army.GetRandomTarget();
        }
        source.Hit(target, killed => 
        {
            source.Army.Party.UpdateAttackAvailability();
            _busy = false;
        });
	}
	
	/// <summary>
	/// Pays the cost and takes the card out of the hand first. A negative slot discards the card
	/// and releases _busy. Otherwise the card is placed in the party and animated: enemy cards flip
	/// over to reveal their face and player cards grow. It then flies to the slot, bounces back to
	/// normal size and fires its play effect against the other army.
	/// </summary>
	private void DoAIPlayCard(Card toPlay, int slot, Dictionary<Ability, object> abilitiesData)
	{
		var army = toPlay.Army;
		army.Power -= toPlay.Data.Cost;
		_powerBar.Value = army.Power;
		army.Hand.Remove(toPlay);
		var cv = (CardView) toPlay.View;
	    cv.SetCostVisible(false);
		if (slot < 0)
		{
			Debug.LogWarning("AI trying to playing card to the wrong slot!");
			toPlay.Destroy(null);
			_busy = false;
			return;
		}
		army.Party.Insert(slot, toPlay);
	    cv.OnTap = OnCardViewTap;
		cv.transform.localScale = new Vector3(1f, 1f, 1f);
		if (!toPlay.Army.IsPlayer)
		{
			Animations.VerticalFlip(cv, 0f, () => cv.Reveal(), null, CARD_DRAG_SCALE);
		}
		else
		{
			cv.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(CARD_DRAG_SCALE, 0.5f)));
		}
	    cv.RunAction(new ActionSequence(
	        new ActionEaseExponentialOut(new ActionUnion(
	            new ActionPositionTo(army.PartyView.Slots[slot].transform.position + new Vector3(0f, 0f, -DRAG_Z_OFFSET - 0.1f), 0.6f),
	            new ActionRotateTo(new Vector3(0f, 0f, 0f), 0.6f))),
	        new ActionCallFunc(x => cv.PlaySFX(CardView.SFX.Play)),
	        new ActionEaseBounceOut(new ActionScaleTo(1f, 0.4f)),
	        new ActionCallFunc(x =>
	        {
	            cv.transform.Translate(0f, 0f, DRAG_Z_OFFSET);
	            // In auto battle the player's card gets the same attack handlers as a hand-played
	            // one, so manual play can go on after auto is turned off.
	            if (toPlay.Army.IsPlayer)
	            {
	                cv.OnDrag = OnCardHitDrag;
	                cv.OnDrop = OnCardHitDrop;
	                toPlay.Army.Hand.SetAbleToPlay(true);
	            }
	            if (toPlay.OnPlay != null)
	            {
	                toPlay.OnPlay(toPlay, (army.IsPlayer ? _enemy : _player),
	                    abilitiesData, () => _busy = false);
	            }
	            else
	            {
	                _busy = false;
	            }
	        })));
	}

    /// <summary>
    /// Clears _busy first, because a hint means the attempted action was refused. An existing popup
    /// is reused when Refresh accepts the text, otherwise a new one is created.
    /// </summary>
    private void ShowHint(string text)
    {
        _busy = false;
        if (_popupHint != null && _popupHint.Refresh(text))
        {
            return;
        }
        _popupHint = new GameObject("Hint").AddComponent<BattleHint>();
        _popupHint.Load(text, transform.position + HINT_OFFSET);
    }

    private void DispellAllStealth()
    {
        for (var i = 0; i < 4; ++i)
        {
            _enemy.Party.Cards[i].DeactivateStealth();
        }
        for (var i = 0; i < 4; ++i)
        {
            _player.Party.Cards[i].DeactivateStealth();
        }
    }
		
	/// <summary>
	/// A tap in the picker. A real card opens its upgrade dialog, and in the picking phase at war
	/// tutorial step 0, closing it moves the tutorial to step 1. A slot with no card opens the
	/// unlock dialog for the selected faction; on Yes a splash shows the unlocked card or count,
	/// and OnCardsUpdated refreshes the picker.
	/// </summary>
	private void OnCardUpgradeTap(CardView card, Vector3 delta, Vector2 screenPos)
	{
		Dialog d = null;
		if (card.Card != null)
		{
			d = UnitUpgradeDialog.Show(card, _cards.CardsMenu);
		    if (!_isManage && Player.RealPlayer.WarTutorialStep == 0)
		    {
		        TutorialHand.DestroyHand();
                d.OnCloseHandler += res =>
                {
                    Player.RealPlayer.WarTutorialStep = 1;
                    ShowCurrentTutorial();
                };
		    }
		}
		else
		{
			var ucd = UnlockCardDialog.Create(((FactionButton) _cards.Factions[_cards.Factions.SelectedId]).Faction, card, _cards.CardsMenu);
			ucd.OnBeforeClose += (res) =>
			{
				if (res != DialogResult.Yes)
				{
					return;
				}
				_cardsSplash = CardsSplashController.Create();
				_cardsSplash.transform.parent = transform;
				// A single unlock shows the card view itself; several show only the count.
				if (ucd.CardsToUnlock == 1)
				{
					_cardsSplash.Load(ucd.CachedCardView, ucd.Faction);
				}
				else
				{
					_cardsSplash.Load(ucd.CardsToUnlock);
				}
				_cardsSplash.Show(true, OnCardsUpdated);
			};
			d = ucd;
		}
		SceneController.Instance.DialogsPool.ShowDialog(d);
	}
	
	/// <summary>
	/// Opens the upgrade dialog in its third-argument-true form for cards in battle or the hand,
	/// and ignores taps while the AI plays or an action is resolving. _cards is null after
	/// StartBattle has destroyed the picker, so the menu argument may be null.
	/// </summary>
	private void OnCardViewTap(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (_autoBattle || _busy)
		{
			return;
		}
		var d = UnitUpgradeDialog.Show(card, _cards == null ? null : _cards.CardsMenu, true);
	    if (!_isManage && Player.RealPlayer.WarTutorialStep == 0)
	    {
	        TutorialHand.DestroyHand();
	        d.OnCloseHandler += res =>
	        {
	            Player.RealPlayer.WarTutorialStep = 1;
	            ShowCurrentTutorial();
	        };
	    }
		SceneController.Instance.DialogsPool.ShowDialog(d);
	}
	
	/// <summary>
	/// Drags a hand card. In battle an affordable card reserves its cost on the power bar and an
	/// unaffordable one flashes the bar, but the drag is still allowed; OnCardPlayDrop checks
	/// affordability. The first event lifts the card, straightens it and scales it to 1.2, and
	/// later events only add the delta.
	/// </summary>
	private void OnCardDrag(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (_autoBattle)
		{
			return;
		}
		if (_isBattle)
		{
			if (card.Available)
			{
				card.SetCostVisible(false);
				_powerBar.Reserve(card.Card.Data.Cost);
			}
			else
			{
				_powerBar.NotEnough();
			}
		}
		IsIdle = false;
		if (_activeCard == null)
		{
			_activeCard = card;
			_activeCard.transform.position = card.transform.position;
			_activeCard.transform.Translate(0f, 0f, -DRAG_Z_OFFSET);
			_activeCard.RunAction(new ActionEaseExponentialOut(new ActionUnion(new ActionRotateTo(Vector3.zero, 0.2f), new ActionScaleTo(CARD_DRAG_SCALE, 0.2f))));
		}
		
		_activeCard.transform.localPosition += delta;
	}
	
	/// <summary>
	/// Picker drags move a new cloned view, so the picker keeps its own card; unavailable or locked
	/// cards cannot be dragged.
	/// </summary>
	private void OnCardPickDrag(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (!card.Available || card.Card.Data.Locked)
		{
			return;
		}
		IsIdle = false;
		if (_activeCard == null)
		{
			_activeCard = card.Card.Clone().CreateView(false, true);
			_activeCard.transform.position = card.transform.position;
			_activeCard.transform.Translate(0f, 0f, -DRAG_Z_OFFSET);
			_activeCard.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(CARD_DRAG_SCALE, 0.2f)));
		}
		
		_activeCard.transform.Translate(delta);
	}

	/// <summary>
	/// A failed drag destroys the clone and restores idleness, so no stray card view is left
	/// behind.
	/// </summary>
	private void OnCardDragFailed(CardView card, Vector3 delta, Vector2 screenPos)
	{
	    IsIdle = true;
		if (_activeCard != null)
		{
			_activeCard.Destroy(null);
		}
		_activeCard = null;
	}
	
	/// <summary>
	/// Drops a picker clone. If the hand refuses it, the clone slides back by the last delta,
	/// shrinks to 1 and is destroyed. Otherwise the card joins the hand, the faction's reputation
	/// pays its cost, and it gets hand handlers so it can be dragged out again. War tutorial steps
	/// 1 and 3 advance to 2 and 4 here.
	/// </summary>
	private void OnCardPickDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (!card.Available || _activeCard == null)
		{
			return;
		}
		IsIdle = true;
		if (!_player.HandView.CanAddCard(_activeCard))
		{
			_activeCard.RunAction(
				new ActionSequence(new ActionEaseExponentialOut(new ActionUnion(new ActionPositionBy(-delta, 0.2f), new ActionScaleTo(1f, 0.2f))), new ActionCallFunc(arg =>
				{
					if (_activeCard != null)
					{
						Destroy(_activeCard.gameObject);
					}
					_activeCard = null;
				})));
		}
		else
		{
			_player.Hand.Add(_activeCard.Card);
			CardsTook++;
			_cards.Reputation[_activeCard.Card.Data.Faction] -= _activeCard.Card.Data.Cost;
			_cards.RecalculateCardsAvailability(_activeCard.Card.Data.Faction);
			_cards.UpdateReputation(_cards.Factions.SelectedId);
			_activeCard.Card.OnPlay = Card.OnCardPlay;
			_activeCard.OnDrag = OnCardDrag;
			_activeCard.OnDrop = OnCardHandDrop;
			_activeCard = null;
		    if (!_isManage && (Player.RealPlayer.WarTutorialStep == 1
                 || Player.RealPlayer.WarTutorialStep == 3))
		    {
		        ++Player.RealPlayer.WarTutorialStep;
		        ShowCurrentTutorial();
		    }
		}
	}

	/// <summary>
	/// Drags within the hand during picking. Dropping where the hand will not take the card removes
	/// it and refunds everything OnCardPickDrop charged: the count, the reputation and the
	/// availability. Otherwise removing and adding the card again makes the hand lay it out anew.
	/// </summary>
	private void OnCardHandDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (_activeCard == null)
		{
			return;
		}
		IsIdle = true;
		if (!_player.HandView.CanAddCard(_activeCard))
		{
			CardsTook--;
			_cards.Reputation[_activeCard.Card.Data.Faction] += _activeCard.Card.Data.Cost;
			_cards.RecalculateCardsAvailability(_activeCard.Card.Data.Faction);
			_cards.UpdateReputation(_cards.Factions.SelectedId);
			_player.Hand.Remove(_activeCard.Card);
			_activeCard.Destroy(null);
		}
		else
		{
			_player.Hand.Remove(_activeCard.Card);
			_player.Hand.Add(_activeCard.Card);
		}
		_activeCard = null;
	}

	/// <summary>
	/// Plays a dragged hand card in battle. Only an affordable card can land, in the first empty of
	/// four party slots whose center is within CardView.CATCH_ZONE on both axes. Any other drop
	/// returns the card, frees the reserved power and shows its cost again. After the card lands
	/// and its play effect finishes, the turn ends by itself once IsPlayerTurnEnded holds.
	/// </summary>
	private void OnCardPlayDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (_activeCard == null || _autoBattle)
		{
			return;
		}
		IsIdle = true;
		if (card.Available)
		{
			for (var i = 0; i < 4; i++)
			{
				if (_player.Party.Cards[i] != null)
				{
					continue;
				}
				if (Mathf.Abs(_player.PartyView.Slots[i].transform.position.x - _activeCard.transform.position.x) >= CardView.CATCH_ZONE.x)
				{
					continue;
				}
				if (Mathf.Abs(_player.PartyView.Slots[i].transform.position.y - _activeCard.transform.position.y) >= CardView.CATCH_ZONE.y)
				{
					continue;
				}
				_busy = true;
			    if (Player.RealPlayer.HomeInvasionTutorialStep == 0)
			    {
			        Player.RealPlayer.HomeInvasionTutorialStep = 1;
			    }
			    // Filled inside the first callback, after the card has reached the slot, and read
			    // by the last one.
			    CardView toPlay = null;
				_activeCard.RunAction(
					new ActionSequence(
						new ActionEaseExponentialOut(new ActionPositionTo(_player.PartyView.Slots[i].transform.position + new Vector3(0f, 0f, -DRAG_Z_OFFSET - 0.1f), 0.15f)), 
						new ActionCallFunc(arg =>
						{
							_activeCard.OnDrag = OnCardHitDrag;
							_activeCard.OnDrop = OnCardHitDrop;
							// Moving the card from hand to party happens only after the fly-in,
							// and the loop returns right after scheduling it, so the slot index i
							// the closure uses does not change.
							_player.Party.Insert(i, _activeCard.Card);
							_player.Hand.Remove(_activeCard.Card);
							toPlay = _activeCard;
							_activeCard = null;
							_player.Power -= toPlay.Card.Data.Cost;
							_powerBar.Value = _player.Power;
							_player.Hand.SetAbleToPlay(true);
							toPlay.PlaySFX(CardView.SFX.Play);
						}),
						new ActionPositionBy(0f, 0f, 7f, 0.001f), 
						new ActionEaseBounceOut(new ActionScaleTo(1f, 0.4f)),
						new ActionPositionBy(0f, 0f, 7f, 0.001f), 
						new ActionCallFunc(x =>
						{
						    if (toPlay != null && toPlay.Card.OnPlay != null)
						    {
						        var handler = toPlay.Card.OnPlay;
						        Action cb = () =>
						        {
						            if (!IsBattleEnded)
						            {
						                if (IsPlayerTurnEnded)
						                {
						                    EndTurn(_player, _enemy);
						                }
						                _busy = false;
						            }
						        };
						        handler(toPlay.Card, _enemy, null, cb);
						    }
						    else
						    {
						        _busy = false;
						    }
						})));
				return;
			}
		}
		ReturnCardToTheHand();
		_powerBar.Free();
		_activeCard.SetCostVisible(true);
		_activeCard = null;
	}

    /// <summary>
    /// Rebinds a card's handlers whenever it changes zone. In a party, player cards can be dragged
    /// to attack and enemy cards only tapped; PlayTrigger runs the play effect against the opposing
    /// army with no completion callback. In the hand, end-of-turn and death hooks are cleared,
    /// player cards can be played if affordable at current power, and enemy cards are hidden and
    /// inert.
    /// </summary>
    private void OnCardZoneChanged(CardZoneChangedEvent e)
	{
        e.Card.OnPlay = Card.OnCardPlay;
        var cv = (CardView)e.Card.View;
        if (e.TargetZone == CardZoneChangedEvent.Zone.Party)
        {
            cv.OnTap = OnCardViewTap;
            if (e.IsPlayer)
            {
                cv.SetCostVisible(false);
	            cv.SetAbilitiesVisible(true);
	            cv.OnDrag = OnCardHitDrag;
                cv.OnDrop = OnCardHitDrop;
	            if (e.PlayTrigger)
	            {
		            e.Card.OnPlay(e.Card, _enemy, null, null);
	            }
            }
            else
            {
                cv.SetCostVisible(false);
				cv.SetAbilitiesVisible(true);
				cv.OnDrag = null;
				cv.OnDrop = null;
				if (e.PlayTrigger)
				{
					e.Card.OnPlay(e.Card, _player, null, null);
				}
			}
		}
		else
		{
			e.Card.OnEndOfTurn = null;
			e.Card.OnDeath = null;
			if (e.IsPlayer)
			{
				cv.SetCostVisible(true);
				cv.SetAbilitiesVisible(true);
				cv.SetAbleToPlay(true, cv.Card.Data.Cost <= _player.Power);
				cv.OnDrag = OnCardDrag;
				cv.OnDrop = OnCardPlayDrop;
				cv.OnTap = OnCardViewTap;
			}
			else
			{
				cv.SetCostVisible(false);
				cv.SetAbilitiesVisible(false);
				cv.OnDrag = null;
				cv.OnDrop = null;
				cv.OnTap = null;
			}
		}
	}
	
	/// <summary>
	/// Runs when the unlock splash closes; on Yes it reloads the picker's cards and installs the
	/// tap handler again, plus the drag handlers when picking.
	/// </summary>
	private void OnCardsUpdated(DialogResult result)
	{
		_cardsSplash = null;
		if (result != DialogResult.Yes)
		{
			return;
		}
		_cards.UpdateCards();
		_cards.SetCardsTap(OnCardUpgradeTap, false);
		if (!_isManage)
		{
			_cards.SetCardsDrag(OnCardPickDrag, false);
			_cards.SetCardsDrop(OnCardPickDrop, false);
			_cards.SetCardsDragFailed(OnCardDragFailed, false);
		}
	}

	/// <summary>
	/// Removing and adding again puts the card back into the hand layout; it shrinks to 0.85 from
	/// the 1.2 drag scale.
	/// </summary>
	private void ReturnCardToTheHand()
	{
		_player.Hand.Remove(_activeCard.Card);
		_player.Hand.Add(_activeCard.Card);
		_activeCard.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(0.85f, 0.2f)));
	}

	/// <summary>
	/// Aims an attack from a party card during the player's turn. The pointer is created once as a
	/// child of the card; its arrow follows the touch in world space and turns toward the line back
	/// to the card. 57.29578 converts radians to degrees, and the 90 degrees turns the arrow sprite
	/// onto that line.
	/// </summary>
	private void OnCardHitDrag(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (_autoBattle || battleState != BattleState.PlayerTurn || !card.Card.AbleToAttack)
		{
			return;
		}
		IsIdle = false;
		if (_aim == null)
		{
			_aim = Instantiate(Resources.Load<GameObject>("Prefabs/CardPointer")).GetComponent<CardPointer>();
			_aim.transform.parent = card.transform;
			_aim.transform.position = card.transform.position + new Vector3(0f, 0f, 0.5f);
			_aim.Arrow.transform.localPosition = new Vector3(_aim.Arrow.transform.localPosition.x, _aim.Arrow.transform.localPosition.y, -0.1f);
		}
		_aim.Arrow.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
		_aim.Arrow.transform.rotation = Quaternion.Euler(0f, 0f, 57.29578f * MathEx.AngleForLine(_aim.Arrow.transform.position, card.transform.position) + 90f);
		_aim.UpdateCurve();
	}

	/// <summary>
	/// Resolves an attack drop. A point inside the enemy hero's half-size box attacks the hero and
	/// adds the card's ATK to the damage statistic unless a taunter blocked it. Otherwise the first
	/// enemy party card within CATCH_ZONE is attacked, unless it has Stealth, which shows a hint
	/// instead. Drops elsewhere only remove the pointer.
	/// </summary>
	private void OnCardHitDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (_autoBattle || battleState != BattleState.PlayerTurn || !card.Card.AbleToAttack)
		{
			return;
		}
		IsIdle = true;
		Destroy(_aim.gameObject);
		_aim = null;
		var target = (Vector2) Camera.main.ScreenToWorldPoint(screenPos);
		if (Math.Abs(_enemy.HeroView.transform.position.x - target.x) < _enemy.HeroView.Size.x*0.5f)
		{
			if (Math.Abs(_enemy.HeroView.transform.position.y - target.y) < _enemy.HeroView.Size.y * 0.5f)
			{
				if (ActualHit(card.Card, _enemy.Hero))
				{
					Player.RealPlayer.DamageDealtToHeroes += card.ATK;
				}
				return;
			}
		}
		for (var i = 0; i < 4; i++)
		{
			if (_enemy.Party.Cards[i] == null)
			{
				continue;
			}
			if (Math.Abs(_enemy.PartyView.Cards[i].transform.position.x - target.x) >= CardView.CATCH_ZONE.x)
			{
				continue;
			}
			if (Math.Abs(_enemy.PartyView.Cards[i].transform.position.y - target.y) >= CardView.CATCH_ZONE.y)
			{
				continue;
			}
			if (_enemy.Party.Cards[i].Have(Ability.Stealth))
			{
				ShowHint(LangLibrary.GetText("Battle.StealthHint"));
				return;
			}
			// Set before ActualHit; if taunt blocks the hit, ShowHint clears it again.
			_busy = true;
			ActualHit(card.Card, _enemy.Party[i]);
			return;
		}
	}

	/// <summary>
	/// Returns false without attacking when taunters must be hit first, and shakes them with their
	/// rotation reset. Otherwise it marks the page busy and lets an Uncontrollable card retarget at
	/// random half the time. When the hit resolves it ends the turn if nothing is left to do, or
	/// releases _busy, and at home invasion tutorial step 1 it points to the turn button.
	/// </summary>
	private bool ActualHit(Card source, IUnit target)
	{
		List<Card> taunters;
		if (EmenyHaveTaunters(target, out taunters))
		{
		    ShowHint(LangLibrary.GetText("Battle.TauntHint"));
		    for (var i = 0; i < taunters.Count; ++i)
		    {
		        if (taunters[i].View != null)
		        {
		            taunters[i].View.StopAllActions();
		            taunters[i].View.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
		            Animations.Shake(taunters[i].View);
		        }
		    }
			return false;
		}
		_busy = true;
		if (source.Have(Ability.Uncontrollable) && Help.Random.NextDouble() > 0.5)
		{
			target = _enemy.GetRandomTarget();
		}
		source.Hit(target, killed =>
		{
			if (killed)
			{
				_player.Party.UpdateAttackAvailability();
			}
			if (!IsBattleEnded)
			{
				if (IsPlayerTurnEnded)
				{
					EndTurn(_player, _enemy);
				}
				else
				{
					_busy = false;
                    if (Player.RealPlayer.HomeInvasionTutorialStep == 1)
                    {
                        ++Player.RealPlayer.HomeInvasionTutorialStep;
                        TutorialControl.Instance.AddStep(
                            61,
                            _turnButton.transform.position.Translate(0f, 30f), true,
                            () => TutorialHand.DestroyHand());
                    }
                }
			}
		});
		_player.Party.UpdateAttackAvailability();
		return true;
	}

    /// <summary>
    /// Blocks the attack when GetTaunters returns a list that does not contain target; a null
    /// target counts as blocked and a hero target is never in the list. A null list means nothing
    /// blocks.
    /// </summary>
    private bool EmenyHaveTaunters(IUnit target, out List<Card> taunters)
	{
		taunters = _enemy.Party.GetTaunters();
		if (taunters != null)
		{
			if (target == null)
			{
				return true;
			}
            var found = false;
			for (var i = 0; i < taunters.Count; i++)
			{
				if (taunters[i] == target)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The turn is over when no unit can attack and no card can be played, because the party is
	/// full (no empty slot, negative index), the hand is empty, or nothing in the hand is
	/// affordable.
	/// </summary>
	private bool IsPlayerTurnEnded
	{
		get
		{
			return
				!_player.Party.AbleToAttack &&
				(_player.Party.GetRandomEmptySlot() < 0 || _player.Hand.Cards.Count == 0 || !_player.Hand.CanPlayCard());
		}
	}
	
	/// <summary>
	/// Has side effects: a true result also starts Win or Loose. A forced end is a loss. The enemy
	/// is checked first, so if both sides fall together the player wins. An army with an empty hand
	/// and an empty party is defeated just as a hero at 0 HP is.
	/// </summary>
	private bool IsBattleEnded
	{
		get
		{
			if (_forceEnded)
			{
				Loose();
				return true;
			}
            if (_enemy.Hero.HP <= 0 || (_enemy.Hand.IsEmpty && _enemy.Party.IsEmpty))
            {
                Win();
                return true;
            }
            if (_player.Hero.HP <= 0 || (_player.Hand.IsEmpty && _player.Party.IsEmpty))
            {
                Loose();
                return true;
            }
            return false;
        }
	}
	
	/// <summary>
	/// Freezes input, stops the AI and restores normal time before animating out. A normal attack,
	/// or a forced invasion of a region not owned, invades the region. Defending an owned region
	/// instead applies +1 to each of its six faction reputations. The result shows for 3 s and then
	/// the page destroys itself.
	/// </summary>
	private void Win()
	{
		SceneController.Instance.TouchEnabled = false;
		IsLocked = true;
		_battleEnded = true;
	    _battleResult = true;
		Time.timeScale = 1f;
		Gameplay.Instance.StopCataclysmEffect();
		if (_activeAI != null)
		{
			StopCoroutine(_activeAI);
		}
		if (_exitControl != null)
		{
			_exitControl.gameObject.SetActive(false);
		}
		AnimateOut(() =>
		{
			SceneController.Instance.TouchEnabled = true;
		    if (!_forcedInvasion || _region.State != Region.States.Owned)
		    {
		        GameSession.Current.RegionInvadingCount++;
		        GameSession.Current.MapRegionInvaded = _region.Id;
                _region.Invade();
		    }
		    else
		    {
                Help.ApplyReputationPattern(_region, new[] {1, 1, 1, 1, 1, 1});
		    }
		    var regionsCount = Regions.Instance.GetOwnedRegionsCount();
		    if (regionsCount > GameSession.Current.MaxCapturedRegions)
		    {
		        GameSession.Current.MaxCapturedRegions = regionsCount;
		    }
            Player.RealPlayer.CardBattlesWon++;
            Player.RealPlayer.CardBattles++;
		    SoundManager.Instance.PlaySfx("Audio/SFX/level_success");
			LoadResult("BattleWin", LangLibrary.GetText("Battle.WinTitle"), string.Format(_forcedInvasion ? LangLibrary.GetText("War.DefendedText") : LangLibrary.GetText("Battle.WinText"), _region.Name));
			StartCoroutine(CallbackCoroutine(3f, () => CloseResult(() => Destroy(gameObject))));
		    if (Player.RealPlayer.HomeInvasionTutorialEnabled)
		    {
		        // The home invasion tutorial takes one reputation point back from each home
		        // faction.
		        Help.ApplyReputationPattern(Regions.Instance.Home, new[] {-1, -1, -1, -1, -1, -1});
		    }
		    else if (Player.RealPlayer.WonWarTutorialEnabled)
		    {
		        Player.RealPlayer.WonWarTutorialEnabled = false;
		        TutorialControl.Instance.AddStep(35);
		        TutorialControl.Instance.AddStep(37);
		    }
		});
	}

	/// <summary>
	/// Same shutdown as Win. The lost region's id is noted only if it was owned, then it is marked
	/// lost, and the result screen closes after 3 s as for a win.
	/// </summary>
	private void Loose()
	{
		SceneController.Instance.TouchEnabled = false;
		IsLocked = true;
		_battleEnded = true;
        _battleResult = false;
		Time.timeScale = 1f;
		Gameplay.Instance.StopCataclysmEffect();
		if (_activeAI != null)
		{
			StopCoroutine(_activeAI);
		}
		AnimateOut(() =>
		{
			SceneController.Instance.TouchEnabled = true;
            Player.RealPlayer.CardBattles++;
            if (_region.State == Region.States.Owned)
            {
                GameSession.Current.MapRegionLost = _region.Id;
            }
            _region.Lost();
			if (_exitControl != null)
			{
				_exitControl.gameObject.SetActive(false);
			}
			SoundManager.Instance.PlaySfx("Audio/SFX/level_failed");
			LoadResult("BattleLost", LangLibrary.GetText("Battle.LooseTitle"), LangLibrary.GetText("Battle.LooseText"));
			StartCoroutine(CallbackCoroutine(3f, () => CloseResult(() => Destroy(gameObject))));
            if (!Player.RealPlayer.HomeInvasionTutorialEnabled
                && Player.RealPlayer.LostWarTutorialEnabled)
            {
                Player.RealPlayer.LostWarTutorialEnabled = false;
                TutorialControl.Instance.AddStep(36);
            }
		});
	}

	/// <summary>
	/// Builds the art, title and description fully transparent and fades them in with staggered
	/// 0.2, 0.4 and 0.6 timings; CloseResult fades them out the same way.
	/// </summary>
	private void LoadResult(string art, string title, string description)
	{
        _endBattleArt = new GameObject("Art").AddComponent<KSprite>();
        _endBattleArt.transform.parent = transform;
        _endBattleArt.transform.localPosition = new Vector3(0f, 10f, -0.1f);
        _endBattleArt.Color = Palette.WhiteTransparent;
        _endBattleArt.Load("Atlases/Dialogs/Dialogs", art);
		_resultTitle = new GameObject("ResultTitle").AddComponent<KText>();
		_resultTitle.transform.parent = transform;
		_resultTitle.transform.localPosition = new Vector3(0f, -40f, -1f);
		_resultTitle.FontPath = "Fonts/Rodchenko";
		_resultTitle.FontSize = 60;
		_resultTitle.Color = Palette.WhiteTransparent;
		_resultTitle.Text = title;
		_resultTitle.Load();
		_resultDescription = new GameObject("ResultText").AddComponent<KText>();
		_resultDescription.transform.parent = transform;
		_resultDescription.transform.localPosition = new Vector3(0f, -100f, -1f);
		_resultDescription.FontPath = "Fonts/MyriadPro";
		_resultDescription.FontSize = 36;
		_resultDescription.Color = Palette.WhiteTransparent;
		_resultDescription.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
		_resultDescription.Text = description;
		_resultDescription.MaxWidth = Help.ScreenSize.x * 0.8f;
		_resultDescription.Load();
		Animations.ApplyColor(_endBattleArt, Color.white, 0.2f);
		Animations.ApplyColor(_resultTitle, Color.white, 0.4f);
		Animations.ApplyColor(_resultDescription, Color.white, 0.6f);
	}

	/// <summary>
	/// After the fade-out, either starts the tutorial question or opens the world map, focused on
	/// the region for a forced invasion and on -1 otherwise. The map background is removed only
	/// once ShowBack finishes, and then callback runs.
	/// </summary>
	private void CloseResult(Action callback)
	{
		Animations.ApplyColor(_endBattleArt, Palette.WhiteTransparent, 0.2f);
		Animations.ApplyColor(_resultTitle, Palette.WhiteTransparent, 0.4f);
		Animations.ApplyColor(_resultDescription, Palette.WhiteTransparent, 0.6f, () =>
		{
            if (Player.RealPlayer.HomeInvasionTutorialEnabled)
            {
                var q = new GameObject("Question").AddComponent<QuestionControl>();
                q.transform.parent = Gameplay.Instance.transform;
                q.LoadTutorial();
                Gameplay.Instance.ShowTopPanel();
                Gameplay.Instance.ShowBottomPanel();
                Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
            }
            else
		    {
		        Gameplay.Instance.OpenWorldMap(true, _forcedInvasion ? _region.Id : -1, true);
		    }
			Gameplay.Instance.ShowBack(() =>
			{
				if (_battleBack != null)
				{
					Destroy(_battleBack.gameObject);
				}
				if (callback != null)
				{
					callback();
				}
			});
		});
	}
	
	/// <summary>
	/// Staggers whatever views exist, each 0.1 s after the last, starting from the picker's own
	/// duration. Example: the picker returns 0.5, so the rest panel starts at 0.6 and the next view
	/// at 0.7. The follow-up dialogs and tutorials wait for any running scene transition to end.
	/// </summary>
	private void AnimateIn()
	{
		var delay = 0f;
		if (_startBattle != null)
		{
			Animations.VerticalFlipIn(_startBattle, 0.5f);
		}
		if (_cards != null)
		{
			delay += _cards.AnimateIn();
		}
		if (_rest != null)
		{
			_rest.AnimateIn(delay += 0.1f);
		}
        if (_player.PartyView != null)
        {
            _player.PartyView.AnimateIn(delay += 0.1f);
        }
        if (_enemy.PartyView != null)
        {
            _enemy.PartyView.AnimateIn(delay += 0.1f);
        }
		if (_player.HeroView != null)
		{
			Animations.VerticalFlipIn(_player.HeroView, delay += 0.1f);
			Animations.VerticalFlipIn(_enemy.HeroView, delay += 0.1f);
			Animations.VerticalFlipIn(_turnButton, delay += 0.1f);
		}
		if (_powerBar != null)
		{
			Animations.VerticalFlipIn(_powerBar, delay += 0.1f);
		}
		if (_player.HandView != null)
		{
			_player.HandView.AnimateIn(delay += 0.1f);
		}
		if (_enemy.HandView != null)
		{
			_enemy.HandView.AnimateIn(delay += 0.1f);
		}
        if (_exitControl != null)
        {
            _exitControl.AnimateIn(delay += 0.1f);
        }
        TutorialHand.DestroyHand();
	    if (SceneTranslatorManager.Instance.TransitionInProgress)
	    {
	        SceneTranslatorManager.Instance.AddCallback(OnTranslatorFinished);
	    }
	    else
	    {
	        OnTranslatorFinished();
	    }
    }

    /// <summary>
    /// Runs after the page is on screen. Manage mode may offer the card unlock sale once. Picking
    /// mode may show the rating dialog after the first battle and continues the war tutorial. At
    /// home invasion tutorial step 0 in battle it queues four tutorial steps, the last pointing at
    /// hand card 2, which needs at least three hand cards.
    /// </summary>
    private void OnTranslatorFinished()
    {
        if (!_isBattle)
        {
            Help.QuestControlButtonVisible();
        }
        if (_isManage && !GameSession.Current.UnlockMoreCardsOfferDismissed && GameSession.Current.GetUnlockMoreCardsSaleTime() > 0f)
        {
            var ucd = UnlockMoreCardsDialog.Create();
            ucd.BeforeClose += res =>
            {
                if (res == DialogResult.Yes)
                {
                    _cardsSplash = CardsSplashController.Create();
                    _cardsSplash.transform.parent = transform;
                    // Accepting the offer shows a splash for 10 unlocked cards; the offer is
                    // marked dismissed whatever the answer.
                    _cardsSplash.Load(10);
                    _cardsSplash.Show(true, OnCardsUpdated);
                }
                GameSession.Current.UnlockMoreCardsOfferDismissed = true;
            };
            SceneController.Instance.DialogsPool.ShowDialog(ucd);
        }
        if (!_isManage && !_isBattle)
        {
            if (!GameSession.Current.LikeItOfferDismissed && GameSession.Current.BattlesCount == 1 && !Player.RealPlayer.IsApplicationLiked)
            {
                SceneController.Instance.DialogsPool.ShowDialog(LikeItDialog.Create(result =>
                {
                    GameSession.Current.LikeItOfferDismissed = true;
                }));
            }
            ShowCurrentTutorial();
        }
        SceneController.Instance.TouchEnabled = true;
        if (_isBattle && Player.RealPlayer.HomeInvasionTutorialStep == 0)
        {
            TutorialControl.Instance.AddStep(
                63,
                true);
            TutorialControl.Instance.AddStep(
                58,
                true, _powerBar.transform.position); 
            TutorialControl.Instance.AddStep(
                59, 
                true, _enemy.HeroView.transform.position.Translate(0f, 90f), true);
            TutorialControl.Instance.AddStep(
                60, 
                true, _player.HandView.Cards[2].transform.position.Translate(0f, 70f), 
                true, null, () => TutorialHand.DestroyHand());
        }
	}

	/// <summary>
	/// Chains the exit animations by adding each returned duration or 0.1 s steps; the hand views'
	/// returns replace the running delay rather than adding to it. callback runs 0.3 s after the
	/// last one.
	/// </summary>
	private void AnimateOut(Action callback)
	{
		var delay = _exitControl == null ? 0f : _exitControl.AnimateOut(0.1f);
		if (_cards != null)
		{
			delay += _cards.AnimateOut();
		}
		if (_enemy.PartyView != null)
		{
			delay += _enemy.PartyView.AnimateOut(delay);
		}
        if (_player.PartyView != null)
        {
            delay += _player.PartyView.AnimateOut(delay);
        }
		if (_player.HeroView != null)
		{
			Animations.VerticalFlipOut(_player.HeroView, delay += 0.1f);
			Animations.VerticalFlipOut(_enemy.HeroView, delay += 0.1f);
			Animations.VerticalFlipOut(_turnButton, delay += 0.1f);
		}
		if (_rest != null)
		{
			_rest.AnimateOut(delay += 0.1f);
		}
		if (_startBattle != null)
		{
			Animations.VerticalFlipOut(_startBattle, delay);
		}
		if (_powerBar != null)
		{
			Animations.HorizontalFlipOut(_powerBar, delay += 0.1f);
		}
		if (_player.HandView != null)
		{
			delay = _player.HandView.AnimateOut(delay += 0.1f);
		}
		if (_enemy.HandView != null)
		{
			delay = _enemy.HandView.AnimateOut(delay += 0.1f);
		}
		StartCoroutine(CallbackCoroutine(delay += 0.3f, callback));
	}
	
	/// <summary>
	/// Runs callback after delay seconds; with Time.timeScale at 1.5 in auto battle the wait passes
	/// faster in real time.
	/// </summary>
	private IEnumerator CallbackCoroutine(float delay, Action callback)
	{
		yield return new WaitForSeconds(delay);
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// After animating out, the caller's callback runs before the page is destroyed, and in battle
	/// the map background is removed once the normal background is shown.
	/// </summary>
	public override void Close(Action callBack)
	{
		AnimateOut(() =>
		{
			if (callBack != null)
			{
				callBack();
			}
			if (_isBattle)
			{
				Gameplay.Instance.ShowBack(() => Destroy(_battleBack.gameObject));
			}
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// Undoes the registrations made in Load and removes the battle background if it is still
	/// present.
	/// </summary>
	protected override void OnDestroy()
	{
        Events.Instance.RemoveListener<CardZoneChangedEvent>(OnCardZoneChanged);
        BackButtonHelper.Instance.Free(this);
		if (_battleBack != null)
		{
			Destroy(_battleBack.gameObject);
		}
		base.OnDestroy();
	}

    /// <summary>
    /// Writes only the keys the current phase needs. A finished battle saves the region and the
    /// result. Otherwise the picker selections are saved while the picker exists, and picking saves
    /// the rest flag, plus the count and the hand under prefix "P" once rest is over. Battle saves
    /// both armies, the turn and rain. Any open unlock splash is saved too.
    /// </summary>
    public void SaveState(GameSession session)
    {
        session.AddValue("BattleEnded", _battleEnded);
        if (_battleEnded)
        {
            session.AddValue("Region", _region.Id);
            session.AddValue("BattleResult", _battleResult);
        }
        else
        {
            session.AddValue("IsManage", _isManage);
            if (_isManage || !_isBattle)
            {
                session.AddValue("Faction", _cards.Factions.SelectedId);
                session.AddValue("Card", _cards.CardsMenu.SelectedId);
            }
            if (!_isManage)
            {
                session.AddValue("Region", _region.Id);
                session.AddValue("EnemyRegion", _enemyRegion.Id);
                session.AddValue("IsBattle", _isBattle);
                session.AddValue("ForcedInvasion", _forcedInvasion);
                if (!_isBattle)
                {
                    // _rest is null in a forced invasion and when no rest was left, so picking
                    // then starts with the hand already in play.
                    var restEnabled = _rest != null;
                    session.AddValue("IsRest", _rest != null);
                    if (!restEnabled)
                    {
                        session.AddValue("CardsTook", _cardsTook);
                        _player.Hand.SaveState(session, "P");
                    }
                }
                else
                {
                    _player.SaveState(session);
                    _enemy.SaveState(session);
                    session.AddValue("BattleState", (int)_battleState);
                    session.AddValue("IsRaining", _isRaining);
                }
            }
            session.AddValue("UnlockCards", _cardsSplash != null);
            if (_cardsSplash != null)
            {
                _cardsSplash.SaveState(session);
            }
        }
    }

    /// <summary>
    /// Reads the same keys SaveState wrote, in the same order of cases. A finished battle rebuilds
    /// only the backdrop and replays Win or Loose.
    /// </summary>
    public void LoadState(GameSession session)
    {
        _battleEnded = (bool)session.StateValues["BattleEnded"].Value;
        if (_battleEnded)
        {
            _region = Regions.Instance.All[(int) session.StateValues["Region"].Value];
            LoadBattleGUI(true);
            if ((bool)session.StateValues["BattleResult"].Value)
            {
                Win();
            }
            else
            {
                Loose();
            }
        }
        else
        {
            _isManage = (bool)session.StateValues["IsManage"].Value;
            if (_isManage)
            {
                LoadManage();
                _cards.Factions.SetSelection((int)session.StateValues["Faction"].Value);
                _cards.CardsMenu.SetSelection((int)session.StateValues["Card"].Value);
            }
            else
            {
                _region = Regions.Instance.All[(int) session.StateValues["Region"].Value];
                _enemyRegion = Regions.Instance.All[(int) session.StateValues["EnemyRegion"].Value];
                _isBattle = (bool)session.StateValues["IsBattle"].Value;
                _forcedInvasion = (bool)session.StateValues["ForcedInvasion"].Value;
                if (!_isBattle)
                {
                    // Picking is restored through LoadBattle, which builds the rest panel or the
                    // picking views from the restored flags.
                    LoadBattle(_region, _forcedInvasion, _enemyRegion);
                    _cards.Factions.SetSelection((int)session.StateValues["Faction"].Value);
                    _cards.CardsMenu.SetSelection((int)session.StateValues["Card"].Value);
                    if (!(bool)session.StateValues["IsRest"].Value)
                    {
                        CardsTook = (int) session.StateValues["CardsTook"].Value;
                        _player.Hand.LoadState(session, "P");
                        _player.HandView.SetCardsDragHandler(OnCardDrag);
                        _player.HandView.SetCardsDropHandler(OnCardHandDrop);
                        _player.Hand.SetCardsPlayHandler(Card.OnCardPlay);
                        // The picker starts from full reputation, so the saved hand's costs are
                        // subtracted again, then availability is recalculated for every faction.
                        for (var i = 0; i < _player.Hand.Cards.Count; i++)
                        {
                            _cards.Reputation[_player.Hand.Cards[i].Data.Faction] -= _player.Hand.Cards[i].Data.Cost;
                        }
                        _cards.RecalculateCardsAvailability();
                        _cards.UpdateReputation(_cards.Factions.SelectedId);
                    }
                }
                else
                {
                    // Battle is rebuilt in the tutorial order: heroes before the hands, and an
                    // empty enemy hand that _enemy.LoadState then fills.
                    LoadBattleGUI();
                    LoadHeroes();
                    LoadEnemyHand(false);
                    LoadEnemyParty();
                    LoadPlayerHand();
                    LoadPlayerParty();
                    // The home invasion tutorial gets the menu button instead of the exit control,
                    // which also keeps back presses ignored.
                    if (!Player.RealPlayer.HomeInvasionTutorialEnabled)
                    {
                        LoadExitControl();
                    }
                    else
                    {
                        Gameplay.Instance.ShowMenuButton();
                    }
                    _player.HandView.SetMode(true);
                    _player.HandView.transform.Translate(0f, BATTLE_HAND_OFFSET, 0f);
                    _player.LoadState(session);
                    _enemy.LoadState(session);
                    _player.Hand.SetCardsPlayHandler(Card.OnCardPlay);
                    _player.HandView.SetCardsDragHandler(OnCardDrag);
                    _player.HandView.SetCardsDropHandler(OnCardPlayDrop);
                    _player.HandView.SetCardsTapHandler(OnCardViewTap);
                    
                    _enemy.Hand.SetCardsPlayHandler(Card.OnCardPlay);
                    
                    // Death handlers are set up again for each party against its opposing army.
                    _player.Party.ActivateInbornDeathHandlers(_enemy);
                    
                    _player.PartyView.SetCardsDragHandler(OnCardHitDrag);
                    _player.PartyView.SetCardsDropHandler(OnCardHitDrop);
                    _player.PartyView.SetCardsTapHandler(OnCardViewTap);
                    
                    _enemy.Party.ActivateInbornDeathHandlers(_player);
                    
                    _enemy.PartyView.SetCardsTapHandler(OnCardViewTap);

                    // Set after every view and handler exists, so the setter can update the turn
                    // button and power bar; an enemy turn then waits 1.5 s before the AI acts.
                    battleState = (BattleState)(int)session.StateValues["BattleState"].Value;
                    if (battleState == BattleState.EnemyTurn)
                    {
                        _enemyTurnDelay = 1.5f;
                        _powerBar.IsPlayer(false, _enemy.Power, true);
                    }
                    _isRaining = (bool)session.StateValues["IsRaining"].Value;
                    if (_isRaining)
                    {
                        Gameplay.Instance.StartCataclysmEffect();
                    }
                }
            }
            if ((bool)session.StateValues["UnlockCards"].Value)
            {
                _cardsSplash = CardsSplashController.Create();
                _cardsSplash.transform.parent = transform;
                _cardsSplash.LoadState(session);
                _cardsSplash.Show(false, OnCardsUpdated);
            }
        }
    }

    /// <summary>
    /// Returns null to ignore the back button. That happens while locked, in a battle with no exit
    /// control, and while picking for a forced invasion. In battle, back opens or closes the exit
    /// control and keeps the page locked until that finishes; otherwise back exits to the map.
    /// </summary>
    public Action OnBackButtonPressed
    {
        get
        {
            if (IsLocked)
            {
                return null;
            }
            if (_isBattle && _exitControl == null)
            {
                return null;
            }
            if (_isBattle)
            {
                return () =>
                {
                    IsLocked = true;
                    _exitControl.OpenOrClose(() => IsLocked = false);
                };
            }
            if (_forcedInvasion)
            {
                return null;
            }
            return () =>
            {
                IsLocked = true;
                Help.ExitToMap(false);
            };
        }
    }

    /// <summary>
    /// Signature of Simulation.Execute, assigned in AITurnCoroutine and run on a worker task.
    /// </summary>
    private delegate Node.Action ExecuteDelegate(Army player, Army hero);

    /// <summary>
    /// Runs the war tutorial on the picking screen, only while the war tutorial is on and the home
    /// invasion tutorial is off. It first disables every control, and each step turns back on only
    /// what it needs. Steps advance elsewhere: 0 to 1 when the upgrade dialog closes, 1 to 2 and 3
    /// to 4 in OnCardPickDrop, and 4 to 5 on the attack button.
    /// </summary>
    private void ShowCurrentTutorial()
    {
        if (Player.RealPlayer.HomeInvasionTutorialEnabled
             || !Player.RealPlayer.WarTutorialEnabled)
        {
            return;
        }

        _cards.Factions.UserInteractive = false;
        _cards.CardsMenu.UserInteractive = false;
        _cards.PanOnCardsEnabled(false);
        if (_startBattle != null)
        {
            _startBattle.State = KButton.States.Disabled;
        }
        Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
        QuestControl.Instance.HideButton();

        switch (Player.RealPlayer.WarTutorialStep)
        {
            // Step 0 queues the intro messages and ends pointing at the card menu.
            case 0:
                TutorialControl.Instance.AddStep(
                    22);
                TutorialControl.Instance.AddStep(
                    32);
                TutorialControl.Instance.AddStep(
                    33);
                TutorialControl.Instance.AddStep(
                    62);
                TutorialControl.Instance.AddStep(
                    25,
                    _cards.CardsMenu.transform.position.Translate(0f, 60f), true, null);
                break;
            // Step 1 allows panning and shows a drag from the card menu down to the hand.
            case 1:
                _cards.PanOnCardsEnabled(true);
                TutorialControl.Instance.AddStep(
                    24,
                    () => TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, 60f), 3, true),
                    () => TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, -40f),
                     _player.HandView.transform.position, -1, false));
                break;
            // Step 2 unlocks faction selection only; choosing a faction moves on to step 3.
            case 2:
                _startBattle.State = KButton.States.Disabled;
                _cards.Factions.UserInteractive = true;
                _cards.PanOnCardsEnabled(false);
                TutorialControl.Instance.AddStep(
                    26,
                    _cards.Factions.transform.position.Translate(180f, -40f), null);
                // A handler is added on each visit to step 2, and the step check makes sure only
                // the first change does anything.
                _cards.Factions.SelectedChanged += (selected, idx) =>
                {
                    if (Player.RealPlayer.WarTutorialStep == 2)
                    {
                        TutorialHand.DestroyHand();
                        Player.RealPlayer.WarTutorialStep = 3;
                        ShowCurrentTutorial();
                    }
                };
                break;
            // Step 3 locks factions again and shows the same drag as step 1 from a slightly lower
            // point.
            case 3:
                _cards.PanOnCardsEnabled(true);
                _cards.Factions.UserInteractive = false;
                TutorialControl.Instance.AddStep(
                    27,
                    () => TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, 40f), 3, true),
                    () => TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, -40f),
                     _player.HandView.transform.position, 1, false));
                break;
            // Step 4 unlocks everything and enables the attack button, whose press shows tutorial
            // step 29 before the battle starts.
            case 4:
                _cards.PanOnCardsEnabled(true);
                _cards.CardsMenu.UserInteractive = true;
                _cards.Factions.UserInteractive = true;
                _startBattle.State = KButton.States.Normal;
                TutorialControl.Instance.AddStep(
                    28);
                break;
        }
    }
}
