/*
 * Serializable Chartboost settings holding an app ID and an app signature. Both are set in the
 * inspector, are null until set, and are read-only in code.
 */
using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Ads
{
	[Serializable]
	public class uxChartboostSettings : uxAssemblyExtension
	{
		[SerializeField]
		private string		_appId = null;
		[SerializeField]
		private string		_appSignature = null;

		public override string ExtensionDisplayName							{ get { return "Chartboost"; } }

		public string		AppId											{ get { return _appId; } }
		public string		AppSignature									{ get { return _appSignature; } }
	}
}
