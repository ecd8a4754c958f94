/*
 * Shows incentivized Vungle video ads, caps how many can be shown, and grants a reward when one is
 * viewed. The displayed count and the time of its last change persist in secure prefs. CheckForAds
 * clears the count once enough hours have passed. A viewed ad raises EventNewPlaneFromAd, or, with
 * no listeners, adds a plane to the stored hangar count directly.
 */
using UnityEngine;
using System;
using System.Globalization;

public class VungleCombo : MonoBehaviour
{
	public static VungleCombo	singleton;

	public static event Action	EventNewPlaneFromAd;
	
	private bool				m_bInitialized		= false;
	private int					m_nAdsDisplayed		= 0;

	public int					_AdsLimit			= 5;
	public int					_HoursToRestoreAds	= 8;
	
	private int AdsDisplayed
	{
		get  { return m_nAdsDisplayed; }
		set
		{
			// The stored count stays within 0 to _AdsLimit. Each real change also writes the
			// current time, which starts the restore wait.
			value = Mathf.Clamp(value, 0, _AdsLimit);
			if (m_nAdsDisplayed != value)
			{
				m_nAdsDisplayed = value;
				PlayerPrefsWrapper.SetIntSecure("VG_AdsDisplayed", m_nAdsDisplayed);
				
				string datetime = System.DateTime.Now.ToString(m_sTimeFormat);
				PlayerPrefsWrapper.SetStringSecure("VG_AdsDisplayTime", datetime);
			}
		}
	}

	private string m_sTimeFormat = "yyyy/MM/dd/HH/mm";
	
	[Serializable]
	public class VungleAd
	{
		public DateTime		_Date;
	}
	
	void Awake()
	{
        // Assigned before Log runs, because Log reads the singleton's type.
        singleton = this;
		
		Log("Awake");
        DontDestroyOnLoad(gameObject);

		CheckForAds();
	}
	
	public void CheckForAds()
	{
		// Assigned to the field directly so that loading does not rewrite the saved time.
		m_nAdsDisplayed = PlayerPrefsWrapper.GetIntSecure("VG_AdsDisplayed", 0);
		m_nAdsDisplayed = Mathf.Min(m_nAdsDisplayed, _AdsLimit);

		DateTime dateNow = DateTime.Now;
		string strTime = PlayerPrefsWrapper.GetStringSecure("VG_AdsDisplayTime", string.Empty);
		
		DateTime ad;
		
        if (DateTime.TryParseExact(strTime, m_sTimeFormat, null, DateTimeStyles.None, out ad))
        {
			if (dateNow.Year != ad.Year)
			{
				AdsDisplayed = 0;
			}
			else
			{
				// Minutes since the last change, counted within one year; a change of year resets
				// at once. For example, day 10 at 22:00 to day 11 at 06:00 is 480 minutes, which
				// meets the default 8 hours.
				int nMinutes =  (dateNow.DayOfYear * 24 + dateNow.Hour) * 60 + dateNow.Minute;
				nMinutes -=  (ad.DayOfYear * 24 + ad.Hour) * 60 + ad.Minute;
				
				if (nMinutes >= _HoursToRestoreAds * 60)
				{
					AdsDisplayed = 0;
				}
			}
		}
		else AdsDisplayed = 0;
	}
	
	public void Init()
	{
		if (!m_bInitialized)
		{
			m_bInitialized = true;
			
			Log("Init");
	
			Vungle.init("YOUR_ANDROID_APP_ID", "YOUR_IOS_APP_ID");
		
			Log ("ad available = " + Vungle.isAdvertAvailable());
		}
		
		CheckForAds();
	}
	
	public static bool IsAdvertAvailable()
	{
		// Stays false until Init has run, and while the shown count is at the limit.
		return singleton != null && singleton.m_bInitialized && Vungle.isAdvertAvailable() && singleton.AdsDisplayed < singleton._AdsLimit;
	}
	
	void showAd()
	{
		Vungle.displayIncentivizedAdvert(true, "user-tag");
		AdsDisplayed++;
	}
	
	void OnEnable() 
	{
		Log ("OnEnable");
		Vungle.onAdStartedEvent += onAdStartedEvent;
		Vungle.onAdEndedEvent += onAdEndedEvent;
		Vungle.onAdViewedEvent += onAdViewedEvent;
		
		DialogSelectStage.EventBtnShowAdsPressed	+= showAd;
	}
	
	void OnDisable() 
	{
		Log ("OnDisable");
		Vungle.onAdStartedEvent -= onAdStartedEvent;
		Vungle.onAdEndedEvent -= onAdEndedEvent;
		Vungle.onAdViewedEvent -= onAdViewedEvent;
		
		DialogSelectStage.EventBtnShowAdsPressed	-= showAd;
	}
	
	void onAdStartedEvent() 
	{
		Log ("onAdStartedEvent");
	}
		
	void onAdEndedEvent() 
	{
		Log ("onAdEndedEvent");
	}
		
	void onAdViewedEvent(double watched, double length) 
	{
		Log ("onAdViewedEvent. watched: " + watched + ", length: " + length);
		
		if (EventNewPlaneFromAd != null)
		{
			EventNewPlaneFromAd();
		}
		else
		{
			// The reward is stored directly, so it is kept even when nothing listens.
			int nPlanes = PlayerPrefsWrapper.GetIntSecure("HangarNumPlanes", 0);
			nPlanes++;
			PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", nPlanes);
		}
	}
	
	private static void Log(string log)
	{
		Debug.Log("<" + singleton.GetType() + ">: " + log);
	}
}
