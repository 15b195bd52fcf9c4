using UnityEngine;

namespace uxLib.Ads
{
	public abstract class uxAppLovin : AdNetworkBridge
	{
		private static uxAppLovin	_instance;

		public abstract void	StartSdk(string sdkKey);

		protected	uxAppLovin()
		{
		}

		protected override AdNetworkBridge InternalInstance
		{
			get { return _instance; }
			set { _instance = (uxAppLovin)value; }
		}

		public static uxAppLovin			Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<uxAppLovin>();
					if (_instance == null)
#if UNITY_ANDROID && !UNITY_EDITOR
						_instance = new GameObject("uxAppLovin").AddComponent<uxAppLovin_Android>();
#else
						_instance = new GameObject("uxAppLovin").AddComponent<uxAppLovin_NA>();
#endif
				}
				return _instance;
			}
		}

		public override string		AdNetworkName					{ get { return "AppLovin"; } }

		protected override AdContext[]	CreateAdContexts()
		{
			return new[] { new AdContext(AdTypes.Interstitial, 20f),
						   new AdContext(AdTypes.RewardedVideo, 60f) };
		}

		public uxAppLovin	StartSdk()
		{
			uxAppLovinSettings	cfg = uxAssembly.Instance.AppLovin;
			if (cfg == null || !cfg.Enabled)
				Debug.Log(AdNetworkName + " is disabled");
			else
				StartSdk(cfg.SdkKey);

			return this;
		}
	}
}
