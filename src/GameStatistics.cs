using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class stores all statistics for our game (time played, stars collected, game sessions).
/// </summary>
public class GameStatistics : TSingleton<GameStatistics> {

	/// <summary>
	/// In this variables we are store all state for current
	/// application session. This statistics will be saved
	/// on pause or application exit (see <see cref="OnApplicationPause"/>
	/// and <see cref="OnApplicationQuit"/>)
	/// <remarks>
	/// Each extra statistic field (like stars collected or some
	/// gameplay time) should be show here (in this class). Do
	/// not use <see cref="PlayerPrefsWrapper"/> etc outside of
	/// setter/getter blocks.
	/// </remarks>
	/// </summary>
	
	public enum eShipLostAction
	{
		Wait,
		Stars,
		Ad
	}
	
	// ************************************* Variables ************************************* //
	
	// Total game time played (in seconds)
	private static float m_fTotalGameTime;
	
	// Total stars collected by player in arcade mode
	private static int m_nStarsTotalCollected;
	
	// Total game sessions
	private static int m_nGameSessions;
	
	// Game sessions after tutorial (IAP screen)
	private static int m_nGameSessionsAfterTutorial;
	
	// Level 1 launched total times
	private static int m_nStage1Launched;
	
	private static bool m_bIntroLaunched;		// Was game ever launched
	private static bool m_bIntroFinished;		// Was intro video finished
	private static bool m_bStage1Finished;		// Was 1-2 (1-1 main stage without dopes) finished
	private static bool m_bShopVisited;			// Was map screen visited after game intro
	private static bool m_bShopTutorialLaunched;	// Was map screen with tutorial launched (after 1 majors launch)
	private static bool m_bAllShipsLost;			// Did we collect all possible stars after last major (not visisted)
	private static bool m_bLaunchAfterShipsLost;	// Was game launched after "All ships lost" event
	private static bool m_bAllShipsLostLogged;	// Was "All ships lost" event logged. Do not log it twice
	private static bool m_bCloudEnabled;			// Was cloud enabled on current device (ever)
	
	private static float m_fSessionStartTime;	// Time when game was launched

	public GameStatistics() : base() {}
	
	/// <summary>
	/// Unity callback. Loads stored statistics
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		// Remeber time when game was started
		m_fSessionStartTime = Time.realtimeSinceStartup;
		
		// Every counter and flag is read once here and then held in statics. Setters write through
		// to storage at once, except stars and play time, which reach storage only in Save.
		m_fTotalGameTime = PlayerPrefsWrapper.GetFloatSecure("Stats_TotalGameTime", 0f);
		m_nStarsTotalCollected = PlayerPrefsWrapper.GetIntSecure("Stats_TotalXP", 0);
		m_nGameSessions = PlayerPrefsWrapper.GetIntSecure("Stats_Sessions", 0);
		m_nGameSessionsAfterTutorial = PlayerPrefsWrapper.GetIntSecure("Stats_SessionsAfterTutorial", 0);
		m_nStage1Launched = PlayerPrefsWrapper.GetIntSecure("Stats_Stage1Launched", 0);
		
		// Flags are stored as ints. Any nonzero stored value reads back as true.
		m_bIntroLaunched = PlayerPrefsWrapper.GetIntSecure("Stats_IntroStarted", 0) != 0;
		m_bIntroFinished = PlayerPrefsWrapper.GetIntSecure("Stats_IntroFinished", 0) != 0;
		m_bStage1Finished = PlayerPrefsWrapper.GetIntSecure("Stats_Stage1Finished", 0) != 0;
		m_bShopVisited = PlayerPrefsWrapper.GetIntSecure("Stats_ShopVisited", 0) != 0;
		m_bShopTutorialLaunched = PlayerPrefsWrapper.GetIntSecure("Stats_ShopTutorialLaunched", 0) != 0;
		
		m_bAllShipsLostLogged = PlayerPrefsWrapper.GetIntSecure("Stats_AllShipsLostLogged", 0) != 0;
		m_bAllShipsLost = PlayerPrefsWrapper.GetIntSecure("Stats_AllShipsLost", 0) != 0;
		m_bLaunchAfterShipsLost = PlayerPrefsWrapper.GetIntSecure("Stats_LaunchAfterShipsLost", 0) != 0;
		
		m_bCloudEnabled = PlayerPrefsWrapper.GetIntSecure("Stats_CloudEnabled", 0) != 0;

