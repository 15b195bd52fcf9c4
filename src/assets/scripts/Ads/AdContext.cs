using UnityEngine;
using System;

namespace uxLib.Ads
{
	/// <summary>
	/// One kind of ad of a network: its state, the delay before asking again after a failed load,
	/// and the callback of the show in progress.
	/// </summary>
	public class AdContext
	{
		public readonly AdTypes			AdType;
		public readonly float			ReloadDelay;

		internal AdStates				State = AdStates.Absent;
		internal Action<AdEventArgs>	ShowCallback;
		internal Coroutine				Reloader;

		public AdContext(AdTypes type, float reloadDelay)
		{
			AdType = type;
			ReloadDelay = reloadDelay;
		}
	}
}
