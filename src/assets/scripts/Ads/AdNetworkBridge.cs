using UnityEngine;
using System;
using System.Collections;

namespace uxLib.Ads
{
	/// <summary>
	/// Unity bridge of an ad network: keeps the state of each kind of ad the network gives,
	/// asks the network for ads, shows them and passes the results on.
	/// </summary>
	public abstract class AdNetworkBridge : uxUnityBridgeBehaviour
	{
		private AdContext[]		_contexts;
		private bool			_isInited;

		#region Network implementation

		protected abstract AdNetworkBridge	InternalInstance { get; set; }

		public abstract string	AdNetworkName { get; }

		protected abstract AdContext[]	CreateAdContexts();

		protected abstract void	OnCreateInstance();

		protected abstract void	OnDestroyInstance();

		protected abstract void	LoadAdFromNetwork(AdTypes type);

		protected abstract void	ShowAdFromNetwork(AdTypes type);

		#endregion

		#region Properties

		/// <summary>
		/// Whether the network's SDK has been started. Starting it asks for every kind of ad.
		/// </summary>
		public bool				IsInited
		{
			get { return _isInited; }
			protected set
			{
				if (_isInited == value)
					return;
				_isInited = value;
				if (_isInited)
				{
					foreach (var context in Contexts)
						LoadAd(context.AdType);
				}
			}
		}

		private AdContext[]		Contexts
		{
			get
			{
				if (_contexts == null)
					_contexts = CreateAdContexts() ?? new AdContext[0];
				return _contexts;
			}
		}

		#endregion

		#region Public methods

		public AdStates			GetAdState(AdTypes type)
		{
			var context = FindContext(type);
			return context == null ? AdStates.Absent : context.State;
		}

		public bool				HasAd(AdTypes type)
		{
			return IsInited && GetAdState(type) == AdStates.Loaded;
		}

		/// <summary>
		/// Asks the network for an ad, unless one is loaded, asked for or on the screen.
		/// </summary>
		public void				LoadAd(AdTypes type)
		{
			var context = FindContext(type);
			if (context == null || !IsInited)
				return;
			if (context.State == AdStates.Loaded || context.State == AdStates.Requesting || context.State == AdStates.Showing)
				return;

			StopReloader(context);
			context.State = AdStates.Requesting;
			LoadAdFromNetwork(type);
		}

		/// <summary>
		/// Shows a loaded ad; the callback gets the result (NotAvailable at once when there is no ad).
		/// </summary>
		public void				ShowAd(AdTypes type, Action<AdEventArgs> callback)
		{
			var context = FindContext(type);
			if (context == null || !HasAd(type))
			{
				if (callback != null)
					callback(new AdEventArgs(type, context == null ? AdResultCodes.NotImplemented : AdResultCodes.NotAvailable));
				return;
			}

			context.State = AdStates.Showing;
			context.ShowCallback = callback;
			ShowAdFromNetwork(type);
		}

		#endregion

		#region Network results

		protected void			SetLoadingResult(AdEventArgs args)
		{
			var context = FindContext(args.AdType);
			if (context == null)
				return;

			if (context.State == AdStates.Showing)
			{
				// A failed load while showing: the network had nothing to show after all.
				if (!args.IsSucceeded)
					SetShowingResult(new AdEventArgs(args.AdType, AdResultCodes.NotAvailable, args.Message));
				return;
			}

			StopReloader(context);
			if (args.IsSucceeded)
			{
				context.State = AdStates.Loaded;
			}
			else
			{
				context.State = AdStates.Idled;
				if (args.ResultCode != AdResultCodes.NotImplemented && isActiveAndEnabled)
					context.Reloader = StartCoroutine(ReloadAfterDelay(context));
			}
		}

		protected void			SetShowingResult(AdEventArgs args)
		{
			var context = FindContext(args.AdType);
			if (context == null)
				return;

			var callback = context.ShowCallback;
			context.ShowCallback = null;
			context.State = AdStates.Absent;
			LoadAd(args.AdType);

			if (callback != null)
				callback(args);
		}

		#endregion

		#region Unity lifecycle

		protected override void	CreateNativeInstance()
		{
			OnCreateInstance();
		}

		protected override void	DestroyNativeInstance()
		{
			OnDestroyInstance();
		}

		protected override void	Awake()
		{
			if (InternalInstance == null)
				InternalInstance = this;
			DontDestroyOnLoad(gameObject);
			base.Awake();
		}

		protected override void	OnDestroy()
		{
			base.OnDestroy();
			if (InternalInstance == this)
				InternalInstance = null;
		}

		#endregion

		private AdContext		FindContext(AdTypes type)
		{
			foreach (var context in Contexts)
			{
				if (context.AdType == type)
					return context;
			}
			return null;
		}

		private void			StopReloader(AdContext context)
		{
			if (context.Reloader != null)
			{
				StopCoroutine(context.Reloader);
				context.Reloader = null;
			}
		}

		private IEnumerator		ReloadAfterDelay(AdContext context)
		{
			yield return new WaitForSeconds(context.ReloadDelay);
			context.Reloader = null;
			if (context.State == AdStates.Idled)
				LoadAd(context.AdType);
		}
	}
}
