// Stand-in for the Java class com.uxlib.base.sharing.ShareUtil (uxLib's share sheet): nothing is shared; each share is logged as one line, its text (new lines as \n) and the image's size.
using System;
using System.Buffers.Binary;
using UnityEngine;

namespace AndroidJava
{
    [JavaClass("com.uxlib.base.sharing.ShareUtil")]
    public class ShareUtil
    {
        public static void shareText(string text)
        {
            Debug.Log("Share: \"" + text.Replace("\n", "\\n") + "\"");
        }

        public static void shareTextAndRawPng(string text, byte[] png)
        {
            int width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
            Debug.Log("Share: \"" + text.Replace("\n", "\\n") + "\" with a " + width + "x" + height + " PNG image (" + png.Length + " bytes)");
        }
    }
}
