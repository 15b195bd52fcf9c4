/*
 * Serializable Vungle settings block with one inspector-set app ID, exposed read-only and null
 * until set.
 */
using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Ads
{
	[Serializable]
	public class uxVungleSettings : uxAssemblyExtension
	{
		[SerializeField]
		private string		_appId = null;

		public override string ExtensionDisplayName							{ get { return "Vungle"; } }

		public string		AppId											{ get { return _appId; } }
	}
}
