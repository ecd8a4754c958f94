/*
 * Shows Supersonic BrandConnect offers on Android and tracks readiness as a count of available
 * campaigns. Init starts the SDK, and the init-success, no-more-offers and init-failure callbacks
 * set the count. Each finished ad decrements the count and raises this class's finish event as
 * well as the shared one.
 */
using System;
using System.Collections.Generic;


public class IDAdsAdapter_Supersonic : IDAdsAdapter
{
	#region Vars
	private String m_sAppKey;
	private int m_nAvailableCampaigns;
	string m_sExtraParamName = "demoCampaigns";
	string m_sExtraParamValue = "1";
	String m_sUserID = "111";
	#endregion Vars
	
	#region Events
	public static event Action EventSupersonicDidFinish;
	#endregion Events
	
	public IDAdsAdapter_Supersonic() : base()
	{
	}
	
	protected override void Awake () {
		base.Awake();
		
		// Supersonic only
		SuperSonicAndroidManager.noMoreOffersEvent += EvBrandConnectNoMoreOffers;
		SuperSonicAndroidManager.onAdFinishedEvent += EvBrandConnectDidFinishAd;
		SuperSonicAndroidManager.onInitSuccessEvent += EvBrandConnectDidInitWithCampaignInfo;
		SuperSonicAndroidManager.onInitFailEvent += EvBrandConnectDidFailInitWithError;
	}
	
	protected override void OnDestroy() {
		// Supersonic only
		SuperSonicAndroidManager.noMoreOffersEvent -= EvBrandConnectNoMoreOffers;
		SuperSonicAndroidManager.onAdFinishedEvent -= EvBrandConnectDidFinishAd;
		SuperSonicAndroidManager.onInitSuccessEvent -= EvBrandConnectDidInitWithCampaignInfo;
		SuperSonicAndroidManager.onInitFailEvent -= EvBrandConnectDidFailInitWithError;
		
		base.OnDestroy();
	}
	
	public override void Init(string location, bool bBanner) {
		if(!bBanner) {
			// For this adapter the location is the app key; a banner Init does nothing.
			m_sAppKey = location;
		    Dictionary<string, object> extraParameters = new Dictionary<string, object>();
		    SuperSonicAndroid.initializeBrandConnect(m_sAppKey, m_sUserID, true, extraParameters);
		}
	}
	
	#region Interstitial
	public override bool IsInterstitialReady(string location = "") {
		// There is no request step here, so readiness changes only through the callbacks below.
		return m_nAvailableCampaigns > 0;
	}
	
	public override bool ShowInterstitial(string location = "") {
		if(IsInterstitialReady(location)) {
			SuperSonicAndroid.showBrandConnect();
			return true;
		} else {
			return false;
		}
	}
	#endregion Interstitial
	
	#region EventCallbacks - Supersonic Only
    private void EvBrandConnectNoMoreOffers()
    {
		m_nAvailableCampaigns = 0;
		LaunchEventInterstitialDidInit();
    }
    
    private void EvBrandConnectDidInitWithCampaignInfo(Dictionary<string,object> dictCampaignInfo)
    {
		String param = "availableAds";
        // A missing key leaves the count unchanged, an unparsable value sets 0, and DidInit fires
        // in either case; a value of "3" stays ready for three finished ads.
        if (dictCampaignInfo.ContainsKey(param))
		{
			int result = 0;
			if(Int32.TryParse(dictCampaignInfo[param].ToString(), out result))
			{
				m_nAvailableCampaigns = result;
			}
			else
			{
				m_nAvailableCampaigns = 0;
			}
		}
		LaunchEventInterstitialDidInit();
    }
    
    private void EvBrandConnectDidFinishAd(Dictionary<string,object> dictCredits)
    {
		// The count drops once per finished ad, and then the Supersonic event fires before the
		// shared finish event.
		m_nAvailableCampaigns--;
        if (EventSupersonicDidFinish != null)
			EventSupersonicDidFinish();
		LaunchEventInterstitialDidFinish();
    }
    
    private void EvBrandConnectDidFailInitWithError(Dictionary<string,object> dictError)
    {
		// Unlike the other callbacks, a failed init fires no event.
		m_nAvailableCampaigns = 0;
    }
    
    private void EvBrandConnectWindowDidClose()
    {
    }
    
    private void EvBrandConnectWindowWillOpen()
    {
    }
	#endregion EventCallbacks - Supersonic Only
}
