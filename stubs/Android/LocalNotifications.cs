// Stand-in for the Java class com.uxlib.base.localnotifications.LocalNotifications (uxLib's local notifications): nothing is shown; the schedule is kept for count() and each schedule call is logged as one line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidJava
{
    [JavaClass("com.uxlib.base.localnotifications.LocalNotifications")]
    public class LocalNotifications
    {
        /// <summary>The ids of the notifications scheduled now (a new one replaces one with the same id).</summary>
        private static readonly HashSet<string> Scheduled = new HashSet<string>();

        public static void schedule(string id, string title, string text, long timestamp)
        {
            Scheduled.Add(id);
            Debug.Log("Notification \"" + id + "\" at " + DateTimeOffset.FromUnixTimeSeconds(timestamp).ToString("yyyy-MM-dd HH:mm:ss") + " UTC: \"" + title + "\" \"" + text + "\"");
        }

        public static void unschedule(string id)
        {
            Scheduled.Remove(id);
        }

        public static void unscheduleAll()
        {
            Scheduled.Clear();
        }

        public static int count()
        {
            return Scheduled.Count;
        }
    }
}
