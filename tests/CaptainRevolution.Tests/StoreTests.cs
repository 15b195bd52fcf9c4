/*
 * Drives the store through the player scripts of PlayerTests: the black market opened from the
 * coins counter, buying coins, restoring purchases, rewarded videos when none is loaded, and the
 * analytics events these send. It then checks two rules directly: how the store's native codes map
 * to result codes, and what the offer flags show. IapHelper keeps static store settings (prices, a
 * count of purchases to answer as paid, the code for unpaid answers), so the constructor and
 * Dispose both reset them. Most tests start from Run or RunGame. Do, BuyOffer and WaitFor advance
 * the engine so that store answers arrive before the assertions read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidJava;
using CaptainRevolution.Player;
using UnityEngine;
using uxLib.Analytics;
using uxLib.InAppPurchases;
using Xunit;

namespace CaptainRevolution.Tests
{
    // The black market, purchases, restoring them, rewarded videos and analytics, driven through the player;
    // then the rules they rest on: the store's result codes and the offers' flags.
    [Collection("Engine")]
    public class StoreTests : PlayerTests
    {
        /// <summary>
        /// The alert text for an unpaid answer; it is matched in quotes because the screen dump
        /// quotes every text.
        /// </summary>
        private const string Canceled = "The purchase was canceled.";

        /// <summary>
        /// Reset runs after the base constructor, so store settings left by an earlier test in the
        /// collection cannot leak into this one.
        /// </summary>
        public StoreTests() : base("store")
        {
            IapHelper.Reset();
        }

        /// <summary>
        /// Resets again after the base teardown, so the static store settings do not outlast the
        /// test.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            IapHelper.Reset();
        }

        #region Helpers

        /// <summary>
        /// Bundle 3 gives "&lt;BundleId&gt;.iap.starcoins3"; the same ids key IapHelper.Prices, so
        /// a price set for an id appears on the offer that uses it.
        /// </summary>
        private static string Product(int bundle)
        {
            return uxAssembly.Instance.BundleId + ".iap.starcoins" + bundle;
        }

        // A returning player (tutorials done) at the main menu.
        protected override void Run()
        {
            base.Run();
            Alpha.Player.RealPlayer.SkipTutorial();
            Do("wait 0.1");
        }

        // A returning player in a new game, on the world map.
        private void RunGame()
        {
            Run();
            // The assertion stops the test early if no session started, because later steps read
            // GameSession.Current.
            Do("tap Campaign", "wait 3");
            Assert.NotNull(GameSession.Current);
        }

        // Taps the buy button of the black market's Nth coins offer (from 1), as the player picks one of same-named siblings.
        private void BuyOffer(int number)
        {
            // Do's report starts with "tapped" only when the tap hit something, so a wrong index
            // fails here rather than in a later assertion; the wait lets the store answer arrive.
            Assert.StartsWith("tapped", Do("tap TokensOffer[" + number + "]/Buy"));
            Do("wait 2");
        }

        // Steps the engine until the condition holds (at most the seconds given).
        private static void WaitFor(Func<bool> condition, float seconds = 2f)
        {
            // Time advances by Time.deltaTime per step, so the limit is engine time; the condition
            // is checked before each step, and if it never holds the loop just ends and the
            // caller's assertion fails.
            for (float t = 0; t < seconds && !condition(); t += Time.deltaTime)
                Engine.Step();
        }

        #endregion

        #region Jobs from the player

        [Fact]
        public void CoinsCounterOpensTheBlackMarketWithTheStorePrices()
        {
            // Prices are set before the game starts so the offers find them when they load their
            // product info.
            IapHelper.Prices[Product(1)] = "$1.99";
            IapHelper.Prices[Product(2)] = "$4.99";
            IapHelper.Prices[Product(3)] = "$9.99";
            IapHelper.Prices[Product(4)] = "$39.99";
            RunGame();

            Do("tap TopPanel/Coins", "wait 2");

            string market = GamePlayer.Screen("BlackMarketDialog");
            Assert.StartsWith("BlackMarketDialog (640, 360, 0) [BlackMarketDialog]", market);
            // Keeps lines indented exactly two spaces, one level under Goods: four coin offers,
            // then the no-ads offer last.
            string[] offers = GamePlayer.Screen("BlackMarketDialog/Goods").Split('\n')
                .Where(l => l.StartsWith("  ") && !l.StartsWith("   ")).ToArray();
            Assert.Equal(5, offers.Length);
            Assert.Contains("[NoAdsOffer]", offers[4]);
            foreach (var text in new[] { "\"100\"", "\"250\"", "\"700\"", "\"3500\"", "\"$1.99\"", "\"$4.99\"", "\"$9.99\"", "\"$39.99\"",
                "\"+50 free\"", "\"Popular\"", "\"REMOVE ADS\"", "\"+500,000\"" })
                Assert.Contains(text, market);
            // No video is loaded, so no video offer shows, and nothing was bought, so no alert
            // page is open.
            Assert.DoesNotContain("Rewarded Video", market);
            Assert.DoesNotContain("BlackMarketAlertPage", market);

            Do("tap BlackMarketDialog/CloseButton", "wait 2");
            // Screen answers with this sentence when no object has the name.
            Assert.Equal("nothing on screen is called BlackMarketDialog", GamePlayer.Screen("BlackMarketDialog"));
            Assert.Equal("", Errors());
        }

        [Fact]
        public void BuyingCoinsUnpaidSaysSoAndPaidAddsThemOnce()
        {
            RunGame();
            Do("tap TopPanel/Coins", "wait 2");
            // A new game starts with 100 coins.
            Assert.Equal(100, Alpha.Player.RealPlayer.StarCoins);

            // No paid answer is queued, so the store answers unpaid, the coins stay at 100, and
            // the alert shows the canceled text.
            BuyOffer(2);
            Assert.Equal(100, Alpha.Player.RealPlayer.StarCoins);
            Assert.Contains("\"" + Canceled + "\"", GamePlayer.Screen("BlackMarketAlertPage"));
            Assert.Contains("\"100\"", GamePlayer.Screen("TopPanel/Coins"));

            Do("tap BlackMarketAlertPage/BackButton", "wait 2");
            Assert.Equal("nothing on screen is called BlackMarketAlertPage", GamePlayer.Screen("BlackMarketAlertPage"));

            IapHelper.PaidPurchasesToAnswer = 1;
            BuyOffer(2);
            Do("wait 2");
            Assert.Equal(0, IapHelper.PaidPurchasesToAnswer);
            Assert.Equal(350, Alpha.Player.RealPlayer.StarCoins);
            Assert.Contains("\"350\"", GamePlayer.Screen("TopPanel/Coins"));
            Assert.Equal("nothing on screen is called BlackMarketAlertPage", GamePlayer.Screen("BlackMarketAlertPage"));
            Assert.Equal("", Errors());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RestorePurchasesFromTheOptionsPageReportsTheStoreAnswer(bool noAdsOwned)
        {
            Run();
            if (noAdsOwned)
            {
                // The player bought "no ads" on another install: the store owns it for them
                IapHelper.PaidPurchasesToAnswer = 1;
                IapResultCodes? paid = null;
                // The paid answer makes the store own no-ads, yet the player's flag stays false
                // until a restore reads it back.
                uxIapManager.Instance.PurchaseNotConsumable(uxAssembly.Instance.IAP_NoAds, (s, a) => paid = a.ResultCode);
                WaitFor(() => paid != null);
                Assert.Equal(IapResultCodes.Ok, paid);
            }
            Assert.False(Alpha.Player.RealPlayer.IsNoAdsPurchased);

            // Opens the options page and taps restore; the store's answer fills the WaitingDialog.
            Do("tap OptionsButton", "wait 1", "tap RestoreButton", "wait 1");

            string dialog = GamePlayer.Screen("WaitingDialog");
            Assert.Contains("\"Purchases restored.\"", dialog);
            Assert.Contains("\"Ok\"", dialog);
            // After the restore, the player owns no-ads exactly when the store does.
            Assert.Equal(noAdsOwned, Alpha.Player.RealPlayer.IsNoAdsPurchased);

            // The dialog's confirming button goes by the name ResetHintsButton.
            Do("tap WaitingDialog/ResetHintsButton", "wait 1");
            Assert.Equal("nothing on screen is called WaitingDialog", GamePlayer.Screen("WaitingDialog"));
            Assert.Equal("", Errors());
        }

        [Fact]
        public void WithoutAnAdTheVideoOffersHideAndGiveNothing()
        {
            RunGame();
            int money = GameSession.Current.Money;
            Assert.False(AdHelper.HasVideoAds);

            // No video button by the money counter, no video offer in the black market
            Assert.DoesNotContain("Vungle", GamePlayer.Screen("TopPanel"));
            Do("tap TopPanel/Coins", "wait 2");
            Assert.DoesNotContain("Rewarded Video", GamePlayer.Screen("BlackMarketDialog"));
            Do("tap BlackMarketDialog/CloseButton", "wait 2");

            // The army's rest offers only the coins, no video
            GameSession.Current.ArmyRest = 3;
            Do("tap CentralButton", "wait 2");
            string rest = GamePlayer.Screen("Army/Rest");
            Assert.Contains("StarsRestore", rest);
            Assert.DoesNotContain("AdsRestore", rest);

            // Asked anyway, the video refuses
            bool? watched = null;
            // The callback runs before ShowVideoAds returns: watched is already false without any
            // engine step.
            AdHelper.ShowVideoAds(result => watched = result);
            Assert.False(watched);
            Assert.Equal(money, GameSession.Current.Money);
            Assert.Equal(3, GameSession.Current.ArmyRest);
            Assert.Equal("", Errors());
        }

        // Records the events that reach uxGameAnalytics (its no-platform part sends them nowhere).
        private class RecordingAnalytics : uxGameAnalytics_NA
        {
            /// <summary>
            /// Events in order of arrival, each an event id with its value.
            /// </summary>
            public readonly List<(string Id, float Value)> Events = new List<(string, float)>();

            /// <summary>
            /// Records each design event in place of sending it.
            /// </summary>
            protected override void LogDesignEventImpl(string eventId, float value)
            {
                Events.Add((eventId, value));
            }
        }

        [Fact]
        public void StoreEventsReachGameAnalyticsThroughTheHelper()
        {
            RunGame();
            // The wait lets the engine finish the destroy; the new component then becomes
            // uxGameAnalytics.Instance, as Assert.Same checks.
            UnityEngine.Object.Destroy(uxGameAnalytics.Instance.gameObject);
            Do("wait 0.1");
            var analytics = new GameObject("uxGameAnalytics").AddComponent<RecordingAnalytics>();
            Assert.Same(analytics, uxGameAnalytics.Instance);

            // The first visit only closes the market and the second buys bundle 1, giving exactly
            // two events.
            Do("tap TopPanel/Coins", "wait 2", "tap BlackMarketDialog/CloseButton", "wait 2");
            IapHelper.PaidPurchasesToAnswer = 1;
            Do("tap TopPanel/Coins", "wait 2");
            BuyOffer(1);

            // Each event carries the count of store visits in this game
            Assert.True(analytics.IsStarted);
            Assert.Equal(new[] { "Store:Closed", "Store:Accepted:Coins Bundle 1" }, analytics.Events.Select(e => e.Id));
            // The purchase event comes one store visit after the close event, so its value is one
            // higher.
            Assert.Equal(analytics.Events[0].Value + 1, analytics.Events[1].Value);
            Assert.Equal("", Errors());
        }

        #endregion

        #region Rules: the store's result codes

        /// <summary>
        /// Codes 0 and 7 (already owned) count as succeeded; every other code listed fails, and 6
        /// is reported as an unknown exception.
        /// </summary>
        [Theory]
        [InlineData(0, IapResultCodes.Ok, true)]
        [InlineData(1, IapResultCodes.Cancelled, false)]
        [InlineData(3, IapResultCodes.ServiceUnavailabe, false)]
        [InlineData(4, IapResultCodes.ItemUnavailable, false)]
        [InlineData(7, IapResultCodes.ItemAlreadyOwned, true)]
        [InlineData(-1100, IapResultCodes.Failed, false)]
        [InlineData(-1101, IapResultCodes.VerificationFailed, false)]
        [InlineData(6, IapResultCodes.UnknownException, false)]
        public void StoreAnswerBecomesTheResultCode(int nativeCode, IapResultCodes expected, bool succeeded)
        {
            Run();
            // Code 0 is produced by queuing a paid answer; every other code goes through
            // UnpaidResultCode.
            if (nativeCode == 0)
                IapHelper.PaidPurchasesToAnswer = 1;
            else
                IapHelper.UnpaidResultCode = nativeCode;

            IapEventArgs answer = null;
            uxIapManager.Instance.PurchaseConsumable(Product(1), (s, a) => answer = a);
            WaitFor(() => answer != null);

            Assert.Equal(expected, answer.ResultCode);
            Assert.Equal(succeeded, answer.IsSucceeded);
        }

        /// <summary>
        /// Although code 7 counts as a success in the test above, the offer still rejects it and
        /// adds nothing; only 0 adds the 700 coins.
        /// </summary>
        [Theory]
        [InlineData(0, GameOfferResultCode.Accepted, 700)]
        [InlineData(1, GameOfferResultCode.Rejected, 0)]
        [InlineData(7, GameOfferResultCode.Rejected, 0)]
        public void OnlyAPaidPurchaseAddsTheOffersCoinsOnce(int nativeCode, GameOfferResultCode expected, int added)
        {
            RunGame();
            if (nativeCode == 0)
                IapHelper.PaidPurchasesToAnswer = 1;
            else
                IapHelper.UnpaidResultCode = nativeCode;
            var offer = InAppTokensOffer.Create("Coins Bundle 3", Product(3), uxIapProductType.Consumable, null,
                new Vector2(600, 150), "tokensBundle3", 700, 200, new Color(1f, 0f, 0f));
            // Waits for the price to load before buying; the handler is attached afterwards, so
            // only the purchase's result is recorded.
            WaitFor(() => offer.HasProductInfo);
            int coins = Alpha.Player.RealPlayer.StarCoins;
            var results = new List<GameOfferResultCode>();
            offer.OfferResult += (sender, result) => results.Add(result);

            offer.Purchase();
            // Purchase sets the in-progress flag at once; the wait that follows lets the answer
            // arrive and clear it.
            Assert.True(offer.PurchasingInProgress);
            Do("wait 2");

            // Exactly one result is raised per purchase.
            Assert.Equal(new[] { expected }, results);
            Assert.False(offer.PurchasingInProgress);
            Assert.Equal(coins + added, Alpha.Player.RealPlayer.StarCoins);
            // No price was set for this product, so the button shows IapHelper.DefaultPrice.
            Assert.Contains("\"" + IapHelper.DefaultPrice + "\"", GamePlayer.Screen("TokensOffer/Buy"));
        }

        #endregion

        #region Rules: the offers' flags

        /// <summary>
        /// Only Autoload loads the price; Popular adds the right mark, and Save50 adds the left
        /// mark and the crossed-out regular price.
        /// </summary>
        [Theory]
        [InlineData(InAppOfferFlags.None, false, false, false)]
        [InlineData(InAppOfferFlags.Autoload, true, false, false)]
        [InlineData(InAppOfferFlags.Autoload | InAppOfferFlags.Popular, true, true, false)]
        [InlineData(InAppOfferFlags.Autoload | InAppOfferFlags.Save50, true, false, true)]
        public void FlagsLoadThePriceAndMarkTheOffer(InAppOfferFlags flags, bool priced, bool popular, bool sale)
        {
            IapHelper.Prices[Product(3) + ".sale"] = "$4.99";
            IapHelper.Prices[Product(3)] = "$9.99";
            Run();
            // A sale offer buys the ".sale" product and names the regular product, which supplies
            // the old price of $9.99 next to the sale's $4.99.
            string regular = sale ? Product(3) : null;
            string productId = sale ? Product(3) + ".sale" : Product(3);

            var offer = InAppTokensOffer.Create("Coins Bundle 3", productId, uxIapProductType.Consumable, regular,
                new Vector2(600, 150), "tokensBundle3", 700, 200, new Color(1f, 0f, 0f), flags);
            Do("wait 0.5");

            string shown = GamePlayer.Screen("TokensOffer");
            Assert.Equal(priced, offer.HasProductInfo);
            Assert.Equal(priced, shown.Contains(sale ? "\"$4.99\"" : "\"$9.99\""));
            Assert.Equal(popular, shown.Contains("rightMark") && shown.Contains("\"Popular\""));
            Assert.Equal(sale, shown.Contains("leftMark") && shown.Contains("\"Save 50%\""));
            Assert.Equal(sale, shown.Contains("OldPrice") && shown.Contains("\"$9.99\""));
        }

        /// <summary>
        /// With 3 or more regions invaded, the third bundle's sale runs: the mark moves from right
        /// to left and the timer text starts with "Time left: 0:5".
        /// </summary>
        [Theory]
        [InlineData(0, "rightMark", "leftMark")]
        [InlineData(3, "leftMark", "rightMark")]
        public void ThirdBundleIsPopularUnlessItsSaleRuns(int invadedRegions, string mark, string noMark)
        {
            RunGame();
            GameSession.Current.RegionInvadingCount = invadedRegions;
            var market = BlackMarketDialog.Create();
            Do("wait 1");

            // GetChild counts from 0, so index 2 is the third offer, the 700-coin bundle.
            var third = market.transform.Find("Goods").GetChild(2);
            Assert.Equal("700", third.Find("Quantity").GetComponent<KText>().Text);
            Assert.NotNull(third.Find(mark));
            Assert.Null(third.Find(noMark));
            Assert.Equal(invadedRegions >= 3, third.Find("Timer").GetComponent<KText>().Text.StartsWith("Time left: 0:5"));
        }

        #endregion
    }
}
