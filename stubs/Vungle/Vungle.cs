// Stand-in for Vungle's Vungle: a local video ad service, no network. Once initialised an ad is always available;
// a displayed ad plays at once (reported on Engine.Out, onAdStartedEvent, the app paused while it shows, see
// PluginCallbacks) and is watched to its end: onAdViewedEvent(15, 15) then onAdEndedEvent when it closes.
public static class Vungle
{
    const double AdSeconds = 15;
    static bool s_bInitialized;

    public static event System.Action onAdStartedEvent;
    public static event System.Action onAdEndedEvent;
    public static event System.Action<double, double> onAdViewedEvent;

    public static void init(string androidAppId, string iosAppId) { s_bInitialized = true; }

    public static bool isAdvertAvailable() { return s_bInitialized; }

    public static void displayAdvert(bool showCloseButton) { Play("video ad"); }

    public static void displayIncentivizedAdvert(bool showCloseButton, string user) { Play("rewarded video ad"); }

    static void Play(string what)
    {
        if (!isAdvertAvailable()) return;
        PluginCallbacks.PlayFullScreenAd("[ad] Vungle " + what + " plays", () => onAdStartedEvent?.Invoke(), () =>
        {
            onAdViewedEvent?.Invoke(AdSeconds, AdSeconds);
            onAdEndedEvent?.Invoke();
        });
    }
}
