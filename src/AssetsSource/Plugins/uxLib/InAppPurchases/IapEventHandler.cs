namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Callback of uxIapManager requests.
	/// </summary>
	public delegate void IapEventHandler(object sender, IapEventArgs args);
}