		// Subscribe on game center event
		IDGameCenterWrapper.EventPlayerAuthenticated += EvPlayerAuthenticated;
	}

	/// <summary>
	/// Unity callback for cleanup on destroy
	/// </summary>
	protected override void OnDestroy() {
		// Unsubscribe on game center event
		IDGameCenterWrapper.EventPlayerAuthenticated -= EvPlayerAuthenticated;
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Unity callback. Called when quit.
	/// Saving data
	/// </summary>
	void OnApplicationQuit() {
		Save();
	}
	
	/// <summary>
	/// Unity callback. Called on pause or resume
	/// </summary>
	/// <param name='bPause'>
	/// Пауза.
	/// </param>
	void OnApplicationPause(bool bPause) {
		if(bPause) {
			// Remeber all stats
			Save();
		} else {
			// On resume the session clock restarts from now, so time spent paused is not counted.
			// Save on pause has already folded the earlier time into the total.
			m_fSessionStartTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// Gets the time of game play
	/// Add difference between current time and last saved time 
	/// </summary>
	public static float TotalGameTime {
		// This is the stored total plus the unsaved part of this session. For example, 3600 s
		// saved, a clock start at 20 s and now 320 s gives 3900 s. Right after Save the unsaved
		// part is near zero, so the sum does not change.
		get{ return m_fTotalGameTime + Time.realtimeSinceStartup - m_fSessionStartTime; }
	}
	
	/// <summary>
	/// Gets or sets the total xp's collected.
	/// </summary>
	public static int StarsTotalCollected {
		get{ return m_nStarsTotalCollected; }
		set
		{
			// Stars are only accepted once the intro has finished, and earlier assignments are
			// dropped. The value is not stored here; Save writes it.
			if (m_bIntroFinished) 
			{
				m_nStarsTotalCollected = value;
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the game sessions.
	/// </summary>
	public static int GameSessions {
		get{ return m_nGameSessions; }
		set{
			m_nGameSessions = value;
			PlayerPrefsWrapper.SetIntSecure("Stats_Sessions", m_nGameSessions); 
			
			string sNum = string.Empty;
			// The star bucket is logged only on the 10th session. For example, 300 stars gives
			// "250-499".
			if (m_nGameSessions == 10)
			{
				if (m_nStarsTotalCollected < 100) {
					sNum = "0-99";
				} else if (m_nStarsTotalCollected <	 250) {
					sNum = "100-249";
				} else if (m_nStarsTotalCollected <	 500) {
					sNum = "250-499";
				} else if (m_nStarsTotalCollected <	1000) {
					sNum = "500-999";
				} else if (m_nStarsTotalCollected <	2000) {
					sNum = "1000-1999";
				} else {
					sNum = "2000+";
				}
			}
			if (sNum != string.Empty)
				LogEvent("Stars_Collected", "num", sNum);

			sNum = string.Empty;
			// Each bucket is logged only on the first session that enters it, so sessions 4, 5,
			// 7-10 and 12-20 log nothing. Session 6 logs "6T-10T".
			if (m_nGameSessions == 1) {
				sNum = "1T";
				LogEvent("FirstLaunch");
			}else if (m_nGameSessions == 2) {
				sNum = "2T";
			}else if (m_nGameSessions == 3) {
				sNum = "3T-5T";
			}else if (m_nGameSessions == 6) {
				sNum = "6T-10T";
			}else if (m_nGameSessions == 11) {
				sNum = "11T-20T";
			}else if (m_nGameSessions == 21) {
				sNum = "21T+";
			}
			if (sNum != string.Empty)
				LogEvent("Stage_Started", "launches", sNum);
			
			// Launched after ships lost logged
			if (m_bAllShipsLostLogged)
			{
				LaunchAfterShipsLost(); 
			}
			
			// For stage 1 launched logged
			if (GameSettings.SelectedStage == 1)
			{
				// This counts sessions that begin with stage 1 selected. The increment goes
				// through the setter, so it is stored.
				Stage1Launched++;
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the game sessions after tutorial.
	/// </summary>
	/// <value>The game sessions after tutorial.</value>
	public static int GameSessionsAfterTutorial {
		get{ return m_nGameSessionsAfterTutorial; }
		set{ 
			// We should use session after tutorial logging only if it was launched before, because
			// we have no comparisons to stay "How many sessions from tutorial"
			if (m_bShopTutorialLaunched)
			{
				m_nGameSessionsAfterTutorial = value;

				if (m_nGameSessionsAfterTutorial == 1)
				{
					LogEvent("FirstLaunch_After_Tutorial");
				}

				PlayerPrefsWrapper.SetIntSecure("Stats_SessionsAfterTutorial", m_nGameSessionsAfterTutorial); 
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the stage1 launched.
	/// </summary>
	/// <remarks>Do not try show ads in selected situation while have not launched 1-2</remarks>
	public static int Stage1Launched {
		get{ return m_nStage1Launched; }
		set{
			m_nStage1Launched = value;
			PlayerPrefsWrapper.SetIntSecure("Stats_Stage1Launched", m_nStage1Launched);
		}
	}
	
	/// <summary>
	/// Should be called when Intro started
	/// </summary>
	public static void IntroLaunched() {
		// This is logged and stored at most once per install. Later calls do nothing.
		if (!m_bIntroLaunched) {
			m_bIntroLaunched = true;

			LogEvent("Intro_Started");
			PlayerPrefsWrapper.SetIntSecure("Stats_IntroStarted", 1);
		}
	}
	
	/// <summary>
	/// Should be called when Intro was skiped or passed
	/// </summary>
	public static void IntroFinished() {
		if (!m_bIntroFinished) {
			m_bIntroFinished = true;

			LogEvent("Intro_Finished");
			PlayerPrefsWrapper.SetIntSecure("Stats_IntroFinished", 1);
		}
	}
	
	/// <summary>
	/// Should be called when 1-2 stage was finished
	/// </summary>
	public static void Stage1Finished() {
		if (!m_bStage1Finished) {
			m_bStage1Finished = true;

			PlayerPrefsWrapper.SetIntSecure("Stats_Stage1Finished", 1);
			
			string sNum = string.Empty;
				// This buckets how many times stage 1 was launched before its first completion.
				// For example, 7 launches gives "4-9". Every branch sets sNum, so the event always
				// goes out.
				if		(m_nStage1Launched <=  3) 	sNum = "1-3";
			else 	if	(m_nStage1Launched <=  9) 	sNum = "4-9";
			else 	if	(m_nStage1Launched <= 20)	sNum = "10-20";
			else 								sNum = "21+";
			if (sNum != string.Empty)
				LogEvent("Stage1_Completed", "launches", sNum);
		}
	}
	
	/// <summary>
	/// Should be called when user starts 
	/// playing stage after intro
	/// </summary>
	public static void ShopVisited() {
		// At least one session after the shop tutorial is required. With 0 the call is ignored and
		// can succeed on a later call. For example, 4 sessions gives "3-5".
		if (!m_bShopVisited && m_nGameSessionsAfterTutorial > 0) {
			m_bShopVisited = true;
			
			PlayerPrefsWrapper.SetIntSecure("Stats_ShopVisited", 1);
			
			string sNum = string.Empty;
			if	(m_nGameSessionsAfterTutorial == 1)  sNum = "1";
			else if (m_nGameSessionsAfterTutorial == 2)  sNum = "2";
			else if (m_nGameSessionsAfterTutorial <= 5)  sNum = "3-5";
			else                                     	 sNum = "6+";
			if (sNum != string.Empty)
				LogEvent("Shop_Revisited", "launches", sNum);
		}
	}
	
	public static void ShopTutorialLaunched()
	{
		if (!m_bShopTutorialLaunched) {
			// The in-memory count restarts at 0, so the next increment lands on 1 and logs the
			// first launch after the tutorial.
			m_bShopTutorialLaunched = true;
			// Undefinitely SessionAfterTutorialCount = X while it is not equal 0
			m_nGameSessionsAfterTutorial = 0; 
			PlayerPrefsWrapper.SetIntSecure("Stats_ShopTutorialLaunched", 1);
		}
	}
	
	/// <summary>
	/// Set or reset "All ships lost" event
	/// </summary>
	/// <param name='bLost'>
	/// B lost.
	/// </param>
	public static void AllShipsLost(bool bLost) {
		// For first call (post last major fight event) log event show "how many hours passed from last load"
		if (!m_bAllShipsLostLogged && bLost)
		{
			// The ships-lost event is logged once per install, bucketed by total play time in
			// hours. For example, 1800 s gives "0-1" and 7200 s gives "1-5".
			m_bAllShipsLostLogged = true;
			
			PlayerPrefsWrapper.SetIntSecure("Stats_AllShipsLostLogged", 1);
			
			string sNum = string.Empty;
			if (TotalGameTime <= 60 * 60)
				sNum = "0-1";
			else 
				if (TotalGameTime <= 5 * 60 * 60)
					sNum = "1-5";
			else
				sNum = "5+";
			if (sNum != string.Empty)
				LogEvent("ShipsLost", "hours", sNum);
		}
		
		// The flag is written only when it changes, so repeated calls with the same value store
		// nothing.
		if(m_bAllShipsLost != bLost) 
		{
			m_bAllShipsLost = bLost;
			PlayerPrefsWrapper.SetIntSecure("Stats_AllShipsLost", bLost ? 1 : 0);
		}
	}

	/// <summary>
	/// Call this method when player select action after all ships lost
	/// </summary>
	/// <param name='action'>
	/// Desired action
	/// </param>
	public static void ActionAfterShipsLost(eShipLostAction action)
	{
		// The choice is logged only while ships are lost, and logging it clears the flag. A second
		// call for the same loss logs nothing.
		if (m_bAllShipsLost) {
			LogEvent("ShipsLost_Action", "type", action.ToString());
			
			AllShipsLost(false);
		}
	}
	
	/// <summary>
	/// Launch after ships lost.
	/// </summary>
	private static void LaunchAfterShipsLost()
	{
		if (!m_bLaunchAfterShipsLost) {
			m_bLaunchAfterShipsLost = true;
			PlayerPrefsWrapper.SetIntSecure("Stats_LaunchAfterShipsLost", 1);
			
			LogEvent("Launch_After_ShipsLost");
		}
	}
	
	public static int StagesCompleted {
		get { 
			// The key depends on the current stage name and difficulty, so GameSettings must
			// already point at the stage. The getter and setter build the same key.
			string stageName = "Stats_" + GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Completed";
			return PlayerPrefsWrapper.GetIntSecure(stageName, 0); 
		}
		set{ 
			string stageName = GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Completed";
			PlayerPrefsWrapper.SetIntSecure("Stats_" + stageName, value); 
			
			// For first level - special log
			if (GameSettings.SelectedStage == 1 ) {
				Stage1Finished();
			}
			
			// Event: ID Core Stage_Completed
			string sStageValue = (GameSettings.IsSelectedBonusStage ? "Bonus" : string.Empty) + GameSettings.SelectedStage.ToString("D2") + "_" + GameSettings.SelectedDifficulty.ToString();
			LogEvent("Stage_Completed", "stage", sStageValue);
		}
	}
	
	public static int StagesFailed {
		get{ 
			string stageName = "Stats_" + GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Failed";
			return PlayerPrefsWrapper.GetIntSecure(stageName, 0); 
		}
		set{ 
			string stageName = GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Failed";
			PlayerPrefsWrapper.SetIntSecure("Stats_" + stageName, value); 
			
			// Event: ID Core Stage_Failed
			string sStageValue = (GameSettings.IsSelectedBonusStage ? "Bonus" : string.Empty) + GameSettings.SelectedStage.ToString("D2") + "_" + GameSettings.SelectedDifficulty.ToString();
			LogEvent("Stage_Failed", "stage", sStageValue);
		}
	}
	
	public static void CloudEnabled() {
		if(!m_bCloudEnabled) {
			m_bCloudEnabled = true;

			LogEvent("CloudEnabled");
			PlayerPrefsWrapper.SetIntSecure("Stats_CloudEnabled", 1);
		}
	}
	
	/// <summary>
	/// Saves to PlayerPrefs
	/// </summary>
	public static void Save() {
		PlayerPrefsWrapper.SetIntSecure("Stats_TotalXP", m_nStarsTotalCollected);

		// Prepare play session time to save
		float fTime = Time.realtimeSinceStartup;
		// Time since the last Save or resume is folded into the total and the clock restarts, so
		// calling Save twice does not count the same seconds twice.
		m_fTotalGameTime += fTime - m_fSessionStartTime;
		m_fSessionStartTime = fTime;
		
		PlayerPrefsWrapper.SetFloatSecure("Stats_TotalGameTime", m_fTotalGameTime);
	}
	
	/// <summary>
	/// Resets everything
	/// </summary>
	public static void Reset() {
		// Only stars and play time are cleared, and only in memory. Nothing is stored until the
		// next Save, and other counters and flags are kept.
		m_nStarsTotalCollected = 0;
		m_fTotalGameTime = 0f;
		m_fSessionStartTime = Time.realtimeSinceStartup;
	}
	
	private static void LogEvent(string sEvent, string sKey, string sValue) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add(sKey, sValue);
		LogEvent(sEvent, parameters);
	}
	
	private static void LogEvent(string sEvent, Dictionary<string, string> parameters) {
		FlurryWrapper.logEvent(sEvent, parameters, false);
	}
	
	private static void LogEvent(string sEvent) {
		FlurryWrapper.logEvent(sEvent, false);
	}
	
	/// <summary>
	/// Callback on play authentication event
	/// </summary>
	private void EvPlayerAuthenticated()
	{
		// Analytics is tied to the platform player id each time authentication is reported.
		FlurryWrapper.SetUserID(IDGameCenterWrapper.singleton.GetPlayerIdentifier());
	}
}
