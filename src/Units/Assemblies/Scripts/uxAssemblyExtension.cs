using UnityEngine;
using System;

namespace uxLib.Assemblies
{
	/// <summary>
	/// Settings of one uxLib extension (an ad network, the store, analytics...) kept in the assembly.
	/// </summary>
	[Serializable]
	public class uxAssemblyExtension
	{
		[SerializeField]
		private bool		_enabled = false;

		public virtual string ExtensionDisplayName							{ get { return GetType().Name; } }

		public bool			Enabled											{ get { return _enabled; } }
	}
}
