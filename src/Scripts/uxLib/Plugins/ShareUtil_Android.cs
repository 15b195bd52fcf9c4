/*
 * Android sharing hands either text alone, or text with a PNG-encoded texture, to a Java object
 * created in the constructor.
 */
using UnityEngine;

namespace uxLib.Social
{
	internal class ShareUtil_Android : ShareUtil
    {
		protected internal ShareUtil_Android()
		{
			// The bridge field is already assigned here because field initializers run before the
			// constructor body.
			_bridge.Ptr = new AndroidJavaObject("com.uxlib.base.sharing.ShareUtil");
		}

		private uxUnityBridge _bridge = new uxUnityBridge();

		public override bool	IsSupported { get { return true; } }

		public override void	Share(string text, UnityEngine.Texture2D tex = null)
		{
			if (string.IsNullOrEmpty(text) && tex == null)
				return;

			if (tex == null)
				_bridge.Ptr.CallStatic("shareText", text);
			else
            {
                byte[]  pngRaw = tex.EncodeToPNG();
                _bridge.Ptr.CallStatic("shareTextAndRawPng", text, pngRaw);
            }
		}
    }
}
