using UnityEngine;
using System;

namespace uxLib.Assemblies
{
	/// <summary>
	/// Base of the application assembly: the build's identity and its uxLib extensions' settings.
	/// The assembly of the build is the asset Resources/uxAssembly (its component is the platform's assembly class).
	/// </summary>
	public abstract class uxAssemblyBase : MonoBehaviour
	{
		public const string		AssetPath = "uxAssembly";

		private static uxAssemblyBase	_instance;

		[SerializeField]
		private string		_bundleId = null;
		[SerializeField]
		private string		_productName = null;
		[SerializeField]
		private string		_productVersion = null;

		/// <summary>
		/// The assembly of the build, loaded from Resources/uxAssembly on first use.
		/// </summary>
		public static uxAssemblyBase	Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load<uxAssemblyBase>(AssetPath);
					if (_instance == null)
						throw new InvalidOperationException("uxAssembly: the asset Resources/" + AssetPath + " with an assembly component is missing");
				}
				return _instance;
			}
		}

		public string		BundleId										{ get { return _bundleId; } }
		public string		ProductName										{ get { return _productName; } }
		public string		ProductVersion									{ get { return _productVersion; } }
	}
}
