/*
 * Resets the current player, the session and several private static singletons so the next game
 * run starts as a new process would. ClearStatic nulls each named field by reflection.
 */
using System;
using System.Reflection;

namespace CaptainRevolution.Tests
{
    // What a new run of the game process would not have: the last run's statics.
    public static class FreshProcess
    {
        public static void Clear()
        {
            Alpha.Player.RealPlayer = null;
            GameSession.Current = null;
            AchievementProgress.Data = Alpha.Player.RealPlayer.DataRoot;
            ClearStatic(typeof(AppDelegate), "_instance");
            ClearStatic(typeof(Events), "_instanceInternal");
            ClearStatic(typeof(QuestManager), "_instance");
            ClearStatic(typeof(uxLib.LocalNotifications), "_instance");
            ClearStatic(typeof(SmartLocalization.LanguageManager), "_instance");
        }

        private static void ClearStatic(Type type, string field)
        {
            // GetField returns null for a renamed or missing field, so this call would then throw
            // a NullReferenceException.
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
