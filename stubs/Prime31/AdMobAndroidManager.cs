// Stand-in for Prime31's AdMobAndroidManager: the ad events that AdMobAndroid raises.
#pragma warning disable CS0067 // no one here clicks an ad, so the app is never left for it
public static class AdMobAndroidManager
{
    public static event System.Action receivedAdEvent;
    public static event System.Action<string> failedToReceiveAdEvent;
    public static event System.Action interstitialReceivedAdEvent;
    public static event System.Action<string> interstitialFailedToReceiveAdEvent;
    public static event System.Action interstitialPresentingScreenEvent;
    public static event System.Action interstitialLeavingApplicationEvent;
    public static event System.Action interstitialDismissingScreenEvent;

    internal static void OnReceivedAd() { receivedAdEvent?.Invoke(); }
    internal static void OnFailedToReceiveAd(string error) { failedToReceiveAdEvent?.Invoke(error); }
    internal static void OnInterstitialReceivedAd() { interstitialReceivedAdEvent?.Invoke(); }
    internal static void OnInterstitialFailedToReceiveAd(string error) { interstitialFailedToReceiveAdEvent?.Invoke(error); }
    internal static void OnInterstitialPresentingScreen() { interstitialPresentingScreenEvent?.Invoke(); }
    internal static void OnInterstitialDismissingScreen() { interstitialDismissingScreenEvent?.Invoke(); }
}
#pragma warning restore CS0067
