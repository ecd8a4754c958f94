/*
 * Schedules and tracks timed shop discounts and VIP offers. When the app pauses, Set draws five
 * promotion types from the upgrades still below the max level. generatePromocja saves each one as
 * JSON in secure prefs under slots Promocja0 to Promocja4, with a start and end time, and
 * schedules an Android local notification for its start. When the app resumes, Get makes current a
 * slot whose window contains the current time and then deletes all five slots. UpdateCurrent,
 * which also runs after every scene load, drops the current promotion once the current time leaves
 * its window. Shop code queries it and clears it with EatPromocja or VIPCollected.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Prime31;




public class Promocje : MonoBehaviour
{
	public static Promocje singleton;
	
		
	/// <summary>
	/// Set multiplies each by 1440 minutes, so 1 starts the first promotion 1440 minutes after the
	/// pause, and 30 starts the fifth 43200 minutes after it.
	/// </summary>
	public int GodzinDoPrzypminajki1=1;
	public int GodzinDoPrzypminajki2=3;
	public int GodzinDoPrzypminajki3=7;
	public int GodzinDoPrzypminajki4=14;
	public int GodzinDoPrzypminajki5=30;
	
	/// <summary>
	/// Stored in cPromocja.typ as an int; this order is the index into TekstyNotyfikacji,
	/// shop_items_names and buy_items_names, so all four must stay aligned.
	/// </summary>
	public enum eTypPromocji
	{
		HealthPolCeny,
		SinglePolCeny,
		DoublePolCeny,
		MagnetPolCeny,
		RakietyPolCeny,
		ShieldPolCeny,
		LaserPolCeny,
		MegaPolCeny,
		VIP		
	}
	
	
	/// <summary>
	/// Localization keys for notification text, indexed by promotion type: nine entries, one per
	/// eTypPromocji value in the same order.
	/// </summary>
	private string[] TekstyNotyfikacji = new string[]{
			"ID_PUSH_HEALTH_DISCOUNT",
			"ID_PUSH_SINGLE_DISCOUNT",
			"ID_PUSH_DOUBLE_DISCOUNT",
			"ID_PUSH_MAGNET_DISCOUNT",
			"ID_PUSH_ROCKET_DISCOUNT",
			"ID_PUSH_SHIELD_DISCOUNT",
			"ID_PUSH_LASER_DISCOUNT",
			"ID_PUSH_BOMB_DISCOUNT",
			"ID_PUSH_VIP"	
		};
	
	
	/// <summary>
	/// Saved as JSON; times are strings in the current culture's short date and time formats,
	/// parsed back with DateTime.TryParse. stage is set only for VIP and stays 0 otherwise.
	/// </summary>
	public class cPromocja
	{
		public int typ;
		public string start_time;
		public string end_time;
		public int stage;
	};
	
	/// <summary>
	/// The one active promotion, or null when there is none.
	/// </summary>
	cPromocja m_aktualna_promocja;
	
	/// <summary>
	/// In eTypPromocji order, so index 3, ShipEqipmentPrice_Magnet, matches MagnetPolCeny.
	/// </summary>
	List<string> shop_items_names = new List<string>();
	
	List<string> buy_items_names = new List<string>();
	
	
	void Awake()
	{
		singleton = this;
		
		shop_items_names.Add("ShipEqipmentPrice_Shield");		
		shop_items_names.Add("ShipEqipmentPrice_SingleShot");		
		shop_items_names.Add("ShipEqipmentPrice_DoubleShot");		
		shop_items_names.Add("ShipEqipmentPrice_Magnet");		
		shop_items_names.Add("ShipEqipmentPrice_Missile");		
		shop_items_names.Add("ShipEqipmentPrice_EnergyShield");		
		shop_items_names.Add("ShipEqipmentPrice_Laser");		
		shop_items_names.Add("ShipEqipmentPrice_MegaBomb");
		
		buy_items_names.Add("Shield");		
		buy_items_names.Add("SingleShot");		
		buy_items_names.Add("DoubleShot");		
		buy_items_names.Add("Magnet");		
		buy_items_names.Add("Missile");		
		buy_items_names.Add("EnergyShield");		
		buy_items_names.Add("Laser");		
		buy_items_names.Add("MegaBomb");
		
		// Kept across scene loads so the current promotion survives them and OnLevelWasLoaded
		// keeps firing.
		DontDestroyOnLoad(gameObject);
	}	
	
	public bool isVipAvailable()
	{
		if ((m_aktualna_promocja!=null) &&(m_aktualna_promocja.typ==(int)eTypPromocji.VIP))
			return true;
		return false;		
	}
	
	/// <summary>
	/// Returns the stage of any current promotion, not only a VIP one; a discount gives 0, and no
	/// promotion gives -1.
	/// </summary>
	public int getVipStage()
	{
		if (m_aktualna_promocja!=null)
			return m_aktualna_promocja.stage;
		return -1;
	}
	
	/// <summary>
	/// True only when the name's index in shop_items_names equals the current type; unknown names
	/// give false, and VIP (8) never matches because the list has eight entries.
	/// </summary>
	public bool IsDiscountAvailable(string strUpgradeName)
	{
		if (m_aktualna_promocja == null)
			return false;
			
		if (shop_items_names.Contains(strUpgradeName))
		if (m_aktualna_promocja.typ == (shop_items_names.IndexOf(strUpgradeName) ))
			return true;
		return false;
	}
	
	
	public bool IsAnyDiscountAvailable
	{
		get {return ((m_aktualna_promocja!=null) &&(m_aktualna_promocja.typ!=(int)eTypPromocji.VIP)); }
	}

	
	public void VIPCollected()
	{
		m_aktualna_promocja = null;
	}
	
	/// <summary>
	/// Each pause writes five new slots, and each resume reads and then wipes them.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(bPause)
		{

			Set();
		}
		else
		{

			Get();
			UpdateCurrent();
		}
	}
	
	static private T GetRandomEnum<T>()
    {
        System.Array values = System.Enum.GetValues(typeof(T));
        return (T)values.GetValue(UnityEngine.Random.Range(0,values.Length));
    }
	
	/// <summary>
	/// Bad JSON is swallowed and the slot is ignored. A promotion becomes current only when both
	/// times parse and now lies strictly between them, and a later active slot overwrites an
	/// earlier one.
	/// </summary>
	void ReadFromSave(string name)
	{
		if(PlayerPrefsWrapper.SecurePrefs.HasKey(name))
		{
			cPromocja promocja = null;
			try
			{
				promocja = Prime31.Json.decode<cPromocja>(PlayerPrefsWrapper.SecurePrefs.GetString(name, string.Empty));
				
			}catch(Exception)
			{
			}				
			
			if(promocja != null)
			{
				DateTime start_time = new DateTime();
				DateTime end_time = new DateTime();
				if (DateTime.TryParse(promocja.start_time,out start_time) && DateTime.TryParse(promocja.end_time,out end_time))
				{
					if ((DateTime.Now > start_time) && (DateTime.Now < end_time))
					{
						m_aktualna_promocja = promocja;
						PlayerPrefsWrapper.DeleteKey(name);
					}
				}
			}
		}
	}
	
	void OnLevelWasLoaded(int level)
	{
		UpdateCurrent();
	}
	
	/// <summary>
	/// If either time fails to parse, the promotion is kept; otherwise it is cleared unless now is
	/// strictly inside its window.
	/// </summary>
	void UpdateCurrent()
	{
		if (m_aktualna_promocja!=null)
		{
			DateTime start_time = new DateTime();
			DateTime end_time = new DateTime();
			if (DateTime.TryParse(m_aktualna_promocja.start_time,out start_time) && DateTime.TryParse(m_aktualna_promocja.end_time,out end_time))
			{
				if ((DateTime.Now > start_time) && (DateTime.Now < end_time))
				{
					//nadal aktualna
				}else
				m_aktualna_promocja = null;
			}
		}
	}
	
	/// <summary>
	/// All slots are deleted after reading, so promotions that have not started yet are dropped as
	/// well.
	/// </summary>
	void Get()
    {
		ReadFromSave("Promocja0");
		ReadFromSave("Promocja1");
		ReadFromSave("Promocja2");
		ReadFromSave("Promocja3");
		ReadFromSave("Promocja4");		
		
		PlayerPrefsWrapper.SecurePrefs.DeleteKey("Promocja0");
		PlayerPrefsWrapper.SecurePrefs.DeleteKey("Promocja1");
		PlayerPrefsWrapper.SecurePrefs.DeleteKey("Promocja2");
		PlayerPrefsWrapper.SecurePrefs.DeleteKey("Promocja3");
		PlayerPrefsWrapper.SecurePrefs.DeleteKey("Promocja4");
    }
  
	

    /// <summary>
    /// Each upgrade at least at its lower bound (1 for Shield and SingleShotFrequency, 0 for the
    /// rest) and below the max adds its discount type plus a VIP entry, and one more VIP is always
    /// appended, so n qualifying upgrades give 2n+1 entries.
    /// </summary>
    void Set()
	{
		List<eTypPromocji> mozliwe_typy_promocji = new List<eTypPromocji>();
		
		int max_lvl;
		
        max_lvl = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
		
		if ((SaveGame.UpgradeLevelShield >=1) &&(SaveGame.UpgradeLevelShield<max_lvl) )
		{
			mozliwe_typy_promocji.Add(eTypPromocji.HealthPolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}
		if ((SaveGame.UpgradeLevelSingleShotFrequency >= 1)&&(SaveGame.UpgradeLevelSingleShotFrequency<max_lvl))
		{
			mozliwe_typy_promocji.Add(eTypPromocji.SinglePolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}
		if ((SaveGame.UpgradeLevelDoubleShotFrequency >= 0) && (SaveGame.UpgradeLevelDoubleShotFrequency<max_lvl))
		{
			mozliwe_typy_promocji.Add(eTypPromocji.DoublePolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}
		if ((SaveGame.UpgradeLevelMissileShotFrequency >= 0) &&(SaveGame.UpgradeLevelMissileShotFrequency<max_lvl))
		{
			mozliwe_typy_promocji.Add(eTypPromocji.RakietyPolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}
		if ((SaveGame.UpgradeLevelMagnet >= 0)&&(SaveGame.UpgradeLevelMagnet<max_lvl))
		{
			mozliwe_typy_promocji.Add(eTypPromocji.MagnetPolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}		
		if ((SaveGame.UpgradeLevelLaserEnergy >= 0)&&(SaveGame.UpgradeLevelLaserEnergy<max_lvl))
		{
			mozliwe_typy_promocji.Add(eTypPromocji.LaserPolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}		
		if ((SaveGame.UpgradeLevelEnergyShield >= 0)&&(SaveGame.UpgradeLevelEnergyShield<max_lvl))
		{
			mozliwe_typy_promocji.Add(eTypPromocji.ShieldPolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}				
		if ((SaveGame.UpgradeLevelMegaBomb >= 0)&&(SaveGame.UpgradeLevelMegaBomb<max_lvl))		
		{
			mozliwe_typy_promocji.Add(eTypPromocji.MegaPolCeny);
			mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		}		
		
		mozliwe_typy_promocji.Add(eTypPromocji.VIP);
		
		if (mozliwe_typy_promocji.Count == 0)
			return;		

        int losowa_promocja = 0;
		
        // The int Range excludes its max, so the index runs 0 to Count-2; with two qualifying
        // upgrades, [D, VIP, D, VIP, VIP] yields index 0 to 3.
        losowa_promocja = UnityEngine.Random.Range(0, mozliwe_typy_promocji.Count-1);
        // Each draw is independent, so slots can repeat a type; every promotion lasts 720 minutes.
        generatePromocja((int)mozliwe_typy_promocji[losowa_promocja], 1440*GodzinDoPrzypminajki1, 720, "Promocja0");
		
        losowa_promocja = UnityEngine.Random.Range(0, mozliwe_typy_promocji.Count-1);
        generatePromocja((int)mozliwe_typy_promocji[losowa_promocja], 1440*GodzinDoPrzypminajki2, 720, "Promocja1");
		
        losowa_promocja = UnityEngine.Random.Range(0, mozliwe_typy_promocji.Count-1);
        generatePromocja((int)mozliwe_typy_promocji[losowa_promocja], 1440*GodzinDoPrzypminajki3, 720, "Promocja2");
		
        losowa_promocja = UnityEngine.Random.Range(0, mozliwe_typy_promocji.Count-1);
        generatePromocja((int)mozliwe_typy_promocji[losowa_promocja], 1440*GodzinDoPrzypminajki4, 720, "Promocja3");
		
        losowa_promocja = UnityEngine.Random.Range(0, mozliwe_typy_promocji.Count-1);
        generatePromocja((int)mozliwe_typy_promocji[losowa_promocja], 1440*GodzinDoPrzypminajki5, 720, "Promocja4");
		
    }
	

    void generatePromocja(int typ, int start_in_minutes, int duration, string save_name)
    {
        cPromocja promocja = new cPromocja();

        promocja.typ = typ;
		if (typ == (int)eTypPromocji.VIP)
		{
			// jezeli vip to sprawdzamy na ktorych poziomach jest gracz i losujemy poziom na ktorym moze sobie obejrzec vipa.
			int liczba_odblokowanych_poziomow=0;
			
			// Example: four nonzero statuses make the draw below Range(1,4), giving stage 1, 2 or
			// 3.
			if ( PlayerPrefsWrapper.GetIntCloud("Stage1Status", 0) != 0)	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage2Status", 0) != 0)	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage3Status", 0) != 0)	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage4Status", 0) != 0)	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage5Status", 0) != 0) 	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage6Status", 0) != 0) 	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage7Status", 0) != 0) 	{liczba_odblokowanych_poziomow++;}
			if ( PlayerPrefsWrapper.GetIntCloud("Stage8Status", 0) != 0) 	{liczba_odblokowanych_poziomow++;}				

			promocja.stage = UnityEngine.Random.Range(1,liczba_odblokowanych_poziomow); // max is exclusive: never the last unlocked stage, which would move the VIP to the first cursor at game over
		}
		
        DateTime start_date = DateTime.Now.AddMinutes(start_in_minutes);
        DateTime end_date = DateTime.Now.AddMinutes(start_in_minutes + duration);
        // The short formats drop seconds, and reading them back relies on the same culture's
        // formats.
        promocja.start_time = start_date.ToShortDateString()+" "+start_date.ToShortTimeString();
        promocja.end_time = end_date.ToShortDateString()+" "+ end_date.ToShortTimeString();
		
		// The notification fires at the start time, using the localized text for this type.
		FireLocalNotification(start_date, TSingleton<LocalizationManager>.singleton.GetText(TekstyNotyfikacji[promocja.typ]));
		
        PlayerPrefsWrapper.SecurePrefs.SetString(save_name, Prime31.Json.jsonEncode(promocja));
    }
	
	/// <summary>
	/// Clears the current promotion only when the item's index in buy_items_names equals its type,
	/// e.g. "Missile" (4) ends RakietyPolCeny; a VIP promotion is never cleared here.
	/// </summary>
	public void EatPromocja(string _upgrade_name)
	{
		if (m_aktualna_promocja!=null)
		if (buy_items_names.Contains(_upgrade_name))
		if ((int)m_aktualna_promocja.typ == buy_items_names.IndexOf(_upgrade_name))
		{
			m_aktualna_promocja = null;
		}		
		
	}
	
		
	
	void FireLocalNotification(DateTime date, string label)
	{
		// The delay is whole seconds from now, truncated by the cast; the label fills two of the
		// text arguments.
		EtceteraAndroid.scheduleNotification((long)(date - DateTime.Now).TotalSeconds, "", label, label, "");
	}
	
}
