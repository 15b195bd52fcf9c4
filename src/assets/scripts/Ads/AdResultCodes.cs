namespace uxLib.Ads
{
	/// <summary>
	/// Result of loading or showing an ad.
	/// </summary>
	public enum AdResultCodes
	{
		Succeeded,
		Cancelled,
		NotAvailable,
		NotImplemented,
		Error
	}
}
