using UnityEngine;

namespace uxLib.Ads
{
	public abstract class uxVungle : AdNetworkBridge
	{
		private static uxVungle	_instance;

		public abstract void	StartSdk(string appId);

		protected	uxVungle()
		{
		}

		protected override AdNetworkBridge InternalInstance
		{
			get { return _instance; }
			set { _instance = (uxVungle)value; }
		}

		public static uxVungle				Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<uxVungle>();
					if (_instance == null)
#if UNITY_ANDROID && !UNITY_EDITOR
						_instance = new GameObject("uxVungle").AddComponent<uxVungle_Android>();
#else
						_instance = new GameObject("uxVungle").AddComponent<uxVungle_NA>();
#endif
				}
				return _instance;
			}
		}

		public override string		AdNetworkName					{ get { return "Vungle"; } }

		protected override AdContext[]	CreateAdContexts()
		{
			return new[] { new AdContext(AdTypes.RewardedVideo, 60f) };
		}

		public uxVungle	StartSdk()
		{
			uxVungleSettings	cfg = uxAssembly.Instance.Vungle;
			if (cfg == null || !cfg.Enabled)
				Debug.Log(AdNetworkName + " is disabled");
			else
				StartSdk(cfg.AppId);
			
			return this;
		}
	}
}
