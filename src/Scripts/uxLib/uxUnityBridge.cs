/*
 * Wraps an optional Java object and writes the Unity GameObject name into its gameObjectName
 * field, or clears it. Both link calls do nothing while the object is null.
 */
using UnityEngine;

namespace uxLib
{
    public class uxUnityBridge
    {
        protected AndroidJavaObject _ptr;

        #region Properties

        public bool                 IsNull          { get { return _ptr == null; } }
        
		/// <summary>
		/// Assigning null makes IsNull true again.
		/// </summary>
		public AndroidJavaObject    Ptr             { get { return _ptr; }
                                                      set { _ptr = value; } }

        #endregion

        #region Public methods

        public void LinkUnityBridge(string gameObjectName)
        {
            if (_ptr != null)
                _ptr.Set("gameObjectName", gameObjectName);
        }

        public void UnlinkUnityBridge()
        {
            if (_ptr != null)
                _ptr.Set<string>("gameObjectName", null);
        }

        #endregion
    }
}
