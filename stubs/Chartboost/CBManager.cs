// Stand-in for Chartboost's CBManager: the interstitial events that CBBinding raises, and CBImpressionError.
namespace Chartboost
{
    public static class CBManager
    {
        /// <summary> Why an interstitial could not be had. </summary>
        public enum CBImpressionError { NotInitialized, NoAdFound }

        public static event System.Action<string> didCacheInterstitialEvent;
        public static event System.Action<string, CBImpressionError> didFailToLoadInterstitialEvent;
        public static event System.Action<string> didShowInterstitialEvent;
        public static event System.Action<string> didDismissInterstitialEvent;

        internal static void OnDidCacheInterstitial(string location) { didCacheInterstitialEvent?.Invoke(location); }
        internal static void OnDidFailToLoadInterstitial(string location, CBImpressionError error) { didFailToLoadInterstitialEvent?.Invoke(location, error); }
        internal static void OnDidShowInterstitial(string location) { didShowInterstitialEvent?.Invoke(location); }
        internal static void OnDidDismissInterstitial(string location) { didDismissInterstitialEvent?.Invoke(location); }
    }
}
