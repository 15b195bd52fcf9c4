using UnityEngine;

// This class is a remake of cocos2d AppDelegate.
// You should inherit it to get the application working

public class AppDelegateBase : MonoBehaviour
{
	private bool _isActive = true;

	public bool IsActive
	{
		get { return _isActive; }
		internal set { _isActive = value; }
	}

	protected internal virtual void ApplicationInit() { }
	protected internal virtual void ApplicationQuit() { }
    protected internal virtual void ApplicationBecomeActive() { }
	protected internal virtual void ApplicationResignActive() { }
}
