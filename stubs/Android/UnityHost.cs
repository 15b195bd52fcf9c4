// Stand-in for the Java class com.uxlib.base.UnityHost (uxLib's Android host): a singleton keeping the app's public key.
namespace AndroidJava
{
    [JavaClass("com.uxlib.base.UnityHost")]
    public class UnityHost : JavaUnityBridgeObject
    {
        private static UnityHost _instance;

        /// <summary>The key the game gave with setApplicationPublicKeyData.</summary>
        public string ApplicationPublicKey { get; private set; }

        public static UnityHost getInstance()
        {
            if (_instance == null)
                _instance = new UnityHost();
            return _instance;
        }

        public void setApplicationPublicKeyData(string key)
        {
            ApplicationPublicKey = key;
        }
    }
}
