/*
 * Base component that builds its native object in Awake and links it to this GameObject's name. On
 * destruction it unlinks, releases and drops the bridge.
 */
using UnityEngine;

namespace uxLib
{
	/// <summary>
	/// Unity bridge behaviour.
	/// </summary>
	public abstract class uxUnityBridgeBehaviour : MonoBehaviour
    {
        protected uxUnityBridge _bridge = new uxUnityBridge();

        #region Post-instantiation

        /// <summary>
        /// Creates native transport.
        /// </summary>
        protected abstract void     CreateNativeInstance();

        /// <summary>
        /// Destroys native transport.
        /// </summary>
        protected abstract void     DestroyNativeInstance();

        #endregion

        #region Unity lifecycle

        protected virtual void      Awake()
		{
            CreateNativeInstance();
            if (_bridge != null)
                _bridge.LinkUnityBridge(gameObject.name);
        }

        /// <summary>
        /// Links again so that a name changed after Awake, as RegisterPlugin does, reaches the Java
        /// side.
        /// </summary>
        protected virtual void      Start()
        {
            if (_bridge != null)
                _bridge.LinkUnityBridge(gameObject.name);
        }

        protected virtual void      OnDestroy()
        {
            if (_bridge != null)
            {
                _bridge.UnlinkUnityBridge();
                DestroyNativeInstance();
                // Clearing the bridge makes later calls of these lifecycle methods skip the bridge
                // work.
                _bridge = null;
            }
        }

        #endregion
    }
}
