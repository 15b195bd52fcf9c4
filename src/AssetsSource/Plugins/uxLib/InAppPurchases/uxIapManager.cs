using UnityEngine;
using System;

namespace uxLib.InAppPurchases
{
	/// <summary>
	/// Unity bridge of IapStore library
	/// </summary>
	public abstract class uxIapManager : uxUnityBridgeBehaviourSingleton<uxIapManager>
	{
		bool _started = false;

		#region Helper functions
		protected static string[] GetProductIdsArray(uxIapProduct[] products, bool reset = false)
		{
			var ids = new string[products.Length];
			for (int i = 0; i < products.Length; i++)
			{
				ids[i] = products[i].Id;
				products[i].State = uxIapProductState.OutOfDate;
				if (reset)
					products[i].Reset();
			}
			return ids;
		}
		
		protected static uxIapProduct[] GetProductsArray(params string[] productIds)
		{
			var products = new uxIapProduct[productIds.Length];
			for (int i = 0; i < productIds.Length; i++)
			{
				products[i] = new uxIapProduct(productIds[i], uxIapProductType.Undefined);
			}
			return products;
		}
		#endregion

		#region Native API
		protected abstract void StartSdkImpl();
		protected abstract bool CanMakePaymentImpl { get; }
		protected abstract void AddVerifierImpl(uxIapVerifier verifier);
		protected abstract void PurchaseProductImpl(uxIapProduct product, IapEventHandler callback);
		protected abstract void RestorePurchasesImpl(IapEventHandler callback);
		protected abstract void RequestProductsDataImpl(
			uxIapProduct[] products, string[] productIds,
			bool reset, IapEventHandler callback);

		#endregion

		/// <summary>
		/// Gets the single instance of uxIapManager class
		/// </summary>
		/// <value>The instance.</value>
		public static uxIapManager Instance
		{
			get {
				if (!InstanceExists)
					MakeInstance<uxIapManager_GP>("uxIapManager");
				return InternalInstance;
			}
		}

		/// <summary>
		/// Indicates wether the SDK has been started
		/// </summary>
		public bool IsStarted { get { return _started; }}
		
		protected bool CheckStarted(bool value, bool throwError = true)
		{
			if (value == _started)
				return true;
			if (throwError)
				throw new InvalidOperationException(
					_started ?
					"It is not permitted to call this method after SDK has been started" :
					"It is not permitted to call this method before SDK has been started");
			return false;
		}

		/// <summary>
		/// Starts the SDK with current parameters. Do nothing if the SDK has been started.
		/// </summary>
		/// <returns>Returns self so one can link his calls</returns>
		public uxIapManager StartSdk()
		{
			// Do nothing if SDK has been started
			if (_started)
				return this;
			// Check wether the IAP service is enabled
			var settings = uxAssembly.Instance.InAppPurchases;
			if (settings == null || !settings.Enabled)
			{
				UnityEngine.Debug.Log("uxIapManager is disabled");
			}
			else
			{
				StartSdkImpl();
			}
			_started = true;
			return this;
		}

		/// <summary>
		/// Indicates wether it is possible to make a purcahse. 
		/// If the value is false we recommend to disable UI for purschases
		/// </summary>
		/// <value><c>true</c> if can make payment; otherwise, <c>false</c>.</value>
		public bool CanMakePayment
		{
			get {
				return CheckStarted(true, false) && CanMakePaymentImpl;
			}
		}

		/// <summary>
		/// Adds an product transaction verifier.
		/// </summary>
		/// <param name="verifier">Verifier.</param>
		public void AddVerifier(uxIapVerifier verifier)
		{
			CheckStarted(false, true);
			if (verifier != null)
				AddVerifierImpl(verifier);
		}

		/// <summary>
		/// Requests to restore all previously purchased non-consumable goods
		/// </summary>
		/// <param name="callback">Event callback method</param>
		public void RestorePurchases(IapEventHandler callback)
		{
			CheckStarted(true, true);
			RestorePurchasesImpl(callback);
		}

		#region Purchases
		/// <summary>
		/// Purchases the product
		/// </summary>
		/// <param name="product">Product otbject. Must specify a valid uxIapProduct.ProductType.</param>
		/// <param name="callback">Event callback method</param>
		public void PurchaseProduct(uxIapProduct product, IapEventHandler callback)
		{
			CheckStarted(true, true);
			if (product == null)
				throw new NullReferenceException("uxIapManager.PurchaseProduct: product cannot be null");
			if (callback == null)
				throw new NullReferenceException("uxIapManager.PurchaseProduct: callback cannot be null");
			if (product.ProductType == uxIapProductType.Undefined)
				throw new InvalidOperationException("uxIapManager.PurchaseProduct: product type is not specified");

			if (!CanMakePaymentImpl)
				callback(this, new IapEventArgs(IapResultCodes.CannotMakePayment));
			else
				PurchaseProductImpl(product, callback);
		}		

		/// <summary>
		/// Purchases the consumable product.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		/// <param name="callback">Event callback method</param>
		public void PurchaseConsumable(string productId, IapEventHandler callback)
		{
			PurchaseProduct(new uxIapProduct(productId, uxIapProductType.Consumable), callback);
		}
		
		/// <summary>
		/// Purchases the non-consumable product.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		/// <param name="callback">Event callback method</param>
		public void PurchaseNotConsumable(string productId, IapEventHandler callback)
		{
			PurchaseProduct(new uxIapProduct(productId, uxIapProductType.NotConsumable), callback);
		}
		#endregion

		#region Requests
		/// <summary>
		/// Requests the products data.
		/// </summary>
		/// <param name="products">Array of the uxIapProduct elements, initialized with ids and productTypes</param>
		/// <param name="reset">Resets the uxIapProduct object before request</param>
		/// <param name="callback">Event callback method</param>
		public void RequestProductsData(uxIapProduct[] products, bool reset, IapEventHandler callback)
		{
			CheckStarted(true, true);
			RequestProductsDataImpl(products, GetProductIdsArray(products), reset, callback);
		}

		/// <summary>
		/// Requests the products data.
		/// </summary>
		/// <param name="products">Array of the uxIapProduct elements, initialized with ids and productTypes</param>
		/// <param name="callback">Event callback method</param>
		public void RequestProductsData(uxIapProduct[] products, IapEventHandler callback)
		{
			RequestProductsData(products, true, callback);
		}

		/// <summary>
		/// Requests the products data.
		/// </summary>
		/// <param name="productIds">Array of the product identifiers.</param>
		/// <param name="callback">Event callback.</param>
		public void RequestProductsData(string[] productIds, bool reset, IapEventHandler callback)
		{
			CheckStarted(true, true);
			RequestProductsDataImpl(GetProductsArray(productIds), productIds, reset, callback);
		}

		/// <summary>
		/// Requests the products data.
		/// </summary>
		/// <param name="productIds">Array of the product identifiers.</param>
		/// <param name="callback">Event callback.</param>
		public void RequestProductsData(string[] productIds, IapEventHandler callback)
		{
			CheckStarted(true, true);
			RequestProductsDataImpl(GetProductsArray(productIds), productIds, true, callback);
		}
		#endregion
	}
}
