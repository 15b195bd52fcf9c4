/*
 * Serializable Unity Ads settings holding an app ID and a zone ID. Both are set in the inspector,
 * are null until set, and are read-only in code.
 */
using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Ads
{
	[Serializable]
	public class uxUnityAdsSettings : uxAssemblyExtension
	{
		[SerializeField]
		private string		_appId = null;
		[SerializeField]
		private string		_zoneId = null;

		public override string ExtensionDisplayName							{ get { return "UnityAds"; } }

		public string		AppId											{ get { return _appId; } }
		public string		ZoneId											{ get { return _zoneId; } }
	}
}
