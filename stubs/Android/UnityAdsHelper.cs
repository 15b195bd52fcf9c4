// Stand-in for the Java class com.uxlib.unityads.uxUnityAds (uxLib's Unity Ads helper): there is never a video to show.
namespace AndroidJava
{
    [JavaClass("com.uxlib.unityads.uxUnityAds")]
    public class UnityAdsHelper : JavaUnityBridgeObject
    {
        private static UnityAdsHelper _instance;

        public static UnityAdsHelper getInstance()
        {
            if (_instance == null)
                _instance = new UnityAdsHelper();
            return _instance;
        }

        public void start(string appId, string zone, bool testMode, bool debugMode)
        {
        }

        public bool hasRewardedVideo()
        {
            return false;
        }

        /// <summary>Nothing to show: closes with -1 (not available).</summary>
        public void showRewardedVideo()
        {
            UnitySendMessage("OnCloseRewardedVideo", "-1");
        }
    }
}
