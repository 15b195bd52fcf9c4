/*
 * Tests regions, buildings, war, region troubles and the brokers' board. Each test begins with
 * StartGame, which runs the game, skips the tutorials and opens the campaign. Tests then mix taps
 * through the player with direct reads and writes of GameSession.Current, Regions.Instance and the
 * player record. EndTurnsUntil calls Gameplay.EndTurn directly while keeping every owned region
 * calm and the treasury full, so a random event can be waited for without losing. Achievement
 * dialogs that follow rule or conquest are closed before the screen is read, and the second region
 * checks cost formulas, interest, jail size and war outcomes on objects or on dialogs shown
 * directly.
 */
using System;
using System.IO;
using System.Linq;
using Alpha;
using CaptainRevolution.Player;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // Regions, buildings, war and the brokers' board, driven through the player as a person would:
    // typed commands, then what the screen shows. The player is a returning one: the tutorials are done.
    [Collection("Engine")]
    public class RegionsTests : PlayerTests
    {
        /// <summary>
        /// "regions" becomes part of each test's own temporary data folder name.
        /// </summary>
        public RegionsTests() : base("regions")
        {
        }

        // A new game on the world map, with the tutorials done.
        private void StartGame()
        {
            Run();
            // The tutorials are marked done after the run starts but before Campaign, so the new
            // game opens without them.
            Alpha.Player.RealPlayer.SkipTutorial();
            Do("tap Campaign", "wait 4");
        }

        private static string Screen(string path)
        {
            return GamePlayer.Screen(path);
        }

        /// <summary>
        /// Read on each use rather than stored, since each run and campaign sets a new current
        /// session.
        /// </summary>
        private static GameSession Session { get { return GameSession.Current; } }
        private static Region Home { get { return Regions.Instance.Home; } }

        // Visit -> audience -> Manage of the region under the map's Region00..Region12.
        private void OpenManage(string region)
        {
            // Each step waits for its screen to open before the next tap.
            Do("tap " + region, "wait 3", "tap ManageButton", "wait 3");
            Assert.StartsWith("ManageRegion", Screen("ManageRegion"));
        }

        // Turns go by through the game's own turn code until the condition holds; the home region stays calm.
        private void EndTurnsUntil(Func<bool> condition)
        {
            int turns = 0;
            while (!condition())
            {
                // turns++ is compared before it grows, so at most 3000 turns end before the
                // assertion fails.
                Assert.True(turns++ < 3000, "nothing happened in 3000 turns");
                foreach (Region region in Regions.Instance.All.Where(r => r.State == Region.States.Owned))
                {
                    // Each turn every owned region gets ten more mayor turns, and every faction
                    // gets reputation 10 and no passion, so no revolt or loss interrupts the wait.
                    region.MayorLeft = 10;
                    foreach (Faction faction in region.Factions)
                    {
                        faction.Reputation = 10;
                        faction.PopularPassion = 0;
                    }
                }
                // Money is refilled each turn so that no cost can stop the turns.
                Session.Money = 10000000;
                Gameplay.Instance.EndTurn();
            }
            // The map is refreshed once the condition holds, so its icons show the new state.
            WorldMap.UpdateGameplayData();
            CloseAchievements();
        }

        // Rule and conquest earn achievements; their dialogs come before the others.
        private void CloseAchievements()
        {
            Do("wait 1");
            // Closes at most ten achievement dialogs; the loop stops once the node is gone and
            // Screen returns its not-found text.
            for (int i = 0; i < 10 && Screen("modalCamera/Achievement").StartsWith("Achievement"); i++)
                Do("tap modalCamera/Achievement/Back/CloseButton", "wait 1");
        }

        #region Jobs from the player

        [Fact]
        public void RegionPinShowsNameIncomeBuildingsAndFactions()
        {
            StartGame();

            Do("tap Region00/Pin", "wait 2");

            // Region00 is the home region, named Revolutia.
            string info = Screen("RegionInfo");
            Assert.Contains("\"Revolutia\"", info);
            Assert.Contains("LastIncome", info);
            foreach (string building in new[] { "Bank", "AgitpropTower", "OilDerricks", "Jail" })
                Assert.Contains(building + " (", Screen("RegionInfo/Back/BuildingsStatus"));
            // Six faction reports are listed, one dump line for each FactionReport component.
            Assert.Equal(6, info.Split('\n').Count(l => l.Contains("[FactionReport]")));
            Assert.Equal("", Errors());

            Do("tap RegionInfo/Back/Close", "wait 2");
            // Screen returns "nothing on screen is called …" for a missing node, so a closed
            // dialog is checked by that text.
            Assert.Equal("nothing on screen is called RegionInfo", Screen("RegionInfo"));
        }

        [Fact]
        public void BuildingIsBuiltThenUpgradedForMoney()
        {
            StartGame();
            OpenManage("Region00");

            Do("tap Buildings/Bank", "wait 2");
            string build = Screen("BuildDialog");
            Assert.Contains("\"Build Bank? Adds interest to your money every turn.\"", build);
            Assert.Contains("\"150,000\"", build);
            Do("tap BuildDialog/Button1", "wait 2");
            // Starting money of 2,000,000 less the 150,000 cost gives 1,850,000.
            Assert.Equal(1850000, Session.Money);
            Assert.Equal(1, Home.Bank.Level);
            Assert.Contains("\"1\"", Screen("Buildings/Bank"));
            Assert.Contains("\"1,850,000\"", Screen("TopPanel/Money"));

            Do("tap Buildings/Bank", "wait 2");
            string upgrade = Screen("modalCamera/Bank");
            // Going from level 1 to level 2 doubles the interest and costs 500,000, leaving
            // 1,350,000.
            Assert.Contains("\"5% → 10%\"", upgrade);
            Assert.Contains("\"500,000\"", upgrade);
            Do("tap UpgradeForMoney", "wait 2", "tap modalCamera/Bank/Back/CloseButton", "wait 2");
            Assert.Equal(1350000, Session.Money);
            Assert.Equal(2, Home.Bank.Level);
            Assert.Contains("\"2\"", Screen("Buildings/Bank"));
            Assert.Equal("", Errors());
        }

        [Fact]
        public void BuildingWithTooLittleMoneyShowsNoMoneyAndBuildsNothing()
        {
            StartGame();
            OpenManage("Region00");
            // Money is cut below the 150,000 price after Manage has opened.
            Session.Money = 100000;

            Do("tap Buildings/Bank", "wait 2", "tap BuildDialog/Button1", "wait 2");

            string noMoney = Screen("NoMoneyDialog");
            Assert.Contains("\"THE TREASURY IS EMPTY\"", noMoney);
            Assert.Contains("\"Borrow 1,000,000\"", noMoney);
            Assert.Equal(0, Home.Bank.Level);
            Assert.Equal(100000, Session.Money);

            // Button2 declines the loan and returns to the build dialog; level and money stay as
            // they were.
            Do("tap NoMoneyDialog/Button2", "wait 2");
            Assert.StartsWith("BuildDialog", Screen("BuildDialog"));
            Assert.Equal(0, Home.Bank.Level);
            Assert.Equal(100000, Session.Money);
            Assert.Contains("\"0\"", Screen("Buildings/Bank"));
        }

        [Fact]
        public void SecurityIsHiredAtHomeThroughItsDialog()
        {
            StartGame();
            OpenManage("Region00");
            Assert.Contains("\"Hire security\"", Screen("ManageRegion/Hire"));
            // The home region has no LeaveRegion button.
            Assert.Equal("nothing on screen is called LeaveRegion", Screen("LeaveRegion"));

            Do("tap ManageRegion/Hire", "wait 2");
            Assert.Contains("\"500,000\"", Screen("BuySecurityDialog"));
            Do("tap BuySecurityDialog/Button1", "wait 2");

            Assert.True(Session.SecurityBought);
            // The security costs 500,000: 2,000,000 falls to 1,500,000.
            Assert.Equal(1500000, Session.Money);
            Assert.Contains("\"Security hired\"", Screen("ManageRegion/Hire"));
        }

        [Fact]
        public void MayorIsHiredAndRegionLeftThroughTheirDialogs()
        {
            StartGame();
            // All[1] is the region under Region01 on the map, named Bananastan.
            Region bananastan = Regions.Instance.All[1];
            // Invade makes the region owned at once, without a war; the achievement it earns is
            // closed first.
            bananastan.Invade();
            CloseAchievements();
            OpenManage("Region01");

            Do("tap ManageRegion/Hire", "wait 2");
            Assert.Contains("\"Hire a mayor for 10 turns? He keeps the region in order.\"", Screen("BuyMayorDialog"));
            Do("tap BuyMayorDialog/Button1", "wait 2");
            // A mayor serves ten turns and costs 500,000.
            Assert.Equal(10, bananastan.MayorLeft);
            Assert.Equal(1500000, Session.Money);
            Assert.Contains("\"10 turns left\"", Screen("ManageRegion/Hire"));

            Do("tap ManageRegion/LeaveRegion", "wait 2");
            Assert.Contains("\"Leave this region for good?\"", Screen("LeaveRegionDialog"));
            // Button2 declines, so the region stays owned.
            Do("tap LeaveRegionDialog/Button2", "wait 2");
            Assert.Equal(Region.States.Owned, bananastan.State);

            // Button1 confirms; the map returns and the home region is the only owned one left.
            Do("tap ManageRegion/LeaveRegion", "wait 2", "tap LeaveRegionDialog/Button1", "wait 5");
            Assert.NotEqual(Region.States.Owned, bananastan.State);
            Assert.StartsWith("TheMap", Screen("SceneRoot/TheMap"));
            Assert.Equal(1, Regions.Instance.GetOwnedRegionsCount());
        }

        [Theory]
        [InlineData(RegionTrouble.Types.Plague, "MapIconPlague", "PlagueDialog", "\"PLAGUE\"")]
        [InlineData(RegionTrouble.Types.Cataclysm, "MapIconCataclysm", "CataclysmDialog", "\"CATACLYSM\"")]
        public void RegionTroubleOfATurnShowsItsIconAndDialog(RegionTrouble.Types type, string icon, string dialog, string caption)
        {
            StartGame();
            // The bank is set to level 2 so that a cataclysm's damage shows as a drop to level 1.
            Home.Bank.Level = 2;
            Session.Turns = 15;

            // Turns end until the home region's active trouble is of the asked type.
            EndTurnsUntil(() => Home.ActiveTrouble != null && Home.ActiveTrouble.Type == type);
            Do("wait 2");

            Assert.StartsWith(icon, Screen("Region00/Icons/" + icon));
            if (type == RegionTrouble.Types.Cataclysm)
                Assert.Equal(1, Home.Bank.Level);

            Do("tap Region00", "wait 4");
            // a trouble of the other kind met earlier in the same wait is told first
            string other = dialog == "PlagueDialog" ? "CataclysmDialog" : "PlagueDialog";
            // If the other kind of dialog came up first, it is closed with Button1.
            if (Screen(other).StartsWith(other))
                Do("tap " + other + "/Button1", "wait 2");
            Assert.Contains(caption, Screen(dialog));
            Do("tap " + dialog + "/Button1", "wait 2");
            // The two enums are compared by name, since RegionEvent.Types and RegionTrouble.Types
            // are separate types; closing the dialog leaves no event of that type.
            Assert.DoesNotContain(Home.Events, e => e.Type.ToString() == type.ToString());
        }

        [Fact]
        public void FactionRevoltShowsTheWarIconAndAsksToFight()
        {
            StartGame();
            Home.MayorLeft = 5;
            // With reputation at REPUTATION_MAX_TWICE, one EndTurn must start a war even while a
            // mayor serves.
            Home.Factions[0].Reputation = GameConst.REPUTATION_MAX_TWICE;

            Gameplay.Instance.EndTurn();
            // Map data is refreshed before its icons are read.
            WorldMap.UpdateGameplayData();
            Do("wait 2");

            Assert.StartsWith("MapIconWar", Screen("Region00/Icons/MapIconWar"));
            Do("tap Region00", "wait 3");
            string war = Screen("StartWarDialog");
            Assert.Contains("\"REVOLT!\"", war);
            Assert.Contains("\"" + Home.Factions[0].Name + " rise against you. Fight them or give in?\"", war);
        }

        [Fact]
        public void EnemyMissileFliesOnTheMapUntilItHits()
        {
            StartGame();
            Session.Turns = 15;

            EndTurnsUntil(() => Regions.Instance.All.Any(r => r.Missile != null));
            Do("wait 2");

            // The region holding a missile is not owned, and its Target indexes Regions.All at an
            // owned region.
            Region enemy = Regions.Instance.All.First(r => r.Missile != null);
            Assert.Equal(Region.States.Available, enemy.State);
            Assert.Equal(Region.States.Owned, Regions.Instance.All[enemy.Missile.Target].State);
            Assert.Contains("MapMissile (", Screen("SceneRoot/TheMap/Map/MapContent"));
        }

        [Fact]
        public void BrokersBoardShowsItsLevelAndPaysWhatItSays()
        {
            StartGame();
            // The last use is set to a day back, so the board is full and collecting pays its
            // 500,000 capacity.
            Alpha.Player.RealPlayer.BrokerLastUse = DateTime.Now.AddDays(-1);

            Do("tap ConsulButton", "wait 3");
            string board = Screen("SceneRoot/BrokersBoard");
            Assert.Contains("\"Stock market\"", board);
            Assert.Contains("\"1\"", Screen("BrokersBoard/LevelBack/Level"));
            Assert.Contains("\"Income: 25 per tap\\nCapacity: 500,000\"", board);
            Assert.Contains("\"500,000\"", Screen("BrokersBoard/CollectButton/Label"));

            Do("tap BrokersBoard/CollectButton", "wait 3");
            // 2,000,000 plus the collected 500,000 gives 2,500,000.
            Assert.Equal(2500000, Session.Money);
            Assert.Contains("\"0\"", Screen("BrokersBoard/CollectButton/Label"));

            Do("tap BrokersBoard/UpgradeButton", "wait 2");
            string offer = Screen("UpgradeBrokersBoard");
            Assert.Contains("\"Stock market, level 2\"", offer);
            // The escaped backslash-n is matched as written in the dump; level 2 gives 35 per tap
            // and a capacity of 700,000.
            Assert.Contains("\"35\\n700,000\"", offer);
            Assert.Contains("\"2,000,000\"", offer);
            Do("tap UpgradeBrokersBoard/Back/Yes", "wait 2");
            // The upgrade costs 2,000,000: 2,500,000 falls to 500,000.
            Assert.Equal(500000, Session.Money);
            // BrokerLevel is one below the level the board shows, so 1 here is the shown level 2.
            Assert.Equal(1, Alpha.Player.RealPlayer.BrokerLevel);
            Assert.Contains("\"Income: 35 per tap\\nCapacity: 700,000\"", Screen("BrokersBoard/Stats"));
        }

        #endregion
        #region Rules the jobs rest on

        // A player who never used the board starts its clock now, in local time: whatever the time zone, there is next
        // to nothing to collect yet.
        [Fact]
        public void BrokersBoardNeverUsedHasNothingToCollectOutsideUtc()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // A zone behind UTC is set, and ClearCachedData makes TimeZoneInfo read the local zone
            // again.
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                StartGame();
                Do("tap ConsulButton", "wait 3");
                string label = Screen("BrokersBoard/CollectButton/Label");
                // Takes the text after the first quote without the closing quote, allowing
                // thousands separators and a sign, with invariant culture rules.
                int collect = int.Parse(label.Substring(label.IndexOf('"') + 1).TrimEnd('"'), System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture);
                // Up to 10,000 allows for what builds up between the start and the read; a
                // negative or large sum fails.
                Assert.InRange(collect, 0, 10000);
            }
            finally
            {
                // Restored in finally, even when the test fails, so later tests run in the old
                // zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        // Upgrades cost 500,000 (50 stars) at level 1 and double each level; what a level gives, by kind.
        [Theory]
        [InlineData("Bank", 1, 500000, 50, BuildingParam.Money, 5, "5% → 10%")]
        [InlineData("OilDerrick", 2, 1000000, 100, BuildingParam.Money, 100000, "100,000 → 150,000")]
        [InlineData("Jail", 2, 1000000, 100, BuildingParam.Jail, 2, "2 → 3 cells")]
        [InlineData("Jail", 5, 8000000, 800, BuildingParam.Time, 7, "7 → 8 turns")]
        [InlineData("AgitpropTower", 1, 500000, 50, BuildingParam.Time, 3, "3 → 2 turns")]
        [InlineData("AgitpropTower", 4, 4000000, 400, BuildingParam.Reputation, 2, "2 → 3 crosses")]
        public void BuildingCostsAndGainsFollowItsLevel(string kind, int level, int money, int stars, BuildingParam param, int count, string info)
        {
            StartGame();
            Building building = NewBuilding(kind);
            building.Level = level;
            // A negative level is ignored, so the level set just before must remain.
            building.Level = -1;

            Assert.Equal(level, building.Level);
            // The cost doubles per level from 500,000 at level 1, so level 5 costs 500,000 × 2⁴ =
            // 8,000,000; stars are one per 10,000.
            Assert.Equal(money, building.UpgradeMoneyCost);
            Assert.Equal(stars, building.UpgradeStarsCost);
            int shownCount;
            string shownInfo;
            // GetInfo returns which value the level drives, with its count and before → after
            // text; the AgitpropTower drives time at level 1 but reputation at level 4.
            Assert.Equal(param, building.GetInfo(out shownCount, out shownInfo));
            Assert.Equal(count, shownCount);
            Assert.Equal(info, shownInfo);
        }

        private static Building NewBuilding(string kind)
        {
            // Any name not listed, "AgitpropTower" included, gives an AgitpropTower.
            switch (kind)
            {
                case "Bank": return new Bank();
                case "OilDerrick": return new OilDerrick();
                case "Jail": return new Jail();
                default: return new AgitpropTower();
            }
        }

        [Theory]
        [InlineData(0, 100000, 100000, 0)]
        [InlineData(1, 100000, 105000, 50000)]
        public void BankAddsInterestAndOilDerrickMinesByLevel(int level, int income, int withInterest, int oil)
        {
            // A level 0 bank leaves income unchanged, while level 1 adds 5%: 100,000 becomes
            // 105,000. A derrick mines 50,000 at level 1.
            Assert.Equal(withInterest, new Bank { Level = level }.Income(income));
            Assert.Equal(oil, new OilDerrick { Level = level }.Mine());
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(6, 4)]
        public void JailHoldsAsManyFactionsAsItsLevelUpToFour(int level, int wards)
        {
            StartGame();
            Jail jail = new Jail { Level = level };

            // Each JailFaction call reports whether it took the faction; all of the home region's
            // factions are offered.
            int jailed = Home.Factions.Count(f => jail.JailFaction(f));

            Assert.Equal(wards, jailed);
            // Once the jail is filled, no free ward is left.
            Assert.False(jail.IsLeftFreeWard());
        }

        [Theory]
        [InlineData(true, 1, "UpgradeForStars", 2, 100, 50)]
        [InlineData(true, 9, "UpgradeForStars", 10, 20000, 7200)]
        [InlineData(false, 10, "Ok", 10, 100, 100)]
        public void UpgradeDialogRaisesTheLevelForItsPrice(bool upgrade, int level, string button, int newLevel, int stars, int starsLeft)
        {
            StartGame();
            Alpha.Player.RealPlayer.StarCoins = stars;
            Home.Jail.Level = level;
            DialogResult? answer = null;

            // The dialog is shown directly through the pool, and its callback records the result.
            SceneController.Instance.DialogsPool.ShowDialog(BuildingUpgradeDialog.Show(Home.Jail, upgrade, res => answer = res));
            Do("wait 2");
            // Only an upgrade dialog has the money button; the other shows Ok.
            Assert.Equal(upgrade, Screen("modalCamera/Jail").Contains("UpgradeForMoney"));
            Do("tap modalCamera/Jail/Back/Panel/" + button, "wait 2");

            Assert.Equal(newLevel, Home.Jail.Level);
            // Star costs double from 50: level 9 costs 50 × 2⁸ = 12,800, so 20,000 falls to 7,200.
            Assert.Equal(starsLeft, Alpha.Player.RealPlayer.StarCoins);
            Assert.Equal(2000000, Session.Money);
            // At level 10 the dialog closes and answers through the callback, Positive after an
            // upgrade and Negative after Ok; below 10 it stays open at the new level without
            // calling back.
            if (newLevel == 10)
            {
                Assert.Equal(upgrade ? DialogResult.Positive : DialogResult.Negative, answer);
                Assert.Equal("nothing on screen is called modalCamera", Screen("modalCamera"));
            }
            else
            {
                Assert.Null(answer);
                Assert.Contains("\"" + newLevel + "\"", Screen("modalCamera/Jail/Back/LevelBack/Level"));
            }
        }

        // Too little money: the treasury dialog offers a loan of whole millions; the purchase never happens.
        [Theory]
        [InlineData(100000, "Borrow 1,000,000", 1100000)]
        public void TooLittleMoneyOffersALoanAndBuysNothing(int money, string loan, int moneyAfterLoan)
        {
            StartGame();
            Session.Money = money;
            bool built = false;

            // built turns true only if the build callback runs.
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Build(Home.Bank, res => built = true));
            Do("wait 2", "tap BuildDialog/Button1", "wait 2");

            Assert.Contains("\"" + loan + "\"", Screen("NoMoneyDialog"));
            Assert.Equal(money, Session.Money);
            // Button1 borrows 1,000,000: 100,000 becomes 1,100,000, and the build is still not
            // carried out.
            Do("tap NoMoneyDialog/Button1", "wait 2");
            Assert.Equal(moneyAfterLoan, Session.Money);
            Assert.False(built);
            Assert.Equal(0, Home.Bank.Level);
        }

        // A faction at war: back to 10 crosses crushes the revolt, down to none takes the region.
        [Theory]
        [InlineData(10, true)]
        [InlineData(0, false)]
        public void FactionWarEndsByItsReputation(int reputation, bool crushed)
        {
            StartGame();
            Region region = Regions.Instance.All[1];
            region.Invade();
            Faction rebels = region.Factions[2];
            // The third faction is put at war directly and its War event is added, then its
            // reputation decides the end.
            rebels.StartWar();
            region.AddEvent(RegionEvent.Types.War, rebels.Id);
            rebels.Reputation = reputation;

            // UpdateFactionsEvents reads the reputation and ends the war one way or the other.
            Gameplay.Instance.UpdateFactionsEvents(region);
            CloseAchievements();

            if (crushed)
            {
                Assert.Null(rebels.ActiveTrouble);
                Assert.Equal(Region.States.Owned, region.State);
                Assert.Contains(region.Events, e => e.Type == RegionEvent.Types.WarVictory && e.Faction == rebels.Id);
                Assert.DoesNotContain(region.Events, e => e.Type == RegionEvent.Types.War);
                Assert.Equal("nothing on screen is called WarDefeatDialog", Screen("WarDefeatDialog"));
            }
            else
            {
                Assert.NotEqual(Region.States.Owned, region.State);
                Assert.Contains("\"" + rebels.Name + " took power in Bananastan.\"", Screen("WarDefeatDialog"));
            }
        }

        [Fact]
        public void WonInvasionPaysTheRegionTreasuryAtTheTurn()
        {
            StartGame();
            Regions.Instance.All[1].Invade();
            // MapRegionInvaded marks region 1 as just won; the turn end pays for it and resets it
            // to -1.
            Session.MapRegionInvaded = 1;

            Gameplay.Instance.EndTurn();
            CloseAchievements();
            // Money is read before the reward is taken, and the tap adds 300,000.
            int money = Session.Money;
            Assert.Contains("\"REGION INVADED\"", Screen("RewardDialog"));
            Do("tap RewardDialog/button", "wait 2");

            Assert.Equal(money + 300000, Session.Money);
            Assert.Equal(-1, Session.MapRegionInvaded);
        }

        #endregion
    }
}
