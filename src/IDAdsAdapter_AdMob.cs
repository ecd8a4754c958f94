/*
 * Drives AdMob banners and interstitials on Android behind the adapter interface. Start turns the
 * banner size into a fraction of screen height. ShowBanner, HideBanner and the banner-received
 * callback pick a slide curve, and Update plays it each frame into m_fBannerOffset, hiding the
 * native banner when a slide-out ends. Interstitials work only after Init has enabled them with a
 * non-empty location, and a shown interstitial is reported finished when the app resumes.
 */
using System.Collections.Generic;
using UnityEngine;

public class IDAdsAdapter_AdMob : IDAdsAdapter
{
	#region Private Vars
	bool m_bShowInterstitial;
	
	bool m_bInitialized;
	
	private Dictionary<string, string> m_Location2MediationDictionary = new Dictionary<string, string>();
	
	private AnimationCurve m_BannerSlideAnim;
	/// <summary>
	/// Pixel offset of the banner: 0 is fully shown and -m_fBannerHeight * Screen.height is fully
	/// slid out.
	/// </summary>
	private float m_fBannerOffset = -100f;
	private float m_fBannerAnimTimer = 0;
	private float m_fBannerHeight;
	
	private bool m_bBannerHidden = true;
	private bool m_bBannerLoaded;
	#endregion Private Vars
	
	#region Unity
	protected override void Awake () {
		base.Awake();
		
		m_bBannersSupported = true;
		m_bInterstitialsSupported = true;
		
		// AdMob special
		AdMobAndroidManager.receivedAdEvent += EvReceivedAd;
		AdMobAndroidManager.failedToReceiveAdEvent += EvFailedToReceiveAd;
		AdMobAndroidManager.interstitialReceivedAdEvent += EvInterstitialReceivedAd;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent += EvInterstitialFailedToReceiveAd;
		AdMobAndroidManager.interstitialPresentingScreenEvent += EvInterstitialPresentingScreen;
		AdMobAndroidManager.interstitialLeavingApplicationEvent += EvInterstitialLeavingApplication;
		AdMobAndroidManager.interstitialDismissingScreenEvent += EvInterstitialDismissingScreen;
		
		string[] testDevices = {"YOUR_TEST_DEVICE_ID"};
		AdMobAndroid.setTestDevices(testDevices);
	}
	
	protected override void Start () {
		base.Start();
		
		int nBannerHeight;
		if (IDAdsManager._IsTablet)
			nBannerHeight = 90;
		else
			nBannerHeight = 50;
		
		float fBannerWidth;
		if (IDAdsManager._IsTablet)
			fBannerWidth = 800f; // 728 for older versions of Admob SDK
		else
			fBannerWidth = 360f; // 320 for older versions of Admob SDK (but 360 is correct)
		// Scales the reference height by screen width over the reference width, rounds to pixels
		// and divides by screen height; a 720x1280 phone gives round(50*720/360) = 100 px, so
		// 100/1280 = 0.078125.
		m_fBannerHeight = Mathf.Round(nBannerHeight * Screen.width / fBannerWidth) / Screen.height;
	}
	
	void OnApplicationPause(bool isPaused) {
		// The interstitial callbacks are empty, so a resume after ShowInterstitial is what reports
		// the interstitial as finished.
		if (!isPaused && m_bInterstitialVisible) {
			m_bInterstitialVisible = false;
			LaunchEventInterstitialDidFinish();
		}
    }

#endregion Unity
	
	public override void Init(string location, bool bBanner) {
		// The SDK is initialized with the first location only; later calls go straight to the
		// interstitial setup.
		if(!m_bInitialized) {
			m_bInitialized = true;
			AdMobAndroid.init(location);
			AdMobAndroid.destroyBanner();
		}
		if(!bBanner) {
			if(location != string.Empty && location.Length > 0) {
				m_bShowInterstitial = true;
				RequestInterstitial(location);
			}
		}
	}
	
	// Обновление состояния интерстишиала и баннера	
	#region UpdateMethods
	void Update()
	{
		// Если есть анимация положения баннера, проигрываем её каждый кадр
		if(m_BannerSlideAnim != null) {
			m_fBannerAnimTimer += Time.deltaTime;
			float fAlpha = Mathf.Clamp01(m_fBannerAnimTimer / IDAdsManager.singleton._BannerAnimTime);
			// Subtracting 1 makes a curve value of 1 mean fully shown (offset 0) and 0 mean fully
			// slid out; a value of 0.25 gives an offset of -0.75 banner heights.
			fAlpha = m_BannerSlideAnim.Evaluate(fAlpha) - 1.0f;
			SetBannerOffset(fAlpha * m_fBannerHeight);
			// Once the slide time has passed, a finished slide-out hides the native banner, and
			// clearing the curve stops Update from animating.
			if(m_fBannerAnimTimer >= IDAdsManager.singleton._BannerAnimTime) {
				// Прячем баннер, если он был отъезжающим
				if(m_BannerSlideAnim == IDAdsManager.singleton._BannerSlideAnimOut) {
					m_bBannerHidden = true;
					AdMobAndroid.hideBanner(true);
				}
				m_BannerSlideAnim = null;
			}
		}
	}

