namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Result codes of uxIapManager requests
	/// </summary>
	public enum IapResultCodes
	{
		/// <summary>Succeeded</summary>
		Ok,
		/// <summary>The user cancelled the purchase</summary>
		Cancelled,
		/// <summary>The store refused the request</summary>
		Failed,
		/// <summary>Purchases are not possible (billing is not available)</summary>
		CannotMakePayment,
		/// <summary>The non-consumable item is already owned</summary>
		ItemAlreadyOwned,
		/// <summary>The item is not for sale</summary>
		ItemUnavailable,
		/// <summary>The store is not reachable</summary>
		ServiceUnavailabe,
		/// <summary>The purchase did not pass verification</summary>
		VerificationFailed,
		/// <summary>The request is not supported on this platform</summary>
		NotSupported,
		/// <summary>Product data could not be got</summary>
		RequestFault,
		/// <summary>The request was malformed</summary>
		BadRequestException,
		/// <summary>The request is not allowed in the current state</summary>
		InvalidOperationException,
		/// <summary>Any other failure</summary>
		UnknownException
	}
}
