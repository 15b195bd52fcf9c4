/*
 * Serializable AppLovin settings block whose SDK key is set in the inspector and is read-only in
 * code.
 */
using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Ads
{
	[Serializable]
	public class uxAppLovinSettings : uxAssemblyExtension
	{
		[SerializeField]
		private string	_sdkKey = null;

		public override string ExtensionDisplayName							{ get { return "AppLovin"; } }

		public string	SdkKey												{ get { return _sdkKey; } }
	}
}
