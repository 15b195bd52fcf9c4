// Stand-in for the Java class com.uxlib.iap.googleplay.IapHelper (uxLib's Google Play billing helper).
// Billing is available, every product has a price, and nothing is paid: a purchase answers "user cancelled"
// (IAP_USER_CANCELED, or the UnpaidResultCode a test set), unless a test set PaidPurchasesToAnswer, then it answers
// IAP_OK and a non-consumable is owned from then on. Each request returns its id and answers on the next frame through
// UnitySendMessage with a JSON message {"requestId", "resultCode", "resultMessage", "data"} as uxIapManager_GP parses it.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace AndroidJava
{
    [JavaClass("com.uxlib.iap.googleplay.IapHelper")]
    public class IapHelper : JavaUnityBridgeObject
    {
        private const int IAP_OK = 0;
        private const int IAP_USER_CANCELED = 1;

        /// <summary>The price the store shows for a product not in Prices.</summary>
        public const string DefaultPrice = "$0.99";

        /// <summary>Tests only: how many of the next purchases answer paid.</summary>
        internal static int PaidPurchasesToAnswer;

        /// <summary>Tests only: the native result code of a purchase that is not paid.</summary>
        internal static int UnpaidResultCode = IAP_USER_CANCELED;

        /// <summary>Tests only: store prices by product id (others cost DefaultPrice).</summary>
        internal static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

        private static IapHelper _instance;

        private readonly List<string> _owned = new List<string>();
        private int _lastRequestId;

        /// <summary>Tests only: forgets what was bought and the test settings.</summary>
        internal static void Reset()
        {
            PaidPurchasesToAnswer = 0;
            UnpaidResultCode = IAP_USER_CANCELED;
            Prices.Clear();
            if (_instance != null)
                _instance._owned.Clear();
        }

        public static IapHelper getInstance()
        {
            if (_instance == null)
                _instance = new IapHelper();
            return _instance;
        }

        /// <summary>Connects to billing: answers OnStarted with the result code.</summary>
        public void start()
        {
            UnitySendMessage("OnStarted", IAP_OK.ToString());
        }

        public int requestProductsDetails(string[] productIds)
        {
            int id = ++_lastRequestId;
            var data = new JsonArray();
            foreach (string productId in productIds ?? new string[0])
            {
                string price;
                if (!Prices.TryGetValue(productId, out price))
                    price = DefaultPrice;
                data.Add(new JsonObject { ["productId"] = productId, ["price"] = price });
            }
            Answer("OnProductsDetailsResponse", id, IAP_OK, "OK", data);
            return id;
        }

        public int purchaseConsumable(string productId, string developerPayload)
        {
            return Purchase(productId, false);
        }

        public int purchaseNonConsumable(string productId, string developerPayload)
        {
            return Purchase(productId, true);
        }

        /// <summary>Answers with the ids of the non-consumables owned.</summary>
        public int requestPurchasedItems()
        {
            int id = ++_lastRequestId;
            var data = new JsonArray();
            foreach (string productId in _owned)
                data.Add(productId);
            Answer("OnPurchasedItemsResponse", id, IAP_OK, "OK", data);
            return id;
        }

        private int Purchase(string productId, bool nonConsumable)
        {
            int id = ++_lastRequestId;
            if (PaidPurchasesToAnswer > 0)
            {
                PaidPurchasesToAnswer--;
                if (nonConsumable && !_owned.Contains(productId))
                    _owned.Add(productId);
                Answer("OnPurchasingResponse", id, IAP_OK, "OK", null);
            }
            else
            {
                Answer("OnPurchasingResponse", id, UnpaidResultCode, UnpaidResultCode == IAP_USER_CANCELED ? "User canceled" : "Error", null);
            }
            return id;
        }

        private void Answer(string method, int requestId, int resultCode, string resultMessage, JsonArray data)
        {
            var json = new JsonObject
            {
                ["requestId"] = requestId,
                ["resultCode"] = resultCode,
                ["resultMessage"] = resultMessage
            };
            if (data != null)
                json["data"] = data;
            UnitySendMessage(method, json.ToJsonString());
        }
    }
}
