/*
 * Drives the army hall and card battles through GamePlayer the way a person would, by tapping,
 * dragging and waiting. It then reads the outcome from the text GamePlayer.Screen returns and from
 * the game's card and player data. The job tests start from Run and skipped tutorials and move
 * between screens by object paths. The rules tests build Army, Card and CardsCollection objects
 * directly and call Hit, OnPlay and Simulation.Execute with no views. IapHelper.Reset runs both
 * when a test starts and after it ends, around PaidPurchasesToAnswer, which one test sets.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AndroidJava;
using CaptainRevolution.Player;
using CCG;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // The army hall, cards and card battles: each job driven through the player as a person would, then the
    // rules the battles rest on (damage, shields, healing, abilities, the AI's choice and the end of a battle).
    [Collection("Engine")]
    public class ArmyTests : PlayerTests
    {
        public ArmyTests() : base("army")
        {
            // This runs after the base constructor, so each test meets the purchase helper freshly
            // reset.
            IapHelper.Reset();
        }

        public override void Dispose()
        {
            // The base disposal runs first, and the helper is then reset again so what this test
            // set on it does not outlast it.
            base.Dispose();
            IapHelper.Reset();
        }

        #region Driving the player

        // A returning player (the tutorials done) starts a campaign: the world map of a new game.
        private void NewGameOnTheMap()
        {
            // The player is made a returning one before Campaign is tapped; the three-second wait
            // lets the map come up.
            Run();
            Alpha.Player.RealPlayer.SkipTutorial();
            Do("tap Campaign", "wait 3");
        }

        // The central button of the map opens the army hall to manage the cards.
        private void OpenTheHall()
        {
            NewGameOnTheMap();
            Do("tap CentralButton", "wait 3");
        }

        // Bananastan is invaded: the hall opens to pick the party.
        private void PrepareAnInvasion()
        {
            NewGameOnTheMap();
            // The battle tests later read this region as Regions.Instance.All[1]. The popup must
            // ask before the invasion goes ahead.
            Do("tap Region01", "wait 2");
            Assert.Contains("\"Invade this region?\"", GamePlayer.Screen("PopupDialog"));
            Do("tap YesButton", "wait 4");
        }

        private static GameObject Find(string path)
        {
            // Resolve fills in error when the path matches nothing, and the assertion shows that
            // message. A bad path therefore fails here with a reason, not later with a null
            // reference.
            GameObject found = GamePlayer.Resolve(path, out string error);
            Assert.True(found != null, error);
            return found;
        }

        // Drags the object at path until it lies over the target point.
        private string DragTo(string path, Vector3 target)
        {
            Vector3 from = Find(path).transform.position;
            // The drag command takes a distance, not a point. An object at (100, 200) sent to
            // (640, 100) becomes "drag path 540 -100", formatted in the invariant culture so
            // decimals use a dot on any machine.
            return Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", path, target.x - from.x, target.y - from.y));
        }

        // The dialog in front: the first object the modal camera shows.
        private static string FrontDialog()
        {
            // The header line is skipped. Two leading spaces mark a direct child of the modal
            // camera, three a deeper one, and the Fade child is passed over. First throws when no
            // such line exists.
            string line = GamePlayer.Screen("modalCamera").Split('\n').Skip(1).First(l => l.StartsWith("  ") && !l.StartsWith("   ") && !l.StartsWith("  Fade ")).Trim();
            // The object's name is the text up to the first space of that line.
            return line.Substring(0, line.IndexOf(' '));
        }

        private static string Text(string path)
        {
            string line = GamePlayer.Screen(path).Split('\n')[0];
            int quote = line.IndexOf('"');
            // Returns what lies between the first quote and the line's last character, which is
            // taken to be the closing quote. For the line X "OK" the quote is at 2, giving
            // Substring(3, 6-2-2), so OK; a line with no quote gives null.
            return quote < 0 ? null : line.Substring(quote + 1, line.Length - quote - 2);
        }

        // Waits up to the seconds given for the battle's result title; returns it.
        private string WaitForTheResult(int seconds)
        {
            // Polls every quarter second, so it makes seconds*4 waits (600 gives 2400). It returns
            // as soon as ResultTitle exists, or null if it never does.
            for (int i = 0; i < seconds * 4; i++)
            {
                Do("wait 0.25");
                if (GamePlayer.Resolve("ResultTitle", out _) != null)
                    return Text("ResultTitle");
            }
            return null;
        }

        private static ArmyHeroView HeroView(bool player)
        {
            // The two hero views are told apart by side: x below 640 is the player's. Single
            // throws unless exactly one view lies on the side asked for.
            return UnityEngine.Object.FindObjectsOfType<ArmyHeroView>().Single(v => v.transform.position.x < 640 == player);
        }

        private static CardData Data(Card.Type type)
        {
            // CardsLibrary.Cards is indexed by the integer value of the card type.
            return CardsLibrary.Cards[(int)type];
        }

        #endregion

        #region Jobs

        [Fact]
        public void TheHallShowsTheCollectionOfEachFaction()
        {
            OpenTheHall();

            Assert.Equal(GameSession.States.Army, GameSession.Current.State);
            string picker = GamePlayer.Screen("SceneRoot/Army/CardsPicker");
            Assert.Contains("\"Police\"", picker);
            Assert.Contains("Patrol (", picker);
            Assert.Contains("Dog (", picker);
            Assert.Contains("\"1. Drag cards into your party.\"", GamePlayer.Screen("SceneRoot/Army/Rest"));

            // A card looked at goes back to its place in the column
            Vector3 dog = Find("Cards/Dog").transform.position;
            // Tapping opens the card and "back" closes it. The card must then return to exactly
            // the position it had in the column.
            Do("tap Cards/Dog", "wait 1", "back", "wait 3");
            Assert.Equal(dog, Find("Cards/Dog").transform.position);

            // Switching to the next faction replaces the column, so Patrol is gone and Miner and
            // Sniper appear.
            Do("tap Factions/Right", "wait 2");
            string cards = GamePlayer.Screen("SceneRoot/Army/CardsPicker/Cards");
            Assert.Contains("Miner (", cards);
            Assert.Contains("Sniper (", cards);
            Assert.DoesNotContain("Patrol (", cards);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void APartyPickedBeforeABattleStaysAfterQuittingAndRestarting()
        {
            PrepareAnInvasion();
            Vector3 hand = Find("SceneRoot/Army/PlayerHand").transform.position;

            DragTo("Cards/Patrol", hand);
            DragTo("Cards/Dog", hand);
            Do("wait 1");
            Assert.Contains("Patrol (", GamePlayer.Screen("SceneRoot/Army/PlayerHand"));
            // Reputation shows as a row of X. With Patrol and Dog it reads XX, and taking Patrol
            // out gives back three, making XXXXX.
            Assert.Equal("XX", Text("RepLeft"));

            // Out of the party again: dragged off the hand, its reputation comes back
            Do("drag PlayerHand/CardsWheel/Patrol 0 300", "wait 1");
            Assert.DoesNotContain("Patrol (", GamePlayer.Screen("SceneRoot/Army/PlayerHand"));
            Assert.Equal("XXXXX", Text("RepLeft"));

            // Run restarts the game, and the party and reputation must come back as they were
            // left.
            Run();

            string party = GamePlayer.Screen("SceneRoot/Army/PlayerHand/CardsWheel");
            Assert.Contains("Dog (", party);
            Assert.DoesNotContain("Patrol (", party);
            Assert.Equal("XXXXX", Text("RepLeft"));
            Assert.Equal("", Errors());
        }

        [Fact]
        public void UpgradeTakesItsPriceRaisesTheCardAndIsRefusedWithoutCoins()
        {
            OpenTheHall();
            // A fresh player holds 100 star coins, exactly the first upgrade's price on the
            // counter.
            Assert.Equal(100, Alpha.Player.RealPlayer.StarCoins);

            Do("tap Cards/Patrol", "wait 1");
            Assert.Equal("100", Text("Patrol/Back/ContentBack/Content/Upgrade/Counter"));
            Do("tap Upgrade", "wait 5");

            // The upgrade spends all 100 coins and raises Patrol to level 2, with attack 4 and the
            // HP from HP[1]. The next price becomes 200.
            Assert.Equal(0, Alpha.Player.RealPlayer.StarCoins);
            Assert.Equal("0", Text("TopPanel/Coins/Text"));
            Assert.Equal(2, Data(Card.Type.Patrol).Level);
            Assert.Equal("4", Text("Patrol/Back/ATK/Text"));
            Assert.Equal(Data(Card.Type.Patrol).HP[1].ToString(), Text("Patrol/Back/HP/Text"));
            Assert.Equal("200", Text("Patrol/Back/ContentBack/Content/Upgrade/Counter"));

            // 200 coins needed, none left: the black market is offered and nothing changes
            Do("tap Upgrade", "wait 2");
            // With 200 needed and 0 held, the black market dialog comes to the front instead.
            Assert.Equal("BlackMarketDialog", FrontDialog());
            Assert.Equal(2, Data(Card.Type.Patrol).Level);
            Assert.Equal(0, Alpha.Player.RealPlayer.StarCoins);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void UnlockingACardTakesCoinsAndShowsTheCardItBrought()
        {
            OpenTheHall();
            // Police is faction 0, and tokens and promo cards are left out. Level*10+Collected
            // grows with a new level or a new copy; level 1 with 3 copies counts 13.
            var police = CardsLibrary.Cards.Where(c => c.Faction == 0 && !c.IsToken && !c.IsPromo).ToList();
            int before = police.Sum(c => c.Level * 10 + c.Collected);
            var levels = police.ToDictionary(c => c.Type, c => c.Level);

            Do("drag SceneRoot/Army/CardsPicker/Cards 0 -340", "wait 2", "tap BuyCard", "wait 2");
            Assert.Contains("\"Unlock new cards for your army\"", GamePlayer.Screen("UnlockCardDialog"));
            // The unlock spends the coins; the eight-second wait covers the card flipping into its
            // dialog.
            Do("tap UnlockCard/Background/Stars", "wait 8");

            // The card flips over into its dialog: a new card, or one more copy of a card the player has
            string card = FrontDialog();
            Assert.Contains("[UnitUpgradeDialog]", GamePlayer.Screen("modalCamera/" + card).Split('\n')[0]);
            // The dialog object is named after the card type, so its name parses back to the type
            // and its data.
            CardData got = Data((Card.Type)Enum.Parse(typeof(Card.Type), card));
            Assert.Equal(0, got.Faction);
            Assert.True(got.Level >= 1);
            // "New card!" must show exactly when the card's level was 0 before the unlock.
            Assert.Equal(levels[got.Type] == 0, GamePlayer.Screen("modalCamera/" + card).Contains("\"New card!\""));
            Assert.True(police.Sum(c => c.Level * 10 + c.Collected) > before);
            Assert.Equal(0, Alpha.Player.RealPlayer.StarCoins);

            Do("tap modalCamera/" + card + "/Back/CloseButton", "wait 3");
            // Screen answers with this sentence when no object has the name, so both the dialog
            // and the splash must be gone.
            Assert.Equal("nothing on screen is called modalCamera", GamePlayer.Screen("modalCamera"));
            Assert.Equal("nothing on screen is called CardsSplashController", GamePlayer.Screen("CardsSplashController"));
            Assert.Contains("[CardPicker]", GamePlayer.Screen("SceneRoot/Army/CardsPicker"));
            Assert.Equal("", Errors());
        }

        [Fact]
        public void TenCardsAreBoughtInTheStoreAndFlipOpenTogether()
        {
            OpenTheHall();
            Do("drag SceneRoot/Army/CardsPicker/Cards 0 -340", "wait 2", "tap BuyCard", "wait 2", "tap moreCards", "wait 2");
            Assert.Contains("\"Unlock 10 cards\"", GamePlayer.Screen("UnlockSeveralCards"));

            // The store answers that it is not paid: the offer stays and no card comes
            Do("tap InAppOfferButton/Buy", "wait 2");
            Assert.Contains("[UnlockSeveralCardsControl]", GamePlayer.Screen("UnlockSeveralCards"));
            Assert.Equal("nothing on screen is called CardsSplashController", GamePlayer.Screen("CardsSplashController"));

            int before = CardsLibrary.Cards.Sum(c => c.Level * 10 + c.Collected);
            // The tap above showed the store answering "not paid"; setting 1 lets the next
            // purchase succeed.
            IapHelper.PaidPurchasesToAnswer = 1;
            Do("tap InAppOfferButton/Buy", "wait 3");
            string splash = GamePlayer.Screen("CardsSplashController");
            // The ten face-down cards are direct children whose lines start with "card (". After
            // "Open all", none are left and ten CardView objects are listed.
            Assert.Equal(10, splash.Split('\n').Count(l => l.StartsWith("  card (")));
            Assert.Equal("Open all", Text("CardsSplashController/Background/Button/Label"));

            Do("tap CardsSplashController/Background/Button", "wait 15");
            splash = GamePlayer.Screen("CardsSplashController");
            Assert.Equal(0, splash.Split('\n').Count(l => l.StartsWith("  card (")));
            Assert.Equal(10, splash.Split('\n').Count(l => l.Contains("[CardView")));
            Assert.Contains("\"New card!\"", splash);
            Assert.Equal("OK", Text("CardsSplashController/Background/Button/Label"));
            // The sum is expected to grow by at least one for each of the ten cards bought.
            Assert.True(CardsLibrary.Cards.Sum(c => c.Level * 10 + c.Collected) >= before + 10);

            Do("tap CardsSplashController/Background/Button", "wait 3");
            Assert.Equal("", Errors());
        }

        [Fact]
        public void ABattleIsPlayedTurnByTurnWithTheCardsAbilities()
        {
            PrepareAnInvasion();
            Vector3 hand = Find("SceneRoot/Army/PlayerHand").transform.position;
            DragTo("Cards/Patrol", hand);
            DragTo("Cards/Armoured", hand);
            Do("tap Attack", "wait 10");

            Assert.Equal("42", HeroView(true).HpText.Text);
            Assert.Equal("40", HeroView(false).HpText.Text);
            Card patrol = Find("PlayerHand/CardsWheel/Patrol").GetComponent<CardView>().Card;
            Army army = patrol.Army;
            // The first turn gives 3 power.
            Assert.Equal(3, army.Power);

            // Played into the first slot: the power is spent, its shield shows and haste lets it attack at once
            DragTo("PlayerHand/CardsWheel/Patrol", Find("PlayerParty/Slot0").transform.position);
            Do("wait 2");
            Assert.Same(patrol, army.Party[0]);
            // Playing Patrol spends all 3 power.
            Assert.Equal(0, army.Power);
            Assert.Contains("Shield (", GamePlayer.Screen("PlayerParty/Patrol"));
            Assert.True(patrol.AbleToAttack);

            DragTo("PlayerParty/Patrol", HeroView(false).transform.position);
            Do("wait 1");
            // Dragging a party card onto the enemy hero attacks it. 40 falls to 37, so Patrol hits
            // for 3 at level 1.
            Assert.Equal("37", HeroView(false).HpText.Text);
            Assert.False(patrol.AbleToAttack);
            Assert.False(army.Hero.Active);

            // Nothing more to do: the enemy plays its turn, then the player's next turn has one power more
            for (int i = 0; i < 120 && !army.Hero.Active; i++)
                Do("wait 0.5");
            // The loop allows up to 60 s of half-second waits for the enemy turn. The player's
            // next turn raises MaxPower from 3 to 4 and refills Power to it.
            Assert.True(army.Hero.Active);
            Assert.Equal(4, army.MaxPower);
            Assert.Equal(4, army.Power);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void AnAutoBattleEndsInAWinOrALossWithItsReward()
        {
            PrepareAnInvasion();
            DragTo("Cards/Patrol", Find("SceneRoot/Army/PlayerHand").transform.position);
            Do("tap Attack", "wait 10", "tap OpenButton", "wait 1", "tap AutoBattleButton");

            // 2400 quarter-second polls leave room for a whole automatic battle. Either result
            // passes, each with its own text, region state and win count.
            string title = WaitForTheResult(600);

            Region bananastan = Regions.Instance.All[1];
            Assert.Equal(1, Alpha.Player.RealPlayer.CardBattles);
            if (title == "Victory")
            {
                Assert.Equal("Bananastan is yours!", Text("ResultText"));
                Assert.Equal(Region.States.Owned, bananastan.State);
                Assert.Equal(1, Alpha.Player.RealPlayer.CardBattlesWon);
            }
            else
            {
                Assert.Equal("Defeat", title);
                Assert.Equal("Your army was defeated.", Text("ResultText"));
                Assert.NotEqual(Region.States.Owned, bananastan.State);
                Assert.Equal(0, Alpha.Player.RealPlayer.CardBattlesWon);
            }

            // Back on the world map, the next turn
            Do("wait 6");
            Assert.Contains("[WorldMap]", GamePlayer.Screen("SceneRoot/TheMap"));
            Assert.Equal("nothing on screen is called Army", GamePlayer.Screen("Army"));
            Assert.Equal("", Errors());
        }

        [Fact]
        public void RetreatingLosesTheBattle()
        {
            PrepareAnInvasion();
            DragTo("Cards/Patrol", Find("SceneRoot/Army/PlayerHand").transform.position);
            Do("tap Attack", "wait 10");

            Do("tap OpenButton", "wait 1");
            // The exit control warns first. ExitButton confirms the retreat, and the battle then
            // ends as a Defeat.
            Assert.Equal("Leave the battle? It will be lost.", Text("ExitControl/Back/Text"));
            Do("tap ExitButton");

            Assert.Equal("Defeat", WaitForTheResult(20));
            Assert.Equal(1, Alpha.Player.RealPlayer.CardBattles);
            Assert.Equal(0, Alpha.Player.RealPlayer.CardBattlesWon);
            Assert.NotEqual(Region.States.Owned, Regions.Instance.All[1].State);
            Do("wait 6");
            Assert.Contains("[WorldMap]", GamePlayer.Screen("SceneRoot/TheMap"));
            Assert.Equal("", Errors());
        }

        #endregion

        #region Rules

        // Battle rules without views, as the AI's simulation plays them; card levels from a fresh player (level 1).
        private static void FreshPlayer()
        {
            // The upgrade job changes card levels, and the numbers in these tests rely on a new
            // Player replacing the global one each time.
            Alpha.Player.RealPlayer = new Alpha.Player();
            Alpha.Player.RealPlayer.SkipTutorial();
        }

        private static Card NewCard(Card.Type type)
        {
            // With OnPlay set to Card.OnCardPlay, playing the card runs its abilities as in a
            // battle.
            return new Card(Data(type)) { OnPlay = Card.OnCardPlay };
        }

        private static Army NewArmy(bool player, int heroHp, params Card.Type[] party)
        {
            // Each army starts at 3 of 3 power with a hero of the given HP. The listed party cards
            // fill slots from 0 upward.
            var army = new Army { IsPlayer = player, MaxPower = 3, Power = 3 };
            army.Hero = new ArmyHero(player, heroHp) { Army = army };
            army.Hand = new CardsCollection(army, CardsCollection.Type.Hand);
            army.Party = new CardsCollection(army, CardsCollection.Type.Party);
            for (int i = 0; i < party.Length; i++)
                army.Party.Insert(i, NewCard(party[i]));
            return army;
        }

        // Puts a card from the hand into a slot and plays it, as the battle does.
        private static Card Play(Army army, Army enemy, Card.Type type, int slot)
        {
            Card card = NewCard(type);
            army.Party.Insert(slot, card);
            // The enemy is passed as the opponent, and the last two arguments are left null.
            card.OnPlay(card, enemy, null, null);
            return card;
        }

        /// <summary>
        /// Worked from the rows: Hammer has 4 HP and 4 attack, Farmer 5 HP and 1 attack, so Hammer
        /// on Farmer leaves 3 and 1. Dog's 3 attack leaves Hammer at 1 while Dog dies. Patrol, with
        /// 1 HP and a shield, loses the shield instead of HP whether it strikes or is struck, while
        /// Hammer takes its 3. Airplane takes nothing back and kills Hammer. A card at 0 HP leaves
        /// its slot, which the two "lives" columns check.
        /// </summary>
        [Theory]
        [InlineData(Card.Type.Hammer, Card.Type.Farmer, 3, 1, true, true)]
        [InlineData(Card.Type.Hammer, Card.Type.Dog, 1, 0, true, false)]
        [InlineData(Card.Type.Dog, Card.Type.Hammer, 0, 1, false, true)]
        [InlineData(Card.Type.Patrol, Card.Type.Hammer, 1, 1, true, true)]
        [InlineData(Card.Type.Hammer, Card.Type.Patrol, 1, 1, true, true)]
        [InlineData(Card.Type.Airplane, Card.Type.Hammer, 3, 0, true, false)]
        public void AHitTradesAttackForHealthShieldsTakeTheFirstAndShotsTakeNoneBack(
            Card.Type attackerType, Card.Type targetType, int attackerHp, int targetHp, bool attackerLives, bool targetLives)
        {
            FreshPlayer();
            Army player = NewArmy(true, 30, attackerType);
            Army enemy = NewArmy(false, 30, targetType);
            Card attacker = player.Party[0];
            Card target = enemy.Party[0];

            attacker.Hit(target);

            Assert.Equal(attackerHp, attacker.HP);
            Assert.Equal(targetHp, target.HP);
            Assert.Equal(attackerLives, player.Party[0] == attacker);
            Assert.Equal(targetLives, enemy.Party[0] == target);
            Assert.False(attacker.HaveShield);
            Assert.False(target.HaveShield);
            Assert.True(attacker.AttackedThisTurn);
        }

        [Fact]
        public void AHitOnTheHeroCostsTheAttackerNothing()
        {
            FreshPlayer();
            Army player = NewArmy(true, 30, Card.Type.Hammer);
            Army enemy = NewArmy(false, 30);

            player.Party[0].Hit(enemy.Hero);

            // Hammer's 4 attack takes the hero from 30 to 26, and Hammer keeps its 4 HP because
            // the hero strikes nothing back.
            Assert.Equal(26, enemy.Hero.HP);
            Assert.Equal(4, player.Party[0].HP);
        }

        [Theory]
        [InlineData(Card.Type.Rad, 30, 2, 1)]
        [InlineData(Card.Type.Machinegunman, 30, 3, 1)]
        [InlineData(Card.Type.DieHard, 25, 4, 1)]
        public void DamageAbilitiesHitWhenPlayedAndShieldsTakeTheFirstShot(Card.Type played, int heroHp, int hammerHp, int patrolHp)
        {
            FreshPlayer();
            Army player = NewArmy(true, 30);
            Army enemy = NewArmy(false, 30, Card.Type.Hammer, Card.Type.Patrol);

            Play(player, enemy, played, 0);

            // Rad takes 2 from Hammer and Machinegunman 1. Both only strip Patrol's shield and
            // leave its 1 HP. DieHard instead hits the hero for 5, 30 to 25, and touches no unit,
            // so Patrol keeps its shield.
            Assert.Equal(heroHp, enemy.Hero.HP);
            Assert.Equal(hammerHp, enemy.Party[0].HP);
            Assert.Equal(patrolHp, enemy.Party[1].HP);
            Assert.Equal(played == Card.Type.DieHard, enemy.Party[1].HaveShield);
        }

        [Fact]
        public void ShieldsAreRemovedByDeshieldingAndGivenByTheirAura()
        {
            FreshPlayer();
            Army player = NewArmy(true, 30, Card.Type.Hammer);
            Army enemy = NewArmy(false, 30, Card.Type.Patrol);

            Play(player, enemy, Card.Type.Amie, 1);
            // Amie, played beside Hammer, gives it a shield. The enemy's Bodybuilder then removes
            // shields on both sides, Patrol's own included.
            Assert.True(player.Party[0].HaveShield);

            Play(enemy, player, Card.Type.Bodybuilder, 1);
            Assert.False(player.Party[0].HaveShield);
            Assert.False(enemy.Party[0].HaveShield);
        }

        [Fact]
        public void HealingRaisesTheHeroAndTheNurseMendsAWoundedUnitUpToItsMaximum()
        {
            FreshPlayer();
            Army player = NewArmy(true, 20, Card.Type.Hammer, Card.Type.Farmer);
            Army enemy = NewArmy(false, 30);
            Card hammer = player.Party[0];
            hammer.HP = 2;

            Play(player, enemy, Card.Type.DragDealer, 2);
            // Hammer is down to 2 of its 4 HP, and DragDealer heals the player's hero by 5, from
            // 20 to 25.
            Assert.Equal(25, player.Hero.HP);

            Card nurse = Play(player, enemy, Card.Type.Nurse, 3);
            // Three end-of-turn passes run only on units that have an OnEndOfTurn. Hammer climbs
            // from 2 to its maximum of 4 and no further, Farmer stays at 5 and the nurse stays
            // full.
            for (int turn = 1; turn <= 3; turn++)
                player.Party.ApplyToAllUnits(c => c.OnEndOfTurn(c, enemy, null, null), c => c.OnEndOfTurn != null);

            Assert.Equal(4, hammer.HP);
            Assert.Equal(hammer.MaxHP, hammer.HP);
            Assert.Equal(5, player.Party[1].HP);
            Assert.Equal(nurse.MaxHP, nurse.HP);
        }

        [Fact]
        public void HasteLetsAPlayedCardAttackAtOnceAndAnAuraLendsAttackWhileItLives()
        {
            FreshPlayer();
            Army player = NewArmy(true, 30);
            Army enemy = NewArmy(false, 30, Card.Type.Hammer);

            Card ferrari = Play(player, enemy, Card.Type.Ferrari, 0);
            Card farmer = Play(player, enemy, Card.Type.Farmer, 1);
            Assert.True(ferrari.AbleToAttack);
            Assert.False(farmer.AbleToAttack);

            Card police = Play(player, enemy, Card.Type.Police, 2);
            // Ferrari has haste and Farmer does not. Police's aura lends +1 attack to both, 4 to 5
            // and 1 to 2.
            Assert.Equal(5, ferrari.ATK);
            Assert.Equal(2, farmer.ATK);

            // Hammer is untapped so it can attack Police. Once Police is killed its slot is empty
            // and both bonuses are gone.
            enemy.Party[0].Untap();
            enemy.Party[0].Hit(police);
            Assert.Null(player.Party[2]);
            Assert.Equal(4, ferrari.ATK);
            Assert.Equal(1, farmer.ATK);
        }

        [Fact]
        public void TheAiPlaysACardItCanPayIntoAFreeSlot()
        {
            FreshPlayer();
            Army player = NewArmy(true, 30);
            Army enemy = NewArmy(false, 30, Card.Type.Hammer);
            enemy.Hand.Add(NewCard(Card.Type.Harvester));
            enemy.Hand.Add(NewCard(Card.Type.Farmer));

            // Execute returns the move chosen for the second army. It plays hand card 1, Farmer,
            // into free slot 1 and passes over Harvester at index 0. Both cards stay in the hand,
            // because Execute only chooses the move.
            Node.Action action = Simulation.Execute(player, enemy);

            Assert.Equal(Node.Action.Type.Play, action.Move);
            Assert.Equal(1, action.Source);
            Assert.Equal(1, action.Target);
            Assert.Equal(2, enemy.Hand.Count);
        }

        [Fact]
        public void TheAiHitsTheHeroForTheKillButMustHitATauntFirst()
        {
            FreshPlayer();
            Army player = NewArmy(true, 4, Card.Type.Farmer);
            Army enemy = NewArmy(false, 30, Card.Type.Hammer);
            enemy.Party[0].Untap();

            // The player's hero has 4 HP, exactly Hammer's attack, so the AI hits it from slot 0,
            // with target -1 meaning the hero. Once Lawyer is played, Farmer in slot 0 has Taunt
            // and becomes the forced target.
            Node.Action kill = Simulation.Execute(player, enemy);
            Assert.Equal(Node.Action.Type.Hit, kill.Move);
            Assert.Equal(0, kill.Source);
            Assert.Equal(-1, kill.Target);

            Play(player, enemy, Card.Type.Lawyer, 1);
            Assert.True(player.Party[0].Have(Ability.Taunt));
            Node.Action forced = Simulation.Execute(player, enemy);
            Assert.Equal(Node.Action.Type.Hit, forced.Move);
            Assert.Equal(0, forced.Target);
        }

        [Fact]
        public void TheAiEndsItsTurnWithNothingLeftToDo()
        {
            FreshPlayer();
            Army player = NewArmy(true, 30, Card.Type.Farmer);
            Army enemy = NewArmy(false, 30, Card.Type.Hammer);
            enemy.Hand.Add(NewCard(Card.Type.Harvester));

            // Hammer was never untapped and only Harvester is in hand, so ending the turn is the
            // move expected.
            Assert.Equal(Node.Action.Type.EndTurn, Simulation.Execute(player, enemy).Move);
        }

        [Fact]
        public void ABattleIsOverForASideWhoseHeroFallsOrWhoseCardsAreGone()
        {
            FreshPlayer();
            Army player = NewArmy(true, 4, Card.Type.Farmer);
            Army enemy = NewArmy(false, 30, Card.Type.Hammer);
            // Weight becomes int.MinValue for a side that has lost. That happens first when
            // Hammer's 4 takes the 4-HP hero to 0, then when Dog, the only card, dies and leaves
            // hand and party empty.
            Assert.NotEqual(int.MinValue, player.Weight);

            enemy.Party[0].Hit(player.Hero);
            Assert.Equal(0, player.Hero.HP);
            Assert.Equal(int.MinValue, player.Weight);

            Army empty = NewArmy(true, 30, Card.Type.Dog);
            enemy.Party[0].Hit(empty.Party[0]);
            Assert.True(empty.Hand.IsEmpty && empty.Party.IsEmpty);
            Assert.Equal(int.MinValue, empty.Weight);
        }

        #endregion
    }
}
