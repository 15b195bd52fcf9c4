// Stand-in for the Java class com.uxlib.base.UnityHost (uxLib's Android host): a singleton that is handed the app's public key.
namespace AndroidJava
{
    [JavaClass("com.uxlib.base.UnityHost")]
    public class UnityHost : JavaUnityBridgeObject
    {
        private static UnityHost _instance;

        public static UnityHost getInstance()
        {
            if (_instance == null)
                _instance = new UnityHost();
            return _instance;
        }

        public void setApplicationPublicKeyData(string key)
        {
        }
    }
}
