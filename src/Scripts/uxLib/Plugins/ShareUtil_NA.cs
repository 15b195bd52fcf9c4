/*
 * Fallback sharing that reports itself unsupported and ignores every share request.
 */
using UnityEngine;

namespace uxLib.Social
{
	internal class ShareUtil_NA : ShareUtil
    {
		public override bool	IsSupported { get { return false; } }

		public override void Share(string text, UnityEngine.Texture2D tex = null) {}
	}
}
