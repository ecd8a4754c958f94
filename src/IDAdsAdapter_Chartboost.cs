using UnityEngine;
using Chartboost;

#if !UNITY_WP8
public class IDAdsAdapter_Chartboost : IDAdsAdapter
{
	public IDAdsAdapter_Chartboost() : base()
	{
	}
	
	#region Constants
	private string chartboostAppIdIOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	private string chartboostAppSignatureIOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	private string chartboostAppIdAndroid = "YOUR_CHARTBOOST_APP_ID_ANDROID";
	private string chartboostAppSignatureAndroid = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";
	#endregion Constants

	protected override void Awake () {
		base.Awake();
		m_bBannersSupported = false;
		m_bInterstitialsSupported = true;
		
		// Chartboost only //
		CBManager.didShowInterstitialEvent += didShowInterstitial;
        CBManager.didFailToLoadInterstitialEvent += didFailToLoadInterstitial;
        CBManager.didCacheInterstitialEvent += didCacheInterstitial;
        CBManager.didDismissInterstitialEvent += didFinishInterstitial;
		
		CBBinding.init(chartboostAppIdAndroid, chartboostAppSignatureAndroid);
	}
	
	protected override void Start () {
		base.Start();
	}
	
	public override void Init(string location, bool bBanner) {
		RequestInterstitial(location);
	}
	
	protected override void	OnDestroy() {
		base.OnDestroy();
		
		// Chartboost
		CBManager.didShowInterstitialEvent -= didShowInterstitial;
        CBManager.didFailToLoadInterstitialEvent -= didFailToLoadInterstitial;
        CBManager.didCacheInterstitialEvent -= didCacheInterstitial;
        CBManager.didDismissInterstitialEvent -= didFinishInterstitial;
	}

	#region Interstitial
	public override bool IsInterstitialReady(string location = "") {
		return CBBinding.hasCachedInterstitial(location);
	}

	public override void RequestInterstitial(string location = "") {
		if(!IsInterstitialReady(location)) {
            CBBinding.cacheInterstitial(location);
		}
	}

	public override bool ShowInterstitial(string location = "") {
		if(IsInterstitialReady(location)) {
			m_bInterstitialVisible = true;
            CBBinding.showInterstitial(location);
			return true;
		} else {
			RequestInterstitial(location);
			return false;
		}
	}
	#endregion Interstitial
	
	#region EventCallbacks - CB ONLY
	void didCacheInterstitial( string msg ) {
    }

    void didFailToLoadInterstitial( string msg, CBManager.CBImpressionError error ) {
    }

    void didShowInterstitial( string msg ) {
    }
	
    void didFailToLoadUrl( string msg ) {
    }
	
    void didFailToCacheInterstitial( string msg ) {
	}
	
	void didFinishInterstitial(string msg) {
		LaunchEventInterstitialDidFinish();
	}
	#endregion
}
#endif // UNITY_WP8
