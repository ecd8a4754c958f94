/*
 * Remembers which in-app purchases were bought, as flags in secure player prefs. Init subscribes
 * to IDInAppManager's success event, and each reported product id is matched against the three
 * configured ids to set its flag to 1, which the static properties then read. The hangar upgrade
 * also raises EventHangarUpgradePurchased. Only the instance that became the singleton survives
 * scene loads, and it unsubscribes on destroy only if Init subscribed it.
 */
using UnityEngine;
using System;

/// <summary>
/// The game's in-app purchases: remove ads, the star multiplier and the hangar upgrade. A purchase
/// reported by IDInAppManager unlocks its item for good.
/// </summary>
public class BillingManager : TSingleton<BillingManager>
{
    public string _RemoveAdsID = "remove_ads";
    public string _StarsMultiplierID = "stars_multiplier";
    public string _HangarUpgradeID = "hangar_upgrade";

    public static event Action<bool> EventHangarUpgradePurchased;

    private bool m_bInitialized = false;

    public static bool IAPRemoveAds
    {
        // A missing key reads as the default 0, so an item counts as bought only once its flag has
        // been written.
        get { return PlayerPrefsWrapper.GetIntSecure("IAPRemoveAds", 0) == 1; }
    }

    public static bool IAPStarsMultiplier
    {
        get { return PlayerPrefsWrapper.GetIntSecure("IAPStarsMultiplier", 0) == 1; }
    }

    public static bool IAPHangarUpgrade
    {
        get { return PlayerPrefsWrapper.GetIntSecure("IAPHangarUpgrade", 0) == 1; }
    }

    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    protected override void OnDestroy()
    {
        // Unsubscribing only after Init keeps this paired with the single subscription made there.
        if (singleton == this && m_bInitialized)
        {
            IDInAppManager.EventPurchaseSuccesfull -= EvPurchaseSuccesfull;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Starts listening for purchases; later calls do nothing.
    /// </summary>
    public void Init()
    {
        // Without this guard a second call would add the handler again, and each purchase would be
        // handled twice.
        if (m_bInitialized)
        {
            return;
        }
        m_bInitialized = true;
        IDInAppManager.EventPurchaseSuccesfull += EvPurchaseSuccesfull;
    }

    void EvPurchaseSuccesfull(string strProductID)
    {
        // An id matching none of the three fields is ignored. A repeated purchase writes 1 again,
        // which leaves the flag unchanged.
        if (strProductID == _RemoveAdsID)
        {
            PlayerPrefsWrapper.SetIntSecure("IAPRemoveAds", 1);
        }
        else if (strProductID == _StarsMultiplierID)
        {
            PlayerPrefsWrapper.SetIntSecure("IAPStarsMultiplier", 1);
        }
        else if (strProductID == _HangarUpgradeID)
        {
            PlayerPrefsWrapper.SetIntSecure("IAPHangarUpgrade", 1);
            // The hangar event fires on every report of that product, including repeats.
            if (EventHangarUpgradePurchased != null)
            {
                EventHangarUpgradePurchased(true);
            }
        }
    }
}
