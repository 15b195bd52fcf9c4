/*
 * Android AppLovin bridge that drives a Java singleton. It turns string messages from its handlers
 * into loading and showing results, mapping numeric close codes onto result codes.
 */
using UnityEngine;
using System;

namespace uxLib.Ads
{
	public class uxAppLovin_Android : uxAppLovin
	{
		private	static readonly string		UxLibAppLovinClass			= "com.uxlib.applovin.uxAppLovin";

		private bool	hasInterstitial()
		{
			return _bridge.Ptr.Call<bool>("hasInterstitial");
		}

		private bool	hasRewardedVideo()
		{
			return _bridge.Ptr.Call<bool>("hasRewardedVideo");
		}

		protected override void	OnCreateInstance()
		{
		    using (AndroidJavaClass jcObj = new AndroidJavaClass(UxLibAppLovinClass))
		        _bridge.Ptr = jcObj.CallStatic<AndroidJavaObject>("getInstance");
		}

		protected override void	OnDestroyInstance()
		{
		    _bridge.Ptr = null;
		}

		/// <summary>
		/// The sdkKey is not passed on. After start, any ads the Java side already holds are
		/// reported as loaded at once.
		/// </summary>
		public override void	StartSdk(string sdkKey)
		{
			_bridge.Ptr.Call("start");
			IsInited = true;

			// Both checks run independently, so either type, both types or neither can be marked
			// loaded.
			if (hasInterstitial())
				SetLoadingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Succeeded));
			if (hasRewardedVideo())
				SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));
		}

		/// <summary>
		/// Ad types other than interstitial and rewarded video are ignored.
		/// </summary>
		protected override void	LoadAdFromNetwork(AdTypes type)
		{
			if (type == AdTypes.Interstitial)
				_bridge.Ptr.Call("loadInterstitial");
			else if (type == AdTypes.RewardedVideo)
				_bridge.Ptr.Call("loadRewardedVideo");
		}

		protected override void ShowAdFromNetwork(AdTypes type)
		{
			if (type == AdTypes.Interstitial)
				_bridge.Ptr.Call("showInterstitial");
			else if (type == AdTypes.RewardedVideo)
				_bridge.Ptr.Call("showRewardedVideo");
		}
		
		/// <summary>
		/// The message text is ignored.
		/// </summary>
		private void	OnLoadedInterstitial(string message)
		{
			SetLoadingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Succeeded));
		}

		private void	OnFailedToLoadInterstitial(string message)
		{
			SetLoadingResult(new AdEventArgs(AdTypes.Interstitial, AdResultCodes.Error, message));
		}

		/// <summary>
		/// Unparsable text leaves err at 0, so it counts as Succeeded. "204" gives NotAvailable and
		/// any negative number gives Error.
		/// </summary>
		private void	OnCloseInterstitial(string message)
		{
			int err = 0;
			Int32.TryParse(message, out err);

			AdResultCodes		code = AdResultCodes.Succeeded;
			if (err == 204)
				code = AdResultCodes.NotAvailable;
			else if (err < 0)
				code = AdResultCodes.Error;
			SetShowingResult(new AdEventArgs(AdTypes.Interstitial, code));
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
		/// Checks run in order. "204" gives NotAvailable, "-1" gives Error and "2" gives Succeeded.
		/// "1", "0" and unparsable text lack bit 0x02 and give Cancelled. 204 itself also lacks
		/// that bit, so only the earlier check keeps it NotAvailable.
		/// </summary>
		private void	OnCloseRewardedVideo(string message)
		{
			int err = 0;
			Int32.TryParse(message, out err);

			AdResultCodes		code = AdResultCodes.Succeeded;
			if (err == 204)
				code = AdResultCodes.NotAvailable;
			else if (err < 0)
				code = AdResultCodes.Error;
			else if ((err & 0x02) == 0)
				code = AdResultCodes.Cancelled;
			SetShowingResult(new AdEventArgs(AdTypes.RewardedVideo, code));
		}
	}
}
