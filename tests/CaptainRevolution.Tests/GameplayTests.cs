/*
 * Plays the game end to end through the GamePlayer screen and tap driver, and checks the outcome
 * against the game's own state: GameSession.Current, the home region's factions, the question pool
 * and the real player's counters. Each test starts with NewGame, which runs the game afresh with
 * tutorials skipped and taps Campaign to reach the map. Run can be called again mid-test to
 * restart on the same saved data. The Jobs tests follow whole screens and end by requiring
 * Errors() to be empty. The Rules tests set money, reputations, region states or turns directly,
 * then call Gameplay methods such as UpdateFactionsEvents and EndTurn before checking.
 */
using System;
using System.IO;
using System.Linq;
using CaptainRevolution.Player;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // The game itself: the map, turns, questions, audience, reports, save and continue, the end. Driven through
    // the player as a person would; the rules under them through the game's own classes. A returning player: tutorials done.
    [Collection("Engine")]
    public class GameplayTests : PlayerTests
    {
        public GameplayTests() : base("game")
        {
        }

        // A new run of the game on the same data folder, without the last run's statics; the tutorials done.
        protected override void Run()
        {
            base.Run();
            // Runs on every start, restarts included, so a restarted game also opens with
            // tutorials done.
            Alpha.Player.RealPlayer.SkipTutorial();
        }

        private void NewGame()
        {
            Run();
            Do("tap Campaign", "wait 3");
            // The wait lets the campaign scene load; the state check fails at once if the map
            // never opened.
            Assert.Equal(GameSession.States.Map, GameSession.Current.State);
        }

        private static Region Home { get { return Regions.Instance.Home; } }

        private static int[] Reputations()
        {
            // Index i holds faction number i, the same numbering FactionId and Answer.Reputation
            // use, so these arrays can be compared and added position by position.
            return Home.Factions.Select(f => f.Reputation).ToArray();
        }

        // The question the audience pulled last.
        private static Question Pulled()
        {
            // Last() throws on an empty list, so call this only after a faction has been tapped.
            return QuestionsPool.GetQuestionById(GameSession.Current.RemovedQuestions.Last());
        }

        private static int[] Plus(int[] values, int[] changes)
        {
            // Adds position by position over the length of values, so changes must be at least as
            // long: [5, 5] plus [1, -2] gives [6, 3].
            return values.Select((v, i) => v + changes[i]).ToArray();
        }

        private static Vector3 MapPosition()
        {
            // The drag test compares the x of this position before and after each drag.
            return GameObject.Find("TheMap").GetComponentInChildren<MapContent>().transform.position;
        }

        // The first text the player shows for the object at PATH.
        private static string Shown(string path)
        {
            // Takes the text between the first quote on the first screen line and that line's last
            // character, taken to be the closing quote. For a line of length 10 with its quote at
            // index 5, Substring(6, 3) gives the three characters of "100". A line with no quote
            // gives null.
            string line = GamePlayer.Screen(path).Split('\n')[0];
            int quote = line.IndexOf('"');
            return quote < 0 ? null : line.Substring(quote + 1, line.Length - quote - 2);
        }

        #region Jobs

        [Fact]
        public void NewGameShowsTheMapAndTopPanelAndTheMapPansWhenDragged()
        {
            NewGame();

            // The first line of the scene root's description lists its components, so [Gameplay]
            // there means the gameplay scene is up.
            Assert.Contains("[Gameplay]", GamePlayer.Screen("SceneRoot").Split('\n')[0]);
            Assert.Equal("2,000,000", Shown("TopPanel/Money/Text"));
            Assert.Equal("100", Shown("TopPanel/Coins/Text"));
            Assert.Equal("1", Shown("TopPanel/Turns/Text"));
            string map = GamePlayer.Screen("TheMap");
            Assert.Contains("[MapController, MapGesture]", map);
            // Each map region is one line tagged [MapRegion] in the map's description, and 13 of
            // them are expected.
            Assert.Equal(13, map.Split('\n').Count(l => l.Contains("[MapRegion]")));
            Assert.Contains("\"Revolutia\"", map);
            Assert.Equal(Region.States.Owned, Home.State);

            // The map opens centred on the capital, past its left edge: the first drag brings the edge back in
            Vector3 start = MapPosition();
            Do("drag TheMap/Map -200 0", "wait 1");
            Vector3 edge = MapPosition();
            Do("drag TheMap/Map -100 0", "wait 1");
            Vector3 left = MapPosition();
            Do("drag TheMap/Map 100 0", "wait 1");
            Vector3 right = MapPosition();

            Assert.True(edge.x < start.x, "dragged left: " + start + " -> " + edge);
            Assert.True(left.x < edge.x, "dragged left: " + edge + " -> " + left);
            Assert.True(right.x > left.x, "dragged right: " + left + " -> " + right);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void ATurnAsksAQuestionAndTheAnswerChangesMoneyReputationAndTurns()
        {
            NewGame();
            int[] before = Reputations();

            // Region00 opens the audience of the home region, and Police pulls a question of
            // faction 0.
            Do("tap Region00", "wait 3", "tap Police", "wait 4");
            Question question = Pulled();
            Assert.Equal(0, question.FactionId);
            Assert.Equal(GameSession.States.Question, GameSession.Current.State);
            Assert.Equal(LangLibrary.GetText(question.Text), Shown("SceneRoot/Question"));
            Assert.Equal("Police", Shown("Question/Title"));
            Assert.StartsWith(LangLibrary.GetText(question.Positive.Text), Shown("YesButton/Label"));

            Do("tap YesButton", "wait 4");
            // Reputation changes apply on answering, but the turn counter still reads 1 until the
            // report's CentralButton ends the turn.
            Assert.Equal(Plus(before, question.Positive.Reputation), Reputations());
            Assert.Equal("1", Shown("TopPanel/Turns/Text"));

            Do("tap CentralButton", "wait 4");
            // The 2,000,000 start, less the answer's cost, less 100,000 upkeep: a cost of 50,000
            // leaves 1,850,000.
            int money = 2000000 - question.Positive.Cost - 100000;
            Assert.Equal(money, GameSession.Current.Money);
            Assert.Equal(Help.FormatMoney(money), Shown("TopPanel/Money/Text"));
            Assert.Equal("2", Shown("TopPanel/Turns/Text"));
            Assert.Equal(2, GameSession.Current.Turns);
            Assert.Equal(GameSession.States.Map, GameSession.Current.State);
            Assert.Equal(Plus(before, question.Positive.Reputation), Reputations());
            Assert.Equal("", Errors());
        }

        [Fact]
        public void AudienceShowsEachFactionsStandingAndAPlottersChoiceChangesIt()
        {
            NewGame();
            Home.Factions[0].Reputation = 3;
            Home.Factions[2].Reputation = 12;
            // UpdateFactionsEvents makes the game act on the hand-set reputations, so Police at 3
            // are already plotting when the audience opens.
            Gameplay.Instance.UpdateFactionsEvents(Home);

            Do("tap Region00", "wait 3");
            string panel = GamePlayer.Screen("FractionsPanel");
            Assert.Contains("\"Audience\"", panel);
            foreach (string name in new[] { "Police", "Military", "People", "Oligarchs", "Human rights defenders", "Mafia" })
                Assert.Contains("Label (", GamePlayer.Screen("FractionsPanel/" + name));
            // Button colours follow standing: Police at 3 are red, People at 12 money green, and
            // Mafia, as the new game left it, light teal.
            Assert.Equal(Palette.Red, GameObject.Find("Police").GetComponent<FactionButton>().NormalColor);
            Assert.Equal(Palette.MoneyGreen, GameObject.Find("People").GetComponent<FactionButton>().NormalColor);
            Assert.Equal(Palette.LightTeal, GameObject.Find("Mafia").GetComponent<FactionButton>().NormalColor);
            Assert.Equal("3", Shown("Police/Triangle/Disorder"));

            // The plotting police bring their plot; paying them off brings them back to 4, the others stay
            int[] before = Reputations();
            Do("tap Police", "wait 4");
            Assert.Equal(Question.Types.Plot, Pulled().Type);
            Assert.Equal(LangLibrary.GetText(Pulled().Text), Shown("SceneRoot/Question"));
            Do("tap NoButton", "wait 4");

            before[0] = 4;
            Assert.Equal(before, Reputations());
            // The payoff counts as the real player's first bribe.
            Assert.Equal(1, Alpha.Player.RealPlayer.TotalBribes);
            Do("tap CentralButton", "wait 4");
            // The plot is gone once the turn has ended.
            Assert.Null(Home.Factions[0].ActiveTrouble);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void TheReportShowsWhatChangedAndTheRegionsReportKeepsIt()
        {
            NewGame();

            Do("tap Region00", "wait 3", "tap Mafia", "wait 4", "tap NoButton", "wait 4");
            Answer answer = Pulled().Negative;
            Assert.Equal("Report", Shown("Report/Title"));
            // Report rows are in display order, and FACTIONS_ORDER maps each row to the faction
            // number that indexes Reputation. A gain gets a plus sign and anything else is shown
            // plain: 2 as +2, 0 as 0, -3 as -3.
            for (int row = 0; row < 6; row++)
            {
                int faction = GameConst.FACTIONS_ORDER[row];
                string changes = answer.Reputation[faction] > 0 ? "+" + answer.Reputation[faction] : answer.Reputation[faction].ToString();
                Assert.Equal(changes, Shown("Report/Table/" + row + "/Changes"));
            }

            // The region pin opens the region info, whose back side repeats the last turn's
            // report.
            Do("tap CentralButton", "wait 4", "tap Region00/Pin", "wait 2");
            Assert.Equal("Revolutia", Shown("RegionInfo/Back/Title"));
            // Last income is minus the cost, less 100,000 upkeep: a cost of 50,000 gives -150,000
            // before formatting.
            Assert.Equal(Help.FormatMoney(-answer.Cost - 100000), Shown("RegionInfo/Back/LastIncome"));
            for (int row = 0; row < 6; row++)
            {
                int faction = GameConst.FACTIONS_ORDER[row];
                string changes = answer.Reputation[faction] > 0 ? "+" + answer.Reputation[faction] : answer.Reputation[faction].ToString();
                Assert.Equal(changes, Shown("RegionInfo/Back/Table/" + row + "/Changes"));
            }
            Assert.Equal("", Errors());
        }

        [Fact]
        public void QuittingMidGameAndRestartingOpensTheSameTurnMoneyAndReputation()
        {
            NewGame();
            Do("tap Region00", "wait 3", "tap Police", "wait 4", "tap YesButton", "wait 4", "tap CentralButton", "wait 4");
            // The second turn is left open on a Mafia question, so the restart below must bring
            // back a half-played turn.
            Do("tap Region00", "wait 3", "tap Mafia", "wait 4");
            string question = Shown("SceneRoot/Question");
            int money = GameSession.Current.Money;
            int[] reputations = Reputations();

            // Restarts on the same data; the question, turn 2, money and reputations must come
            // back from what the game itself stored.
            Run();

            Assert.Equal(GameSession.States.Question, GameSession.Current.State);
            Assert.Equal(question, Shown("SceneRoot/Question"));
            Assert.Equal("Mafia", Shown("Question/Title"));
            Assert.Equal("2", Shown("TopPanel/Turns/Text"));
            Assert.Equal(Help.FormatMoney(money), Shown("TopPanel/Money/Text"));
            Assert.Equal(reputations, Reputations());
            Assert.Equal("", Errors());
        }

        [Fact]
        public void TheEndShowsTheResultAndPlayAgainAndMenuBothWork()
        {
            NewGame();
            // Money is cut to 100,000 so that ending this turn lands on the empty-treasury dialog.
            GameSession.Current.Money = 100000;
            Do("tap Region00", "wait 3", "tap Police", "wait 4", "tap NoButton", "wait 4", "tap CentralButton", "wait 4");

            Assert.Contains("\"THE TREASURY IS EMPTY\"", GamePlayer.Screen("NoMoneyDialog"));
            // Button2 declines the way out and leads to the overthrow dialog; the rules test below
            // shows Button1 keeping the rule going.
            Do("tap NoMoneyDialog/Button2", "wait 2");
            Assert.Contains("\"The treasury is empty and the army is unpaid. You are overthrown.\"", GamePlayer.Screen("RevolutionDialog"));
            Do("tap RevolutionDialog/Button1", "wait 4");

            Assert.Equal(GameSession.States.Result, GameSession.Current.State);
            Assert.Equal("Your rule is over", Shown("Result/Title"));
            Assert.Equal("2", Shown("Result/Turns/Label"));
            Assert.Equal("Play again", Shown("AgainButton/Label"));
            Assert.Equal("Menu", Shown("HomeButton/Label"));
            Assert.Equal(1, Alpha.Player.RealPlayer.Revolutions);

            // Play again starts a new game on the map: turn 1 and 2,000,000 again.
            Do("tap AgainButton", "wait 4");
            Assert.Equal(GameSession.States.Map, GameSession.Current.State);
            Assert.Equal("1", Shown("TopPanel/Turns/Text"));
            Assert.Equal("2,000,000", Shown("TopPanel/Money/Text"));

            // A lost game saved on its result screen shows it again; the menu button leaves the game for good
            Home.State = Region.States.Available;
            Gameplay.Instance.EndTurn();
            Do("wait 2", "tap RevolutionDialog/Button1", "wait 4");
            Run();
            Assert.Equal("Your rule is over", Shown("Result/Title"));
            Do("tap HomeButton", "wait 4");

            Assert.Contains("[MainMenuController]", GamePlayer.Screen("SceneRoot").Split('\n')[0]);
            // The menu drops the session entirely, unlike Play again, which keeps one on the map.
            Assert.Null(GameSession.Current);
            Assert.Equal("Campaign", Shown("SceneRoot/MenuPage/Campaign/Label"));
            Assert.Equal("", Errors());
        }

        #endregion

        #region Rules

        // An answer's cost comes off at the end of the turn with the region's upkeep; its reputation changes apply at
        // once, by faction number; with the consul's advice only the gains apply, and an answer that then changes nothing
        // still lets the turn end.
        [Theory]
        [InlineData(3, true, false, "Cut it\\nProfit: 150,000")]
        [InlineData(1, false, false, "No money for that")]
        [InlineData(1, true, true, "Buy them\\nCost: 200,000")]
        [InlineData(524, false, true, "Vodka stays dear\\nProfit: 100,000")]
        public void AnAnswerCostsItsMoneyAndChangesReputation(int questionId, bool yes, bool consul, string label)
        {
            NewGame();
            Question question = QuestionsPool.GetQuestionById(questionId);
            Answer answer = yes ? question.Positive : question.Negative;
            int[] before = Reputations();

            GameSession session = GameSession.Current;
            // Builds the question screen directly instead of by tapping. The session values name
            // the faction, the question and the flags handed to LoadState, and the control is
            // created only after RootControl has closed the map.
            session.ActiveRegion = Home;
            session.AddValue("TutorialQuestion", false);
            session.AddValue("Faction", question.FactionId);
            session.AddValue("Question", question.Id);
            session.AddValue("Consul", false);
            session.AddValue("Star", (byte)0);
            Gameplay.Instance.RootControl.Close(() =>
            {
                QuestionControl control = new GameObject("Question").AddComponent<QuestionControl>();
                control.transform.parent = Gameplay.Instance.transform;
                control.LoadState(session);
            });
            Do("wait 3");
            // In the screen text the label's line break is an escaped backslash-n, which keeps the
            // whole label on the first line that Shown reads; hence the doubled backslash in the
            // data.
            Assert.Equal(label, Shown((yes ? "YesButton" : "NoButton") + "/Label"));

            if (consul)
                Do("tap ConsulButton", "wait 1", "tap UseConsulDialog/Button1", "wait 1");
            Do("tap " + (yes ? "YesButton" : "NoButton"), "wait 4", "tap CentralButton", "wait 4");

            // With the consul, losses become 0 and gains stay: changes of [2, -3, 0] apply as [2,
            // 0, 0].
            int[] changes = answer.Reputation.Select(c => consul && c < 0 ? 0 : c).ToArray();
            Assert.Equal(Plus(before, changes), Reputations());
            // A negative cost is a profit: -150,000 leaves 2,000,000 + 150,000 - 100,000 =
            // 2,050,000.
            Assert.Equal(2000000 - answer.Cost - 100000, GameSession.Current.Money);
            Assert.Equal(2, GameSession.Current.Turns);
            Assert.Equal(consul ? GameConst.STARTING_CONSUL - 1 : GameConst.STARTING_CONSUL, Alpha.Player.RealPlayer.Consul);
        }

        // At the end of a turn a faction down to 3 starts plotting (Rebellion), one at the top goes to war at once; a
        // plot turns to war after three turns unless the faction is won back first.
        [Theory]
        [InlineData(4, 0, 4, 4, null, null)]
        [InlineData(3, 0, 3, 3, FactionTrouble.Types.Rebellion, RegionEvent.Types.PlotWarning)]
        [InlineData(20, 0, 20, 5, FactionTrouble.Types.War, RegionEvent.Types.WarStarted)]
        [InlineData(3, 2, 3, 3, FactionTrouble.Types.Rebellion, RegionEvent.Types.PlotWarning)]
        [InlineData(3, 3, 3, 5, FactionTrouble.Types.War, RegionEvent.Types.War)]
        [InlineData(3, 3, 5, 5, null, null)]
        public void AFactionTurnsToRebellion(int reputation, int turnsLater, int reputationThen, int after,
            FactionTrouble.Types? trouble, RegionEvent.Types? regionEvent)
        {
            NewGame();
            // Only faction 5, the Mafia, is changed, so only events tagged with faction 5 are
            // checked.
            Faction mafia = Home.Factions[5];
            mafia.Reputation = reputation;
            Gameplay.Instance.UpdateFactionsEvents(Home);

            if (turnsLater > 0)
            {
                // Moves the turn counter ahead by turnsLater and sets the reputation the faction
                // has by then, then checks again.
                GameSession.Current.Turns += turnsLater;
                mafia.Reputation = reputationThen;
                Gameplay.Instance.UpdateFactionsEvents(Home);
            }

            // Traced cases: 3 at once gives Rebellion; 20 gives War with reputation cut to 5;
            // still 3 two turns later stays Rebellion, and three turns later becomes War at 5;
            // raised to 5 by the third turn, the plot is cleared and no faction 5 event is left.
            Assert.Equal(trouble, mafia.ActiveTrouble?.Type);
            Assert.Equal(after, mafia.Reputation);
            if (regionEvent.HasValue)
                Assert.Contains(Home.Events, e => e.Type == regionEvent.Value && e.Faction == 5);
            else
                Assert.DoesNotContain(Home.Events, e => e.Faction == 5);
        }

        // The end conditions the turn checks: no money (unless borrowed), a lost capital, an assassin not stopped, a
        // revolt won in the capital. Each ends the rule on the result screen.
        [Theory]
        [InlineData("money", new[] { "NoMoneyDialog/Button2", "RevolutionDialog/Button1" }, true)]
        [InlineData("money", new[] { "NoMoneyDialog/Button1" }, false)]
        [InlineData("capital", new[] { "RevolutionDialog/Button1" }, true)]
        [InlineData("assassin", new[] { "AssasinationFatalDialog/Button2", "RevolutionDialog/Button1" }, true)]
        [InlineData("revolt", new[] { "WarDefeatDialog/Button1" }, true)]
        public void TheGameEndsWhenTheTurnsConditionsSaySo(string condition, string[] taps, bool ends)
        {
            NewGame();
            // Each case sets one end condition directly. The revolt case starts a war for faction
            // 2 and drops it to 0, so that war is lost in the capital.
            switch (condition)
            {
                case "money":
                    GameSession.Current.Money = 0;
                    break;
                case "capital":
                    Home.State = Region.States.Available;
                    break;
                case "assassin":
                    // Queues an assassination from faction 5 in the home region, which the next
                    // turn end acts on.
                    Home.AddEvent(RegionEvent.Types.Assassination, 5);
                    break;
                case "revolt":
                    Home.Factions[2].StartWar();
                    Home.Factions[2].Reputation = 0;
                    break;
            }

            Gameplay.Instance.EndTurn();
            foreach (string tap in taps)
                Assert.StartsWith("tapped", Do("wait 2", "tap " + tap));
            Do("wait 4");

            // The result screen exists only when the rule ended, and its description then begins
            // with Result.
            Assert.Equal(ends, GamePlayer.Screen("SceneRoot/Result").StartsWith("Result"));
            Assert.Equal(ends ? GameSession.States.Result : GameSession.States.Map, GameSession.Current.State);
            Assert.Equal(ends ? 1 : 0, Alpha.Player.RealPlayer.Revolutions);
            if (condition == "money" && !ends)
                Assert.Equal(1000000 - 100000, GameSession.Current.Money);
        }

        [Fact]
        public void WorldDominationRewardsOnceAndTheRuleGoesOn()
        {
            NewGame();
            // Ten million keeps an empty treasury from ending the rule while every region is
            // owned.
            GameSession.Current.Money = 10000000;
            foreach (Region region in Regions.Instance.All)
                region.State = Region.States.Owned;

            // Holding every region also earns the Invader achievement, whose dialog comes first
            Gameplay.Instance.EndTurn();
            Do("wait 2", "tap Achievement/Back/CloseButton", "wait 2");
            Assert.Contains("\"WORLD DOMINATION\"", GamePlayer.Screen("ShareWorldDomination"));
            Do("tap ShareWorldDomination/Back/Panel/Share", "wait 1");
            // Sharing writes a log line with the title, which the captured console output must
            // contain.
            Assert.Contains("[Log] Share: \"WORLD DOMINATION\" with a ", _console.ToString());
            Do("tap ShareWorldDomination/Back/CloseButton", "wait 2");
            Assert.Contains("\"WORLD INVADED\"", GamePlayer.Screen("RewardDialog"));
            Do("tap RewardDialog/button", "wait 3");

            Assert.True(GameSession.Current.WorldInvaded);
            // The reward lifts coins from the 100 a new game starts with to 450.
            Assert.Equal("450", Shown("TopPanel/Coins/Text"));
            Assert.Equal(GameSession.States.Map, GameSession.Current.State);

            // A second turn end while still holding everything brings no new reward dialog, and
            // the coins stay at 450.
            Gameplay.Instance.EndTurn();
            Do("wait 2");
            Assert.StartsWith("nothing", GamePlayer.Screen("RewardDialog"));
            Assert.Equal(450, Alpha.Player.RealPlayer.StarCoins);
        }

        #endregion
    }
}
