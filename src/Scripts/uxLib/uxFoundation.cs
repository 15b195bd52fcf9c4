using UnityEngine;

namespace uxLib
{
    /// <summary>
    /// uxLib root component. Got to be instantiated to start uxLib.
    /// </summary>
    public abstract class uxFoundation : uxUnityBridgeBehaviourSingleton<uxFoundation>
    {
        private bool    _started;

        #region Abstract members (services implementation)

		protected abstract void     StartSdkImpl();

        #endregion

        #region Singleton and instantiation

        /// <summary>
        /// Unique uxFoundation class instance.
        /// </summary>
        public static uxFoundation  Instance
        {
            get
            {
                if (!InstanceExists)
#if UNITY_ANDROID && !UNITY_EDITOR
                    MakeInstance<uxFoundation_Android>("uxFoundation");
#else
                    MakeInstance<uxFoundation_NA>("uxFoundation");
#endif
                return InternalInstance;
            }
        }

        /// <summary>
        /// Attaches external uxLib plugin.
        /// Should be called from plugin Awake() or Start() methods.
        /// </summary>
        /// <param name="obj">Component which is an external uxLib plugin.</param>
		/// <param name="name">Plugin name.</param>
        public static void          RegisterPlugin(MonoBehaviour obj, string name)
        {
            obj.gameObject.name = name;
            if (!(obj is uxFoundation))
                obj.transform.parent = Instance.transform;
            Instance.StartSdk();
        }

        #endregion

        #region Properties

        public bool                 IsStarted       { get { return _started; } }

        #endregion

        #region Public methods

        public void                 StartSdk()
        {
            if (_started)
                return;
            StartSdkImpl();
            _started = true;
        }

        #endregion
    }
}
