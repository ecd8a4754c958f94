// Stand-in for Supersonic's SuperSonicAndroid (BrandConnect offers): a local ad service, no network. Initialising
// holds 5 offers and reports {"availableAds": 5} on the next frame; each shown offer plays at once (reported on
// Engine.Out, the app paused while it shows, see PluginCallbacks) and finishes with {"availableAds": left}; with
// none left, noMoreOffersEvent; before initialising, onInitFailEvent.
using System.Collections.Generic;

public static class SuperSonicAndroid
{
    const int Offers = 5;
    static int s_nLeft = -1;

    public static void initializeBrandConnect(string appKey, string userId, bool debugMode, Dictionary<string, object> extraParameters)
    {
        s_nLeft = Offers;
        PluginCallbacks.NextFrame(() => SuperSonicAndroidManager.OnInitSuccess(new Dictionary<string, object> { { "availableAds", s_nLeft } }));
    }

    public static void showBrandConnect()
    {
        if (s_nLeft < 0) { PluginCallbacks.NextFrame(() => SuperSonicAndroidManager.OnInitFail(new Dictionary<string, object> { { "message", "BrandConnect is not initialised" } })); return; }
        if (s_nLeft == 0) { PluginCallbacks.NextFrame(SuperSonicAndroidManager.OnNoMoreOffers); return; }
        int left = --s_nLeft;
        PluginCallbacks.PlayFullScreenAd("[ad] Supersonic offer plays", null,
            () => SuperSonicAndroidManager.OnAdFinished(new Dictionary<string, object> { { "availableAds", left } }));
    }
}
