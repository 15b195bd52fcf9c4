using UnityEngine;

namespace uxLib
{
    /// <summary>
    /// Abstraction of uxLib networking module (Android-specific version).
    /// </summary>
    public class uxFoundation_Android : uxFoundation
    {
		#region Post-instantiation

        /// <summary>
        /// Creates native transport.
        /// </summary>
		protected override void		CreateNativeInstance()
		{
		    using (AndroidJavaClass jcObj = new AndroidJavaClass("com.uxlib.base.UnityHost"))
		         _bridge.Ptr = jcObj.CallStatic<AndroidJavaObject>("getInstance");
		}

		/// <summary>
		/// Destroys native transport.
		/// </summary>
		protected override void		DestroyNativeInstance()
		{
            // Normally, it would be never called
		}

        #endregion

        #region Services Implementation

        protected override void     StartSdkImpl()
        {
			string	appPublicKey = uxAssembly.GooglePlay.AppPublicKey;
			if (!string.IsNullOrEmpty(appPublicKey))
				_bridge.Ptr.Call("setApplicationPublicKeyData", appPublicKey);
        }

        #endregion
    }
}
