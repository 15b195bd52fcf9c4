/*
 * Fallback Unity Ads bridge that marks itself started without native calls and answers every load
 * or show request at once with NotImplemented.
 */
using UnityEngine;

namespace uxLib.Ads
{
	public class uxUnityAds_NA : uxUnityAds
	{
		protected override void	OnCreateInstance()
		{
		}

		protected override void	OnDestroyInstance()
		{
		}

		public override void	StartSdk(string appId, string zone, bool logging = false)
		{
			IsInited = true;
		}


		protected override void	LoadAdFromNetwork(AdTypes type)
		{
			SetLoadingResult(new AdEventArgs(type, AdResultCodes.NotImplemented));
		}

		protected override void ShowAdFromNetwork(AdTypes type)
		{
			SetShowingResult(new AdEventArgs(type, AdResultCodes.NotImplemented));
		}
	}
}
