// Stand-in for the Java class com.uxlib.base.localnotifications.LocalNotifications (uxLib's local notifications): nothing is shown; the schedule is kept in Scheduled and every schedule call in History.
using System.Collections.Generic;

namespace AndroidJava
{
    [JavaClass("com.uxlib.base.localnotifications.LocalNotifications")]
    public class LocalNotifications
    {
        public class Notification
        {
            public string Id;
            public string Title;
            public string Text;
            /// <summary>When to show it, in seconds since 1970-01-01 UTC.</summary>
            public long Timestamp;
        }

        /// <summary>The notifications scheduled now (a new one replaces one with the same id).</summary>
        public static readonly List<Notification> Scheduled = new List<Notification>();

        /// <summary>Every notification the game scheduled, oldest first.</summary>
        public static readonly List<Notification> History = new List<Notification>();

        public static void schedule(string id, string title, string text, long timestamp)
        {
            unschedule(id);
            var n = new Notification { Id = id, Title = title, Text = text, Timestamp = timestamp };
            Scheduled.Add(n);
            History.Add(n);
        }

        public static void unschedule(string id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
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
