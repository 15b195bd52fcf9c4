using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Analytics
{
	[Serializable]
	public class uxGameAnalyticsSettings : uxAssemblyExtension
	{
		public string AppKey;
		public string SecretKey;

		public bool InfoLogEnabled = true;
		public bool VerboseLogEnabled = false;
	};

	/// <summary>
	/// GameAnalytics bridge for Unity platform.
	/// </summary>
	public abstract class uxGameAnalytics : uxUnityBridgeBehaviourSingleton<uxGameAnalytics>
	{
		bool _started = false;
		bool _infoLogEnabled = false;
		bool _verboseLogEnabled = false;
		string _appVersion = null;
		string[] _resourceCurrencies = null;
		string[] _resourceItemTypes = null;
		string[] _dimensions01 = null;
		string[] _dimensions02 = null;
		string[] _dimensions03 = null;

		protected abstract void StartSdkImpl(string appKey, string secretKey);
		protected abstract void SetAppVersion(string version);
		protected abstract void SetResourceCurrencies(string[] currencies);
		protected abstract void SetResourceItemTypes(string[] itemTypes);
		protected abstract void SetCustomDimensions01(string[] dimensions);
		protected abstract void SetCustomDimensions02(string[] dimensions);
		protected abstract void SetCustomDimensions03(string[] dimensions);
		protected abstract void SetEnabledInfoLog(bool enabled);
		protected abstract void SetEnabledVerboseLog(bool enabled);

		protected abstract void LogDesignEventImpl(string eventId);
		protected abstract void LogDesignEventImpl(string eventId, float value);
		protected abstract void LogBusinessEventImpl(string currency, int amount, string itemType, string itemId, string cartType, string receipt);
		protected abstract void LogResourceEventImpl(GAResourceFlowType flow, string currency, int amount, string itemType, string itemId);
		protected abstract void LogProgressionEventImpl(GAProgressionStatus status, string progression01, string progression02, string progression03);
		protected abstract void LogErrorEventImpl(GAErrorSeverity severity, string message);

		public static uxGameAnalytics Instance
		{
			get {
				if (!InstanceExists)
					MakeInstance<uxGameAnalytics_NA>("uxGameAnalytics");
				return InternalInstance;
			}
		}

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
		/// Indicates wether the SDK has been started
		/// </summary>
		public bool IsStarted { get { return _started; }}

		/// <summary>
		/// Starts the SDK with specified keys.
		/// </summary>
		/// <param name="appKey">GameAnalytics application key. To obtain new keys sign in the GameAnalytics account and view the Integration Process Page of your game.</param>
		/// <param name="secretKey">GameAnalytics secret key.To obtain new keys sign in the GameAnalytics account and view the Integration Process Page of your game.</param>
		/// <remarks>Does nothing if the SDK has been started</remarks>
		public void StartSdk(string appKey, string secretKey)
		{
			if (_started) return;
			StartSdkImpl(appKey, secretKey);
			_started = true;
		}

		/// <summary>
		/// Starts the SDK with currently set values. Does nothing if the SDK has been started.
		/// </summary>
		/// <returns>Returns self</returns>
		public uxGameAnalytics StartSdk()
		{
			if (_started)
				return this;
			var settings = uxAssembly.Instance.GameAnalytics;
			if (settings == null || !settings.Enabled)
			{
				_started = true;
				UnityEngine.Debug.Log("uxGameAnalytics is disabled");
				return this;
			}
			if (string.IsNullOrEmpty(AppVersion))
				AppVersion = uxAssembly.Instance.ProductVersion;
			StartSdk(settings.AppKey, settings.SecretKey);
			return this;
		}

		/// <summary>
		/// Gets or sets the game analytics data app version.
		/// Allows for separating data from different game versions within an app.
		/// Could be in the form of 1.01 where 1 is a major version and 01 is the minor.
		/// </summary>
		/// <value>Version of the app.</value>
		public string AppVersion
		{
			get{return _appVersion;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_appVersion = value;
				SetAppVersion(_appVersion);
			}
		}
		/// <summary>
		/// Gets or sets the game analytics data virtual currencies.
		/// Allows for more specific virtual currency names.
		/// Must ONLY contain A-z (case insensitive), 0-9, dash, underscore and space.
		/// Length must be from 2 to 32
		/// </summary>
		/// <value>The virtual currencies.</value>
		public string[] ResourceCurrencies
		{
			get{return _resourceCurrencies;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_resourceCurrencies = value;
				SetResourceCurrencies(_resourceCurrencies);
			}
		}
		/// <summary>
		/// Gets or sets the game analytics data  virtual item types.
		/// Allows for more specific virtual item types.Must ONLY contain A-z (case insensitive), 0-9, dash, underscore
		/// and space.
		/// Length must be from 2 to 32
		/// </summary>
		/// <value>The virtual item types.</value>
		public string[] ResourceItemTypes
		{
			get{return _resourceItemTypes;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_resourceItemTypes = value;
				SetResourceItemTypes(_resourceItemTypes);
			}
		}
		/// <summary>
		/// Gets or sets the game analytics data custom dimensions 01.Allows for extra dimensions of data
		/// Must ONLY contain A-z (case insensitive), 0-9, dash, underscore and space.
		/// Length must be from 2 to 32
		/// </summary>
		/// <value>The custom dimensions01.</value>
		public string[] CustomDimensions01
		{
			get{return _dimensions01;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_dimensions01 = value;
				SetCustomDimensions01(_dimensions01);
			}
		}
		/// <summary>
		/// Gets or sets the game analytics data custom dimensions 02. Allows for extra dimensions of data.
		/// Must ONLY contain A-z (case insensitive), 0-9, dash, underscore and space.
		/// Length must be from 2 to 32
		/// </summary>
		/// <value>The custom dimensions02.</value>
		public string[] CustomDimensions02
		{
			get{return _dimensions02;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_dimensions02 = value;
				SetCustomDimensions02(_dimensions02);
			}
		}
		/// <summary>
		/// Gets or sets the game analytics data custom dimensions 03.
		/// Allows for extra dimensions of data
		/// Must ONLY contain A-z (case insensitive), 0-9, dash, underscore and space.
		/// Length must be from 2 to 32
		/// </summary>
		/// <value>The custom dimensions03.</value>
		public string[] CustomDimensions03
		{
			get{return _dimensions03;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_dimensions03 = value;
				SetCustomDimensions03(_dimensions03);
			}
		}
		/// <summary>
		/// Gets or sets wether the console log messages is enabled.
		/// </summary>
		/// <value><c>true</c> if information log is enabled; otherwise, <c>false</c>.</value>
		public bool InfoLogEnabled
		{
			get{return _infoLogEnabled;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_infoLogEnabled = value;
				SetEnabledInfoLog(_infoLogEnabled);
			}
		}
		/// <summary>
		/// Gets or sets wether the console verbose log messages is enabled.
		/// </summary>
		/// <value><c>true</c> if verbose log is enabled; otherwise, <c>false</c>.</value>
		public bool VerboseLogEnabled
		{
			get{return _verboseLogEnabled;}
			set
			{
				if(!CheckStarted(false, true))
					return;
				_verboseLogEnabled = value;
				SetEnabledVerboseLog(_verboseLogEnabled);
			}
		}

		/// <summary>
		/// Logs the design event.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		/// <exception cref="InvalidOperationException">The SDK has not been started.</exception>
		public void LogDesignEvent(string eventId)
		{
			if(CheckStarted(true, true))
				LogDesignEventImpl(eventId);
		}

		/// <summary>
		/// Logs the design event  with amount.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		/// <param name="value">Value.</param>
		/// <exception cref="InvalidOperationException">The SDK has not been started.</exception>
		public void LogDesignEvent(string eventId, float value)
		{
			if(CheckStarted(true, true))
				LogDesignEventImpl(eventId, value);
		}

		/// <summary>
		/// Logs the business event.
		/// </summary>
		/// <param name="currency">Currency (between 2 and 32 characters long, and can only contain A-z (case insensitive), dash, underscore and space)</param>
		/// <param name="amount">Amount (Defined as the amount with fractions in cents. Amount can only be positive number)</param>
		/// <param name="itemType">Item type id(between 2-32 characters long, only inlude A-z (case sensitive) dash, underscore and space)</param>
		/// <param name="itemId">Item identifier. (between 2-32 characters long, only inlude A-z (case sensitive) dash, underscore and space)</param>
		/// <param name="cartType">Cart type . (between 2-32 characters long, only inlude A-z (case sensitive) dash, underscore and space)</param>
		/// <param name="receipt">Receipt (the purchase receipt that proves which transaction was successful).</param>
		/// <exception cref="InvalidOperationException">The SDK has not been started.</exception>
		public void LogBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt)
		{
			if(CheckStarted(true, true))
				LogBusinessEventImpl(currency, amount, itemType, itemId, cartType, receipt);
		}
		
		/// <summary>
		/// Logs the virtual currency event (Virtual currency events).
		/// </summary>
		/// <param name="flow">Indicates the flow of resource in the event i.e. if resource is being added or substracted from the event (from/to player)</param>
		/// <param name="currency">Currency (The name that describes the virtual currency (between 2 and 32 characters long, and can only contain A-z (case insensitive), dash, underscore and space))</param>
		/// <param name="amount">Amount (Defined as int in thousandths having three decimal points and rounded on the third decimal point</param>
		/// <param name="itemType">Item type. The major currency in which the virtual currency is bought in (This is defined when the virtual currency is taken to use, not when it's taken to store.)(between 2 and 32 characters long, and can only contain A-z (case insensitive), dash, underscore and space)
		/// Example: item_type + item_id + currency_type = What the virtual currency has been used for.</param>
		/// <param name="itemId">Item identifier.Which area of the currency in which the virtual currency is bought in  (between 2 and 32 characters long, and can only contain A-z (case insensitive), dash, underscore and space) </param>
		/// <exception cref="InvalidOperationException">The SDK has not been started.</exception>
		public void LogResourceEvent(GAResourceFlowType flow, string currency , int amount, string itemType, string itemId)
		{
			if(CheckStarted(true, true))
				LogResourceEventImpl(flow, currency, amount, itemType, itemId);
		}

		/// <summary>
		/// Logs the progression event.
		/// Progression status and at least one of the following is required: progression01, progression02 or progression03 ( Player progression events describe portions of the player's progression through the game. The portion is provided by the progression hierachy )
		/// </summary>
		/// <param name="status">Indicates how far the portion played so far, 1 of 3 types attempt, complete, fail </param>
		/// <param name="progression01">The first portion of the game's progression  hierachy. (between 2 and 32 characters long, and can only contain A-z (case insensitive), dash, underscore and space)</param>
		/// <param name="progression02">The second portion of the game's progression  hierachy. (between 2 and 32 characters long, and can only contain A-z (case insensitive), dash, underscore and space)</param>
		/// <param name="progression03">The third portion of the game's progression  hierachy. </param>
		/// <exception cref="InvalidOperationException">The SDK has not been started.</exception>
		public void LogProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03)
		{
			if(CheckStarted(true, true))
				LogProgressionEventImpl(status, progression01, progression02, progression03);
		}

		/// <summary>
		/// Logs the error.
		/// Error Events are events intended to point out anomalies in the game, such as warnings or criticals.
		/// </summary>
		/// <param name="severity">Severity of error</param>
		/// <param name="message">Message string identifying where the error is coming from. The max size is 8192 bytes of data, which is around 8000 normal chars as by UTF-8 they can vary in size.</param>
		public void LogErrorEvent(GAErrorSeverity severity, string message)
		{
			if(CheckStarted(true, true))
				LogErrorEventImpl(severity, message);
		}
	}
}
