using System;
using System.Collections;
using UnityEngine;
using uxLib.Ads;

/// <summary>
/// The game's access to ads: rewarded videos on the player's demand, and interstitials every few stages
/// in the free version (unless the player bought "no ads"). Starts the ad networks on first use.
/// </summary>
public static class AdHelper
{
	/// <summary>An interstitial is shown at every this many stages.</summary>
	public const int InterstitialPeriod = 4;

	private static AdNetworkBridge[] _networks;
	private static int _stage;

	/// <summary>
	/// Whether one of the networks has a rewarded video ready.
	/// </summary>
	public static bool HasVideoAds
	{
		get { return FindNetwork(AdTypes.RewardedVideo) != null; }
	}

	/// <summary>
	/// Shows a rewarded video; the callback gets true when it was watched to the end,
	/// false when it was cancelled or there was none to show.
	/// </summary>
	public static void ShowVideoAds(Action<bool> callback)
	{
		var network = FindNetwork(AdTypes.RewardedVideo);
		if (network == null)
		{
			if (callback != null)
				callback(false);
			return;
		}

		network.ShowAd(AdTypes.RewardedVideo, args =>
		{
			if (callback != null)
				callback(args.IsSucceeded);
		});
	}

	/// <summary>
	/// Counts a stage of the game (a question, a report, the audience...) and shows an interstitial,
	/// after the delay in seconds, every InterstitialPeriod stages of the free version.
	/// </summary>
	public static void ShowStagedInterstitial(float delay = 0f)
	{
		if (!IsFreeVersionAds)
			return;

		_stage++;
		if (_stage < InterstitialPeriod)
			return;

		var network = FindNetwork(AdTypes.Interstitial);
		if (network == null)
			return;

		_stage = 0;
		if (delay > 0f)
			network.StartCoroutine(ShowInterstitialAfter(network, delay));
		else
			network.ShowAd(AdTypes.Interstitial, null);
	}

	/// <summary>
	/// Switches the free version's interstitials off (the "no ads" purchase) or back on.
	/// </summary>
	public static void DisableFreeVersionAds(bool disable)
	{
		Alpha.Player.RealPlayer.IsNoAdsPurchased = disable;
		if (disable)
			_stage = 0;
	}

	/// <summary>
	/// Starts the ad networks (once), so that they have ads ready when the game asks.
	/// </summary>
	public static void StartAdNetworks()
	{
		if (_networks != null && Array.TrueForAll(_networks, network => network != null))
			return;

		_networks = new AdNetworkBridge[]
		{
			uxVungle.Instance.StartSdk(),
			uxUnityAds.Instance.StartSdk(),
			uxChartboost.Instance.StartSdk(),
			uxAppLovin.Instance.StartSdk()
		};
	}

	private static bool IsFreeVersionAds
	{
		get { return uxAssembly.Instance.IsFree && !Alpha.Player.RealPlayer.IsNoAdsPurchased; }
	}

	private static AdNetworkBridge FindNetwork(AdTypes type)
	{
		StartAdNetworks();
		foreach (var network in _networks)
		{
			if (network.HasAd(type))
				return network;
		}
		return null;
	}

	private static IEnumerator ShowInterstitialAfter(AdNetworkBridge network, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (IsFreeVersionAds && network.HasAd(AdTypes.Interstitial))
			network.ShowAd(AdTypes.Interstitial, null);
	}
}
