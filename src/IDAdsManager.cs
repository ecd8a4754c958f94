using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Chooses and drives the ad adapters for the game's ad locations ("StageSelector", "UpgradeShop",
/// "AdsForShip"...). Each entry of _Locations ties a location to an adapter, the ID that adapter is
/// initialised and asked with, and the kind of ad; several entries of one location are tried in
/// their order. Interstitials and banners show only while AdsEnabled and not skipped; a rewarded
/// location (a video watched for a plane) is VungleCombo's video: initialising the location
/// initialises VungleCombo, and it is available while VungleCombo has an ad under its limit. Once
/// ads are removed by purchase no ad is initialised, requested or shown, and a rewarded location
/// counts as available, its reward being given without the ad.
/// </summary>
public class IDAdsManager : TSingleton<IDAdsManager>
{
    [Serializable]
    public class AdLocation
    {
        public string _Name;
        public IDAdsAdapter _Adapter;
        /// <summary>
        /// Handed to the adapter's Init and requests (app ID, key or ad unit, by adapter).
        /// </summary>
        public string _AdID;
        public bool _Banner;
        /// <summary>
        /// Initialised only on demand (InitializeLocation), shown whenever asked.
        /// </summary>
        public bool _Rewarded;
    }

    /// <summary>
    /// Whether the screen's shorter side is at least 600 density-independent pixels.
    /// </summary>
    public static bool _IsTablet;

    public AdLocation[] _Locations = new AdLocation[0];

    /// <summary>
    /// The banner's slide in and out: the curve goes from 0 (one banner height below the screen) to
    /// 1 (in place) over _BannerAnimTime seconds.
    /// </summary>
    public float _BannerAnimTime = 0.5f;
    public AnimationCurve _BannerSlideAnimIn = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve _BannerSlideAnimOut = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

    private static bool m_bAdsEnabled = true;

    private HashSet<string> m_vInitializedLocations = new HashSet<string>();
    private Dictionary<string, int> m_vSkips = new Dictionary<string, int>();

    /// <summary>
    /// Interstitials and banners are shown only while this is on.
    /// </summary>
    public static bool AdsEnabled
    {
        get { return m_bAdsEnabled; }
        set { m_bAdsEnabled = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        if (singleton == this)
        {
            _IsTablet = Mathf.Min(Screen.width, Screen.height) * 160f / GameSettings.ScreenDPI >= 600f;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Initialises every location but the rewarded ones; returns whether ads are shown at all.
    /// </summary>
    public bool InitAds()
    {
        if (BillingManager.IAPRemoveAds)
        {
            return false;
        }
        foreach (AdLocation location in _Locations)
        {
            if (!location._Rewarded)
            {
                InitializeLocation(location._Name);
            }
        }
        return true;
    }

    /// <summary>
    /// Initialises the adapters of a location, once.
    /// </summary>
    public static void InitializeLocation(string strLocation)
    {
        if (singleton == null || BillingManager.IAPRemoveAds || !singleton.m_vInitializedLocations.Add(strLocation))
        {
            return;
        }
        foreach (AdLocation location in singleton.Entries(strLocation))
        {
            location._Adapter.Init(location._AdID, location._Banner);
            if (location._Rewarded && VungleCombo.singleton != null)
            {
                VungleCombo.singleton.Init();
            }
        }
    }

    public static bool IsAdvertAvailable(string strLocation)
    {
        if (singleton == null)
        {
            return false;
        }
        foreach (AdLocation location in singleton.Entries(strLocation))
        {
            if (BillingManager.IAPRemoveAds ? location._Rewarded
                : location._Rewarded ? VungleCombo.IsAdvertAvailable() : location._Adapter.IsInterstitialReady(location._AdID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Asks the location's adapters for a fresh ad after fDelay seconds.
    /// </summary>
    public static void RequestAd(string strLocation, float fDelay)
    {
        if (singleton != null && !BillingManager.IAPRemoveAds)
        {
            singleton.StartCoroutine(singleton.DelayedRequest(strLocation, fDelay));
        }
    }

    IEnumerator DelayedRequest(string strLocation, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        InitializeLocation(strLocation);
        foreach (AdLocation location in Entries(strLocation))
        {
            if (location._Banner)
            {
                location._Adapter.RequestBanner(location._AdID);
            }
            else
            {
                location._Adapter.RequestInterstitial(location._AdID);
            }
        }
    }

    /// <summary>
    /// Shows the location's banner, or the first of its interstitials that is ready (an adapter
    /// that is not ready requests one).
    /// </summary>
    public static void ShowAd(string strLocation)
    {
        if (singleton == null || BillingManager.IAPRemoveAds)
        {
            return;
        }
        List<AdLocation> vEntries = singleton.Entries(strLocation);
        if (vEntries.Count == 0)
        {
            return;
        }
        if (!vEntries[0]._Rewarded)
        {
            int nSkips;
            if (!m_bAdsEnabled)
            {
                return;
            }
            if (singleton.m_vSkips.TryGetValue(strLocation, out nSkips) && nSkips > 0)
            {
                singleton.m_vSkips[strLocation] = nSkips - 1;
                return;
            }
        }
        InitializeLocation(strLocation);
        if (vEntries[0]._Banner)
        {
            vEntries[0]._Adapter.ShowBanner(vEntries[0]._AdID);
            return;
        }
        foreach (AdLocation location in vEntries)
        {
            if (location._Adapter.ShowInterstitial(location._AdID))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Hides the location's banner; an interstitial closes by itself.
    /// </summary>
    public static void HideAd(string strLocation)
    {
        if (singleton == null)
        {
            return;
        }
        foreach (AdLocation location in singleton.Entries(strLocation))
        {
            if (location._Banner)
            {
                location._Adapter.HideBanner(location._AdID);
            }
        }
    }

    /// <summary>
    /// The next nCount showings of the location are skipped.
    /// </summary>
    public static void SkipAds(string strLocation, int nCount)
    {
        if (singleton == null)
        {
            return;
        }
        int nSkips;
        singleton.m_vSkips.TryGetValue(strLocation, out nSkips);
        singleton.m_vSkips[strLocation] = nSkips + nCount;
    }

    List<AdLocation> Entries(string strLocation)
    {
        List<AdLocation> vEntries = new List<AdLocation>();
        foreach (AdLocation location in _Locations)
        {
            if (location._Name == strLocation)
            {
                vEntries.Add(location);
            }
        }
        return vEntries;
    }
}
