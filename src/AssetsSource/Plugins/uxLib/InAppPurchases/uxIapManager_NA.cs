/*
 * Handles IAP calls without any store. Payment is always reported as possible, and each purchase,
 * product request or restore is answered with NotSupported after a random delay of 1 to 5 seconds,
 * delivered by a coroutine on this behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using NiceJson;

namespace uxLib.InAppPurchases
{
	class uxIapManager_NA: uxIapManager
	{
		protected override void CreateNativeInstance()
		{}
		
		protected override void DestroyNativeInstance()
		{}

		protected override void StartSdkImpl ()
		{
		}

		#region Public properties
		protected override bool CanMakePaymentImpl { get { return true; } }
		
		protected override void AddVerifierImpl(uxIapVerifier verifier)
		{}
		#endregion
		
		#region Purchase methods
		protected override void PurchaseProductImpl(uxIapProduct product, IapEventHandler callback)
		{
			ReturnResult(callback, product);
		}

		protected override void RequestProductsDataImpl(uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback)
		{
			ReturnResult(callback, products);
		}

		protected override void RestorePurchasesImpl(IapEventHandler callback)
		{
			// Passing null as the params array leaves Products null rather than making an empty
			// array.
			ReturnResult(callback, null);
		}

		void ReturnResult(IapEventHandler callback, params uxIapProduct[] products)
		{
			var args = new IapEventArgs(
				IapResultCodes.NotSupported,
				null);
			args.Products = products;
			// The callback fires in a later frame, never before this call returns.
			StartCoroutine(ReturnResultRoutine(UnityEngine.Random.Range(1f, 5f), callback, args));
		}

		IEnumerator ReturnResultRoutine(float delay, IapEventHandler callback, IapEventArgs args)
		{
			yield return new WaitForSeconds(delay);
			callback(this, args);
		}
		#endregion
	}
}
