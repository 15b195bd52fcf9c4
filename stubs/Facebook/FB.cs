// Stand-in for the Facebook SDK for Unity (namespace IFacebook, as the game's Facebook files import it): the sign-in
// service is not here, so nobody is signed in and every login attempt fails as signed out.
using System;

namespace IFacebook
{
    /// <summary>The answer to a login: an error, or the access token of the signed-in player.</summary>
    public class FBResult
    {
        public FBResult(string error, string accessToken)
        {
            Error = error;
            AccessToken = accessToken;
        }

        public string Error { get; }
        public string AccessToken { get; }
    }

    public static class FB
    {
        internal static bool IsInitialized { get; private set; }

        /// <summary>Nobody is signed in.</summary>
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(string appId, Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>Asks the player to sign in with the permissions (comma-separated); the callback gets the failure.</summary>
        public static void Login(string permissions, Action<FBResult> callback)
        {
            if (!IsInitialized) throw new InvalidOperationException("FB.Login before FB.Init");
            if (callback != null) callback(new FBResult("signed out", null));
        }

        public static void Logout()
        {
        }
    }
}
