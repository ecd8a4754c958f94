/*
 * Shows Vungle video ads, asking the SDK directly whether one is ready. A view callback that
 * follows ShowInterstitial raises this class's finish event and then the shared one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IDAdsAdapter_Vungle : IDAdsAdapter
{
	#region Vars
	private bool m_bIsPlaying;
	#endregion Vars
	
	#region Events
	public static event Action EventVungleDidFinish;
	#endregion Events

	public IDAdsAdapter_Vungle() : base()
	{
	}
	
	protected override void Awake () {
		base.Awake();
		
		// Vungle only
		Vungle.onAdStartedEvent += EvOnAdStarted;
        Vungle.onAdEndedEvent += EvOnAdEnded;
        Vungle.onAdViewedEvent += EvOnAdViewed;
	}
	
	protected override void	OnDestroy() {
		// Vungle only
		Vungle.onAdStartedEvent -= EvOnAdStarted;
        Vungle.onAdEndedEvent -= EvOnAdEnded;
        Vungle.onAdViewedEvent -= EvOnAdViewed;
		
		base.OnDestroy();
	}
	
	public override void Init(string location, bool bBanner) {
		if(!bBanner) {
			// Vungle only
			Vungle.init(location, location);  // Vungle
			VungleAndroid.setAutoRotation(true);
		}
	}
	
	#region Interstitial
	public override bool IsInterstitialReady(string location = "") {
		return Vungle.isAdvertAvailable();
	}

	public override bool ShowInterstitial(string location = "") {
		if(IsInterstitialReady(location)) {
			Vungle.displayAdvert(true);
			// m_bIsPlaying marks that the view came from ShowInterstitial; the base
			// RequestInterstitial in the else branch does nothing.
			m_bIsPlaying = true;
			return true;
		} else {
			RequestInterstitial(location);
			return false;
		}
	}
	#endregion Interstitial
	
	#region EventCallbacks - Vungle Only
    void EvOnAdStarted()
    {
    }

    void EvOnAdEnded()
    {
    }
	
    void EvOnAdViewed(double fTimeWatched, double fTimeTotal)
    {
		// Clearing the flag first gives only one finish report per shown ad, and views not started
		// here report nothing.
		if (m_bIsPlaying)
    	{
			m_bIsPlaying = false;
	        if (EventVungleDidFinish != null)
				EventVungleDidFinish();
			LaunchEventInterstitialDidFinish();
		}
    }
    
    void EvStatusUpdate(Dictionary<string,object> dictStatus)
    {
		if (IsInterstitialReady())
		{
			LaunchEventInterstitialDidInit();
		}
    }
	#endregion EventCallbacks - Vungle Only
}
