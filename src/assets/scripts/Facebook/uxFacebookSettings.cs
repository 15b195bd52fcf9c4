/*
 * Serializable Facebook settings with public app ID and app name fields, both null by default.
 */
using UnityEngine;
using System;
using uxLib.Assemblies;

namespace uxLib.Facebook
{
	[System.Serializable]
	public class uxFacebookSettings : uxAssemblyExtension
	{
		public string		AppId = null;
		public string		AppName = null;
	}
}
