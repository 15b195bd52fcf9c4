// Stand-in for the Java class com.uxlib.base.sharing.ShareUtil (uxLib's share sheet): nothing is shared; each share is recorded in Shared.
using System.Collections.Generic;

namespace AndroidJava
{
    [JavaClass("com.uxlib.base.sharing.ShareUtil")]
    public class ShareUtil
    {
        public class SharedItem
        {
            public string Text;
            /// <summary>The PNG image shared with the text, or null.</summary>
            public byte[] Png;
        }

        /// <summary>Everything the game shared, oldest first.</summary>
        public static readonly List<SharedItem> Shared = new List<SharedItem>();

        public static void shareText(string text)
        {
            Shared.Add(new SharedItem { Text = text });
        }

        public static void shareTextAndRawPng(string text, byte[] png)
        {
            Shared.Add(new SharedItem { Text = text, Png = png });
        }
    }
}
