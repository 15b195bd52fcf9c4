/*
 * A verifier whose create and destroy hooks are both empty.
 */
namespace uxLib.InAppPurchases
{
	public class uxIapStoreVerifier : uxIapVerifier
	{
		protected internal override void CreateNativeInstance ()
		{
		}
		
		protected internal override void DestroyNativeInstance ()
		{
		}
	}
}
