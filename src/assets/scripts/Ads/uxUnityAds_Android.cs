/*
 * Android Unity Ads bridge that starts a Java singleton once, then polls it every second. This
 * reports a rewarded video that becomes available later, even when a load request found none.
 */
using UnityEngine;
using System;
using System.Collections;

namespace uxLib.Ads
{
	public class uxUnityAds_Android : uxUnityAds
	{
		private	static readonly string		UxLibUnityAdsClass			= "com.uxlib.unityads.uxUnityAds";

		private	Coroutine	_checker = null;

		private bool	HasRewardedVideo()
		{
			return _bridge.Ptr.Call<bool>("hasRewardedVideo");
		}

		protected override void	OnCreateInstance()
		{
		    using (AndroidJavaClass jcObj = new AndroidJavaClass(UxLibUnityAdsClass))
		        _bridge.Ptr = jcObj.CallStatic<AndroidJavaObject>("getInstance");
		}

		protected override void	OnDestroyInstance()
		{
		    _bridge.Ptr = null;
		}

		/// <summary>
		/// The polling coroutine is stopped before the base teardown runs.
		/// </summary>
		protected override void OnDestroy()
		{
			if (_checker != null)
			{
				StopCoroutine(_checker);
				_checker = null;
			}

			base.OnDestroy();
		}

		public override void	StartSdk(string appId, string zone, bool logging = false)
		{
			if (IsInited)
				return;
			
			// The logging argument is not used; two false values are sent instead.
			_bridge.Ptr.Call("start", appId, zone, false, false);
			IsInited = true;

			if (HasRewardedVideo())
				SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));

			if (_checker == null)
				_checker = StartCoroutine(AdAvailabilityChecker());
		}

		private IEnumerator	AdAvailabilityChecker()
		{
			while (true)
			{
				yield return new WaitForSeconds(1f);

				var		state = GetAdState(AdTypes.RewardedVideo);
				
				// Only these states are checked, so no load is reported while the ad is in any
				// other state.
				if (state == AdStates.Requesting || state == AdStates.Idled || state == AdStates.Absent)
				{
					if (HasRewardedVideo())
						SetLoadingResult(new AdEventArgs(AdTypes.RewardedVideo, AdResultCodes.Succeeded));
				}
			}
		}

		/// <summary>
		/// Reports success only if an ad is already there; otherwise nothing is reported and the
		/// poller supplies the later result. The type argument is ignored.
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
		
		/// <summary>
		/// "-1" is caught first because it has bit 0x01 set. "1" gives Succeeded, while "0" or
		/// unparsable text gives Cancelled.
		/// </summary>
		private void	OnCloseRewardedVideo(string message)
		{
			int flags = 0;
			Int32.TryParse(message, out flags);

			AdResultCodes		code = AdResultCodes.Succeeded;
			if (flags == -1)
				code = AdResultCodes.NotAvailable;
			else if ((flags & 0x01) == 0)
				code = AdResultCodes.Cancelled;
			SetShowingResult(new AdEventArgs(AdTypes.RewardedVideo, code));
		}
	}
}
