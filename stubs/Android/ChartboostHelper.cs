// Stand-in for the Java class com.uxlib.chartboost.uxChartboost (uxLib's Chartboost helper): there is never an ad to load or show.
namespace AndroidJava
{
    [JavaClass("com.uxlib.chartboost.uxChartboost")]
    public class ChartboostHelper : JavaUnityBridgeObject
    {
        private const string NoAd = "NO_AD_FOUND";

        private static ChartboostHelper _instance;

        public static ChartboostHelper getInstance()
        {
            if (_instance == null)
                _instance = new ChartboostHelper();
            return _instance;
        }

        public void start(string appId, string appSignature, string unityVersion)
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

        public void cacheInterstitial()
        {
            UnitySendMessage("OnFailedToLoadInterstitial", NoAd);
        }

        public void cacheRewardedVideo()
        {
            UnitySendMessage("OnFailedToLoadRewardedVideo", NoAd);
        }

        /// <summary>Chartboost reports a show without a cached ad as a failed load.</summary>
        public void showInterstitial()
        {
            UnitySendMessage("OnFailedToLoadInterstitial", NoAd);
        }

        /// <summary>Closes at once, not watched to the end (flags 0).</summary>
        public void showRewardedVideo()
        {
            UnitySendMessage("OnCloseRewardedVideo", "0");
        }
    }
}
