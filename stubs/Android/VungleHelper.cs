// Stand-in for the Java class com.uxlib.vungle.uxVungle (uxLib's Vungle helper): there is never a video to play.
namespace AndroidJava
{
    [JavaClass("com.uxlib.vungle.uxVungle")]
    public class VungleHelper : JavaUnityBridgeObject
    {
        private static VungleHelper _instance;

        public static VungleHelper getInstance()
        {
            if (_instance == null)
                _instance = new VungleHelper();
            return _instance;
        }

        /// <summary>Starts the SDK; it reports that no ad is playable.</summary>
        public void start(string appId)
        {
            UnitySendMessage("OnAdPlayableChanged", "0");
        }

        public bool hasRewardedVideo()
        {
            return false;
        }

        /// <summary>Nothing to play: the play ends with no view (0).</summary>
        public void showRewardedVideo()
        {
            UnitySendMessage("OnPlayingEnded", "0");
        }
    }
}
