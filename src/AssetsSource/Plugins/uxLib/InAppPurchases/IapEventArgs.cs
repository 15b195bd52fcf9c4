using System;

namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Event data which is returned by uxIapManager events
	/// </summary>
	public class IapEventArgs: EventArgs
	{
		/// <summary>
		/// Event result code
		/// </summary>
		public readonly IapResultCodes ResultCode;

		/// <summary>
		/// Event result message
		/// </summary>
		public readonly string ResultMessage;

		/// <summary>
		/// Array of products which were requested
		/// </summary>
		public uxIapProduct[] Products;

		public IapEventArgs(IapResultCodes result, string message = null)
		{
			ResultCode = result;
			ResultMessage = message;
		}

		/// <summary>
		/// Gets a value indicating whether opeation succeeded.
		/// </summary>
		/// <value><c>true</c> if this instance is succeeded; otherwise, <c>false</c>.</value>
		public bool IsSucceeded {
			get {
				return ResultCode == IapResultCodes.Ok || ResultCode == IapResultCodes.ItemAlreadyOwned;
			}
		}

		/// <summary>
		/// Finds a product by specified identifier.
		/// </summary>
		/// <returns>The product instance which was found otherwise null.</returns>
		/// <param name="id">Identifier.</param>
		public uxIapProduct FindProduct(string id)
		{
			if (Products == null)
				return null;

			for (int i = 0; i < Products.Length; i++)
			{
				if (Products[i].Id == id)
					return Products[i];
			}
			return null;
		}

		/// <summary>
		/// Returns a debug string
		/// </summary>
		/// <returns>A String representation of the object</returns>
		public override string ToString()
		{
			return string.Format("IapEventArgs: ResultCode = {0}, Message = {1}", ResultCode.ToString(), ResultMessage);
		}
	}
}
