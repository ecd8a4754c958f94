// Stand-in for Prime31's AdMobAndroid: a local ad service, no network. Banners and interstitials asked for load on
// the next frame (AdMobAndroidManager's events); a banner coming into view is reported on Engine.Out; a displayed
// interstitial plays at once (reported on Engine.Out, the app paused while it shows, see PluginCallbacks).
using UnityEngine;

public static class AdMobAndroid
{
    static bool s_bInitialized, s_bInterstitialReady;
    static bool s_bBannerCreated, s_bBannerLoaded, s_bBannerHidden, s_bBannerShown;
    static int s_nBanner;
    static AdMobAdPlacement s_ePlacement;

    /// <summary> Every ad here is a test ad; nothing to mark. </summary>
    public static void setTestDevices(string[] testDevices) { }

    public static void init(string publisherId) { s_bInitialized = true; }

    public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
    {
        int banner = ++s_nBanner;
        if (!s_bInitialized) { PluginCallbacks.NextFrame(() => AdMobAndroidManager.OnFailedToReceiveAd("AdMob is not initialised")); return; }
        s_bBannerCreated = true; s_bBannerLoaded = false; s_bBannerHidden = false; s_ePlacement = placement;
        PluginCallbacks.NextFrame(() =>
        {
            if (banner != s_nBanner) return;
            s_bBannerLoaded = true;
            UpdateBanner();
            AdMobAndroidManager.OnReceivedAd();
        });
    }

    public static void hideBanner(bool shouldHide) { s_bBannerHidden = shouldHide; UpdateBanner(); }

    public static void destroyBanner()
    {
        s_nBanner++;
        s_bBannerCreated = s_bBannerLoaded = false;
        UpdateBanner();
    }

    public static void requestInterstital(string adUnitId)
    {
        if (!s_bInitialized) { PluginCallbacks.NextFrame(() => AdMobAndroidManager.OnInterstitialFailedToReceiveAd("AdMob is not initialised")); return; }
        PluginCallbacks.NextFrame(() => { s_bInterstitialReady = true; AdMobAndroidManager.OnInterstitialReceivedAd(); });
    }

    public static bool isInterstitalReady() { return s_bInterstitialReady; }

    public static void displayInterstital()
    {
        if (!s_bInterstitialReady) return;
        s_bInterstitialReady = false;
        PluginCallbacks.PlayFullScreenAd("[ad] AdMob interstitial plays", AdMobAndroidManager.OnInterstitialPresentingScreen, AdMobAndroidManager.OnInterstitialDismissingScreen);
    }

    static void UpdateBanner()
    {
        bool shown = s_bBannerCreated && s_bBannerLoaded && !s_bBannerHidden;
        if (shown && !s_bBannerShown) Engine.Out.WriteLine("[ad] AdMob banner shows at " + s_ePlacement);
        s_bBannerShown = shown;
    }
}
