/*
 * These tests check three things. The player's coins, a sound setting and achievement progress
 * come back after a save and a fresh load through Storage. A damaged newest save falls back to the
 * older copy. The back key goes only to the most recently added catcher. The constructor resets
 * the engine and points PERSISTENT_DATA_PATH at a new temporary folder, and Dispose restores the
 * variable and deletes the folder. The "Engine" collection keeps these tests from running in
 * parallel with other tests in that collection, since they share static state.
 */
using System;
using Action = System.Action;
using System.Collections.Generic;
using System.IO;
using Alpha;
using UnityEngine;
using Xunit;
using AlphaPlayer = Alpha.Player;

namespace CaptainRevolution.Tests
{
    // The app core: the player's data kept through Storage, and the back key.
    [Collection("Engine")]
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder.
        /// </summary>
        private readonly string _dataPath;
        /// <summary>
        /// This may be null when the variable was unset, and setting it back to null in Dispose
        /// removes it again.
        /// </summary>
        private readonly string _oldDataPath;

        public CoreTests()
        {
            Engine.LogToConsole = false;
            Engine.Reset();

            _oldDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            // The "N" format gives 32 hex digits without hyphens, so runs never share a folder.
            _dataPath = Path.Combine(Path.GetTempPath(), "cr-core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataPath);
            // The check for player.dat in the Saves tests relies on saves landing in this folder.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _dataPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _oldDataPath);
            // Only IOException is swallowed, so a folder still in use does not fail the test,
            // while other errors still surface.
            try { Directory.Delete(_dataPath, true); } catch (IOException) { }
        }

        // A fresh player as the game starts one: achievements declared, then its file loaded.
        private static AlphaPlayer StartPlayer()
        {
            // RealPlayer is replaced, so the loaded values can only come from the file, not from
            // the previous object.
            AlphaPlayer.RealPlayer = new AlphaPlayer();
            Help.LoadAchievements();
            AlphaPlayer.RealPlayer.LoadFromFile();
            return AlphaPlayer.RealPlayer;
        }

        /// <summary>
        /// The lookup goes through the given player, so each player is checked against its own
        /// Achievement object.
        /// </summary>
        private static Alpha.Achievement RichMan(AlphaPlayer player)
        {
            return player.Achievements.FindAchievement("RichMan");
        }

        #region Saves

        [Fact]
        public void PlayerCoinsSettingAndAchievementProgressAreSavedAndLoadedAgain()
        {
            AlphaPlayer player = StartPlayer();
            player.StarCoins = 1234;
            SoundManager.Instance.MuteMusic = true;      // a setting: saved by the options page through SoundManager
            player.Achievements.UpdateAchievement(RichMan(player), 40f);
            player.SaveToFile(null, true);

            Assert.True(File.Exists(Path.Combine(_dataPath, "player.dat")));
            // Storage names the file without its ".dat" extension.
            Assert.True(Storage.FileExists("player"));

            AlphaPlayer loaded = StartPlayer();
            // Without this check, the equal values below could come from the same object rather
            // than from disk.
            Assert.NotSame(player, loaded);
            Assert.Equal(1234, loaded.StarCoins);
            // The mute set through SoundManager comes back as the loaded player's MusicEnabled
            // being false.
            Assert.False(loaded.MusicEnabled);
            Assert.True(SoundManager.Instance.MuteMusic);
            Assert.Equal(40f, RichMan(loaded).PercentComplete);
        }

        [Fact]
        public void DamagedNewestPlayerFileFallsBackToTheOldCopy()
        {
            AlphaPlayer player = StartPlayer();
            player.StarCoins = 100;
            player.Achievements.UpdateAchievement(RichMan(player), 20f);
            player.SaveToFile(null, true);
            player.StarCoins = 200;
            player.SaveToFile(null, true);               // the first save is kept as the old copy

            string newest = Path.Combine(_dataPath, "player.dat");
            Assert.True(File.Exists(Path.Combine(_dataPath, "player_old.dat")));
            // Two bytes are far too short for a save, so reading the newest copy must fail.
            File.WriteAllBytes(newest, new byte[] { 1, 0 }); // damaged: cut short

            var failures = new List<Exception>();
            var data = new DataTree();
            // With false in the third position, the load stops after the newest file fails,
            // reports that one failure and returns false.
            Assert.False(Storage.Load(data, "player", false, failures.Add));
            Assert.Single(failures);

            data = new DataTree();
            // Passing a handler in the third position lets the load go on to the old copy after
            // reporting the failure.
            Assert.True(Storage.Load(data, "player", failures.Add, failures.Add));
            Assert.Equal(2, failures.Count);              // the newest failed once more, the old copy loaded
            // The 100 coins come from the first save, which proves the old copy was read rather
            // than the 200 of the newest.
            Assert.Equal(100, data.GetInt32("Player.Coins", 0));
            // Achievement progress is stored under the "Achievements" node, keyed by the
            // achievement's Id, with its "percent" value.
            Assert.Equal(20f, data.GetNode("Achievements").GetNode(RichMan(player).Id).GetFloat("percent", 0f));
        }

        #endregion

        #region Back key

        /// <summary>
        /// This catcher logs its name when it handles the key, and Busy lets a test make it
        /// decline.
        /// </summary>
        private class Catcher : IBackCatcher
        {
            private readonly string _name;
            private readonly List<string> _log;

            public Catcher(string name, List<string> log)
            {
                _name = name;
                _log = log;
            }

            public bool Busy;

            public Action OnBackButtonPressed
            {
                // A busy catcher returns no handler, and the test shows that this still keeps the
                // key from older catchers.
                get { return Busy ? null : (Action)(() => _log.Add(_name)); }
            }
        }

        [Fact]
        public void BackKeyReachesOnlyTheNewestCatcher()
        {
            var log = new List<string>();
            var first = new Catcher("first", log);
            var second = new Catcher("second", log);
            // The order of adding decides which catcher is newest.
            BackButtonHelper.Instance.Add(first);
            BackButtonHelper.Instance.Add(second);

            // The press is handled only on the next Step.
            Engine.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.Equal(new[] { "second" }, log);

            Engine.Step();                                // no key, nothing
            Assert.Equal(new[] { "second" }, log);

            second.Busy = true;                           // the newest ignores the key: the older still doesn't get it
            Engine.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.Equal(new[] { "second" }, log);

            // Once the newest is freed, the older catcher receives the key.
            BackButtonHelper.Instance.Free(second);
            Engine.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.Equal(new[] { "second", "first" }, log);

            BackButtonHelper.Instance.Add(second);        // added again: newest again
            second.Busy = false;
            Engine.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.Equal(new[] { "second", "first", "second" }, log);
        }

        #endregion
    }
}
