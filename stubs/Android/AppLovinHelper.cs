// Stand-in for the Java class com.uxlib.applovin.uxAppLovin (uxLib's AppLovin helper): there is never an ad; loads and shows answer AppLovin's "no fill" code 204.
namespace AndroidJava
{
    /// <summary>
    /// getInstance lazily makes one shared instance; start is empty, and each load or show answers
    /// at once through UnitySendMessage, without reaching any ad network.
    /// </summary>
    [JavaClass("com.uxlib.applovin.uxAppLovin")]
    public class AppLovinHelper : JavaUnityBridgeObject
    {
        private const string NoFill = "204";

        private static AppLovinHelper _instance;

        public static AppLovinHelper getInstance()
        {
            if (_instance == null)
                _instance = new AppLovinHelper();
            return _instance;
        }

        public void start()
        {
        }

        public bool hasInterstitial()
        {
            return false;
        }

        public bool hasRewardedVideo()
        {
            return false;
        }

        public void loadInterstitial()
        {
            UnitySendMessage("OnFailedToLoadInterstitial", NoFill);
        }

        public void loadRewardedVideo()
        {
            UnitySendMessage("OnFailedToLoadRewardedVideo", NoFill);
        }

        public void showInterstitial()
        {
            UnitySendMessage("OnCloseInterstitial", NoFill);
        }

        public void showRewardedVideo()
        {
            UnitySendMessage("OnCloseRewardedVideo", NoFill);
        }
    }
}
