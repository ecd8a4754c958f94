/*
 * Keeps a saved count of planes in the hangar and adds one each time a production interval
 * elapses. Time counts while the game runs, while the component is disabled, and while the app is
 * paused or closed. The singleton instance hooks stage, ad and purchase events in Awake, restores
 * the count and elapsed time from secure prefs in Start, and saves them on pause or quit. Elapsed
 * seconds collect in m_fTimePassed, from Update when enabled or from realtimeSinceStartup gaps
 * when not, and UpdateNumPlanesInHangar turns whole intervals into planes.
 */
using UnityEngine;

public class Hangar : TSingleton<Hangar>
{
	protected override void Awake()
	{
		base.Awake();	
		// Only the instance held as the singleton after base.Awake subscribes and survives scene
		// loads, so a duplicate instance registers no handlers.
		if (this == TSingleton<Hangar>.singleton)
		{
			DialogSelectStage.EventBtnStartStagePressed += EvBtnStartStagePressed;
			// Ad completion events from the select-stage dialog and the ad adapters all feed
			// EvNewPlaneFromAd, which adds one plane.
			DialogSelectStage.EventNewPlaneFromAd       += EvNewPlaneFromAd;
			DialogQuitStage.EventBtnMainMenuPressed     += EvGameOver;
			Stage.EventGameCompleted                    += EvGameCompleted;
			Stage.EventGameOver                         += EvGameOver;
			IDAdsAdapter_Vungle.EventVungleDidFinish    += EvNewPlaneFromAd;
			VungleCombo.EventNewPlaneFromAd             += EvNewPlaneFromAd;
			IDAdsAdapter_Supersonic.EventSupersonicDidFinish    += EvNewPlaneFromAd; 
			BillingManager.EventHangarUpgradePurchased	+= EvHangarUpgradePurchased;

			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (this == TSingleton<Hangar>.singleton)
		{
			// Upgraded limits are applied before the count is read, so a first run defaults to the
			// upgraded maximum.
			if (BillingManager.IAPHangarUpgrade)
			{
				_MaxNUmPlanesInhangar    = _UpgradedHangarMaxNumPlanesInHangar;
				_PlaneTimeProdutionClamp = _UpgradedHangarPlaneTimeProdutionClamp;
			}
			m_nNumPlanesInHangar = PlayerPrefsWrapper.GetIntSecure("HangarNumPlanes", _MaxNUmPlanesInhangar);
			// Timing is restored only when the hangar was not full, because a full hangar has no
			// plane in production.
			if (m_nNumPlanesInHangar < _MaxNUmPlanesInhangar)
			{
				m_fTimePassed            = PlayerPrefsWrapper.GetFloatSecure("HangarTimePassed", 0);
				// Adds the wall-clock seconds between the saved exit time and now, so production
				// went on while the app was closed.
				m_fTimePassed           += (float)Util.GetPassedTime(Util.LoadTime("HangarExitTime"), System.DateTime.Now).TotalSeconds;
				m_fCurrentTimeProduction = PlayerPrefsWrapper.GetFloatSecure("HangarTotalTimeProd", -1);
				// A missing key gives -1, which survives the Min and is then replaced by a fresh
				// interval; a saved 600 with a clamp of 120 becomes 120.
				m_fCurrentTimeProduction = Mathf.Min(m_fCurrentTimeProduction, _PlaneTimeProdutionClamp);
				if (m_fCurrentTimeProduction == -1)
				{
					m_fCurrentTimeProduction = TotalTimeProduction;
				}
				UpdateNumPlanesInHangar();
			}
			EnableCounter = false;
		}
	}

	protected override void OnDestroy()
	{
		if (this == TSingleton<Hangar>.singleton)
		{
			DialogSelectStage.EventBtnStartStagePressed -= EvBtnStartStagePressed;
			DialogSelectStage.EventNewPlaneFromAd       -= EvNewPlaneFromAd;
			DialogQuitStage.EventBtnMainMenuPressed     -= EvGameOver;
			Stage.EventGameCompleted                    -= EvGameCompleted;
			Stage.EventGameOver                         -= EvGameOver;
			IDAdsAdapter_Vungle.EventVungleDidFinish    -= EvNewPlaneFromAd;
			VungleCombo.EventNewPlaneFromAd             -= EvNewPlaneFromAd;
			IDAdsAdapter_Supersonic.EventSupersonicDidFinish    -= EvNewPlaneFromAd;
			BillingManager.EventHangarUpgradePurchased	-= EvHangarUpgradePurchased;
		}
		base.OnDestroy();
	}
		
	/// <summary>
	/// Disabling stamps m_fLastRecordedTime so later catch-ups can add real time. Enabling adds the
	/// gap since that stamp but is refused while the hangar is full.
	/// </summary>
	public bool EnableCounter
	{
		get
		{
			return enabled;
		}
		set
		{
			if(enabled != value)
			{
				if(value == false)
				{
					enabled = value;
					m_fLastRecordedTime = Time.realtimeSinceStartup;
				}
				else
				{
					if(IsMaxPlanesInHangar == false)
					{
						enabled = value;
						m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
					}
				}
			}
		}
	}
	
	public int[] _UpgradeExtraTimeProduction;
	/// <summary>
	/// Level 0 gives the base value. Higher levels step through the table in segments of
	/// _MaxUpgradeVal levels and lerp between neighbours: with _MaxUpgradeVal 5, level 7 becomes 6,
	/// index 1 and fraction 0.2. The table needs at least index + 2 entries.
	/// </summary>
	private int GetProductionTime(int level)
	{
		int nRetVal = _BaseUpgradeExtraTimeProduction;
		if(level > 0)
		{
			--level;
			int nInt = (level / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
			float fFract = (float)(level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;			
			nRetVal = Mathf.RoundToInt(Mathf.Lerp((float)_UpgradeExtraTimeProduction[nInt], (float)_UpgradeExtraTimeProduction[nInt + 1], fFract));
		}		

		return nRetVal;
	}
	
	/// <summary>
	/// Gives the seconds per plane: the base time plus, once the intro has played,
	/// GetProductionTime for every level from 0 up to each upgrade's level, with shield capped at
	/// 10. With all five levels at 0 this is 600 + 5 × 600 = 3600, before the clamp.
	/// </summary>
	public int TotalTimeProduction
	{
		get
		{
			int nItemsTime = _PlaneTimeProdution;
			if (SaveGame.IsIntroPlayed)
			{
				for (int i = 0; i <= Mathf.Clamp(SaveGame.UpgradeLevelShield, 0, 10); ++i)
				{
					nItemsTime += GetProductionTime(i);
				}
				for (int i = 0; i <= SaveGame.UpgradeLevelSingleShotFrequency; ++i)
				{
					nItemsTime += GetProductionTime(i);
				}
				for (int i = 0; i <= SaveGame.UpgradeLevelDoubleShotFrequency; ++i)
				{
					nItemsTime += GetProductionTime(i);
				}
				for (int i = 0; i <= SaveGame.UpgradeLevelMissileShotFrequency; ++i)
				{
					nItemsTime += GetProductionTime(i);
				}
				for (int i = 0; i <= SaveGame.UpgradeLevelMagnet; ++i)
				{
					nItemsTime += GetProductionTime(i);
				}				
			}

			return Mathf.Clamp(nItemsTime, 0, _PlaneTimeProdutionClamp);
		}	
	}
	
	/// <summary>
	/// The two upgraded values replace the maximum and the clamp while the hangar upgrade is owned.
	/// </summary>
	public int _MaxNUmPlanesInhangar      = 20;
	public int _PlaneTimeProdution        = 600;
	public int _PlaneTimeProdutionClamp   = 99999;
	public int _SpeedUpCost               = 10;
	public int _BaseUpgradeExtraTimeProduction     = 600;
	public int _UpgradedHangarMaxNumPlanesInHangar = 20;
	public int _UpgradedHangarPlaneTimeProdutionClamp = 120;
	
	private int   m_nNumPlanesInHangar    = 20;
	public static event System.Action<int> EventNewPlanesInHangar;

	/// <summary>
	/// Holds the seconds gathered toward the plane in production. The next field is the
	/// realtimeSinceStartup stamp up to which time was last gathered, and the one after is that
	/// plane's interval, fixed until it arrives.
	/// </summary>
	private float m_fTimePassed;
	private float m_fLastRecordedTime;
	private float m_fCurrentTimeProduction;
		
	/// <summary>
	/// On pause, the disabled-state gap is flushed first so the saved elapsed time is current.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if (bPause)
        {
			if(enabled == false)
			{
				m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
				m_fLastRecordedTime = Time.realtimeSinceStartup;
			}
			Util.SaveTime("HangarExitTime", System.DateTime.Now);
			PlayerPrefsWrapper.SetFloatSecure("HangarTimePassed", m_fTimePassed);
			PlayerPrefsWrapper.SetFloatSecure("HangarTotalTimeProd", m_fCurrentTimeProduction);
		}
		else
		{
			// The stamp moves to now because the paused span is added from wall-clock time, and
			// counting it again here would double it.
			m_fLastRecordedTime = Time.realtimeSinceStartup;
			m_fTimePassed      += (float)Util.GetPassedTime(Util.LoadTime("HangarExitTime"), System.DateTime.Now).TotalSeconds;
			UpdateNumPlanesInHangar();
		}
	}
	
	void OnApplicationQuit()
	{
		OnApplicationPause(true);
	}
	
	void Update()
	{
		m_fTimePassed += Time.deltaTime;
		UpdateNumPlanesInHangar();
	}
	
	public float GetTimeLeft()
	{
		return m_fCurrentTimeProduction - Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction);
	}
	
	/// <summary>
	/// Returns the fraction of the current interval already elapsed, from 0 to 1, and returns 1
	/// when the interval is zero or less.
	/// </summary>
	public float GetTimeLeft01()
	{
		if(m_fCurrentTimeProduction > 0)
		{
			return Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction) / m_fCurrentTimeProduction;
		}
		return 1;
	}	
		
