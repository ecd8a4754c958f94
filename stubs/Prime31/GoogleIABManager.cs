// Stand-in for Prime31's GoogleIABManager (the billing events that GoogleIAB raises) with the data it hands on,
// GooglePurchase and GoogleSkuInfo.
using System.Collections.Generic;

#pragma warning disable CS0067 // events that this billing service never has cause to raise
public static class GoogleIABManager
{
    /// <summary> Billing is always supported here: a handler is told so as it is attached. </summary>
    public static event System.Action billingSupportedEvent
    {
        // The handler is not stored, so removing it does nothing and attaching it twice calls it
        // twice; Prime31 raises this as an ordinary event once billing is set up after init.
        add { value?.Invoke(); }
        remove { }
    }
    public static event System.Action<string> billingNotSupportedEvent;
    public static event System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event System.Action<string> queryInventoryFailedEvent;
    public static event System.Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event System.Action<GooglePurchase> purchaseSucceededEvent;
    public static event System.Action<string> purchaseFailedEvent;
    public static event System.Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event System.Action<string> consumePurchaseFailedEvent;

    internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
    internal static void OnPurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
    internal static void OnPurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
    internal static void OnConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
    internal static void OnConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}
#pragma warning restore CS0067

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}
