namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Kind of a store product
	/// </summary>
	public enum uxIapProductType
	{
		/// <summary>Not known: the product cannot be purchased</summary>
		Undefined,
		/// <summary>Can be bought again and again (coins)</summary>
		Consumable,
		/// <summary>Bought once and owned from then on</summary>
		NotConsumable
	}
}