	protected override void	OnDestroy() {
		base.OnDestroy();
		
		// Admob event unsubscribe
		AdMobAndroidManager.receivedAdEvent -= EvReceivedAd;
		AdMobAndroidManager.failedToReceiveAdEvent -= EvFailedToReceiveAd;
		AdMobAndroidManager.interstitialReceivedAdEvent -= EvInterstitialReceivedAd;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= EvInterstitialFailedToReceiveAd;
		AdMobAndroidManager.interstitialPresentingScreenEvent -= EvInterstitialPresentingScreen;
		AdMobAndroidManager.interstitialLeavingApplicationEvent -= EvInterstitialLeavingApplication;
		AdMobAndroidManager.interstitialDismissingScreenEvent -= EvInterstitialDismissingScreen;
	}
	#endregion UpdateMethods
	
	#region Interstitial
	public override bool IsInterstitialReady(string location = "") {
		if (m_bShowInterstitial) {
			return AdMobAndroid.isInterstitalReady();
		} else 
			return false;
	}
	
	public override void RequestInterstitial(string location = "") {
		if(UnityEngine.Application.internetReachability != NetworkReachability.NotReachable) {
			// Skipped when Init never enabled interstitials or one is already loaded; location
			// goes to AdMob, but the readiness check ignores it.
			if(m_bShowInterstitial && !IsInterstitialReady())
			{
				AdMobAndroid.requestInterstital(location);
			}
		}
	}
	
	public override bool ShowInterstitial(string location = "") {
		if(m_bShowInterstitial) {
			if(IsInterstitialReady()) {
				m_bInterstitialVisible = true;
				AdMobAndroid.displayInterstital();
				return true;
			} else {
				// A not-ready interstitial triggers a new request, and this call still returns
				// false.
				RequestInterstitial(location);
			}
		}
		return false;
	}
	#endregion Interstitial
	
	#region Banner
	public override void RequestBanner(string location = "") {
		// The banner is marked hidden and parked fully off-screen before creation, then hidden
		// again after createBanner so it stays out of sight until ShowBanner.
		m_bBannerHidden = true;
		AdMobAndroid.hideBanner(true);
		SetBannerOffset(-m_fBannerHeight);
		AdMobAndroid.createBanner(location, AdMobAndroidAd.Banner, AdMobAdPlacement.BANNER_BOTTOM);
		AdMobAndroid.hideBanner(true);
	}

	private void SetBannerOffset(float offset) {
		m_fBannerOffset = offset * Screen.height;
	}
	
	public override void ShowBanner(string location = "") {
		base.ShowBanner(location);

		// A loaded, hidden banner is unhidden from the fully-off offset; otherwise, for example
		// before any load, a banner is created and EvReceivedAd starts the slide-in when it
		// arrives.
		if (m_bBannerLoaded && m_bBannerHidden) {
			SetBannerOffset(-m_fBannerHeight);
			AdMobAndroid.hideBanner(false);
		}else {
			AdMobAndroid.createBanner(location, AdMobAndroidAd.Banner, AdMobAdPlacement.BANNER_BOTTOM);
		}
		
		if (m_bBannerLoaded && m_bBannerHidden) {
			AnimSlideIn();
		}
		
		// This is cleared last so both checks above see whether the banner was hidden before this
		// call.
		m_bBannerHidden = false;
	}
	
	public override void HideBanner(string location = "") {
		base.HideBanner(location);
		
		if(m_BannerSlideAnim != IDAdsManager.singleton._BannerSlideAnimOut) {
			m_fBannerAnimTimer = 0;
			m_BannerSlideAnim = IDAdsManager.singleton._BannerSlideAnimOut;
		}
		m_bBannerHidden = true;
		AdMobAndroid.hideBanner(true);
	}

	public override void DestroyBanner() {
		AdMobAndroid.destroyBanner();
		
		m_bBannerLoaded = false;
		m_bBannerHidden = true;
		SetBannerOffset(-m_fBannerHeight);
	}

	private void AnimSlideIn() {
		// A running slide-out is replaced, so it cannot hide the banner shown again, and a running
		// slide-in is not restarted.
		if(m_BannerSlideAnim != IDAdsManager.singleton._BannerSlideAnimIn) {
			m_fBannerAnimTimer = 0;
			m_BannerSlideAnim = IDAdsManager.singleton._BannerSlideAnimIn;
		}
	}
	#endregion Banner
	
	#region EventCallbacks
	// Banner events
	void EvReceivedAd() {
		m_bBannerLoaded = true;
		
		// An offset below -1 px means the banner has not slid in yet, so a banner the caller wants
		// visible starts its slide-in.
		if(!m_bBannerHidden && m_fBannerOffset < -1f) {
			AnimSlideIn();
		}

		// A banner that loads while hidden is hidden again natively.
		if(m_bBannerHidden)
		{
			AdMobAndroid.hideBanner(true);
		}
	}
	
	void EvFailedToReceiveAd(string error) {
		m_bBannerLoaded = false;
	}
	
	// Interstitial events
	void EvInterstitialReceivedAd() {}
	
	void EvInterstitialFailedToReceiveAd(string error) {}
	
	void EvInterstitialPresentingScreen() {}
	
	void EvInterstitialLeavingApplication() {}
	
	void EvInterstitialDismissingScreen() {}
	#endregion EventCallbacks
}
