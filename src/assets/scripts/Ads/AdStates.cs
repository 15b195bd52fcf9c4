namespace uxLib.Ads
{
	/// <summary>
	/// State of one kind of ad of a network.
	/// </summary>
	public enum AdStates
	{
		/// <summary>Nothing requested yet (or the network is not started).</summary>
		Absent,
		/// <summary>Asked the network for an ad, no answer yet.</summary>
		Requesting,
		/// <summary>An ad is ready to be shown.</summary>
		Loaded,
		/// <summary>The ad is on the screen.</summary>
		Showing,
		/// <summary>The last load failed: waiting to ask again.</summary>
		Idled
	}
}
