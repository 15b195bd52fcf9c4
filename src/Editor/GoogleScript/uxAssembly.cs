/*
 * Holds per-app settings for ad networks, Facebook, analytics and in-app purchases. It builds
 * achievement, leaderboard and purchase identifiers by adding fixed suffixes to BundleId, and it
 * formats store and web links. DeviceFamily puts the current screen into a family by its pixel
 * size. The static accessors all cast the one shared uxAssemblyBase.Instance to a requested type,
 * so an accessor whose type does not match the running instance throws InvalidCastException.
 */
using UnityEngine;

using uxLib.Assemblies;
using uxLib.Ads;
using uxLib.Analytics;
using uxLib.Facebook;
using uxLib.InAppPurchases;

public class uxAssembly : uxAssemblyBase
{
    public bool IsFree;
    public string PaidAppID;

    public uxAdColonySettings AdColony = new uxAdColonySettings();
    public uxAppLovinSettings AppLovin = new uxAppLovinSettings();
    public uxChartboostSettings Chartboost = new uxChartboostSettings();
    public uxUnityAdsSettings UnityAds = new uxUnityAdsSettings();
    public uxVungleSettings Vungle = new uxVungleSettings();

    public uxFacebookSettings Facebook = new uxFacebookSettings();
    public uxGameAnalyticsSettings GameAnalytics = new uxGameAnalyticsSettings();
    public uxInAppPurchasesSettings InAppPurchases = new uxInAppPurchasesSettings();

    public string GetAchievementId(string achievementName)
    {
        // For example, a BundleId of a.b and the name win give a.b.gc.achv.win.
        return BundleId + ".gc.achv." + achievementName;
    }

    public string LeaderboardID_Turns { get { return BundleId + ".gc.lb.turns"; } }

    public string IAP_StarCoins1 { get { return BundleId + ".iap.starcoins1"; } }
    public string IAP_StarCoins2 { get { return BundleId + ".iap.starcoins2"; } }
    public string IAP_StarCoins3 { get { return BundleId + ".iap.starcoins3"; } }
    public string IAP_StarCoins3_Sale { get { return BundleId + ".iap.starcoins3.sale"; } }
    public string IAP_StarCoins4 { get { return BundleId + ".iap.starcoins4"; } }
    public string IAP_StarCoins5 { get { return BundleId + ".iap.starcoins6"; } }
    public string IAP_NoAds { get { return BundleId + ".iap.noads"; } }
    public string IAP_UnlockMoreCards { get { return BundleId + ".iap.unlockcards"; } }
    public string IAP_UnlockMoreCards_Sale { get { return BundleId + ".iap.unlockcards.sale"; } }

    public string GetApplicationGlobalHTTPUrl()
    {
        return "http://www.studio.example";
    }
    public string IxlariaFbUrl { get { return "https://www.facebook.com/examplestudio"; } }
    public string GetApplicationHttpUrl(string appId = null)
    {
        // A null or empty appId falls back to the shared instance's BundleId, not this object's,
        // so the link targets the running app.
        if (string.IsNullOrEmpty(appId))
            appId = Instance.BundleId;

        return string.Format("http://play.google.com/store/apps/details?id={0}", appId);
    }
    public string GetApplicationStoreUrl(string appId = null)
    {
        if (string.IsNullOrEmpty(appId))
            appId = Instance.BundleId;

        // The market scheme opens the Android store app directly, while the http form above opens
        // in a browser.
        return string.Format("market://details?id={0}", appId);
    }
    public string GetRateAndReviewUrl(string appId = null)
    {
        if (string.IsNullOrEmpty(appId))
            appId = Instance.BundleId;

        // This builds the same link as GetApplicationStoreUrl, with no separate review path.
        return string.Format("market://details?id={0}", appId);
    }
    public static DeviceFamily DeviceFamily
    {
        get
        {
            // The family stays Unknown when no listed resolution matches.
            var family = DeviceFamily.Unknown;
            var size = new Vector2(Screen.width, Screen.height);
            // Using the longer side makes the later checks work in both portrait and landscape.
            // Screen sizes are whole pixel counts held as floats, so the exact equality tests are
            // exact.
            var maxRes = Mathf.Max(size.x, size.y);

            // Only the exact 1280x720 pair, in either orientation, counts as HdReady. For example,
            // 1280x800 fails this test and then matches the later maxRes == 1280 branch, which
            // gives iPhone5.
            if ((size.x == 1280 && size.y == 720) || (size.y == 1280 && size.x == 720))
                family = DeviceFamily.HdReady;

            else if (maxRes == 1920)
                family = DeviceFamily.FullHd;

            else if (maxRes == 1024 || maxRes == 2048)
                family = DeviceFamily.iPhone4;

            else if (maxRes == 960 || maxRes == 480)
                family = DeviceFamily.iPhone4;

            else if (maxRes == 1136)
                family = DeviceFamily.iPhone5;

            else if (maxRes == 1334)
                family = DeviceFamily.iPhone6;

            else if (maxRes == 1280)
                family = DeviceFamily.iPhone5;

            else if (maxRes == 800)
                family = DeviceFamily.iPhone6;

            // The branches run in order and the first match wins.
            return family;
        }
    }
    /// <summary>
    /// This hides the base Instance behind a typed view and fails on the cast if the shared
    /// instance is not a uxAssembly.
    /// </summary>
    public new static uxAssembly Instance
    {
        get { return (uxAssembly)uxAssemblyBase.Instance; }
    }
    public static uxIosAssembly Ios
    {
        get { return (uxIosAssembly)uxAssemblyBase.Instance; }
    }
    public static uxAndroidAssembly Android
    {
        get { return (uxAndroidAssembly)uxAssemblyBase.Instance; }
    }
    public static uxGooglePlayAssembly GooglePlay
    {
        get { return (uxGooglePlayAssembly)uxAssemblyBase.Instance; }
    }
    public static uxAmazonAssembly Amazon
    {
        get { return (uxAmazonAssembly)uxAssemblyBase.Instance; }
    }
    public static uxUwpAssembly WindowsPhoneAssembly
    {
        get { return (uxUwpAssembly)uxAssemblyBase.Instance; }
    }
}
