/*
 * Android Vungle bridge that starts a Java singleton once. It turns playability and playback-end
 * messages into rewarded video loading and showing results.
 */
using UnityEngine;
using System;

namespace uxLib.Ads
{
	public class uxVungle_Android : uxVungle
	{
		private	static readonly string		UxLibVungleClass			= "com.uxlib.vungle.uxVungle";

		protected override void	OnCreateInstance()
		{
		    using (AndroidJavaClass jcObj = new AndroidJavaClass(UxLibVungleClass))
		        _bridge.Ptr = jcObj.CallStatic<AndroidJavaObject>("getInstance");
		}

		protected override void	OnDestroyInstance()
		{
		    _bridge.Ptr = null;
		}

		private bool	HasRewardedVideo()
		{
			return _bridge.Ptr.Call<bool>("hasRewardedVideo");
		}

		public override void	StartSdk(string appId)
		{
			if (IsInited)
				return;
			
			_bridge.Ptr.Call("start", appId);
			IsInited = true;

			if (HasRewardedVideo())
				SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));
		}

		/// <summary>
		/// Reports only an ad that is already held; otherwise it reports nothing.
		/// </summary>
		protected override void	LoadAdFromNetwork(AdTypes type)
		{
			if (HasRewardedVideo())
				SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));
		}

		protected override void ShowAdFromNetwork(AdTypes type)
		{
			_bridge.Ptr.Call("showRewardedVideo");
		}
		
		private void	OnAdPlayableChanged(string message)
		{
			// Only exactly "1" means Succeeded; any other text, including an empty string, reports
			// an Error.
			SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, message == "1" ? AdResultCodes.Succeeded : AdResultCodes.Error));
		}

		/// <summary>
		/// "0" or unparsable text gives NotAvailable. Even values such as "2" give Cancelled, and
		/// odd values such as "3" give Succeeded.
		/// </summary>
		private void	OnPlayingEnded(string message)
		{
			int view = 0;
			Int32.TryParse(message, out view);

			AdResultCodes		code = AdResultCodes.Succeeded;
			if (view == 0)
				code = AdResultCodes.NotAvailable;
			else if ((view & 0x01) == 0)
				code = AdResultCodes.Cancelled;
			SetShowingResult(new AdEventArgs(AdTypes.RewardedVideo, code));
		}
	}
}
