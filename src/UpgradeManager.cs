/*
 * Runs timed production of eight ship upgrades. Each upgrade has a nested UpgradeData counter, and
 * all counters sit in one dictionary keyed by name. Awake builds the counters from inspector-set
 * timing assets, restores saved state and ticks once. After that, Unity's Update ticks every
 * counter each frame. A counter that reaches its production time raises its completion callback,
 * which routes by name to a handler that raises the stored upgrade level and the matching static
 * event. Counters measure real time between checks and add the wall-clock gap across saves, so
 * production continues while the app is paused or closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpgradeManager : TSingleton<UpgradeManager>
{
	/// <summary>
	/// Each event fires after the matching stored upgrade level has been raised.
	/// </summary>
	public static event Action EventShieldCompleted;
	public static event Action EventSingleShotCompleted;
	public static event Action EventDoubleShotCompleted;
	public static event Action EventMagnetCompleted;
	public static event Action EventMissileCompleted;
	public static event Action EventLaserCompleted;
	public static event Action EventEnergyShieldCompleted;
	public static event Action EventMegaBombCompleted;
	
	/// <summary>
	/// One upgrade's countdown. A production time of -1 means nothing is set, m_bCounterEnabled
	/// marks a running countdown, and m_bCounterCompleted stays true after finishing until the next
	/// start or an external reset.
	/// </summary>
	private class UpgradeData
	{
		public bool					m_bCounterEnabled;
		public bool					m_bCounterCompleted;
		public float				m_fTimePassed;
		/// <summary>
		/// Realtime stamp of the last accumulation. Each check adds only the gap since this stamp,
		/// so it must be re-stamped whenever counting resumes.
		/// </summary>
		public float				m_fLastRecordedTime;

		public ShipEqipmentTime		m_coProductionTime;
		
		public event Action<string>	EventCounterCompleted;
 		
		private float				m_fProductionTime;
		private float				m_fProductionCost;
		
		private string				m_strUpgradeName;
		
		/// <summary>
		/// The callback is attached once here; the manager passes its name router so completion
		/// carries the upgrade name.
		/// </summary>
		public UpgradeData(ShipEqipmentTime coProductionTime, string strUpgradeName, Action<string> counterCompleted)
		{
			m_coProductionTime					= coProductionTime;
			m_strUpgradeName					= strUpgradeName;

			if (counterCompleted != null)
				EventCounterCompleted += counterCompleted;
		}
		
		/// <summary>
		/// Per-frame tick that returns true only on the call where the countdown finishes; the
		/// manager uses this to save that counter at once.
		/// </summary>
		public bool Update()
		{
			if (m_bCounterEnabled)
			{
				return CheckCompleted();
			}
			return false;
		}
		
		public bool CheckCompleted()
		{
			// The non-negative time test skips counters that are stopped or already finished,
			// since both hold -1.
			if (m_bCounterEnabled && m_fProductionTime >= 0)
			{
				// Time.realtimeSinceStartup ignores Time.timeScale, so slowing or freezing
				// gameplay time does not slow production.
				m_fTimePassed						+= (Time.realtimeSinceStartup - m_fLastRecordedTime);
				m_fLastRecordedTime					= Time.realtimeSinceStartup;
				
				if (m_fTimePassed >= m_fProductionTime)
				{
					// State is reset before the callback fires, so handlers that query this
					// counter already see it finished and idle.
					m_fTimePassed					= 0;
					m_bCounterEnabled				= false;
					m_bCounterCompleted				= true;
					m_fProductionTime				= -1;
					
					if (EventCounterCompleted != null)
						EventCounterCompleted(m_strUpgradeName);
						
					return true;
				}
			}
			return false;
		}

		public void StartProduction(int nUpgradeLvl)
		{
			// Levels at or above MaxLevel start nothing and leave the counter idle. A negative
			// level uses the activation time instead, so level -1 reads _ActivationTime and level
			// 2 reads LvlUpgradeTime(2).
			if (nUpgradeLvl < m_coProductionTime.MaxLevel())
			{
				m_fProductionTime				= nUpgradeLvl >= 0 ? m_coProductionTime.LvlUpgradeTime(nUpgradeLvl) : m_coProductionTime._ActivationTime;
				// This stored cost is only saved and loaded; the speed-up price shown to callers
				// comes from GetCostUpgradeNow.
				m_fProductionCost				= m_fProductionTime * Hangar.singleton._SpeedUpCost;
				m_bCounterEnabled				= true;
				// Stamping now makes the first check count from the moment production starts.
				m_fLastRecordedTime				= Time.realtimeSinceStartup;
			}
			else
			{
				m_fProductionTime				= -1;
				m_fProductionCost				= 0;
				m_bCounterEnabled				= false;
			}
			// Both branches clear elapsed time and the completed flag, so a restart after a finish
			// begins from zero.
			m_fTimePassed						= 0;
			m_bCounterCompleted					= false;
		}
		
		/// <summary>
		/// Cancels without firing the completion event and leaves m_bCounterCompleted as it was.
		/// </summary>
		public void StopProduction()
		{
			m_fProductionTime					= -1;
			m_fProductionCost					= 0;
			m_fTimePassed						= 0;
			m_bCounterEnabled					= false;
		}

		public void SpeedUpProduction()
		{
			if (m_bCounterEnabled)
			{
				// Setting elapsed time to the full duration and re-stamping makes the following
				// check finish at once, so the completion event fires synchronously inside this
				// call.
				m_fTimePassed						= m_fProductionTime;
				m_fLastRecordedTime					= Time.realtimeSinceStartup;
				CheckCompleted();
			}
		}

		public int GetProductionTimeLeft()
		{
			// On an idle counter this is ceil(-1 - 0) = -1, so callers treat zero or less as
			// nothing running.
			return Mathf.CeilToInt(m_fProductionTime - m_fTimePassed);
		}

		public float GetProductionTimeLeft01()
		{
			// Fraction still remaining: 30 s passed of 120 s gives 1 - 0.25 = 0.75. Idle counters
			// give 0.
			if (m_bCounterEnabled && m_fProductionTime >= m_fTimePassed)
				return (1.0f - m_fTimePassed / m_fProductionTime);
			
			return 0;
		}

		public int GetCostUpgradeNow()
		{
			// Price scales with minutes remaining: 150 s left at a _SpeedUpCost of 2 gives
			// ceil(2.5 * 2) = 5.
			return Mathf.CeilToInt((float)GetProductionTimeLeft()/60 * Hangar.singleton._SpeedUpCost);
		}

		public string GetTextProductionTimeLeft()
		{
			if (m_bCounterEnabled && m_fProductionTime >= m_fTimePassed)
				return FormatTime(Mathf.CeilToInt(m_fProductionTime - m_fTimePassed));
			
			// Idle counters return the literal text Null, the same value the manager returns for
			// unknown names.
			return "Null";
		}

		public void SaveCounter(string strCounterName)
		{
			// Keys are the counter name plus a fixed suffix, so each upgrade has its own entries.
			// Timing values and the exit time are written only while a countdown runs.
			PlayerPrefsWrapper.SetIntSecure				(strCounterName + "CounterEnabled", m_bCounterEnabled ? 1 : 0);
			PlayerPrefsWrapper.SetIntSecure				(strCounterName + "CounterCompleted", m_bCounterCompleted ? 1 : 0);

			if (m_bCounterEnabled)
			{
				PlayerPrefsWrapper.SetFloatSecure			(strCounterName + "CounterTime", m_fTimePassed);
				PlayerPrefsWrapper.SetFloatSecure			(strCounterName + "CounterProduction", m_fProductionTime);
				PlayerPrefsWrapper.SetFloatSecure			(strCounterName + "CounterCost", m_fProductionCost);
				
				// The wall-clock exit time lets LoadCounter credit the time spent outside the app.
				Util.SaveTime								(strCounterName + "CounterExit", System.DateTime.Now);
			}
		}

		public void LoadCounter(string strCounterName)
		{
			m_bCounterEnabled							= PlayerPrefsWrapper.GetIntSecure(strCounterName + "CounterEnabled", 0) == 1;
			m_bCounterCompleted							= PlayerPrefsWrapper.GetIntSecure(strCounterName + "CounterCompleted", 0) == 1;

			if (m_bCounterEnabled)
			{
				m_fTimePassed							= PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterTime", 0);
				// A default of -1 matches the idle sentinel when the entry is absent.
				m_fProductionTime						= PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterProduction", -1);
				m_fProductionCost						= PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterCost", 0);
				// Adds the wall-clock gap since the last save, so a countdown that ran out while
				// away completes on the next check. For example, 100 s saved plus 600 s away gives
				// 700 s elapsed.
				m_fTimePassed							+= (float)Util.GetPassedTime(Util.LoadTime(strCounterName + "CounterExit"), System.DateTime.Now).TotalSeconds; 
				// Re-stamping realtime keeps the gap from being counted a second time by the next
				// check.
				m_fLastRecordedTime						= Time.realtimeSinceStartup;
			}
		}
		
		public string FormatTime(float fSeconds)
		{
			int nTimeSeconds 							= Mathf.CeilToInt(fSeconds);
			
			TimeSpan currentTime 						= new TimeSpan(0, 0, nTimeSeconds);
			// Days and hours are folded into minutes. For example, 3725 s is 1h 2m 5s and shows as "62:05".
			return ((int)currentTime.TotalMinutes).ToString("D2") + ":" + currentTime.Seconds.ToString("D2");
		}
	}

	/// <summary>
	/// Inspector-assigned timing tables, one per upgrade; Awake hands each to its counter.
	/// </summary>
	public ShipEqipmentTime 			_ShieldProduction, _SingleShotProduction, _DoubleShotProduction, _MagnetProduction;
	public ShipEqipmentTime 			_MissileProduction, _LaserProduction, _EnergyShieldProduction, _MegaBombProduction;
	
	/// <summary>
	/// Upper clamp for stored upgrade levels in the completion handlers.
	/// </summary>
	public int							_MaxUpgradeLvl 						= 30;
	
	private UpgradeData					m_Shield							= null;
	private UpgradeData					m_SingleShot						= null;
	private UpgradeData					m_DoubleShot						= null;
	private UpgradeData					m_Magnet							= null;
	private UpgradeData					m_Missile							= null;
	private UpgradeData					m_Laser								= null;
	private UpgradeData					m_EnergyShield						= null;
	private UpgradeData					m_MegaBomb							= null;

	/// <summary>
	/// Keys must match the names given to the counters and the cases in EvCounterCompleted, because
	/// completion is routed by that string.
	/// </summary>
	private Dictionary<string,UpgradeData> m_vAllUpgrades					= new Dictionary<string,UpgradeData>();
	
	/// <summary>
	/// Wraps the component's enabled flag, which controls whether Unity calls Update. A tick runs
	/// before any change, so pending completions fire first. Counters measure real time between
	/// checks, so time spent disabled is still counted at the next tick.
	/// </summary>
	public bool	EnableCounter
	{
		get
		{
			return enabled;
		}
		set
		{
			if (enabled != value)
			{
				Update();
				enabled 						= value;
			}
		}
	}


	public float GetProductionTimeLeft01(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			return m_vAllUpgrades[strUpgradeName].GetProductionTimeLeft01();

		return 0;
	}

	/// <summary>
	/// Returns the counter's whole seconds: -1 for an idle counter and 0 for an unknown name.
	/// </summary>
	public float GetProductionTimeLeft(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			return m_vAllUpgrades[strUpgradeName].GetProductionTimeLeft();

		return 0;
	}
	
	public int GetCostUpgradeNow(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			return m_vAllUpgrades[strUpgradeName].GetCostUpgradeNow();

		return 0;
	}
	
	public string GetTextProductionTimeLeft(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			return m_vAllUpgrades[strUpgradeName].GetTextProductionTimeLeft();

		return "Null";
	}
	
	public bool IsUpgradeCounterEnabled(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			return m_vAllUpgrades[strUpgradeName].m_bCounterEnabled;

		return false;
	}

	public bool IsUpgradeCompleted(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			return m_vAllUpgrades[strUpgradeName].m_bCounterCompleted;

		return false;
	}
	
	/// <summary>
	/// Sets the flag directly, without touching timing and without saving.
	/// </summary>
	public void SetUpgradeCompleted(string strUpgradeName, bool bCompleted)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			m_vAllUpgrades[strUpgradeName].m_bCounterCompleted 	= bCompleted;
	}

	/// <summary>
	/// Completion and the level increase happen inside this call. The finished state is written on
	/// the next SaveAll.
	/// </summary>
	public void SpeedUpProduction(string strUpgradeName)
	{
		if (m_vAllUpgrades.ContainsKey(strUpgradeName))
			m_vAllUpgrades[strUpgradeName].SpeedUpProduction();
	}
	
	/// <summary>
	/// Only the instance that became the singleton builds counters and subscribes; a duplicate
	/// skips all of it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			m_Shield						= new UpgradeData(_ShieldProduction, 						"Shield", 			EvCounterCompleted);
			m_SingleShot					= new UpgradeData(_SingleShotProduction, 				"SingleShot", 		EvCounterCompleted);
			m_DoubleShot					= new UpgradeData(_DoubleShotProduction, 				"DoubleShot", 		EvCounterCompleted);
			m_Magnet						= new UpgradeData(_MagnetProduction, 					"Magnet", 			EvCounterCompleted);
			m_Missile						= new UpgradeData(_MissileProduction, 					"Missile", 			EvCounterCompleted);
			m_Laser							= new UpgradeData(_LaserProduction, 					"Laser", 			EvCounterCompleted);
			m_EnergyShield					= new UpgradeData(_EnergyShieldProduction, 				"EnergyShield", 	EvCounterCompleted);
			m_MegaBomb						= new UpgradeData(_MegaBombProduction, 					"MegaBomb", 		EvCounterCompleted);
			
			m_vAllUpgrades.Add("Shield", m_Shield);
			m_vAllUpgrades.Add("SingleShot", m_SingleShot);
			m_vAllUpgrades.Add("DoubleShot", m_DoubleShot);
			m_vAllUpgrades.Add("Magnet", m_Magnet);
			m_vAllUpgrades.Add("Missile", m_Missile);
			m_vAllUpgrades.Add("Laser", m_Laser);
			m_vAllUpgrades.Add("EnergyShield", m_EnergyShield);
			m_vAllUpgrades.Add("MegaBomb", m_MegaBomb);


			// Loading before the first tick lets countdowns that ran out while the app was closed
			// complete right away.
			LoadAll();
			Update();
			
			// The stage events each force an extra tick. Closing the upgrade shop dialog clears
			// the per-upgrade flags set on completion.
			DialogQuitStage.EventQuitStage	+= EvQuitStage;
			DialogQuitStage.EventRestartStage	+= EvRestartStage;
			LevelLoadingScreen.EventStartNewGame	+= EvStartStage;
			DialogNews.EventStartNewGame	+= EvStartStage;
			DialogUpgradeShop.EventBtnClosePressed += EvDialogUpgradeBtnClosePressed;
		}
	}
	
	protected override void OnDestroy()
	{
		// Unsubscribes only where Awake subscribed, so destroying a duplicate leaves the
		// singleton's handlers in place.
		if (this == singleton)
		{
			DialogQuitStage.EventQuitStage	-= EvQuitStage;
			DialogQuitStage.EventRestartStage	-= EvRestartStage;
			LevelLoadingScreen.EventStartNewGame	-= EvStartStage;
			DialogNews.EventStartNewGame	-= EvStartStage;
			DialogUpgradeShop.EventBtnClosePressed -= EvDialogUpgradeBtnClosePressed;
		}
		
		base.OnDestroy();
	}
	
	void OnApplicationPause(bool bPause)
	{
		// Pausing ticks first and then saves, so the stored elapsed time is current. Resuming
		// reloads, which adds the time away, then ticks to fire any completions.
		if (bPause)
		{
			Update();
			SaveAll();
		}
		else
		{
			LoadAll();
			Update();
		}
	}
	
	void OnApplicationQuit()
	{
		// Quitting reuses the pause path so every counter is saved.
		OnApplicationPause(true);
	}
	
	void Update()
	{
		Dictionary<string,UpgradeData>.Enumerator enumerator		= m_vAllUpgrades.GetEnumerator();
		
		while (enumerator.MoveNext())
		{
			// A counter is saved the moment it finishes, so its completed state persists even if
			// no pause follows.
			if (enumerator.Current.Value.Update())
				enumerator.Current.Value.SaveCounter(enumerator.Current.Key);
		}
	}
	
	void EvCounterCompleted(string strUpgradeName)
	{
		// Names outside these cases are ignored.
		switch (strUpgradeName)
		{
			case "Shield"			:
				EvShieldCompleted();
				break;
			case "SingleShot"		:
				EvSingleShotCompleted();
				break;
			case "DoubleShot"		:
				EvDoubleShotCompleted();
				break;
			case "Magnet"			:
				EvMagnetCompleted();
				break;
			case "Missile"			:
				EvMissileCompleted();
				break;
			case "Laser"			:
				EvLaserCompleted();
				break;
			case "EnergyShield"		:
				EvEnergyShieldCompleted();
				break;
			case "MegaBomb"			:
				EvMegaBombCompleted();
				break;
		}
	}
	
	public void EvShieldCompleted()
	{
		// The level grows by one, clamped to -1 through _MaxUpgradeLvl, so at a cap of 30 it stays
		// 30. The flag is set only for levels above zero, so going from -1 to 0 does not set it.
		// The other seven handlers follow the same pattern.
		SaveGame.UpgradeLevelShield				= Mathf.Clamp(SaveGame.UpgradeLevelShield + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelShield > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadShieldJC", 1);
		}

		if (EventShieldCompleted != null)
			EventShieldCompleted();
	}
	
	public void EvSingleShotCompleted()
	{
		SaveGame.UpgradeLevelSingleShotFrequency		= Mathf.Clamp(SaveGame.UpgradeLevelSingleShotFrequency + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelSingleShotFrequency > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadSingleShotJC", 1);
		}

		if (EventSingleShotCompleted != null)
			EventSingleShotCompleted();	
	}
	
	public void EvDoubleShotCompleted()
	{
		SaveGame.UpgradeLevelDoubleShotFrequency	= Mathf.Clamp(SaveGame.UpgradeLevelDoubleShotFrequency + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelDoubleShotFrequency > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadDoubleShotJC", 1);
		}

		if (EventDoubleShotCompleted != null)
			EventDoubleShotCompleted();	
	}
	
	public void EvMagnetCompleted()
	{
		SaveGame.UpgradeLevelMagnet					= Mathf.Clamp(SaveGame.UpgradeLevelMagnet + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelMagnet > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadMagnetJC", 1);
		}

		if (EventMagnetCompleted != null)
			EventMagnetCompleted();	
	}
	
	public void EvMissileCompleted()
	{
		SaveGame.UpgradeLevelMissileShotFrequency	= Mathf.Clamp(SaveGame.UpgradeLevelMissileShotFrequency + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelMissileShotFrequency > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadMissileJC", 1);
		}

		if (EventMissileCompleted != null)
			EventMissileCompleted();	
	}
	
	public void EvLaserCompleted()
	{
		SaveGame.UpgradeLevelLaserEnergy			= Mathf.Clamp(SaveGame.UpgradeLevelLaserEnergy + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelLaserEnergy > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadLaserJC", 1);
		}

		if (EventLaserCompleted != null)
			EventLaserCompleted();	
	}
	
	public void EvEnergyShieldCompleted()
	{
		SaveGame.UpgradeLevelEnergyShield			= Mathf.Clamp(SaveGame.UpgradeLevelEnergyShield + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelEnergyShield > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadEnergyShieldJC", 1);
		}

		if (EventEnergyShieldCompleted != null)
			EventEnergyShieldCompleted();	
	}
	
	public void EvMegaBombCompleted()
	{
		SaveGame.UpgradeLevelMegaBomb				= Mathf.Clamp(SaveGame.UpgradeLevelMegaBomb + 1, -1, _MaxUpgradeLvl);
		if(SaveGame.UpgradeLevelMegaBomb > 0)
		{
			PlayerPrefsWrapper.SetInt("QuadMegaBombJC", 1);
		}

		if (EventMegaBombCompleted != null)
			EventMegaBombCompleted();	
	}

	/// <summary>
	/// Starting replaces any running countdown for that upgrade and saves every counter at once.
	/// </summary>
	public void StartUpgrade(string strName, int nLevelUpgrade)
	{
		if(m_vAllUpgrades.ContainsKey(strName) == true)
		{
			m_vAllUpgrades[strName].StartProduction(nLevelUpgrade);			
			SaveAll();
		}
	}

	/// <summary>
	/// Unlike StartUpgrade, this does not save.
	/// </summary>
	public void StopUpgrade(string strName)
	{
		if(m_vAllUpgrades.ContainsKey(strName) == true)
		m_vAllUpgrades[strName].StopProduction();	
	}

	void SaveAll()
	{
		Dictionary<string,UpgradeData>.Enumerator enumerator		= m_vAllUpgrades.GetEnumerator();
		
		while(enumerator.MoveNext())
		{
			enumerator.Current.Value.SaveCounter(enumerator.Current.Key); 
		}
	}

	void LoadAll()
	{
		Dictionary<string,UpgradeData>.Enumerator enumerator		= m_vAllUpgrades.GetEnumerator();
		
		while(enumerator.MoveNext())
		{
			enumerator.Current.Value.LoadCounter(enumerator.Current.Key);
		}
	}
	
	void EvRestartStage()
	{
		Update();
	}
	
	void EvQuitStage()
	{
		Update();
	}
	
	void EvStartStage()
	{
		Update();
	}



	/// <summary>
	/// Clears every upgrade's flag set by the completion handlers.
	/// </summary>
	void EvDialogUpgradeBtnClosePressed()
	{
		PlayerPrefsWrapper.SetInt("QuadShieldJC", 0);
		PlayerPrefsWrapper.SetInt("QuadSingleShotJC", 0);
		PlayerPrefsWrapper.SetInt("QuadDoubleShotJC", 0);
		PlayerPrefsWrapper.SetInt("QuadMagnetJC", 0);
		PlayerPrefsWrapper.SetInt("QuadMissileJC", 0);
		PlayerPrefsWrapper.SetInt("QuadLaserJC", 0);
		PlayerPrefsWrapper.SetInt("QuadEnergyShieldJC", 0);
		PlayerPrefsWrapper.SetInt("QuadMegaBombJC", 0);
	}

	/// <summary>
	/// Seconds until the soonest running countdown ends. Idle counters report -1 and fail the &gt;
	/// 0 test, and 10000000 marks that none was found. For example, timers of -1, 45 and 300 give
	/// 45; all idle gives 0.
	/// </summary>
	public int GetShortestProductionTime()
	{
		Dictionary<string,UpgradeData>.Enumerator enumerator		= m_vAllUpgrades.GetEnumerator();
		int nSeconds = 10000000;
		
		while(enumerator.MoveNext())
		{
			int nCurrentTimer = enumerator.Current.Value.GetProductionTimeLeft(); 
			if(nCurrentTimer > 0)
			{
				nSeconds = Mathf.Min(nSeconds, nCurrentTimer);
			}
		}

		if(nSeconds == 10000000)
		{
			nSeconds = 0;
		}
		return nSeconds;
	}

	/// <summary>
	/// The name must be a registered key, or the dictionary indexer throws KeyNotFoundException.
	/// Production stops without completion.
	/// </summary>
	public void EvCloudDataChanged(string strUpgradeName)
	{
		m_vAllUpgrades[strUpgradeName].StopProduction();
	}
}	
