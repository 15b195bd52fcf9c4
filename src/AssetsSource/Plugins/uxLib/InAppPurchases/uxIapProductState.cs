namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Whether a product's store data (price) is up to date
	/// </summary>
	public enum uxIapProductState
	{
		/// <summary>Not requested or being requested</summary>
		OutOfDate,
		/// <summary>The store gave the product's data</summary>
		Updated
	}
}
