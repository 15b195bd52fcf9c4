/*
 * Android Chartboost bridge that starts a Java singleton once and caches and shows ads through it.
 * It converts string messages from its handlers into loading and showing results.
 */
using UnityEngine;
using System;

namespace uxLib.Ads
{
	public class uxChartboost_Android : uxChartboost
	{
		private	static readonly string		UxLibChartboostClass		= "com.uxlib.chartboost.uxChartboost";

		protected override void	OnCreateInstance()
		{
		    using (AndroidJavaClass jcObj = new AndroidJavaClass(UxLibChartboostClass))
		         _bridge.Ptr = jcObj.CallStatic<AndroidJavaObject>("getInstance");
		}

		protected override void	OnDestroyInstance()
		{
		    _bridge.Ptr = null;
		}

		public override void	StartSdk(string appId, string appSignature)
		{
			// A second start is ignored, so already-held ads are not reported twice.
			if (IsInited)
				return;

			// The Unity engine version is sent along with the credentials.
			_bridge.Ptr.Call("start", appId, appSignature, Application.unityVersion);
			IsInited = true;
			
			if (_bridge.Ptr.Call<bool>("hasInterstitial"))
				SetLoadingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Succeeded));
			if (_bridge.Ptr.Call<bool>("hasRewardedVideo"))
				SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));
		}

		/// <summary>
		/// Any type other than Interstitial takes the rewarded video branch.
		/// </summary>
		protected override void	LoadAdFromNetwork(AdTypes type)
		{
			if (type == AdTypes.Interstitial)
				_bridge.Ptr.Call("cacheInterstitial");
			else
				_bridge.Ptr.Call("cacheRewardedVideo");
		}

		/// <summary>
		/// As with loading, any type other than Interstitial shows a rewarded video.
		/// </summary>
		protected override void ShowAdFromNetwork(AdTypes type)
		{
			if (type == AdTypes.Interstitial)
				_bridge.Ptr.Call("showInterstitial");
			else
				_bridge.Ptr.Call("showRewardedVideo");
		}
		
		private void	OnLoadedInterstitial(string message)
		{
			SetLoadingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Succeeded));
		}

		/// <summary>
		/// The message text is kept in the error result.
		/// </summary>
		private void	OnFailedToLoadInterstitial(string message)
		{
			SetLoadingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Error, message));
		}

		/// <summary>
		/// Every close counts as Succeeded, whatever the message says.
		/// </summary>
		private void	OnCloseInterstitial(string message)
		{
			SetShowingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Succeeded));
		}

		private void	OnLoadedRewardedVideo(string message)
		{
			SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));
		}

		private void	OnFailedToLoadRewardedVideo(string message)
		{
			SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Error, message));
		}

		/// <summary>
		/// Only bit 0x01 decides. "1" or "3" gives Succeeded. "0", "2" or unparsable text, which
		/// leaves flags at 0, gives Cancelled.
		/// </summary>
		private void	OnCloseRewardedVideo(string message)
		{
			int flags = 0;
			Int32.TryParse(message, out flags);

			AdResultCodes		code = AdResultCodes.Succeeded;
			if ((flags & 0x01) == 0)
				code = AdResultCodes.Cancelled;
			SetShowingResult(new AdEventArgs(AdTypes.RewardedVideo, code));
		}
	}
}
