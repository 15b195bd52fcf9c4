using UnityEngine;

namespace uxLib.Social
{
    /// <summary>
    /// Unified abstraction of share utilities for different platforms.
    /// </summary>
    public abstract class ShareUtil
    {
		private static ShareUtil _instance;

		public abstract bool IsSupported {
			get;
		}

        /// <summary>
        /// Shares text message and/or image. Not all platforms support both.
        /// </summary>
        /// <param name="text">Text to share.</param>
        /// <param name="tex">Texture (picture) to share.</param>
        public abstract void		Share(string text, Texture2D tex = null);

		protected ShareUtil() {}

		public static ShareUtil		Instance {
			get {
				if (_instance == null)
                {
#if UNITY_ANDROID && !UNITY_EDITOR
					_instance = new ShareUtil_Android();
#else
					_instance = new ShareUtil_NA();
#endif
                }
				return _instance;
			}
		}
    }
}
