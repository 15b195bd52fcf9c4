/*
 * Every abstract hook of uxGameAnalytics is implemented here as an empty method, along with the
 * native-instance create and destroy hooks. The base Instance getter creates this type when no
 * instance exists, so the base class still checks the started flag and stores settings, while
 * events and native calls go nowhere.
 */
using UnityEngine;

namespace uxLib.Analytics
{
	public class uxGameAnalytics_NA : uxGameAnalytics
	{
		protected override void CreateNativeInstance()
		{}
		protected override void DestroyNativeInstance()
		{}
		protected override void SetAppVersion(string version)
		{}
		protected override void SetResourceCurrencies(string[] currencies)
		{}
		protected override void SetResourceItemTypes(string[] itemTypes)
		{}
		protected override void SetCustomDimensions01(string[] dimensions)
		{}
		protected override void SetCustomDimensions02(string[] dimensions)
		{}
		protected override void SetCustomDimensions03(string[] dimensions)
		{}
		protected override void SetEnabledInfoLog(bool enabled)
		{}
		protected override void SetEnabledVerboseLog(bool enabled)
		{}

		/// <summary>
		/// StartSdk still sets the started flag after this returns, so later log calls pass
		/// CheckStarted and reach the empty log overrides.
		/// </summary>
		protected override void StartSdkImpl(string appKey, string secretKey)
		{}
		
		protected override void LogDesignEventImpl(string eventId)
		{}
		protected override void LogDesignEventImpl(string eventId, float value)
		{}
		protected override void LogBusinessEventImpl(string currency, int amount, string itemType, string itemId, string cartType, string receipt)
		{}
		protected override void LogResourceEventImpl(GAResourceFlowType flow, string currency , int amount, string itemType, string itemId)
		{}
		protected override void LogProgressionEventImpl(GAProgressionStatus status, string progression01, string progression02, string progression03)
		{}
		protected override void LogErrorEventImpl(GAErrorSeverity severity, string message)
		{}
	}
}
