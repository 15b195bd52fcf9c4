/*
 * Serializable IAP settings that add no fields to the assembly extension base.
 */
using UnityEngine;
using uxLib.Assemblies;
using System;

namespace uxLib.InAppPurchases
{
	[Serializable]
	public class uxInAppPurchasesSettings: uxAssemblyExtension
	{}
}
