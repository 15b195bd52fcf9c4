using UnityEngine;
using IFacebook;

/// <summary>
/// UnityFacebook over the Facebook SDK: initialises it with the assembly's Facebook app, signs in through it
/// and keeps the access token it gives (in the player's data, as UnityFacebook does).
/// </summary>
public class SdkFacebook : UnityFacebook
{
	public const string DefaultPermissions = "public_profile,user_friends";

	void Awake() {
		DontDestroyOnLoad(gameObject);
		Init(uxAssembly.Instance.Facebook.AppId, DefaultPermissions, AccessToken);
	}

	public override bool IsLoggedIn { get { return FB.IsLoggedIn && base.IsLoggedIn; } }

	public override void Init(string fbAppId, string permissions, string accessToken = null) {
		base.Init(fbAppId, permissions, accessToken);
		FB.Init(fbAppId, null);
	}

	public override void Login(string permissions = null, System.Action callBack = null) {
		base.Login(permissions, callBack);
		FB.Login(permissions ?? Permissions, (FBResult result) => {
			if(string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.AccessToken)) {
				AccessToken = result.AccessToken;
				GetUserData();
			}
			else {
				Debug.Log("Facebook login failed: " + result.Error);
			}
			if(callBack != null) {
				callBack();
			}
		});
	}

	public override void Logout() {
		FB.Logout();
		base.Logout();
	}
}
