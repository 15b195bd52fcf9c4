using UnityEngine;

namespace uxLib
{
    /// <summary>
    /// Abstraction of uxLib networking module (NA version).
    /// </summary>
    public class uxFoundation_NA : uxFoundation
    {
        #region Post-instantiation

        /// <summary>
        /// Creates native transport.
        /// </summary>
        protected override void     CreateNativeInstance()
        {
        }

        /// <summary>
        /// Destroys native transport.
        /// </summary>
        protected override void     DestroyNativeInstance()
        {
            // Normally, it would be never called
        }

        #endregion

        #region Services Implementation

        protected override void     StartSdkImpl()
        {
        }

        #endregion
    }
}
