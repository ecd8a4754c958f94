// Stand-in for Chartboost's CBBinding: a local ad service, no network. An interstitial cached for a location is
// ready on the next frame (CBManager's events); showing a cached one plays it at once (reported on Engine.Out, the
// app paused while it shows, see PluginCallbacks); showing one not cached fails with NoAdFound.
using System.Collections.Generic;

namespace Chartboost
{
    public static class CBBinding
    {
        static bool s_bInitialized;
        static HashSet<string> s_Cached = new HashSet<string>();

        public static void init(string appId, string appSignature) { s_bInitialized = true; }

        public static void cacheInterstitial(string location)
        {
            if (!s_bInitialized)
            {
                PluginCallbacks.NextFrame(() => CBManager.OnDidFailToLoadInterstitial(location, CBManager.CBImpressionError.NotInitialized));
                return;
            }
            PluginCallbacks.NextFrame(() => { s_Cached.Add(location ?? string.Empty); CBManager.OnDidCacheInterstitial(location); });
        }

        public static bool hasCachedInterstitial(string location) { return s_Cached.Contains(location ?? string.Empty); }

        public static void showInterstitial(string location)
        {
            if (!s_Cached.Remove(location ?? string.Empty))
            {
                PluginCallbacks.NextFrame(() => CBManager.OnDidFailToLoadInterstitial(location, CBManager.CBImpressionError.NoAdFound));
                return;
            }
            PluginCallbacks.PlayFullScreenAd("[ad] Chartboost interstitial plays" + (string.IsNullOrEmpty(location) ? string.Empty : " at " + location),
                () => CBManager.OnDidShowInterstitial(location), () => CBManager.OnDidDismissInterstitial(location));
        }
    }
}
