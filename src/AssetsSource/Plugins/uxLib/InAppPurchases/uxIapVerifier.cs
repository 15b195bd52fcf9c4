namespace uxLib.InAppPurchases
{
	public abstract class uxIapVerifier : uxUnityBridge
	{
		/// <summary>
		/// Initializes the object instance
		/// </summary>
		protected internal abstract void CreateNativeInstance();
		/// <summary>
		/// Destroy the object instance
		/// </summary>
		protected internal abstract void DestroyNativeInstance();
	}

	public class uxIapLocalVerifier : uxIapVerifier
	{
		protected internal override void CreateNativeInstance ()
		{
		}

		protected internal override void DestroyNativeInstance ()
		{
		}
	}
}
