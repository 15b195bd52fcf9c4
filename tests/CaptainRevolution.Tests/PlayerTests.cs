using System;
using System.IO;
using System.Linq;
using CaptainRevolution.Player;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // Tests that drive the game through the player as a person would: each on its own data folder, with the game's log
    // kept to see that nothing went wrong.
    public abstract class PlayerTests : IDisposable
    {
        private readonly string _dataPath;
        private readonly string _oldDataPath;
        private readonly TextWriter _oldOut;
        protected readonly StringWriter _console = new StringWriter();
        protected GamePlayer _player;

        protected PlayerTests(string name)
        {
            // Kept so Dispose can restore it; while a test runs, this variable points the game at
            // the test's own folder.
            _oldDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            _dataPath = Path.Combine(Path.GetTempPath(), "cr-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _dataPath);
            _oldOut = Console.Out;
            // With LogToConsole on, the game's log lands in _console, which Errors reads.
            Console.SetOut(_console);
            Engine.LogToConsole = true;
        }

        public virtual void Dispose()
        {
            // The player ends first, while its last log lines still reach _console and the data
            // folder still exists.
            _player?.End();
            Engine.LogToConsole = false;
            Console.SetOut(_oldOut);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _oldDataPath);
            // A folder still held open is left behind rather than failing the test.
            try { Directory.Delete(_dataPath, true); } catch (IOException) { }
        }

        // A new run of the game on the same data folder; a fresh process would have none of the last run's statics.
        // It waits until the start has switched from the first scene to the menu or the game.
        protected virtual void Run()
        {
            _player?.End();
            FreshProcess.Clear();
            _player = new GamePlayer();
            Assert.Null(_player.Start());
            Do("wait 2");
        }

        // Carries out the commands; returns what the last one printed.
        protected string Do(params string[] commands)
        {
            string shown = null;
            foreach (string command in commands)
                shown = _player.Execute(command);
            return shown;
        }

        protected string Errors()
        {
            // Only lines starting with "[Error]" count, not warnings. The result is empty when
            // there are none, which is what the tests compare with.
            return string.Join("\n", _console.ToString().Split('\n').Where(l => l.StartsWith("[Error]")));
        }
    }
}
