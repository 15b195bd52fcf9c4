using UnityEngine;

namespace uxLib.Ads
{
	public abstract class uxUnityAds : AdNetworkBridge
	{
		private static uxUnityAds	_instance;

		public abstract void	StartSdk(string appId, string zone, bool logging = false);

		protected	uxUnityAds()
		{
		}

		protected override AdNetworkBridge InternalInstance
		{
			get { return _instance; }
			set { _instance = (uxUnityAds)value; }
		}

		public static uxUnityAds			Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<uxUnityAds>();
					if (_instance == null)
#if UNITY_ANDROID && !UNITY_EDITOR
						_instance = new GameObject("uxUnityAds").AddComponent<uxUnityAds_Android>();
#else
						_instance = new GameObject("uxUnityAds").AddComponent<uxUnityAds_NA>();
#endif
				}
				return _instance;
			}
		}

		public override string		AdNetworkName					{ get { return "UnityAds"; } }

		protected override AdContext[]	CreateAdContexts()
		{
			return new[] { new AdContext(AdTypes.RewardedVideo, 60f) };
		}

		public uxUnityAds	StartSdk()
		{
			uxUnityAdsSettings	cfg = uxAssembly.Instance.UnityAds;
			if (cfg == null || !cfg.Enabled)
				Debug.Log(AdNetworkName + " is disabled");
			else
				StartSdk(cfg.AppId, cfg.ZoneId);

			return this;
		}
	}
}