	/// <summary>
	/// Leaving a full hangar restarts the production from zero at the present production time, so
	/// time spent while full never counts toward a plane. The count is clamped to
	/// 0.._MaxNUmPlanesInhangar and saved.
	/// </summary>
	public int NumPlanesInHangar
	{
		get
		{
			return m_nNumPlanesInHangar;
		}
		set
		{
			if(IsMaxPlanesInHangar)
			{				
				m_fTimePassed = 0;
				m_fLastRecordedTime = Time.realtimeSinceStartup;
				m_fCurrentTimeProduction = TotalTimeProduction;
			}
			m_nNumPlanesInHangar  = Mathf.Clamp(value, 0, _MaxNUmPlanesInhangar);
			PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", m_nNumPlanesInHangar);
		}
	}
	
	private void EvLostPlane()
	{
		Player.CleanupCollectedUpgrades();
		if(SaveGame.IsIntroPlayed)
		{
			if(IsMaxPlanesInHangar)
			{
				m_fLastRecordedTime = Time.realtimeSinceStartup;
				m_fTimePassed = 0;
			}
			NumPlanesInHangar--;
		}
	}
	
	/// <summary>
	/// Whole intervals become planes and the remainder carries over, so 1450 seconds at 600 per
	/// plane gives 2 planes and leaves 250. The setter clamps to the maximum, which drops surplus
	/// planes and, if the hangar was already full, zeroes elapsed time. The next interval is then
	/// recomputed from current upgrades.
	/// </summary>
	public int UpdateNumPlanesInHangar()
	{
		if(enabled == false)
		{
			m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
			m_fLastRecordedTime = Time.realtimeSinceStartup;
		}		

		int nNewPlanes = 0;
		if(m_fCurrentTimeProduction > 0)
		{
			nNewPlanes = (int)(m_fTimePassed / m_fCurrentTimeProduction);//value from 0 - UN defined
		}
		else
		{
			// A zero interval, as set after a new hangar purchase, yields one plane per call until
			// TotalTimeProduction sets a real interval.
			++nNewPlanes;
		}
		if(nNewPlanes > 0)
		{
			m_fTimePassed -= nNewPlanes * m_fCurrentTimeProduction;
			NumPlanesInHangar += nNewPlanes;
			GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Wait);
			m_fCurrentTimeProduction = TotalTimeProduction;
			
			if(EventNewPlanesInHangar != null)
			{
				EventNewPlanesInHangar(m_nNumPlanesInHangar);
			}
		}
		
		
		return m_nNumPlanesInHangar;
	}
	
	public bool IsMaxPlanesInHangar
	{
		get
		{
			return (m_nNumPlanesInHangar == _MaxNUmPlanesInhangar);
		}
	}
	
	public bool IsPlaneInHangar
	{
		get
		{
			return (m_nNumPlanesInHangar > 0);
		}
	}
	
	/// <summary>
	/// Gives the seconds until the hangar is full: the time left on the current plane plus one full
	/// interval for each further missing plane. With 17 of 20 planes, 100 seconds left and 600 per
	/// plane, this is 100 + 2 × 600 = 1300. It is 0 when full.
	/// </summary>
	public int GetTotalProductionTime()
	{
		int nRez = 0;
		if (m_nNumPlanesInHangar < _MaxNUmPlanesInhangar)
		{
			nRez += Mathf.RoundToInt(GetTimeLeft());

			int nPlanesToGo = _MaxNUmPlanesInhangar - m_nNumPlanesInHangar;
			if (nPlanesToGo > 1)
			{
				nPlanesToGo = nPlanesToGo - 1;
				nRez += Mathf.RoundToInt(nPlanesToGo * TotalTimeProduction);
			}
		}

		return nRez;
	}
		
	/// <summary>
	/// Charges _SpeedUpCost for each started minute of the time left, so a cost of 10 with 90
	/// seconds left gives ceil(10 × 90 / 60) = 15.
	/// </summary>
	public int SpeedUpCost
	{
		get
		{
			return Mathf.CeilToInt(_SpeedUpCost * (m_fCurrentTimeProduction - Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction)) / 60);
		}
	}
	
	/// <summary>
	/// Sets elapsed time to one full interval, so the update that follows adds one plane.
	/// </summary>
	public void SpeedUp()
	{
		if(IsMaxPlanesInHangar == false)
		{
			m_fTimePassed = m_fCurrentTimeProduction;
			UpdateNumPlanesInHangar();
		}
	}

		
	/// <summary>
	/// When the hangar is full, the timer restarts from now so time spent full does not count
	/// toward the next plane.
	/// </summary>
	void EvGameOver()
	{
		Player.CleanupCollectedUpgrades();
		if(SaveGame.IsIntroPlayed)
		{
			if(IsMaxPlanesInHangar)
			{
				m_fLastRecordedTime = Time.realtimeSinceStartup;
				m_fTimePassed = 0;
			}
		}
	}
	
	//win
	private void EvGameCompleted()
	{
		++NumPlanesInHangar;
	}
	
	void EvBtnStartStagePressed()
	{
		GameStatistics.AllShipsLost(m_nNumPlanesInHangar == 0);
	}
	
	void EvNewPlaneFromAd()
	{
		++NumPlanesInHangar;
		if(EventNewPlanesInHangar != null)
		{
			EventNewPlanesInHangar(m_nNumPlanesInHangar);
		}
	}
	
	/// <summary>
	/// The new limits are set before the count so the setter clamps to the upgraded maximum. A
	/// fresh purchase fills the hangar and zeroes the interval, while a restored purchase only caps
	/// the current interval. The interval is saved either way.
	/// </summary>
	void EvHangarUpgradePurchased(bool bNewlyPurchased)
	{
		_MaxNUmPlanesInhangar = _UpgradedHangarMaxNumPlanesInHangar;
		_PlaneTimeProdutionClamp = _UpgradedHangarPlaneTimeProdutionClamp;
		if(bNewlyPurchased == true)
		{
			NumPlanesInHangar = _UpgradedHangarMaxNumPlanesInHangar;
			m_fCurrentTimeProduction = 0;
		}
		else
		{
			m_fCurrentTimeProduction = Mathf.Min(m_fCurrentTimeProduction, _PlaneTimeProdutionClamp);
		}
		PlayerPrefsWrapper.SetFloatSecure("HangarTotalTimeProd", m_fCurrentTimeProduction);		
	}
}
