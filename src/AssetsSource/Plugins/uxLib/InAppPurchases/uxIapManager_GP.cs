/*
 * Purchases run through a Java helper object reached with AndroidJavaObject calls. Each request
 * method calls the helper, gets back an integer request id and stores a Request under that id. A
 * handler later receives a JSON message string, and ParseResponse takes out the pending Request
 * named by its requestId. The handler then builds IapEventArgs from resultCode and resultMessage
 * and invokes the stored callback. CreateNativeInstance must set _bridge.Ptr before StartSdkImpl
 * or any request method runs, since each of them dereferences it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using NiceJson;

namespace uxLib.InAppPurchases
{
	class uxIapManager_GP: uxIapManager
	{
		/// <summary>
		/// One pending call: its callback, the products it concerns and, for product data requests,
		/// whether to reset them before prices are applied.
		/// </summary>
		class Request
		{
			public int RequestId;
			public bool Reset;
			public uxIapProduct[] Products;
			public IapEventHandler callback;
		}

		#region Constants
		/// <summary>
		/// Field names read from the JSON response messages.
		/// </summary>
		const string JSON_KEY_REQUEST_ID = "requestId";
		const string JSON_KEY_RESULT_CODE = "resultCode";
		const string JSON_KEY_RESULT_MESSAGE = "resultMessage";
		const string JSON_KEY_DATA = "data";
		const string JSON_KEY_PRODUCT_ID = "productId";
		const string JSON_KEY_PRICE = "price";

		/// <summary>
		/// Numeric result codes read from the resultCode field and translated by GetResultCode.
		/// </summary>
		public const int IAP_OK = 0;
		public const int IAP_USER_CANCELED = 1;
		public const int IAP_BILLING_UNAVAILABLE = 3;
		public const int IAP_ITEM_UNAVAILABLE = 4;
		public const int IAP_DEVELOPER_ERROR = 5;
		public const int IAP_ERROR = 6;
		public const int IAP_ITEM_ALREADY_OWNED = 7;
		public const int IAP_ITEM_NOT_OWNED = 8;
		public const int IAP_UNKNOWN_EXCEPTION = -1000;
		public const int IAP_REMOTE_EXCEPTION = -1001;
		public const int IAP_INVALID_OPERATION_EXCEPTION = -1002;
		public const int IAP_OBJECT_DISPOSED_EXCEPTION = -1003;
		public const int IAP_BAD_RESPONSE_EXCEPTION = -1004;
		public const int IAP_NOT_SUPPORTED_EXCEPTION = -1005;
		public const int IAP_BUSY = -1100;
		public const int IAP_VERIFICATION_FAILED = -1101;
		#endregion

		/// <summary>
		/// Pending requests keyed by the id the helper returned; entries are removed as their
		/// responses are parsed.
		/// </summary>
		Dictionary<int, Request> _requests = new Dictionary<int, Request>();
		/// <summary>
		/// Stays false until OnStarted receives the OK code, so PurchaseProduct answers
		/// CannotMakePayment before then.
		/// </summary>
		bool _canMakePayment;

		#region Native interface
		protected override void CreateNativeInstance()
		{
			using (var jc = new AndroidJavaClass("com.uxlib.iap.googleplay.IapHelper"))
			{
				_bridge.Ptr = jc.CallStatic<AndroidJavaObject>("getInstance");
			}
		}
		
		protected override void DestroyNativeInstance()
		{
			_bridge.Ptr = null;
		}
		#endregion

		/// <summary>
		/// For example, 7 maps to ItemAlreadyOwned, which IsSucceeded counts as success, while
		/// codes with no case, such as 6 or -1001, fall through to UnknownException.
		/// </summary>
		IapResultCodes GetResultCode(int nativeCode)
		{
			switch (nativeCode)
			{
			case IAP_OK:
				return IapResultCodes.Ok;
			case IAP_BUSY:
				return IapResultCodes.Failed;
			case IAP_ITEM_NOT_OWNED:
				return IapResultCodes.Failed;
			case IAP_USER_CANCELED:
				return IapResultCodes.Cancelled;
			case IAP_VERIFICATION_FAILED:
				return IapResultCodes.VerificationFailed;
			case IAP_BILLING_UNAVAILABLE:
				return IapResultCodes.ServiceUnavailabe;
			case IAP_ITEM_UNAVAILABLE:
				return IapResultCodes.ItemUnavailable;
			case IAP_ITEM_ALREADY_OWNED:
				return IapResultCodes.ItemAlreadyOwned;
				// Exceptions
			case IAP_NOT_SUPPORTED_EXCEPTION:
				return IapResultCodes.NotSupported;
			case IAP_INVALID_OPERATION_EXCEPTION:
				return IapResultCodes.InvalidOperationException;
			}
			return IapResultCodes.UnknownException;
		}
		
		IapEventArgs CreateEventArgs(JsonNode json)
		{
			// A missing resultCode reads as -1, which has no case and so becomes UnknownException;
			// a missing message stays null.
			var code = GetResultCode(json.GetInt(JSON_KEY_RESULT_CODE, -1));
			return new IapEventArgs(
				code, 
				json.GetString(JSON_KEY_RESULT_MESSAGE, null));
		}
		
		/// <summary>
		/// Returns true when msg is non-empty, has a non-negative requestId that is pending, and
		/// that request has a callback. A found request is removed even when its callback is null,
		/// so each id is answered at most once.
		/// </summary>
		bool ParseResponse(string msg, out JsonNode json, out Request req)
		{
			req = null;
			json = null;
			req = null;
			if (string.IsNullOrEmpty(msg))
				return false;

			json = JsonNode.ParseJsonString(msg);
			int id;
			id = json.GetInt(JSON_KEY_REQUEST_ID, -1);
			if (id >= 0 && _requests.TryGetValue(id, out req))
			{
				_requests.Remove(id);
				if (req.callback != null)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the same id is still pending.
		/// </summary>
		Request AddRequest(int reqId, IapEventHandler callback)
		{
			var req = new Request();
			req.RequestId = reqId;
			req.callback = callback;
			_requests.Add(req.RequestId, req);
			return req;
		}

		#region Start SDK methods
		protected override void StartSdkImpl ()
		{
			_bridge.Ptr.Call("start", new object[0]);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Verifiers are accepted here and ignored.
		/// </summary>
		protected override void AddVerifierImpl(uxIapVerifier verifier)
		{

		}

		protected override bool CanMakePaymentImpl
		{
			get {
				return _canMakePayment;
			}
		}
		#endregion
		
		#region Product data request
		protected override void RequestProductsDataImpl(uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback)
		{
			// The array is cast to object so it goes to Java as one argument instead of being
			// spread as the params list.
			int id = _bridge.Ptr.Call<int>("requestProductsDetails", (object)productIds);
			var req = AddRequest(id, callback);
			req.Products = products;
			req.Reset = reset;
		}

		#endregion
		
		#region Purchase methods
		protected override void PurchaseProductImpl(uxIapProduct product, IapEventHandler callback)
		{
			int reqId = -1;
			switch (product.ProductType)
			{
			case uxIapProductType.Consumable:
				reqId = _bridge.Ptr.Call<int>("purchaseConsumable", product.Id, null);
				break;
			case uxIapProductType.NotConsumable:
				reqId = _bridge.Ptr.Call<int>("purchaseNonConsumable", product.Id, null);
				break;
			// Any type other than the two above gets BadRequestException at once and no request is
			// stored.
			default:
				if (callback != null)
					callback(this, new IapEventArgs(IapResultCodes.BadRequestException, string.Format("Product type {0} is not supported", product.ProductType)));
				return;
			} 
			var req = AddRequest(reqId, callback);
			req.Products = new uxIapProduct[]{product};
		}

		protected override void RestorePurchasesImpl(IapEventHandler callback)
		{
			int id = _bridge.Ptr.Call<int>("requestPurchasedItems");
			AddRequest(id, callback);
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// The message is the start result as decimal text: "0" sets _canMakePayment true, and "3"
		/// (billing unavailable) sets it false.
		/// </summary>
		void OnStarted(string msg)
		{
			int code = -1;
			int.TryParse(msg, out code);
			_canMakePayment = code == IAP_OK;
		}

		void OnProductsDetailsResponse(string msg)
		{
			JsonNode json;
			Request req;
			if (!ParseResponse(msg, out json, out req))
				return;
			
			var args = CreateEventArgs(json);
			args.Products = req.Products;
			// With Reset set, every product is cleared first, so products absent from the response
			// end with a null FormattedPrice and OutOfDate state.
			if (req.Reset)
			{
				for (int i = 0; i < req.Products.Length; i++)
				{
					req.Products[i].Reset();
				}
			}

			if (args.IsSucceeded)
			{
				var data = json.GetArray(JSON_KEY_DATA);
				if (data != null)
				{
					for (int n = 0; n < data.Count; n++)
					{
						json = data[n];
						// Entries whose productId matches no requested product are skipped. A
						// matched product gets the price string as FormattedPrice and state
						// Updated, but Price is not set here.
						var itemId = (string)json[JSON_KEY_PRODUCT_ID];
						var product = args.FindProduct(itemId);
						if (product == null)
							continue;
						product.FormattedPrice = (string)json[JSON_KEY_PRICE];
						product.State = uxIapProductState.Updated;
					}
				}
			}
			// The callback runs for failed responses too, with the requested products still
			// attached.
			req.callback(this, args);
		}
		
		void OnPurchasingResponse(string msg)
		{
			JsonNode json;
			Request req;
			if (!ParseResponse(msg, out json, out req))
				return;
			
			var args = CreateEventArgs(json);
			args.Products = req.Products;
			req.callback(this, args);
		}

		void OnPurchasedItemsResponse(string msg)
		{
			JsonNode json;
			Request req;
			if (!ParseResponse(msg, out json, out req))
				return;
			
			var args = CreateEventArgs(json);
			if (args.IsSucceeded)
			{
				var data = json.GetArray(JSON_KEY_DATA);
				if (data != null)
				{
					var products = new List<uxIapProduct>(data.Count);
					for (int i = 0; i < data.Count; i++)
					{
						// Restored entries are read as plain id strings and typed NotConsumable;
						// on failure or with no data array, Products stays null.
						products.Add(new uxIapProduct((string)data[i], uxIapProductType.NotConsumable));
					}
					args.Products = products.ToArray();
				}
			}
			req.callback(this, args);
		}
		#endregion
	}
}
