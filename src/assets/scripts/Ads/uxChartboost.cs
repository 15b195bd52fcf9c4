using UnityEngine;

namespace uxLib.Ads
{
	public abstract class uxChartboost : AdNetworkBridge
	{
		private static uxChartboost	_instance;

		public abstract void	StartSdk(string appId, string appSignature);

		protected	uxChartboost()
		{
		}

		protected override AdNetworkBridge InternalInstance
		{
			get { return _instance; }
			set { _instance = (uxChartboost)value; }
		}

		public static uxChartboost			Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<uxChartboost>();
					if (_instance == null)
#if UNITY_ANDROID && !UNITY_EDITOR
						_instance = new GameObject("uxChartboost").AddComponent<uxChartboost_Android>();
#else
						_instance = new GameObject("uxChartboost").AddComponent<uxChartboost_NA>();
#endif
				}
				return _instance;
			}
		}

		public override string		AdNetworkName					{ get { return "Chartboost"; } }

		protected override AdContext[]	CreateAdContexts()
		{
			return new[] { new AdContext(AdTypes.Interstitial, 20f),
						   new AdContext(AdTypes.RewardedVideo, 60f) };
		}

		public uxChartboost	StartSdk()
		{
			uxChartboostSettings	cfg = uxAssembly.Instance.Chartboost;
			if (cfg == null || !cfg.Enabled)
				Debug.Log(AdNetworkName + " is disabled");
			else
				StartSdk(cfg.AppId, cfg.AppSignature);

			return this;
		}
	}
}
