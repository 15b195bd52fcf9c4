/*
 * Wraps Facebook Graph API calls for profiles, pictures, friends, scores and permissions, each run
 * as a coroutine on one lazily created component. Every public request checks the login state,
 * sends a GET or POST through API, and passes the response to CheckErrorsAsync, which sorts it
 * into success, retry or fatal. On retry the method calls itself again with the same arguments
 * after a fresh Login; on fatal it reports null, false or 0. UpdateLeaderboard loads the player's
 * own data before the leaders, so User is set when it is filtered out of the list.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class UnityFacebook : MonoBehaviour 
{
	private enum ErrorResult
	{
		NoError,
		RetryAction,
		FatalError
	}
	
	public static readonly Vector2 DefaultIconSize = new Vector2(85, 85);

	static UnityFacebook _instance;
	/// <summary>
	/// Built on first access as a GameObject named "Facebook" with an SdkFacebook component, so all
	/// callers share that instance and its coroutines.
	/// </summary>
	public static UnityFacebook Instance {
		get {
			if(_instance == null) {
				_instance = new GameObject("Facebook").AddComponent<SdkFacebook>();
			}
			return _instance;			
		}
	}
	
	#region Properties

	public string FbAppId { get; protected set; }
	/// <summary>
	/// The token is kept on Alpha.Player.RealPlayer, and each request reads it from there when its
	/// URL is built.
	/// </summary>
	public virtual string AccessToken { 
		get { return Alpha.Player.RealPlayer.FbAccessToken; }
		protected set { Alpha.Player.RealPlayer.FbAccessToken = value; } 
	}
	public string Permissions { get; protected set; }
	
	public FBUserData User { get; protected set; }
	public List<FBUserData> Leaders { get; protected set; }
	
	/// <summary>
	/// Null and empty both count as logged out, and the public requests then return without calling
	/// their callbacks.
	/// </summary>
	public virtual bool IsLoggedIn { get { return AccessToken != null && AccessToken != string.Empty; } }
	
	#endregion
	
	#region Public Functions
	
	/// <summary>
	/// The token is always assigned, so calling Init without one sets the stored player token to
	/// null.
	/// </summary>
	public virtual void Init(string fbAppId, string permissions, string accessToken = null) {
		FbAppId = fbAppId;
		AccessToken = accessToken;
		Permissions = permissions;
	}
	
	/// <summary>
	/// The base version only logs a missing Init; CheckErrorsAsync waits for the callback passed
	/// here before it retries.
	/// </summary>
	public virtual void Login(string permissions = null, System.Action callBack = null) {
		if(FbAppId == null) {
			Debug.LogError(new Exception("Initialize Facebook first! (Facebook.Instance.Init())"));
		}
	}
	
	public virtual void Logout() {
		AccessToken = null;
		User = null;
	}
	
	#endregion
	
	#region Private Functions
	
	/// <summary>
	/// Without args the token is the only query parameter; otherwise args, joined by ampersands
	/// with no leading one, go before it.
	/// </summary>
	WWW CreateGetRequest(string func, string args) {
		WWW www;
		if(args == null || args == string.Empty) {
			www = HTTP.GET(string.Format("https://graph.facebook.com/v2.2/{0}?access_token={1}", func, AccessToken));
		}
		else {
			www = HTTP.GET(string.Format("https://graph.facebook.com/v2.2/{0}?{1}&access_token={2}", func, args, AccessToken));
		}
		return www;
	}
	
	WWW CreatePostRequest(string func, Dictionary<string, string> args) {
		return HTTP.POST(string.Format("https://graph.facebook.com/v2.2/{0}?access_token={1}", func, AccessToken), args);
	}
	
	/// <summary>
	/// With no token the coroutine ends at once and callBack is never called.
	/// </summary>
	IEnumerator API(string func, string args, System.Action<WWW> callBack) {
		if(AccessToken != null) {
			WWW query = CreateGetRequest(func, args);
			yield return query;
			if(callBack != null) {
				callBack(query);
			}
		}
	}
	
	IEnumerator API (string func, System.Action<WWW> callBack) {
		return API(func, string.Empty, callBack);
	}
	
	IEnumerator API(string func, Dictionary<string, string> args, System.Action<WWW> callBack) {
		if(AccessToken != null) {
			WWW query = CreatePostRequest(func, args);
			yield return query;
			if(callBack != null) {
				callBack(query);
			}
		}
	}
	
	/// <summary>
	/// No error gives NoError, and "Host not found" or any unrecognised error gives FatalError. A
	/// WWW-AUTHENTICATE header naming invalid_token or insufficient_scope starts a Login, yields
	/// once per frame until its callback fires, then gives RetryAction.
	/// </summary>
	IEnumerator CheckErrorsAsync(WWW result, System.Action<ErrorResult> callBack) {
		if(callBack == null) {
			callBack(ErrorResult.FatalError);
		}
		else if(result.error != null) {
			// Hosts errors
			if(result.error.Contains("Host not found")) {
				callBack(ErrorResult.FatalError);
				yield break;
			}
			
			// Facebook errors
			else if(result.responseHeaders != null) {
				string error = null;
				result.responseHeaders.TryGetValue("WWW-AUTHENTICATE", out error);
				// Invalid AccessToken
				if(error != null && error != string.Empty) {
					if(error.Contains("invalid_token")) {
						bool fbClosed = false;
						Login(Permissions, () => fbClosed = true);
						while(!fbClosed) {
							yield return null;
						} 
						
						callBack(ErrorResult.RetryAction);
						yield break;
					}
					else if(error.Contains("insufficient_scope")) {
						// The missing permission is the last space-separated word of the header
						// minus its final character, and only that permission is requested.
						string[] substrings = error.Split(' ');
						string missed = substrings[substrings.Length - 1];
						missed = missed.Remove(missed.Length - 1);
						bool fbClosed = false;
						Login(missed, () => fbClosed = true);
						while(!fbClosed) {
							yield return null;
						} 
						
						callBack(ErrorResult.RetryAction);
						yield break;
					}
				}
			}
			callBack(ErrorResult.FatalError);
		}
		else {
			callBack(ErrorResult.NoError);	
		}
	}

	#endregion
		
	#region Public Functions (Social)
		
	public void UpdateLeaderboard() {
		UpdateSelfUserData(() => {
			UpdateLeadersUserData();
		});
	}
	
	/// <summary>
	/// This variant skips CheckErrorsAsync, so a failed or unparsable response leaves User
	/// unchanged.
	/// </summary>
	public void GetUserData() {
		if(IsLoggedIn == false)
			return;
		
		StartCoroutine(API("me", "fields=id,name", (WWW res) => {
			if(res.error == null) {
				var json = SimpleJSON.JSON.Parse(res.text);
				if(json != null) {
					User = new FBUserData(json);
				}
			}
		}));
	}
	
	public void GetUserData(System.Action<FBUserData> callBack, string userId = "me") {		
		if(IsLoggedIn == false)
			return;		
				
		if(callBack == null)
			return;		
				
		StartCoroutine(API(userId, "fields=id,name",
		                  (WWW res) => {
			StartCoroutine(CheckErrorsAsync(res, (ErrorResult err) => {
				switch (err){
				case ErrorResult.NoError:
					var json = SimpleJSON.JSON.Parse(res.text);
					FBUserData user = null;
					if(json != null) {
						user = new FBUserData(json);
					}
					callBack(user);
					break;
					
				case ErrorResult.RetryAction:
					GetUserData(callBack, userId);
					break;
					
				case ErrorResult.FatalError:
					callBack(null);
					break;
				}
			}));
		}));
	}

	public void GetUserPicture(System.Action<Texture2D> callBack, string userId = "me", int? width = null, int? height = null, string type = null) {	
		if(IsLoggedIn == false)
			return;
		
		if(callBack == null)
			return;		
		
		// Each option gets a leading ampersand and the first one is cut afterwards: width 85 and
		// height 85 give "&width=85&height=85", then "width=85&height=85".
		string args = width.HasValue ? "&width=" + width.ToString() : string.Empty;
		args += height.HasValue ? "&height=" + height.ToString() : string.Empty;
		args += type != null ? "&type=" + type : string.Empty;
		
		if(args != null && args != string.Empty)
			args = args.Remove(0, 1);
			
		StartCoroutine(API(userId + "/picture", args,
		                  (WWW res) => {
			StartCoroutine(CheckErrorsAsync(res, (ErrorResult err) => {
				switch (err){
				case ErrorResult.NoError:
					callBack(res.texture);
					break;
					
				case ErrorResult.RetryAction:
					GetUserPicture(callBack, userId, width, height, type);
					break;
					
				case ErrorResult.FatalError:
					callBack(null);
					break;
				}
			}));
		}));
	}
		
	public void GetFriends(System.Action<FBUserData[]> callBack) {
		if(IsLoggedIn == false)
			return;		
				
		if(callBack == null)
			return;
		
		StartCoroutine(API("me/friends", "fields=id,name,installed",
		                  (WWW res) => {
			StartCoroutine(CheckErrorsAsync(res, (ErrorResult err) => {
				switch (err){
				case ErrorResult.NoError:
					var json = SimpleJSON.JSON.Parse(res.text);
					var dateArray = json["data"];
					if (dateArray == null) {
						callBack(null);
					}
					else {
						var usersData = new FBUserData[dateArray.Count];
						for (int i = 0; i < dateArray.Count; i++) {
							usersData[i] = new FBUserData(dateArray[i]);
						}
						
						callBack(usersData);
					}
					break;
					
				case ErrorResult.RetryAction:
					GetFriends(callBack);
					break;
					
				case ErrorResult.FatalError:
					callBack(null);
					break;
				}
			}));
		}));
	}
	#endregion	
		
	#region Public Functions (Leaderboard)
	
	/// <summary>
	/// Finds one user's score by matching Id in the full list. A null list and a missing user both
	/// report 0, the same as a real zero score.
	/// </summary>
	public void GetScores(System.Action<int> callBack, string userId, string appId = null) {		
		if(IsLoggedIn == false)
			return;		
				
		if(callBack == null)
			return;
		
		if(appId == null)
			appId = FbAppId;
		
		GetScores((FBUserData[] users) => {
			if(users == null) {
				callBack(0);
				return;
			}
			
			for (int i = 0; i < users.Length; i++) {
				if(users[i].Id == userId) {
					callBack(users[i].Score);
					return;
				}
			}
			callBack(0);
		}, appId);		  
	}
		
	/// <summary>
	/// Each data entry gives the user under "user" and an integer score under "score". An empty or
	/// missing array reports null, not an empty array.
	/// </summary>
	public void GetScores(System.Action<FBUserData[]> callBack, string appId = null) {		
		if(IsLoggedIn == false)
			return;		
				
		if(callBack == null)
			return;
		
		if(appId == null)
			appId = FbAppId;
		
		StartCoroutine(API(appId + "/scores", (WWW res) => {
			StartCoroutine(CheckErrorsAsync(res, (ErrorResult err) => {
				switch (err){
				case ErrorResult.NoError:
					var json = SimpleJSON.JSON.Parse(res.text);
					var dateArray = json["data"];
					if (dateArray == null || dateArray.Count == 0) {
						callBack(null);
					}
					else {
						var usersData = new FBUserData[dateArray.Count];
						for (int i = 0; i < dateArray.Count; i++) {
							usersData[i] = new FBUserData(dateArray[i]["user"]);
							usersData[i].Score = dateArray[i]["score"].AsInt;
						}
						
						callBack(usersData);
					}
					break;
					
				case ErrorResult.RetryAction:
					GetScores(callBack, appId);
					break;
					
				case ErrorResult.FatalError:
					callBack(null);
					break;
				}
			}));
		}));		
	}

	/// <summary>
	/// A negative score, including the default -1, posts User.Score instead, so User must already
	/// be loaded. callBack gets true only when the response has success set to true.
	/// </summary>
	public void SetScores(int score = -1, System.Action<bool> callBack = null) {		
		if(IsLoggedIn == false)
			return;		
				
		if(score < 0)
			score = User.Score;
		
		var args = new Dictionary<string, string>();
		args.Add("score", score.ToString());
		
		StartCoroutine(API("me/scores", args, (WWW res) => {
			StartCoroutine(CheckErrorsAsync(res, (ErrorResult err) => {
				switch (err){
				case ErrorResult.NoError:
					if(callBack != null) {
						var json = SimpleJSON.JSON.Parse(res.text);
						if(json == null || json["success"].AsBool == false) {
							callBack(false);							
						}
						else {
							callBack(true);	
						}
					}
					break;
					
				case ErrorResult.RetryAction:
					SetScores(score, callBack);
					break;
					
				case ErrorResult.FatalError:
					if(callBack != null)
					   callBack(false);
					break;
				}
			}));
		}));
	}

	/// <summary>
	/// The first entry with a matching permission name decides the result: true only if its status
	/// is "granted".
	/// </summary>
	public void CheckPermission(string permission, System.Action<bool> callBack, string userId = "me") {		
		if(IsLoggedIn == false)
			return;		
				
		if(callBack == null)
			return;		
		
		StartCoroutine(API(userId + "/permissions",
		                  (WWW res) => {
			StartCoroutine(CheckErrorsAsync(res, (ErrorResult err) => {
				switch (err){
				case ErrorResult.NoError:
					var json = SimpleJSON.JSON.Parse(res.text);
					var dateArray = json["data"];
					if (dateArray == null) {
						callBack(false);
					}
					else {
						for (int i = 0; i < dateArray.Count; i++) {
							string p = (string)dateArray[i]["permission"];
							if(string.Equals(p, permission)) {
								callBack(string.Equals(dateArray[i]["status"].Value, "granted"));
								return;
							}
						}
						callBack(false);
					}
					break;
					
				case ErrorResult.RetryAction:
					CheckPermission(permission, callBack, userId);
					break;
					
				case ErrorResult.FatalError:
					callBack(false);
					break;
				}
			}));
		}));
	}
	
	#endregion
		
	#region Public Functions (Leaderboard)
	
	/// <summary>
	/// callback runs after the score lookup, or right away when logged out or when the user lookup
	/// fails. The picture request is not awaited, so User.Picture may still be null then.
	/// </summary>
	public void UpdateSelfUserData(Action callback = null) {
		if(IsLoggedIn == false) {
			if(callback != null) {
				callback();
			}
			return;
		}
		
		GetUserData((res) => {
			if(res == null) {
				if (callback != null) {
					callback();
				}
				return;
			}
			
			User = res;
			GetScores((scores) => {
				User.Score = scores;
				if(callback != null) {
					callback();
				}
			}, User.Id);
	
			if(User.Picture == null) {
				GetUserPicture((pic) => {
					User.Picture = pic;
				}, width: (int)DefaultIconSize.x, height: (int)DefaultIconSize.y);
			}
		});
	}

	public void UpdateLeadersUserData() {
		if(IsLoggedIn == false)
			return;

		GetScores((res) => {
			if(res == null)
				return;
			
			// Sorting and parsing
			Leaders = res.ToList();
			Leaders.Sort();
			
			// Parsing
			if(Leaders == null || Leaders.Count <= 0)
				return;
			
			// This depends on FBUserData equality: User is dropped only if the list holds an entry
			// equal to it.
			if(Leaders.Contains(User))
				Leaders.Remove(User);
		
			// Keeps at most the first four entries: with six leaders, RemoveRange(4, 2) leaves
			// indices 0 to 3.
			if(Leaders.Count > 3) {
				Leaders.RemoveRange(4, Leaders.Count - 4);
			}
			
			for (int i = 0; i < Leaders.Count; i++) {
				if(Leaders[i].Picture == null) {
					// A copy of i is captured because the callback runs after the loop has ended
					// and would otherwise see the last value of i.
					int index = i;
					GetUserPicture((pic) => {
						Leaders[index].Picture = pic;
					}, Leaders[index].Id, width: (int)DefaultIconSize.x, height: (int)DefaultIconSize.y);
				}
			}
		});
	}
	
	/// <summary>
	/// Puts User back into the trimmed list and re-sorts it; calling this twice adds User twice.
	/// </summary>
	public void PrepareLeaders() {
		if(Leaders == null)
			return;
		
		Leaders.Add(User);
		Leaders.Sort();
	}

	#endregion	
}
