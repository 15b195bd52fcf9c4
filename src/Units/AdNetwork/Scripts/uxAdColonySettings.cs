/*
 * AdColony extension settings: only the inherited Enabled flag, with its display name replaced by
 * AdColony.
 */
using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Ads
{
	[Serializable]
	public class uxAdColonySettings : uxAssemblyExtension
	{
		public override string ExtensionDisplayName							{ get { return "AdColony"; } }
	}
}
