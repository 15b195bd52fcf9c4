namespace uxLib.Ads
{
	/// <summary>
	/// Kinds of ads a network can give.
	/// </summary>
	public enum AdTypes
	{
		Interstitial,
		RewardedVideo
	}
}
