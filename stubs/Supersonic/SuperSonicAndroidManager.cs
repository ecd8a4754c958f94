// Stand-in for Supersonic's SuperSonicAndroidManager: the offer events that SuperSonicAndroid raises.
using System.Collections.Generic;

public static class SuperSonicAndroidManager
{
    public static event System.Action noMoreOffersEvent;
    public static event System.Action<Dictionary<string, object>> onAdFinishedEvent;
    public static event System.Action<Dictionary<string, object>> onInitSuccessEvent;
    public static event System.Action<Dictionary<string, object>> onInitFailEvent;

    internal static void OnNoMoreOffers() { noMoreOffersEvent?.Invoke(); }
    internal static void OnAdFinished(Dictionary<string, object> credits) { onAdFinishedEvent?.Invoke(credits); }
    internal static void OnInitSuccess(Dictionary<string, object> campaignInfo) { onInitSuccessEvent?.Invoke(campaignInfo); }
    internal static void OnInitFail(Dictionary<string, object> error) { onInitFailEvent?.Invoke(error); }
}
