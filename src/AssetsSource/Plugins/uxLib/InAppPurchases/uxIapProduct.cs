namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Represents a IAP product object
	/// </summary>
	public class uxIapProduct
	{
		/// <summary>
		/// The product unique identifier
		/// </summary>
		public readonly string Id;
		/// <summary>
		/// Product type: Consumable, NotConsumable or Undefined (must be specified to make purchases)
		/// </summary>
		public readonly uxIapProductType ProductType;
		/// <summary>
		/// The formatted store currency price of the product.
		/// Example: "6.39$" or "100 rub" or "$9.99"
		/// </summary>
		public string FormattedPrice;
		/// <summary>
		/// The price of this product in micro-units, where 1,000,000 micro-units equal one unit of the currency.
		/// For example, if price is "€7.99", price_amount_micros is "7990000".
		/// This value represents localized, rounded price.
		/// </summary>
		public float Price;
		/// <summary>
		/// The state of the product. 
		/// Some values (such as FormattedPrice and Price) can be outdated because
		/// they can be changed on the backend.
		/// </summary>
		public uxIapProductState State;

		/// <summary>
		/// Initializes a new instance of the <see cref="uxLib.InAppPurchases.uxIapProduct"/> class.
		/// </summary>
		/// <param name="id">Unique product identifier.</param>
		/// <param name="productType">Product type.</param>
		public uxIapProduct(string id, uxIapProductType productType)
		{
			Id = id;
			ProductType = productType;
		}

		/// <summary>
		/// Resets the product.
		/// </summary>
		public void Reset()
		{
			FormattedPrice = null;
			Price = 0f;
			State = uxIapProductState.OutOfDate;
		}

		/// <summary>
		/// Returns a debug string
		/// </summary>
		/// <returns>A String representation of the object</returns>
		public override string ToString ()
		{
			return string.Format ("uxIapProduct: Id = {0} ({3}), FormattedPrice = {1}, Price = {2}",
			                      Id, FormattedPrice, Price, ProductType.ToString());
		}
	}
}
