/*
 * Holds feature switches as static flags loaded from saved preferences. Awake applies the saved
 * values at once and requests a fresh list from the server. onGetConfig decodes the reply as a
 * JSON array of feature names, rewrites every saved switch to 0 or 1 from that list, then reloads
 * the flags. A failed or unparsable reply leaves both the saved values and the flags untouched, so
 * the last stored state stays in effect.
 */
using UnityEngine;
using System;
using Prime31;

public class NetConfig : MonoBehaviour {

	public static bool GlobalPush = false;
	public static bool Wrecks = false;
	public static bool News = false;
	public static bool Statistics = false;
	public static bool Scores = false;
	public static bool Counters = false;
	public static bool Tournaments = false;

	// to jest tylko po to, aby NetConfig na samym poczatku ustawil sobie zmienne (wywolal get_config_android)
	void Awake()
	{
		UpdateConfig ();
		NetTransporter.SendData("get_config_android", "", onGetConfig);
	}

	void UpdateConfig ()
	{
		// Reset first so that each flag stays false unless its preference is exactly 1.
		GlobalPush = false;
		Wrecks = false;
		News = false;
		Statistics = false;
		Scores = false;
		Counters = false;
		Tournaments = false;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_GlobalPush", 0) == 1)
			GlobalPush = true;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_Wrecks", 0) == 1)
			Wrecks = true;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_News", 0) == 1)
			News = true;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_Statistics", 0) == 1)
			Statistics = true;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_Scores", 0) == 1)
			Scores = true;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_Counters", 0) == 1)
			Counters = true;
		if (PlayerPrefsWrapper.GetInt ("NetConfig_Tournaments", 0) == 1)
			Tournaments = true;
	}

	void onGetConfig (bool result, string data)
	{
		JsonArray ja = null;
		try
		{
			ja = Prime31.Json.decode<JsonArray> (data);
		}
		catch (Exception)
		{
		}
		if (ja == null)
			return;
		// Clearing all keys first means any feature missing from the reply is switched off; for
		// example, a reply of ["news","scores"] enables only News and Scores.
		PlayerPrefsWrapper.SetInt ("NetConfig_GlobalPush", 0);
		PlayerPrefsWrapper.SetInt ("NetConfig_Wrecks", 0);
		PlayerPrefsWrapper.SetInt ("NetConfig_News", 0);
		PlayerPrefsWrapper.SetInt ("NetConfig_Statistics", 0);
		PlayerPrefsWrapper.SetInt ("NetConfig_Scores", 0);
		PlayerPrefsWrapper.SetInt ("NetConfig_Counters", 0);
		PlayerPrefsWrapper.SetInt ("NetConfig_Tournaments", 0);
		for (int i = 0; i != ja.Count; ++i)
		{
			// Entries that match no known name are ignored.
			var entry = ja[i].ToString();
			if (entry == "global")
				PlayerPrefsWrapper.SetInt ("NetConfig_GlobalPush", 1);
			if (entry == "wrecks")
				PlayerPrefsWrapper.SetInt ("NetConfig_Wrecks", 1);
			if (entry == "news")
				PlayerPrefsWrapper.SetInt ("NetConfig_News", 1);
			if (entry == "stats")
				PlayerPrefsWrapper.SetInt ("NetConfig_Statistics", 1);
			if (entry == "scores")
				PlayerPrefsWrapper.SetInt ("NetConfig_Scores", 1);
			if (entry == "counters")
				PlayerPrefsWrapper.SetInt ("NetConfig_Counters", 1);
			if (entry == "tournaments")
				PlayerPrefsWrapper.SetInt ("NetConfig_Tournaments", 1);
		}
		UpdateConfig ();
	}
}
