/*
 * One instance of T is kept in a static field. FindInstance falls back to a scene search, and
 * MakeInstance creates a GameObject carrying component Y and registers it by name. Awake claims
 * the field for the first instance and keeps its object across scene loads; a later instance
 * destroys its component and throws. Start and OnDestroy forward to the base only for the held
 * instance, and OnDestroy then clears the field.
 */
using UnityEngine;

namespace uxLib
{
	/// <summary>
	/// Base class for Singleton UnityBridge MonoBehaviour scripts.
	/// </summary>
	/// <typeparam name="T">Type of derived class (Singleton)</typeparam>
	public abstract class uxUnityBridgeBehaviourSingleton<T> : uxUnityBridgeBehaviour
		where T: uxUnityBridgeBehaviourSingleton<T>
	{
		protected static T _instance = null;
		protected static T FindInstance()
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
		protected static T MakeInstance<Y>(string name) where Y: T
		{
			// AddComponent runs Awake at once, which already stores the new component, so this
			// assignment sets the same object.
			_instance = new GameObject(name).AddComponent<Y>();
			uxFoundation.RegisterPlugin(_instance, name);
			return _instance;
		}
		protected static bool InstanceExists
		{
			get {
				return FindInstance () != null;
			}
		}
		protected static T InternalInstance
		{
			get {
				return _instance;
			}
		}

		protected uxUnityBridgeBehaviourSingleton() : base()
		{}
		
		protected override void Awake()
		{
			if (_instance == null)
			{
				_instance = (T) this;
				DontDestroyOnLoad(gameObject);
				base.Awake();
			}
			else
			{
				Destroy(this);
				throw new UnityException("You've tryed to make a new instance of singleton object. Use Instance method instead");
			}
		}
		
		protected override void Start()
		{
			if (_instance == this)
			{
				base.Start ();
			}
		}
		
		protected override void OnDestroy()
		{
			if (_instance == this)
			{
				base.OnDestroy ();
				_instance = null;
			}
		}
	}
}
