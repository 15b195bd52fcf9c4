/*
 * These tests play the game through the PlayerTests base: Run starts or restarts it, Do sends
 * scripted taps, drags and waits, GamePlayer.Screen reads the text on screen, and _console holds
 * the log. RunReturningPlayer and SaveQuests write tutorial flags, statistics and quest slots (ids
 * and UTC deadlines) straight into the saved player, so the next restart or LoadProgress sees
 * them. The later regions call Quest, QuestManager, AchievementProgress and the leaderboards
 * directly. They check progress, rewards, resets and what survives a restart. Share and
 * notification calls are checked through the lines they write to the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Alpha;
using CaptainRevolution.Player;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // Quests, achievements and leaderboards, tutorials, the avatar, sharing, notifications and statistics,
    // driven through the player as a person would; then the quest and achievement rules through the game's classes.
    [Collection("Engine")]
    public class ExtrasTests : PlayerTests
    {
        /// <summary>
        /// This is the home region's button on the map, which PlayATurn taps first.
        /// </summary>
        private const string HomeRegion = "TheMap/Map/MapContent/Regions/Region00";

        public ExtrasTests() : base("extras")
        {
            // Clearing scheduled notifications here means the count checked in the quest test
            // covers only what that test scheduled.
            AndroidJava.LocalNotifications.unscheduleAll();
        }

        // The last line the game logged that starts with the text (the share and notification stand-ins log what they get).
        private string LastLog(string start)
        {
            // Lines are split on '\n' and trimmed of '\r' so Windows line endings do not break
            // StartsWith, and the result is null when no line matches.
            return _console.ToString().Split('\n').Select(l => l.TrimEnd('\r')).LastOrDefault(l => l.StartsWith("[Log] " + start));
        }

        // A returning player who has done the tutorials; `setUp` changes the saved player before the restart.
        private void RunReturningPlayer(System.Action<Alpha.Player> setUp = null)
        {
            // The first Run creates the player so the tutorials can be skipped and setUp can
            // change it; the second Run restarts the game with those changes.
            Run();
            Alpha.Player.RealPlayer.SkipTutorial();
            if (setUp != null)
                setUp(Alpha.Player.RealPlayer);
            Run();
        }

        // One turn from the map: an audience with the police of the capital, "yes", then the end of the turn.
        private void PlayATurn()
        {
            Do("tap " + HomeRegion, "wait 3", "tap FractionsPanel/Police", "wait 3", "tap YesButton", "wait 8");
            Do("tap CentralButton", "wait 3");
        }

        private static T Find<T>(string path) where T : Component
        {
            // Resolve fills the error text when the path finds nothing, and that text becomes the
            // assertion message.
            GameObject go = GamePlayer.Resolve(path, out string error);
            Assert.True(go != null, error);
            return go.GetComponent<T>();
        }

        // The quests a returning player saved: ids in the three slots, each with the time it has left.
        private static void SaveQuests(Alpha.Player player, int[] ids, TimeSpan[] left)
        {
            // Keys follow "SlotN.Id" and "SlotN.Deadline", and deadlines are stored as UTC ticks.
            // A negative TimeSpan therefore writes a deadline that has already passed.
            DataTreeNode node = player.DataRoot.GetNode("Quests", true);
            for (int i = 0; i < ids.Length; i++)
            {
                node.SetInt32("Slot" + i + ".Id", ids[i]);
                node.SetInt64("Slot" + i + ".Deadline", (DateTime.UtcNow + left[i]).Ticks);
            }
            // Without reloading, the manager keeps the quests it had before the node was changed.
            QuestManager.Instance.LoadProgress();
        }

        #region Jobs through the player

        [Fact]
        public void QuestBarShowsTheQuestsWithProgressTimersAndTheTutorialAndReplacesAnExpiredOne()
        {
            RunReturningPlayer(player =>
            {
                player.QuestsTutorialEnabled = true;
                // With 29 "yes" answers, the "Say yes 30 times" quest (id 24) shows 29 / 30 and is
                // one answer short.
                player.YesAnswers = 29;
                SaveQuests(player, new[] { 24, 9, 43 }, new[] { TimeSpan.FromHours(2), TimeSpan.FromHours(2), TimeSpan.FromHours(-1) });
            });

            Do("tap Campaign", "wait 3", "tap QuestButton", "wait 2");

            string panel = GamePlayer.Screen("QuestControl");
            Assert.Contains("\"TASKS\"", panel);
            Assert.Contains("\"Say \"yes\" 30 times\"", panel);
            Assert.Contains("\"29 / 30\"", panel);
            Assert.Contains("\"Rule for 25 turns\"", panel);
            // Only the "01:59:5" prefix is checked, so the two-hour timer matches for up to about
            // ten seconds after it starts.
            Assert.Contains("\"01:59:5", panel);
            // The third quest ran out while the player was away: a new one with a full day took its place
            Quest fresh = QuestManager.Instance.Quests[2];
            Assert.NotEqual(43, fresh.Data.Id);
            Assert.DoesNotContain("Fight 10 card battles", panel);
            Assert.Contains("\"" + fresh.Text + "\"", panel);
            // The new quest gets a full day, shown as "23:59:5".
            Assert.Contains("\"23:59:5", panel);

            // The first opening explains quests; its end turns on the quest notifications, for good
            Assert.Contains("\"Complete tasks to earn stars.\"", GamePlayer.Screen("Tutor"));
            Do("tap Tutor/Man", "wait 2");
            Assert.Contains("\"Complete all three tasks to open the chest.\"", GamePlayer.Screen("Tutor"));
            Do("tap Tutor/Man", "wait 3");
            // Ending the tutorial initialises the notifications, and the restart below shows the
            // tutorial flag stays off.
            Assert.True(uxLib.LocalNotifications.Instance.IsInited);
            Assert.False(Alpha.Player.RealPlayer.QuestsTutorialEnabled);
            Run();
            Assert.False(Alpha.Player.RealPlayer.QuestsTutorialEnabled);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void MeetingAQuestsGoalInPlayCompletesItRewardsItOnceAndSchedulesTheTimersNotification()
        {
            RunReturningPlayer(player =>
            {
                player.YesAnswers = 29;
                // Deadlines of 2, 3 and 4 hours make 4 hours the longest, and the notification
                // check below expects that time.
                SaveQuests(player, new[] { 24, 9, 43 }, new[] { TimeSpan.FromHours(2), TimeSpan.FromHours(3), TimeSpan.FromHours(4) });
            });
            int stars = Alpha.Player.RealPlayer.StarCoins;
            Do("tap Campaign", "wait 3");
            // The baseline is taken after entering the campaign, so only the stars gained during
            // the turn are compared.
            int starsFromAnswers = Alpha.Player.RealPlayer.StarCoins;

            PlayATurn();

            Quest quest = QuestManager.Instance.Quests[0];
            Assert.True(quest.Completed);
            string panel = GamePlayer.Screen("QuestControl");
            Assert.Contains("\"Say \"yes\" 30 times\"", panel);
            Assert.Contains("\"DONE\"", panel);
            int rewarded = Alpha.Player.RealPlayer.StarCoins;
            // Here the check is a lower bound of 10 stars above the baseline, and the message
            // shows the before and after counts.
            Assert.True(rewarded - starsFromAnswers >= 10, "stars " + stars + " -> " + rewarded);

            // Checking again (opening the bar, the next turn's map) gives nothing more
            Do("wait 4", "tap QuestButton", "wait 2", "tap QuestButton", "wait 2");
            // This CheckQuests runs on a quest that is already completed and must not reward it
            // again.
            QuestManager.Instance.CheckQuests();
            Assert.Equal(rewarded, Alpha.Player.RealPlayer.StarCoins);

            // The player is told when the quests' time runs out (the longest of those left: 4 hours)
            Assert.Equal(1, uxLib.LocalNotifications.Instance.ScheduledNotificatonsCount);
            string note = LastLog("Notification ");
            Assert.StartsWith("[Log] Notification \"Quests\" at ", note);
            Assert.EndsWith(" \"New tasks are waiting for you!\"", note);
            // The 19 characters after " at " are parsed as "yyyy-MM-dd HH:mm:ss", and the result
            // is compared with UtcNow.
            DateTime at = DateTime.ParseExact(note.Substring(note.IndexOf(" at ") + 4, 19), "yyyy-MM-dd HH:mm:ss", null);
            // Four hours is 240 minutes, and the lower bound of 239 allows for time spent in the
            // test.
            Assert.InRange((at - DateTime.UtcNow).TotalMinutes, 239, 240.1);

            Run();
            Assert.True(QuestManager.Instance.Quests[0].Completed);
            Assert.Equal(rewarded, Alpha.Player.RealPlayer.StarCoins);
        }

        [Fact]
        public void PlayingRaisesAnAchievementItsCompletionShowsTheDialogAndThePageKeepsItDone()
        {
            // 49,950,000 is 50,000 short of the 50,000,000 goal, so one turn's costs are enough to
            // finish it.
            RunReturningPlayer(player => player.TotalMoneySpend = 49950000);
            Do("tap AchievementsButton", "wait 1");
            Assert.Contains("\"49,950,000 / 50,000,000\"", GamePlayer.Screen("Overbudget/Progress"));
            foreach (Achievement achievement in Alpha.Player.RealPlayer.Achievements.All.Values)
            {
                // Each caption and description is a key that LangLibrary must turn into different
                // text, which proves a translation exists.
                Assert.NotEqual(achievement.Caption, LangLibrary.GetText(achievement.Caption));
                Assert.NotEqual(achievement.Desctiption, LangLibrary.GetText(achievement.Desctiption));
            }
            Do("tap BackButton", "wait 1", "tap Campaign", "wait 3");

            // The turn's costs (at least 100,000 for the capital) finish "Over Budget"
            PlayATurn();

            string dialog = GamePlayer.Screen("modalCamera/Achievement");
            Assert.Contains("\"New achievement!\"", dialog);
            Assert.Contains("\"Over Budget\"", dialog);
            Assert.Contains("\"Spend 50,000,000 dollars in total\"", dialog);
            Do("tap Achievement/Back/Panel/Share", "wait 1");
            Assert.StartsWith("[Log] Share: \"Over Budget\" with a ", LastLog("Share: "));

            Run();
            // Leaving through the menu's exit dialog reopens the achievements page after the
            // restart.
            Do("tap MenuButton", "wait 1", "tap ExitGameDialog/Button1", "wait 2", "tap AchievementsButton", "wait 1");
            Assert.Contains("\"\u2713\"", GamePlayer.Screen("Overbudget/Progress"));
            Assert.True(Alpha.Player.RealPlayer.Achievements.FindAchievement("Overbudget").IsGained);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void NewPlayersFirstGameShowsTheTutorialCloudsAndHandInOrderAndPlayingTheCardFinishesTheStep()
        {
            Run();
            Do("tap Campaign", "wait 3");

            // A step without its voice clip stays until the player taps the tutor
            Do("wait 3");
            Assert.Contains("\"Welcome to your first battle!\"", GamePlayer.Screen("Tutor/Cloud"));
            Do("tap Tutor/Man", "wait 2");
            Assert.Contains("\"This is your power.\"", GamePlayer.Screen("Tutor/Cloud"));
            // The hand moves between tutorial steps, and only the start of its position on screen
            // is compared.
            Assert.StartsWith("Hand (640, 66", GamePlayer.Screen("Hand"));
            Do("tap Tutor/Man", "wait 2");
            Assert.Contains("\"This is the enemy hero.\"", GamePlayer.Screen("Tutor/Cloud"));
            Assert.StartsWith("Hand (800, 578,", GamePlayer.Screen("Hand"));
            Do("tap Tutor/Man", "wait 2");
            Assert.Contains("\"Play this card.\"", GamePlayer.Screen("Tutor/Cloud"));
            Assert.StartsWith("Hand (734.2, 75.5,", GamePlayer.Screen("Hand"));
            // The step counter stays at 0 until the card is played.
            Assert.Equal(0, Alpha.Player.RealPlayer.HomeInvasionTutorialStep);

            // Playing the card (onto the first slot of the party) finishes the step
            Do("drag PlayerHand/CardsWheel/Dog -319 242", "wait 3");
            Assert.Equal(1, Alpha.Player.RealPlayer.HomeInvasionTutorialStep);
            // The back key skips the tutor's clouds and does nothing else in this battle
            Do("back", "wait 1", "back", "wait 1", "back", "wait 1");
            // The back presses leave the battle in the Army state.
            Assert.Equal(GameSession.States.Army, GameSession.Current.State);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void ChoosingAvatarPartsChangesTheAvatarOnScreenAndIsKept()
        {
            RunReturningPlayer();
            Do("tap Campaign", "wait 3");
            Assert.Equal("Hair_Ceausescu", Find<KSprite>("AvatarButton/Avatar/Top").SpriteName);

            Do("tap AvatarButton", "wait 2");
            Assert.Contains("\"Your portrait\"", GamePlayer.Screen("AvatarDialog/Back/Title"));
            // Picking Color3 sets the skin colour, and dragging the menu changes the top before
            // saving.
            Do("tap AvatarDialog/Back/Color3", "wait 1", "drag AvatarDialog/Back/Menu 0 180", "wait 1", "tap SaveButton", "wait 2");

            int top = Alpha.Player.RealPlayer.AvatarTop;
            // The drag must have picked a top other than index 2.
            Assert.NotEqual(2, top);
            Assert.Equal(3, Alpha.Player.RealPlayer.AvatarSkinColor);
            // The avatar button shows the saved choice, both as the top's sprite name and as the
            // skin colour tint.
            Assert.Equal(AvatarParts.Top[top], Find<KSprite>("AvatarButton/Avatar/Top").SpriteName);
            Assert.Equal(Palette.SkinColors[3], Find<KSprite>("AvatarButton/Avatar").Color);

            Run();
            Assert.Equal(top, Alpha.Player.RealPlayer.AvatarTop);
            Assert.Equal(3, Alpha.Player.RealPlayer.AvatarSkinColor);

            // Opened again, the dialog's ring sits on the kept colour
            Do("tap AvatarButton", "wait 2");
            // The selector ring is placed on the saved colour's button.
            Assert.Equal(Find<Transform>("AvatarDialog/Back/Color3").position, Find<Transform>("AvatarDialog/Back/SkinSelector").position);
        }

        [Fact]
        public void ResultScreensShareHandsTheTurnsAndAddressToTheShareSheetAndTheTurnsReachTheLeaderboard()
        {
            RunReturningPlayer();
            Do("tap Campaign", "wait 3");
            PlayATurn();

            // The end of the rule (as the revolution's OK ends it): the result screen shares the turns and the game's address
            Help.EndGame();
            Do("wait 3");
            Assert.Contains("\"Your rule is over\"", GamePlayer.Screen("SceneRoot/Result"));
            Do("tap SceneRoot/Result/Share", "wait 1");
            string shared = LastLog("Share: ");
            Assert.Contains(uxAssembly.Instance.GetApplicationGlobalHTTPUrl(), shared);
            // The played turns, 2 here, must appear in the shared text; only the digit is looked
            // for.
            Assert.Contains("2", shared);
            Assert.Contains(" PNG image (", shared);

            // The result's turns go to the leaderboard, kept with the player
            Run();
            Leaderboard turns = Alpha.Player.RealPlayer.Leaderboards.FindLeaderboard(uxAssembly.Instance.LeaderboardID_Turns);
            // The turns leaderboard keeps the result's 2 turns after the restart.
            Assert.Equal(2, turns.Score);
        }

        [Fact]
        public void StatisticsPageShowsTimeTurnsAndIncomeOfTheSavedPlayer()
        {
            RunReturningPlayer(player =>
            {
                player.InGameTicks = new TimeSpan(5, 4, 3).Ticks;
                player.TotalTurns = 42;
                player.TotalMoneyIncome = 1234567;
            });

            Do("tap StatisticButton", "wait 1");

            Assert.Contains("\"5:04:0", GamePlayer.Screen("Scroll/Time"));
            Assert.Contains("\"42\"", GamePlayer.Screen("Scroll/Turns"));
            Assert.Contains("\"1,234,567\"", GamePlayer.Screen("Scroll/MoneyIncome"));
        }

        [Fact]
        public void ArmyHallAfterTheFirstBattleOffersToLikeTheGame()
        {
            RunReturningPlayer();
            Do("tap Campaign", "wait 3");
            // Setting BattlesCount to 1 makes the army hall treat this as after the first battle,
            // which brings up the like dialog.
            GameSession.Current.BattlesCount = 1;

            Do("tap TheMap/Map/MapContent/Regions/Region01", "wait 3", "tap PopupDialog/Back/YesButton", "wait 4");

            Assert.Contains("\"LIKE US!\"", GamePlayer.Screen("LikeItDialog"));
            Do("tap LikeItDialog/Button1", "wait 2");
            Assert.True(Alpha.Player.RealPlayer.IsApplicationLiked);
            // Opening the page is checked through the OpenURL line in the log.
            Assert.Contains("OpenURL: " + uxAssembly.Instance.IxlariaFbUrl, _console.ToString());
        }

        #endregion

        #region Quest rules

        // A quest counts from the value its measure had when it was given (or the whole value, SkipPreset), up to its target.
        [Theory]
        [InlineData(false, 5, 12, 7)]
        [InlineData(false, 5, 40, 10)]
        [InlineData(false, 5, 3, 0)]
        [InlineData(true, 5, 4, 4)]
        public void QuestProgressCountsFromItsIssueUpToTheTarget(bool skipPreset, int atIssue, int now, int progress)
        {
            // Traces for the four rows: from 5 to 12 counts 7, and from 5 to 40 counts 35, capped
            // at the target of 10. From 5 down to 3 counts 0, and with SkipPreset the whole value
            // of 4 counts.
            int value = atIssue;
            // The Value lambda captures the local variable, so changing `value` changes what the
            // quest reads.
            var quest = new Quest(new QuestData { Id = 1, TargetValue = 10, SkipPreset = skipPreset, Value = () => value }, 0, false);
            // Preset records the value at the time the quest is given, which becomes its start.
            quest.Preset();

            value = now;

            Assert.Equal(progress, quest.CurrentValue);
            // A quest counts as reached only when its progress equals the target of 10.
            Assert.Equal(progress == 10, quest.IsReached);
        }

        [Fact]
        public void ReachedQuestsAreRewardedOnceAndAllThreeOpenTheChestAndStartTheWaitForANewSet()
        {
            RunReturningPlayer(player =>
            {
                player.YesAnswers = 30;
                player.NoAnswers = 30;
                // With 30 "yes" and 30 "no" answers, quests 24 and 25 are met at once, while quest
                // 7 (earn 5,000,000) is not.
                SaveQuests(player, new[] { 24, 25, 7 }, new[] { TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(3) });
            });
            QuestManager quests = QuestManager.Instance;
            int stars = Alpha.Player.RealPlayer.StarCoins;

            quests.CheckQuests();
            // Checking twice still gives 20 stars in total, which is 10 per reached quest, each
            // paid once.
            quests.CheckQuests();
            Assert.Equal(stars + 20, Alpha.Player.RealPlayer.StarCoins);
            Assert.Equal(2, quests.CompletedQuestsCount);
            // A completed quest shows no time left.
            Assert.Equal("", quests.QuestTimeLeftString(0));
            // While the set is open, the overall time left is that of the longest remaining
            // deadline, 3 hours.
            Assert.InRange(quests.OverallTimeLeft(), TimeSpan.FromHours(3) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(3));

            // The third (earn 5,000,000) is reached in play: its reward and the chest's, once
            Alpha.Player.RealPlayer.TotalMoneyIncome += 5000000;
            quests.CheckQuests();
            quests.CheckQuests();
            Assert.True(quests.AllCompleted);
            // The total adds 10 for the third quest and the chest reward once, on top of the
            // earlier 20.
            Assert.Equal(stars + 30 + QuestManager.CHEST_REWARD, Alpha.Player.RealPlayer.StarCoins);

            // The new set comes after NEW_SET_DELAY; until then the completed set stays
            Assert.InRange(quests.OverallTimeLeft(), QuestManager.NEW_SET_DELAY - TimeSpan.FromMinutes(1), QuestManager.NEW_SET_DELAY);
            // Slot 0 now counts down to the new set rather than to its own deadline.
            Assert.StartsWith("07:59:5", quests.QuestTimeLeftString(0));
            // Refreshing before the wait ends keeps the completed set unchanged.
            quests.RefreshQuests();
            Assert.Equal(new[] { 24, 25, 7 }, quests.Quests.Select(q => q.Data.Id));
        }

        [Fact]
        public void ExpiredQuestsAndAFinishedSetWhoseWaitIsOverAreReplacedWithFreshDifferentQuests()
        {
            RunReturningPlayer(player =>
                SaveQuests(player, new[] { 24, 25, 9 }, new[] { TimeSpan.FromHours(-1), TimeSpan.FromHours(2), TimeSpan.FromHours(-2) }));
            QuestManager quests = QuestManager.Instance;

            quests.RefreshQuests();

            Assert.Equal(25, quests.Quests[1].Data.Id);
            Assert.NotEqual(24, quests.Quests[0].Data.Id);
            Assert.NotEqual(9, quests.Quests[2].Data.Id);
            // The fresh quests differ from each other and from the quest that is kept.
            Assert.Equal(3, quests.Quests.Select(q => q.Data.Id).Distinct().Count());
            // A replaced slot gets the full QUEST_DURATION.
            Assert.InRange(quests.QuestTimeLeft(0), QuestManager.QUEST_DURATION - TimeSpan.FromMinutes(1), QuestManager.QUEST_DURATION);
            Assert.InRange(quests.QuestTimeLeft(1), TimeSpan.FromHours(2) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(2));

            // A completed set whose wait is over (saved with its chest given) gets three new quests
            DataTreeNode node = Alpha.Player.RealPlayer.DataRoot.GetNode("Quests", true);
            for (int i = 0; i < 3; i++)
                node.SetBoolean("Slot" + i + ".Completed", true);
            node.SetBoolean("ChestGiven", true);
            // Setting NextSet a minute in the past makes the wait for the new set already over
            // when LoadProgress reads it.
            node.SetInt64("NextSet", DateTime.UtcNow.AddMinutes(-1).Ticks);
            quests.LoadProgress();
            Assert.True(quests.AllCompleted);

            quests.RefreshQuests();

            Assert.Equal(0, quests.CompletedQuestsCount);
            Assert.All(quests.Quests, q => Assert.False(q.Completed));
        }

        [Fact]
        public void QuestProgressIsSavedWithThePlayerAndKeptAfterARestart()
        {
            RunReturningPlayer(player =>
            {
                player.YesAnswers = 30;
                SaveQuests(player, new[] { 24, 25, 7 }, new[] { TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(3) });
            });
            Alpha.Player.RealPlayer.NoAnswers = 4;
            // Presetting after setting NoAnswers to 4 records 4 as quest 25's start value, and
            // that value must survive the restart.
            QuestManager.Instance.Quests[1].Preset();
            QuestManager.Instance.CheckQuests();
            // The time measured before the restart must come back within a minute afterwards.
            TimeSpan left = QuestManager.Instance.QuestTimeLeft(2);

            Run();

            Quest[] quests = QuestManager.Instance.Quests;
            Assert.Equal(new[] { 24, 25, 7 }, quests.Select(q => q.Data.Id));
            Assert.True(quests[0].Completed);
            Assert.False(quests[1].Completed);
            Assert.Equal(4, quests[1].StartValue);
            Assert.InRange(QuestManager.Instance.QuestTimeLeft(2), left - TimeSpan.FromMinutes(1), left);
        }

        #endregion

        #region Achievement rules

        // The player's statistics raise their achievements by what they grow
        [Theory]
        [InlineData("RichMan")]
        [InlineData("Overbudget")]
        [InlineData("TexasTee")]
        public void PlayStatisticsRaiseTheirAchievementsProgress(string name)
        {
            RunReturningPlayer();
            Alpha.Player player = Alpha.Player.RealPlayer;
            Achievement achievement = player.Achievements.FindAchievement(name);

            // Two raises of 250,000 make 500,000, and the expected percentage is 100 × 500,000
            // divided by the achievement's Count.
            for (int i = 0; i < 2; i++)
            {
                switch (name)
                {
                    case "RichMan": player.TotalMoneyIncome += 250000; break;
                    case "Overbudget": player.TotalMoneySpend += 250000; break;
                    case "TexasTee": player.MoneyFromOil += 250000; break;
                }
            }

            Assert.Equal(500000, AchievementProgress.GetData(achievement));
            // The percentage is compared to 3 decimal places.
            Assert.Equal(100f * 500000 / achievement.Count, achievement.PercentComplete, 3);
            Assert.False(achievement.IsGained);
        }

        [Fact]
        public void AnAchievementCompletesOnceAndStaysCompletedAfterARestart()
        {
            RunReturningPlayer();
            Achievement victory = Alpha.Player.RealPlayer.Achievements.FindAchievement("Victory");
            int completed = 0;
            // The handler counts only completion events for "Victory".
            Alpha.Player.RealPlayer.AchievementComplete += a => completed += a == victory ? 1 : 0;

            // Going 3 steps past Count must still raise the completion event only once.
            for (int i = 0; i < victory.Count + 3; i++)
                victory.IncreaseBy();

            Assert.Equal(1, completed);
            Assert.True(victory.IsGained);
            Assert.Equal(100f, victory.PercentComplete);

            Run();
            victory = Alpha.Player.RealPlayer.Achievements.FindAchievement("Victory");
            Assert.True(victory.IsGained);
            Assert.Equal(100f, victory.PercentComplete);
            // After the restart, the completed achievement is marked as not synchronized.
            Assert.Equal(SynchronizationState.NotSynchronized, victory.SynchronizationState);
        }

        // A new game starts the one-game achievements again; the others go on
        [Theory]
        [InlineData("BlackGold", 0)]
        [InlineData("Oligarch", 3)]
        public void ANewGameResetsOnlyTheOneGameAchievements(string name, int left)
        {
            RunReturningPlayer();
            Achievement achievement = Alpha.Player.RealPlayer.Achievements.FindAchievement(name);
            // After adding 3, a reset sets "BlackGold" back to 0 while "Oligarch" keeps its 3.
            achievement.IncreaseBy(3);

            AchievementProgress.ResetSessionAchievements();

            Assert.Equal(left, AchievementProgress.GetData(achievement));
        }

        [Fact]
        public void TheTurnsLeaderboardKeepsTheBestScoreAfterARestart()
        {
            RunReturningPlayer();
            // The best score, 30, must be kept even though the lower score of 7 is submitted last.
            foreach (long score in new long[] { 12, 30, 7 })
                Alpha.Player.RealPlayer.Leaderboards.UpdateLeaderboard(uxAssembly.Instance.LeaderboardID_Turns, score);
            Alpha.Player.RealPlayer.Synchronize();

            Run();

            Leaderboard turns = Alpha.Player.RealPlayer.Leaderboards.FindLeaderboard(uxAssembly.Instance.LeaderboardID_Turns);
            Assert.Equal(30, turns.Score);
            // Even after Synchronize, the leaderboard reads as not synchronized once the game
            // restarts.
            Assert.Equal(SynchronizationState.NotSynchronized, turns.SynchronizationState);
        }

        #endregion
    }
}
