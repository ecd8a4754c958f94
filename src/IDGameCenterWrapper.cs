/*
 * Provides leaderboard, achievement and friend services as a singleton MonoBehaviour; in this base
 * form each request is answered with fixed or random local data and reported through static
 * events, and virtual members let a derived class replace that behaviour. Best scores and
 * achievement progress live in in-memory dictionaries, which are restored from secure PlayerPrefs
 * in Awake of the first instance and written back whenever the application pauses. A show request
 * made before sign-in stores a callback that EvPlayerAuthenticated runs after a successful sign-in
 * and EvPlayerAuthenticatedFailed discards. Results reach callers only through the static events,
 * raised by the protected Fire and Ev helpers, each of which does nothing when there are no
 * subscribers. The nested GCFriend class carries one player's id, alias, score, rank and avatar
 * data and can save and load itself in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Prime31;

/// <summary>
/// Singleton handling comes from TSingleton, and Awake compares this against singleton so only the
/// first instance loads the caches; every event is static, so subscribers get results whichever
/// instance raises them.
/// </summary>
public class IDGameCenterWrapper : TSingleton<IDGameCenterWrapper>
{
	//==========================================================================================
	//EVENTS
	//==========================================================================================
	#region Events
	/////////////////////////////////Login Event/////////////////////////////////
	public static event Action EventPlayerAuthenticated;
	/// <summary>
	/// Raised by EvPlayerAuthenticatedFailed after it has dropped any pending login callbacks; the
	/// error text is not passed on.
	/// </summary>
	public static event Action EventPlayerAuthenticatedFailed;

	//////////////////////////////Load Friends Event/////////////////////////////
	public static event Action<string, Dictionary<string, GCFriend>> EventFinishedRetrieveAppFriends;
	/// <summary>
	/// Raised by EvFailedRetrievedAppFriends, which then also raises
	/// EventRetrieveScoresForPlayerIdFailed with the error text this event does not carry.
	/// </summary>
	public static event Action EventFailedRetrieveAppFriends;
	public static event Action EventNoAppFriendsRetrieved;

	////////////////////////////Load Profile Picture Event///////////////////////
	public static event Action<string /*strPhotoTitle or Photo key*/> EventProfilePhotoLoaded;

	/////////////////////////////////Load Score Event/////////////////////////////
	public static event Action<Dictionary<string /*id*/, GCFriend /*name*/>> EventRetrieveFriendsFinished;
	/// <summary>
	/// RetrieveFriendsData raises this right after EventRetrieveFriendsFinished, and both receive
	/// the same dictionary instance.
	/// </summary>
	public static event Action<Dictionary<string /*id*/, GCFriend /*name*/>> EventRetrievePlayersDataFinished;
	/// <summary>
	/// EvLoadFriendsDataFailed raises this and then EventRetrievePlayersDataFailed with the same
	/// error string.
	/// </summary>
	public static event Action<string /*strError*/> EventRetrieveFriendsFailed;
	public static event Action<string /*strError*/> EventRetrievePlayersDataFailed;
	//-----------------------------------------------------------------
	public static event Action<GCFriend /*gcFriend*/> EventLocalPlayerScoreRetrievedSuccess; 
	/// <summary>
	/// Carries the leaderboard id along with the error, so a handler can tell which board failed.
	/// </summary>
	public static event Action<string /*strLeaderabardID*/, string /*strError*/> EventLocalPlayerScoreRetrievedFailed;

	public static event Action<GCFriend /*gcFriend*/> EventPlayerIDScoreRetrievedSuccess;
	public static event Action<string /*strError*/> EventPlayerIDScoreRetrievedFailed;
	//-----------------------------------------------------------------
	public static event Action<string /*strCategory*/> EventReportScoreFinished;
	public static event Action<string /*strError*/> EventReportScoreFailed;
	//-----------------------------------------------------------------
	public static event Action<List<GCFriend>> EventRetrieveScoresForPlayerIdLoaded;
	public static event Action<string /*strError*/> EventRetrieveScoresForPlayerIdFailed;
	//-----------------------------------------------------------------

	/////////////////////////////ReportTournamentScore////////////////////////////
	public static event Action<bool /*bSuccess*/, string /*error message*/> EventReportGlobalTournamentScore;
	/// <summary>
	/// Both tournament events are handed to IDLeaderboards as callbacks by ReportTournamentScore
	/// rather than raised by a Fire helper here.
	/// </summary>
	public static event Action<bool /*bSuccess*/, string /*error message*/> EventReportRegionalTournamentScore;

	#endregion
	//==========================================================================================
	//VARIABLES
	//==========================================================================================
	#region Variables
	protected bool m_bSystemAllowChallenges    = false;

	/// <summary>
	/// Parameterless action to run after a successful sign-in; ShowLeaderboard() and
	/// ShowAchievements() set it when the player is not authenticated, and both
	/// EvPlayerAuthenticated and EvPlayerAuthenticatedFailed clear it.
	/// </summary>
	protected Action m_LoginCallback = null;
	/// <summary>
	/// String-taking counterpart of m_LoginCallback, paired with m_strLoginCallback_val, which
	/// holds the argument it is called with; the two are set and cleared together.
	/// </summary>
	protected Action<string> m_LoginCallback_string = null;
	protected string m_strLoginCallback_val = string.Empty;

	/// <summary>
	/// Keeps the best score per leaderboard: CacheScore raises an entry but never lowers it.
	/// </summary>
	protected Dictionary<string, long>				m_vCashedLeaderboards 	= new Dictionary<string, long>();	//<leaderboardName, val>
	/// <summary>
	/// An entry here marks an achievement as finished; ReportAchievement adds one only at 100
	/// percent or more, and once present the achievement ignores every further report.
	/// </summary>
	protected Dictionary<string, float> m_vCompletedAchievements	= new Dictionary<string, float>();	//<achievement_key, percent>

	/// <summary>
	/// Latest reported percent per achievement; CacheAchievements overwrites it on each report,
	/// including with a lower value.
	/// </summary>
	protected Dictionary<string, float>				m_vCashedAchievements 	= new Dictionary<string, float>();	//<achievement_key, percent>
	/// <summary>
	/// Replaced by a copy in DelayRetrieveAppFriends and cleared and refilled by RetrieveFriends;
	/// IsFriend, GetFriend, GetAllFriends and NumFriends all read it.
	/// </summary>
	protected Dictionary<string, GCFriend>			m_vFriends 				= new Dictionary<string, GCFriend>();//<id, name>
	
	//This is app_friend leaderboard dictionary
	protected Dictionary<string, Dictionary<string, GCFriend>> m_vAppGCFriends = new Dictionary<string, Dictionary<string, GCFriend>>();	//<Leadeboard_ID<ID,_Alias>>
	#endregion
	//==========================================================================================
	//PUBLIC PROPERTIES
	//==========================================================================================
	#region Properties
	public bool		SystemAllowChallenges	{ get { return m_bSystemAllowChallenges; } }

	/// <summary>
	/// Virtual, so a derived class can return its own service name; the base returns the editor
	/// name.
	/// </summary>
	public virtual string ServiceName
	{
		get
		{
			return "Unity Editor";
		}
	}

	public virtual string ShortServiceName
	{
		get
		{
			return "U3D";
		}
	}

	/// <summary>
	/// Backed by PlayerPrefs key GC_Canceled rather than a field, so the flag survives restarts; a
	/// sign-in failure whose error contains cancelled or disabled sets it, and every successful
	/// sign-in clears it.
	/// </summary>
	public bool	WasCancelPressed
	{
		set
		{
			PlayerPrefs.SetInt("GC_Canceled", value == true ? 1 : 0);
		}
		get
		{
			//codeblock -------------------
			return (PlayerPrefs.GetInt("GC_Canceled", 0) == 1) ? true : false;
			//-----------------------------
		}
	}

	public int NumFriends { get { return m_vFriends.Count; } }
	/// <summary>
	/// Counts leaderboards in m_vAppGCFriends, not players; after DelayRetrieveAppFriends it is 1,
	/// because that coroutine clears the dictionary before adding one board.
	/// </summary>
	public int NumAppFriends  { get { return m_vAppGCFriends.Count; } }
	#endregion
	//==========================================================================================
	//PROTECTED METHODS
	//==========================================================================================
	#region Methods
	
	//---------------------------------------------------------------------------------------
	protected override void Awake ()
	{
		//code ---------------
		base.Awake();

		if(this == singleton)//if this is the first instance (not the excess)....
		{
			//---
			LoadCachedLeaderboards();
			//---
			LoadCachedAchievements();
		}
	}

	//---------------------------------------------------------------------------------------
	protected override void OnDestroy()
	{
		//code--
		base.OnDestroy ();
	}

	//+++++++++++++++++++++++++++++++++++++++++++++++++
	protected virtual void OnApplicationPause(bool bPause)
	{
		//code -----------------------
		if(bPause == true)
		{
			//---
			SaveCashedLeaderboards();
			//---
			SaveCashedAchievements();
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual bool IsGameCenterReady()
	{
		//code ---------------------
		return true;
	}

	//---------------------------------------------------------------------------------------
	public virtual bool IsPlayerAuthenticated()
	{
		//code ---------------------
		return true;
	}

	//---------------------------------------------------------------------------------------
	public virtual void LoginToGameCenter()
	{
		//code ------------

		if(EventPlayerAuthenticated != null)
		{
			// The base class raises the success event directly instead of going through
			// EvPlayerAuthenticated, so stored login callbacks are not run from here; since the
			// base IsPlayerAuthenticated returns true, the show methods never store one in the
			// base form.
			EventPlayerAuthenticated();
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void SignOut()
	{
		//code ------------
	}

	//++++++++++++++++++++++++++++++++++++++++++++++++++++
	public bool IsFriend(string strPlayerID)
	{
		//code ------------------
		return m_vFriends.ContainsKey(strPlayerID);
	}

	//---------------------------------------------------------------------------------------
	public virtual string GetPlayerIdentifier()
	{
		//code-------------------------
		return ("ID_" + SystemInfo.deviceName);
	}

	//---------------------------------------------------------------------------------------
	public virtual string GetPlayerAlias()
	{
		//code -----------------------
		return SystemInfo.deviceName;
	}

	//---------------------------------------------------------------------------------------
	public virtual Texture2D GetPlayerPhoto(string strPlayedID)
	{
		//code----------------
		return null;
	}

	//---------------------------------------------------------------------------------------
	public virtual void LoadProfilePhotoForLocalPlayer()
	{
		//code-------------------------
	}

	/// <summary>
	/// The returned dictionary is new, so callers can add or remove entries without touching
	/// m_vFriends, but the GCFriend objects are shared and edits to them show up everywhere.
	/// </summary>
	public Dictionary<string /*playerID*/, GCFriend /*Alias*/> GetAllFriends()
	{
		//code -------------------
		return new Dictionary<string, GCFriend>(m_vFriends);
	}

	//++++++++++++++++++++++++++++++++++++++++++++
	public virtual void ShowLeaderboard()
	{
		//code ---------
		if(IsPlayerAuthenticated() == true)
		{
			// When authenticated, this path calls SubmitSavedScore, which does nothing in the base
			// form and is virtual for derived classes.
			SubmitSavedScore();
		}
		else if(IsGameCenterReady() == true)
		{
			// The method group binds to the parameterless overload because m_LoginCallback is an
			// Action; EvPlayerAuthenticated calls it after sign-in, and the call repeats the
			// authentication check. If Game Center is not ready either, nothing is stored and the
			// request is dropped without any event.
			m_LoginCallback = ShowLeaderboard;
			LoginToGameCenter();
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void ShowLeaderboard(string strLeaderboardID)
	{
		//code -----------------
		if(IsPlayerAuthenticated() == true)
		{
			SubmitSavedScore();
		}
		else if(IsGameCenterReady() == true)
		{
			// Binds to the string overload through the Action<string> field; the leaderboard id is
			// kept in m_strLoginCallback_val so the retry after sign-in targets the same board.
			m_LoginCallback_string = ShowLeaderboard;
			m_strLoginCallback_val = strLeaderboardID;
			LoginToGameCenter();
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void ShowAchievements()
	{
		//code ----------
		if(IsPlayerAuthenticated() == true)
		{
			SubmitSavedAchievements();
		}
		else if(IsGameCenterReady() == true)
		{
			// Deferred the same way as ShowLeaderboard(): it is retried once after a successful
			// sign-in, and it is dropped when neither authenticated nor ready.
			m_LoginCallback = ShowAchievements;
			LoginToGameCenter();
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void ShowGCPanel()
	{
		//code------------------------
	}

	//+++++++++++++++++++++++++++++++++++++++
	public virtual void ReportScore(long lScore, string strLeaderboardName, bool bReportOnFacebook)
	{
		//code ---------------
		CacheScore(lScore, strLeaderboardName);

		if(IsPlayerAuthenticated() == true)
		{
			// The score is cached before this check, so a report made while signed out still
			// updates the cached best; only the finished event depends on sign-in, and no failure
			// event is raised when signed out.
			FireEventReportScoreFinished(strLeaderboardName);
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void  IssueScoreChallenge(int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage)
	{
		//code------------
	}

	//---------------------------------------------------------------------------------------
	public virtual void ReportAchievement(string strAchievementID)
	{
		//code -------------
		ReportAchievement(strAchievementID, 100f);
	}

	//---------------------------------------------------------------------------------------
	public virtual void ReportAchievement(string strAchievementID, float fPercent)
	{
		//code -----------------
		if(m_vCompletedAchievements.ContainsKey(strAchievementID) == false)
		{
			// Example: reporting 50 caches 50 and leaves the achievement open; a later 100 marks
			// it completed and caches 100; any report after that, even 40, is skipped by the outer
			// check.
			if(fPercent >= 100f)
			{
				m_vCompletedAchievements.Add(strAchievementID, fPercent);
			}

			CacheAchievements(strAchievementID, fPercent);
			
			if(IsPlayerAuthenticated() == true)
			{
			}
		}
	}

	//++++++++++++++++++++++++++++++++++++++++++
	public virtual void RetrieveAppFriends(string strLeadernboardID, int nStartIndex, int nRange)//Called on leaderboard open
	{
		//code-------------------------------
		try
		{
			// The coroutine runs on this MonoBehaviour, so the result arrives through
			// EventFinishedRetrieveAppFriends on a later frame, never before this call returns.
			StartCoroutine(DelayRetrieveAppFriends(strLeadernboardID, nStartIndex, nRange));
		}
		catch(Exception e)
		{
			// Only exceptions thrown while the coroutine is being started are caught and logged;
			// anything raised later inside DelayRetrieveAppFriends is outside this try block.
			Debug.LogError("Error -> RetrieveAppFriends -> " + e.Message);
		}
	}

	//---------------------------------------------------------------------------------------
	IEnumerator DelayRetrieveAppFriends(string strLeadernboardID, int nStartIndex, int nRange)
	{
		//code --------------------------------
		yield return(new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f)));

		// After a random wait of 0.5 to 2 seconds the result is a fixed table of fourteen entries,
		// with ranks 1 to 14 and values falling by 100, from 1400 down to 100; the keys must stay
		// unique, because Add throws on a repeat.
		Dictionary<string, GCFriend> app_friends = new Dictionary<string, GCFriend>();
		//---
		app_friends.Add("ID_PLAYER01", new GCFriend(true, "ID_PLAYER01", "NOVA DE CODER", string.Empty, 1400, 1));	
		app_friends.Add("ID_PLAYER02", new GCFriend(true, "ID_PLAYER02", "QUILL QUIL QQUIL QUILQUIL QUIL QUIL", string.Empty, 1300, 2));																		
		app_friends.Add("ID_PLAYER03", new GCFriend(true, "ID_PLAYER03", "PZUREK PIZZA", string.Empty, 1200, 3));
		app_friends.Add("ID_PLAYER04", new GCFriend(true, "ID_PLAYER04", "ROBONATOR", string.Empty, 1100, 4));
		app_friends.Add("ID_PLAYER05", new GCFriend(true, "ID_PLAYER05", "ZIGGY Z", string.Empty, 1000, 5));
		app_friends.Add("ID_PLAYER06", new GCFriend(true, "ID_PLAYER06", "ORSON", string.Empty, 900, 6));
		app_friends.Add("ID_PLAYER07", new GCFriend(true, "ID_PLAYER07", "FELIX", string.Empty, 800, 7));
		app_friends.Add("ID_PLAYER08", new GCFriend(true, "ID_PLAYER08", "HUGO", string.Empty, 700, 8));	
		app_friends.Add("ID_PLAYER09", new GCFriend(true, "ID_PLAYER09", "ELMER", string.Empty, 600, 9));
		app_friends.Add("ID_PLAYER10", new GCFriend(true, "ID_PLAYER10", "DEXTER", string.Empty, 500, 10));
		app_friends.Add("ID_PLAYER11", new GCFriend(true, "ID_PLAYER11", "BRUNO", string.Empty, 400, 11));
		app_friends.Add("ID_SEKRETARKA", new GCFriend(true, "ID_SEKRETARKA", "SEKRETARKA", string.Empty, 300, 12));		
		app_friends.Add("ID_DREAMS", new GCFriend(true, "ID_DREAMS", "JOHN DOE JOHN DOE JOHN DOE JOHN DOE", string.Empty, 200, 13));
		app_friends.Add("ID_PLAYER14", new GCFriend(true, "ID_PLAYER14", "PREZES", string.Empty, 100, 14));
		
		//---
		m_vAppGCFriends.Clear();
		// m_vAppGCFriends was cleared just above, so only the requested leaderboard remains;
		// afterwards GetAppFriends and GetAppFriend return null for any other id.
		m_vAppGCFriends.Add(strLeadernboardID, app_friends);
		// m_vFriends gets its own dictionary built from the table, so adding or removing entries
		// in one does not change the other; the GCFriend objects themselves are shared.
		m_vFriends = new Dictionary<string, GCFriend>(app_friends);

		// Passes the stored dictionary itself, so a handler that edits it changes what
		// GetAppFriends and GetAppFriend return later.
		FireEventFinishedRetrieveAppFriends(strLeadernboardID, m_vAppGCFriends[strLeadernboardID]);
	}

	//+++++++++++++++++++++++++++++++++++++++++++++++++
	//Get FriendList...
	public virtual void RetrieveFriends(bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		//code ---------------
		m_vFriends.Clear();
		//---
		m_vFriends.Add("ID_PLAYER01", new GCFriend(true, "ID_PLAYER01", "NOVA NOVANOVA  NOVA NOVA NOVA NOVA", string.Empty, 1400, 1));	
		// The dictionary was cleared first, so repeated calls do not hit Add's exception on
		// existing keys; fifteen fixed entries are added, ranked 1 to 15.
		m_vFriends.Add("ID_PLAYER02", new GCFriend(true, "ID_PLAYER02", "级别任务完成", string.Empty, 1100, 2));																		
		m_vFriends.Add("ID_PLAYER03", new GCFriend(true, "ID_PLAYER03", "GIDEON GIDEON GIDEON GIDEON GIDEON", string.Empty, 1200, 3));
		m_vFriends.Add("ID_PLAYER04", new GCFriend(true, "ID_PLAYER04", "ROBONATOR", string.Empty, 1100, 4));
		m_vFriends.Add("ID_PLAYER05", new GCFriend(true, "ID_PLAYER05", "ZIGGY", string.Empty, 1000, 5));
		m_vFriends.Add("ID_PLAYER06", new GCFriend(true, "ID_PLAYER06", "ORSON", string.Empty, 900, 6));
		m_vFriends.Add("ID_PLAYER07", new GCFriend(true, "ID_PLAYER07", "FELIX", string.Empty, 800, 7));
		m_vFriends.Add("ID_PLAYER08", new GCFriend(true, "ID_PLAYER08", "HUGO", string.Empty, 700, 8));	
		m_vFriends.Add("ID_PLAYER09", new GCFriend(true, "ID_PLAYER09", "ELMER", string.Empty, 600, 9));
		m_vFriends.Add("ID_PLAYER10", new GCFriend(true, "ID_PLAYER10", "DEXTER", string.Empty, 500, 10));
		m_vFriends.Add("ID_PLAYER11", new GCFriend(true, "ID_PLAYER11", "BRUNO", string.Empty, 400, 11));
		m_vFriends.Add("ID_SEKRETARKA", new GCFriend(true, "ID_SEKRETARKA", "SEKRETARKA", string.Empty, 300, 12));
		m_vFriends.Add("ID_DREAMS", new GCFriend(true, "ID_DREAMS", "JOHN DOE", string.Empty, 200, 13));
		m_vFriends.Add("ID_PLAYER14", new GCFriend(true, "ID_PLAYER14", "PREZES", string.Empty, 100, 14));	
		m_vFriends.Add("ID_PLAYER15", new GCFriend(true, "ID_PLAYER15", "CASPER", string.Empty, 50, 15));
		//---
		FireEventRetrieveFriendsFinished(m_vFriends);
	}

	//---------------------------------------------------------------------------------------
	public virtual void RetrieveFriendsData(string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		//code -------------------
		FireEventRetrieveFriendsFinished(m_vFriends);
		// Both events receive the internal m_vFriends dictionary rather than a copy, so handlers
		// see, and can change, the live friend list.
		FireEventRetrievePlayersDataFinished(m_vFriends);
	}

	//---------------------------------------------------------------------------------------
	public virtual void RetrieveLocalPlayerScore(string strLeaderboardID, bool bOnlyFriends = false)
	{
		//codeblock ---------------------
		GCFriend gcTemp = new GCFriend(true, GetPlayerIdentifier(), GetPlayerAlias(), string.Empty);
		// Rank 14 and value 100 are fixed whatever the leaderboard id; the identity comes from
		// GetPlayerIdentifier and GetPlayerAlias, both built from SystemInfo.deviceName, so a
		// device named Box reports id ID_Box and alias Box.
		gcTemp._Rank 		= 14;
		gcTemp._Value 	= 100;
		gcTemp._Category = strLeaderboardID;

		FireEventLocalPlayerScoreRetrievedSuccess(gcTemp);
	}

	//---------------------------------------------------------------------------------------
	public virtual void RetrievePlayerIDScore(string strLeaderboardID, string strPlayerID)
	{
		//codeblock ---------------------
		GCFriend gcTemp = new GCFriend(true, strPlayerID, "Alias_" + strPlayerID, string.Empty);
		// The alias is built from the id, so id P9 gives Alias_P9; rank 7 and value 1000 are
		// fixed, and the leaderboard id is copied into _Category.
		gcTemp._Rank 		= 7;
		gcTemp._Value 	= 1000;
		gcTemp._Category = strLeaderboardID;

		FireEventPlayerIDScoreRetrievedSuccess(gcTemp);
	}

	//---------------------------------------------------------------------------------------
	public virtual void RetrieveScoresForPlayerIds(string[] strPlayerIdArray, string strLeaderboardId)
	{
		//codeblock--------------------
		List<GCFriend> vFriendsScores 	= new List<GCFriend>();
		// The integer overload of Random.Range excludes its upper bound, so 0 to 49 entries are
		// produced; with 0 the loaded event still fires, with an empty list.
		int nNumFriends 				= UnityEngine.Random.Range(0, 50);

		//---
		for(int nCnt = 0; nCnt < nNumFriends; nCnt++)
		{
			// Entry n gets id ID_RAND_FRIEND_n, alias RAND_FRIENDn, value 1400 and rank n + 1, so
			// the third entry (n = 2) has rank 3.
			vFriendsScores.Add(new GCFriend(true, ("ID_RAND_FRIEND_" + nCnt), ("RAND_FRIEND" + nCnt), string.Empty, 1400, nCnt + 1));
		}

		//---
		FireEventRetrieveScoresForPlayerIdLoaded(vFriendsScores);
	}

	//++++++++++++++++++++++++++++++++++++++++++++++++
	public GCFriend GetAppFriend(string strLeaderboardID, string strFriendID)
	{
		//code------------------------------------
		if(string.IsNullOrEmpty(strLeaderboardID) == false && 
			m_vAppGCFriends.ContainsKey(strLeaderboardID) == true && 
			string.IsNullOrEmpty(strFriendID) == false && 
			m_vAppGCFriends[strLeaderboardID].ContainsKey(strFriendID) == true)
		{
			// Reached only when all four checks pass; a null or empty id, an unknown leaderboard
			// or a player missing from it gives null instead of an exception.
			return m_vAppGCFriends[strLeaderboardID][strFriendID];
		}

		return null;
	}

	//---------------------------------------------------------------------------------------
	public Dictionary<string, GCFriend> GetAppFriends(string strLeaderboardID)
	{
		//code ------------------------------------
		if(string.IsNullOrEmpty(strLeaderboardID) == false && m_vAppGCFriends.ContainsKey(strLeaderboardID) == true)
		{
			// Returns the stored dictionary, not a copy, unlike GetAllFriends, so edits by the
			// caller change the cached board.
			return m_vAppGCFriends[strLeaderboardID];
		}

		return null;
	}

	//---------------------------------------------------------------------------------------
	public GCFriend GetFriend(string strFriendID)
	{
		//code --------
		Debug.Log(Json.jsonEncode(m_vFriends));

		// The whole friend dictionary is written to the log as JSON before this lookup on every
		// call; a missing id gives null, while a null id makes ContainsKey throw
		// ArgumentNullException.
		if(m_vFriends.ContainsKey(strFriendID) == true)
		{
			return m_vFriends[strFriendID];
		}

		return null;
	}

	//============================================================================================================
	public GCFriend	GetFriendToBeat(string strLeaderboardID, int nScore)
	{
		//code --------------------
		return null;
	}

	//============================================================================================================
	protected void CacheAchievements(string strAchievementName, float fPercent)
	{
		//codeblock -----------------------
		if(m_vCashedAchievements.ContainsKey(strAchievementName) == true)
		{
			// Overwrites unconditionally, so a lower percent replaces a higher one; the caller
			// decides whether to call at all, as ReportAchievement does for completed
			// achievements.
			m_vCashedAchievements[strAchievementName] = fPercent;
		}
		else
		{
			m_vCashedAchievements.Add(strAchievementName, fPercent);
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void SubmitSavedAchievements()
	{
		//code -------------
	}

	//---------------------------------------------------------------------------------------
	public virtual bool IsAchievementCompleted(string strAchievementID)
	{
		//code -------------
		return m_vCompletedAchievements.ContainsKey(strAchievementID);
	}

	//---------------------------------------------------------------------------------------
	public virtual void ResetAchievements()
	{
		//code----------------------
	}

	//---------------------------------------------------------------------------------------
	protected void SaveCashedAchievements()
	{
		//codeblock ----------------------------
		int nNumAchievements = m_vCashedAchievements.Count;

		//---
		if(nNumAchievements > 0)
		{
			// Entries are written under consecutive indices 0 to Count minus 1 together with the
			// count, which LoadCachedAchievements uses to read them back; when the dictionary is
			// empty nothing is written, not even the count.
			Dictionary<string, float>.Enumerator csEnum = m_vCashedAchievements.GetEnumerator();

			//---
			PlayerPrefsWrapper.SetIntSecure("NumCashedAchievements", nNumAchievements);

			//---
			for(int nCnt = 0; csEnum.MoveNext() == true; nCnt++)
			{
				PlayerPrefsWrapper.SetStringSecure("Achieve_Cashed_id" + nCnt, csEnum.Current.Key);
				PlayerPrefsWrapper.SetFloatSecure("Achieve_Cashed_val" + nCnt, csEnum.Current.Value);
			}
		}

		int nCompleteCnt = 0;
		Dictionary<string, float>.Enumerator csEnumComplete = m_vCompletedAchievements.GetEnumerator();
		//---
		while(csEnumComplete.MoveNext() == true)
		{
			// Entries with value 0 are skipped and nCompleteCnt only advances for written ones, so
			// indices stay contiguous: completed {a: 100, b: 0, c: 100} is written as index 0 for
			// a and 1 for c, in enumeration order, with a saved count of 2.
			if(csEnumComplete.Current.Value != 0f)
			{
				PlayerPrefsWrapper.SetStringSecure("Achieve_Complete_id" + nCompleteCnt, csEnumComplete.Current.Key);
				PlayerPrefsWrapper.SetFloatSecure("Achieve_Complete_val" + nCompleteCnt, csEnumComplete.Current.Value);
				nCompleteCnt++;
			}
		}

		//---
		PlayerPrefsWrapper.SetIntSecure("NumCompletedAchievements", nCompleteCnt);
	}

	//---------------------------------------------------------------------------------------
	protected void LoadCachedAchievements()
	{
		//code-------------------------
		int nNumAchievements  = PlayerPrefsWrapper.GetIntSecure("NumCashedAchievements", 0);
		// Reads back what SaveCashedAchievements wrote; a slot whose id comes back empty is
		// skipped rather than cached under an empty key.
		string strTempAchieveName = string.Empty;

		//---
		for(int nCnt = 0; nCnt < nNumAchievements; nCnt++)
		{
			strTempAchieveName = PlayerPrefsWrapper.GetStringSecure("Achieve_Cashed_id" + nCnt, string.Empty);

			if(strTempAchieveName != string.Empty)
			{
				// Goes through CacheAchievements, so a key already in memory is overwritten by the
				// stored percent.
				CacheAchievements(strTempAchieveName, PlayerPrefsWrapper.GetFloatSecure("Achieve_Cashed_val" + nCnt, 0f));
			}
		}

		int nNumCompleted = PlayerPrefsWrapper.GetIntSecure("NumCompletedAchievements", 0);
		//---
		for(int nCnt = 0; nCnt < nNumCompleted; nCnt++)
		{
			strTempAchieveName = PlayerPrefsWrapper.GetStringSecure("Achieve_Complete_id" + nCnt, string.Empty);

			if(strTempAchieveName != string.Empty)
			{
				// Both branches store the saved value; the check only avoids the exception Add
				// throws on an existing key.
				if(m_vCompletedAchievements.ContainsKey(strTempAchieveName) == false)
				{
					m_vCompletedAchievements.Add(strTempAchieveName, PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + nCnt, 0f));
				}
				else
				{
					m_vCompletedAchievements[strTempAchieveName] = PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + nCnt, 0f);
				}
			}
		}
	}

	//---------------------------------------------------------------------------------------
	protected void SaveCashedLeaderboards()
	{
		//codeblock ---------------------------------
		int nNumLeaderboards = m_vCashedLeaderboards.Count;

		if(nNumLeaderboards > 0)
		{
			// The count is written only when there is at least one entry, so with an empty
			// dictionary the stored count keeps whatever value it already had.
			PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard", nNumLeaderboards);
			int nCnt = 0;

			foreach(KeyValuePair<string, long> pCol in m_vCashedLeaderboards)
			{
				PlayerPrefsWrapper.SetStringSecure(("Leaderboard_id" + nCnt), pCol.Key);
				// The long score is stored through SetIntSecure with an int cast, and
				// LoadCachedLeaderboards reads it back with GetIntSecure.
				PlayerPrefsWrapper.SetIntSecure(("Leaderboard_val" + nCnt), (int)pCol.Value);
				nCnt++;
			}
		}
	}


	//============================================================================
	protected void CacheScore(long lScore, string strLeaderboardName)
	{
		//codeblock -----------------------
		if(m_vCashedLeaderboards.ContainsKey(strLeaderboardName) == false)
		{
			// Example: with 500 cached, reporting 300 leaves 500 and reporting 800 stores 800; the
			// first report for a board is stored as given, whatever its value.
			m_vCashedLeaderboards.Add(strLeaderboardName, lScore);
		}
		else if(m_vCashedLeaderboards[strLeaderboardName] < lScore)//if contains key & point is higher then cashed score...
		{
			m_vCashedLeaderboards[strLeaderboardName] = lScore;
		}
	}

	//---------------------------------------------------------------------------------------
	public virtual void SubmitSavedScore()
	{
		//codeblock -------------------
	}
	
	//---------------------------------------------------------------------------------------
	protected void LoadCachedLeaderboards()
	{
		//code -------------------------
		int nNumLeaderboards = PlayerPrefsWrapper.GetIntSecure("NumCashedLeaderboard", 0);
		// Reloaded scores go through CacheScore, so each one can only raise a value already in
		// memory for that board.
		string strTempKey = string.Empty;
		for(int nCnt = 0; nCnt < nNumLeaderboards; nCnt++)
		{
			strTempKey = PlayerPrefsWrapper.GetStringSecure("Leaderboard_id" + nCnt, string.Empty);
			
			if(strTempKey != string.Empty)
			{
				// Once every slot is read the stored count is set to 0, so the same slots are not
				// loaded again on the next start unless a pause saves the dictionary again.
				CacheScore(PlayerPrefsWrapper.GetIntSecure("Leaderboard_val" + nCnt, 0), strTempKey);
			}
		}
		
		// Reset
		PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard", 0);
	}

	//++++++++++++++++++++++++++++++++++++++++++++++
	//++++++++++++++++EVENTS+++++++++++++++++++++++++
	//++++++++++++++++++++++++++++++++++++++++++++++
	protected void EvFailedRetrievedAppFriends(string strError)
	{
		//codeblock------------------------
		if(EventFailedRetrieveAppFriends != null)
		{
			EventFailedRetrieveAppFriends();
		}

		// A failure to fetch app friends is also reported to EventRetrieveScoresForPlayerIdFailed
		// subscribers, with the error text the first event lacks.
		FireEventRetrieveScoresForPlayerIdFailed(strError);
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventFinishedRetrieveAppFriends(string strLeaderboardID, Dictionary<string, GCFriend> vAppGCFriends)
	{
		//code ----------------------------
		if(EventFinishedRetrieveAppFriends != null)
		{
			// Each Fire helper checks for subscribers first, because invoking a null event
			// delegate throws NullReferenceException.
			EventFinishedRetrieveAppFriends(strLeaderboardID, vAppGCFriends);
		}
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventNoAppFriendsRetrieved()
	{
		//code ---------------
		if(EventNoAppFriendsRetrieved != null)
		{
			EventNoAppFriendsRetrieved();
		}
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventProfilePhotoLoaded(string strPlayerID)
	{
		//code ----------------
		if(EventProfilePhotoLoaded != null)
		{
			EventProfilePhotoLoaded(strPlayerID);
		}
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventRetrieveFriendsFinished(Dictionary<string, GCFriend> vFriends)
	{
		//codeblock ----------------------
		if(EventRetrieveFriendsFinished != null)
		{
			EventRetrieveFriendsFinished(vFriends);
		}
	}
	//---------------------------------------------------------------------------------------
	protected void FireEventRetrievePlayersDataFinished(Dictionary<string, GCFriend> vPlayers)
	{
		//codeblock ----------------------
		if(EventRetrievePlayersDataFinished != null)
		{
			EventRetrievePlayersDataFinished(vPlayers);
		}
	}
	//---------------------------------------------------------------------------------------
	protected bool IsEventRetrievePlayersDataFinished()
	{
		//codeblock --------------------------
		return (EventRetrievePlayersDataFinished != null);
	}

	//---------------------------------------------------------------------------------------
	protected virtual void EvPlayerAuthenticated()
	{
		//code --------
		if(m_LoginCallback != null)
		{
			// Pending callbacks run before the success event and are cleared only after they
			// return, so a login callback stored during a callback's own run is wiped straight
			// away.
			m_LoginCallback();
		}
		m_LoginCallback = null;

		if(m_LoginCallback_string != null)
		{
			// The string callback receives the saved leaderboard id; if both kinds are pending,
			// both run, parameterless first.
			m_LoginCallback_string(m_strLoginCallback_val);
		}
		m_strLoginCallback_val = string.Empty;
		m_LoginCallback_string = null;

		// A successful sign-in clears the persisted cancel flag before subscribers are told.
		WasCancelPressed = false;
		if(EventPlayerAuthenticated != null)
		{
			EventPlayerAuthenticated();
		}
	}

	//---------------------------------------------------------------------------------------
	protected virtual void EvPlayerAuthenticatedFailed(string strError)
	{
		//code -------------
		if(strError.Contains("cancelled") == true || strError.Contains("disabled") == true)
		{
			// strError must not be null, because Contains is called on it directly; matching is
			// case-sensitive, so Cancelled with a capital letter leaves the flag unchanged.
			WasCancelPressed = true;
		}

		// Both callbacks are dropped, so a later sign-in does not open what this one was for.
		m_LoginCallback = null;
		m_LoginCallback_string = null;
		m_strLoginCallback_val = string.Empty;
		if (EventPlayerAuthenticatedFailed != null) 
		{
			EventPlayerAuthenticatedFailed ();
		}
	}

	//---------------------------------------------------------------------------------------
	protected virtual void EvLoadFriendsDataFailed(string strError)
	{
		//code --------------
		if(EventRetrieveFriendsFailed != null)
		{
			// Friends and players-data failures share one error string and are raised together,
			// friends first.
			EventRetrieveFriendsFailed(strError);
		}

		if(EventRetrievePlayersDataFailed != null)
		{
			EventRetrievePlayersDataFailed(strError);
		}
	}

	//++++++++++++++++++++++++++++++++++++++++
	protected void FireEventLocalPlayerScoreRetrievedSuccess(GCFriend gcFriend)
	{
		//codeblock -------------------------
		if(EventLocalPlayerScoreRetrievedSuccess != null)
		{
			EventLocalPlayerScoreRetrievedSuccess(gcFriend);
		}
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventLocalPlayerScoreRetrievedFailed(string strLeaderboardID, string strError)
	{
		//code---------------------------------
		if(EventLocalPlayerScoreRetrievedFailed != null)
		{
			EventLocalPlayerScoreRetrievedFailed(strLeaderboardID, strError);
		}
	}

	//--------------------------------------------------------------------------------------
	protected void FireEventPlayerIDScoreRetrievedSuccess(GCFriend gcFriend)
	{
		//codeblock -------------------------
		if(EventPlayerIDScoreRetrievedSuccess != null)
		{
			EventPlayerIDScoreRetrievedSuccess(gcFriend);
		}
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventPlayerIDScoreRetrievedFailed(string strError)
	{
		//code---------------------------------
		if(EventPlayerIDScoreRetrievedFailed != null)
		{
			EventPlayerIDScoreRetrievedFailed(strError);
		}
	}

	//----------------------------------------------------------------------------------------
	protected void FireEventReportScoreFinished(string strCategory)
	{
		//codeblock -------------------------
		if(EventReportScoreFinished != null)
		{
			EventReportScoreFinished(strCategory);
		}
	}

	//---------------------------------------------------------------------------------------
	protected void FireEventReportScoreFailed(string strError)
	{
		//codeblock------------------------
		if(EventReportScoreFailed != null)
		{
			EventReportScoreFailed(strError);
		}
	}	

	//------------------------------------------------------------------------------------------------
	protected void FireEventRetrieveScoresForPlayerIdLoaded(List<GCFriend> vFriendsScores)
	{
		//codeblock ------------------------
		if(EventRetrieveScoresForPlayerIdLoaded != null)
		{
			EventRetrieveScoresForPlayerIdLoaded(vFriendsScores);
		}
	}
	
	//---------------------------------------------------------------------------------------
	protected void FireEventRetrieveScoresForPlayerIdFailed(string strError)
	{
		//codeblock----------------------
		if(EventRetrieveScoresForPlayerIdFailed != null)
		{
			EventRetrieveScoresForPlayerIdFailed(strError);
		}
	}

	//============================================================================
	public void ReportTournamentScore(int nScore)
	{
		//codeblock ------------------------
		if(NetConfig.Tournaments == true)
		{
			// Nothing is reported unless NetConfig.Tournaments is true, and each identity
			// FriendsManager holds, MeGC and MeFb, is handled only when it is not null.
			if(TSingleton<FriendsManager>.singleton.MeGC != null)
			{
				// With a LeaderboardID of T, the score goes to tournament:T:GLOB together with
				// MeGC._Id and to the regional board tournament:T:; the current delegate value of
				// each event is passed, so handlers subscribed after this call are not included.
				IDLeaderboards.reportScore(nScore, ("tournament:" + Tournament.singleton.LeaderboardID() + ":GLOB"), TSingleton<FriendsManager>.singleton.MeGC._Id, EventReportGlobalTournamentScore);
				IDLeaderboards.reportScoreRegional(nScore, ("tournament:" + Tournament.singleton.LeaderboardID() + ":"), EventReportRegionalTournamentScore);
			}

			if(TSingleton<FriendsManager>.singleton.MeFb != null)
			{
				// The same pair of reports is sent for MeFb under the tournamentA prefix, using
				// MeFb._Id, so with both identities present four reports go out.
				IDLeaderboards.reportScore(nScore, ("tournamentA:" + Tournament.singleton.LeaderboardID() + ":GLOB"), TSingleton<FriendsManager>.singleton.MeFb._Id, EventReportGlobalTournamentScore);
				IDLeaderboards.reportScoreRegional(nScore, ("tournamentA:" + Tournament.singleton.LeaderboardID() + ":"), EventReportRegionalTournamentScore);
			}
		}
	}
	#endregion
	//==========================================================================================
	//PUBLIC METHODS
	//==========================================================================================
	#region Methods
	//-------------------------------------------------------------------
	public bool CheckCanSubmitData(bool bShowAlert)
	{
		//code--------------
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Connectivity is checked before sign-in, so with no network only the internet alert
			// is shown, even when the player is also signed out.
			if(bShowAlert == true)
			{
				EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "No internet connection!", new string[] { "OK" });
			}

			return false;
		}

		if(IsPlayerAuthenticated() == false)
		{
			if(bShowAlert == true)
			{
				EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Please login to Game Center!", new string[] { "OK" });
			}

			return false;
		}

		// Reached only with a reachable network and an authenticated player; in the base form
		// IsPlayerAuthenticated returns true, so only connectivity can fail here.
		return true;
	}

	//+++++++++++++++++++++++++++++++++++
	public static bool CanSendChallengeOsVersion()
	{
		//codeblock -----------------------
		return SystemManager.IsMinOSVersion(6.0f);
	}

	#endregion
	//==========================================================================================
	//INNER CLASSES
	//==========================================================================================
	#region InnerClasses
	public class GCFriend
	{
		public string _Id;
		public string _Alias;
		public string _AvatarPath;
		public string _AvartarStoragePath;

		/// <summary>
		/// Leaderboard id the score belongs to; set by Init, Load and the retrieve methods, but by
		/// none of the constructors.
		/// </summary>
		public string _Category;

		public long _Value;
		/// <summary>
		/// Stays 0 unless the six-argument constructor, Init or Load sets it.
		/// </summary>
		public int _Rank;

		public Texture2D _Avatar;

		public bool _IsFriend;

		public GCFriend(GPGScore coScore)
		{
			//codeblock-------------------------
			Init(coScore);
		}

		//---------------------------------------------------------------
		public GCFriend()
		{
			//codeblock-------------------------
		}

		//-------------------------------------------------------------------
		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath)
		{
			//code------------------
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath;
			// Value starts at 0, and _Rank and _Category keep their defaults of 0 and null.
			_Value = 0;
			_IsFriend = bIsFriend;
		}

		//-------------------------------------------------------------------
		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath, long nValue)
		{
			//code----------------------
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath;
			_Value = nValue;
			_IsFriend = bIsFriend;
		}

		//----------------------------------------------------------------
		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath, long nValue, int nRank)
		{
			//code---------------------
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath;
			_Value = nValue;
			_Rank = nRank;
			_IsFriend = bIsFriend;
		}

		//-------------------------------------------------------------------
		public GCFriend(GCFriend gcFriend)
		{
			//codeblock----------------------
			Init(gcFriend);
		}

		//-------------------------------------------------------------------
		public void Init(GPGScore coScore)
		{
			//code---------------------------------
			_AvatarPath	= coScore.avatarUrl;
			_Id		= coScore.playerId;
			_Alias 	= coScore.displayName;
			// The score value goes through Convert.ToInt64 and the rank is narrowed to int with a
			// cast.
			_Value 	= Convert.ToInt64(coScore.value);
			_Category = coScore.leaderboardId;
			_Rank 	= (int)coScore.rank;
		}

		//-------------------------------------------------------------
		public void Init(GCFriend gcFriend)
		{
			//code -----------------------------------------------------
			_AvatarPath	= gcFriend._AvatarPath;
			// Copies every field except _Avatar and _AvartarStoragePath, so the copy starts
			// without a loaded texture.
			_Alias 	= gcFriend._Alias;
			_Value 	= gcFriend._Value;
			_Category = gcFriend._Category;
			_Rank 	= gcFriend._Rank;
			_Id		= gcFriend._Id;
			_IsFriend = gcFriend._IsFriend;
		}

		//++++++++++++++++++++++++++++++++++++++++++++
		public void Save(int nIndex, string strCategory)
		{
			//codeblock ----------------
			PlayerPrefsWrapper.SetString("FTBID_" +  strCategory + nIndex, _Id);
			// Example: Save(2, "weekly") for id P7 writes FTBID_weekly2 = P7, then
			// FTB_weeklyP7_Alias and the other fields; only the alias uses the secure setter, the
			// value is stored as an int and _IsFriend as 1 or 0.
			PlayerPrefsWrapper.SetStringSecure("FTB_" + strCategory + _Id + "_Alias", _Alias);
			PlayerPrefsWrapper.SetString("FTB_" + strCategory + _Id + "_AvatarPath", _AvatarPath);
			PlayerPrefsWrapper.SetString("FTB_" + strCategory + _Id + "_Category", _Category);
			PlayerPrefsWrapper.SetInt("FTB_" + strCategory + _Id + "_Value", (int)_Value);
			PlayerPrefsWrapper.SetInt("FTB_" + strCategory + _Id + "_Rank", _Rank);
			PlayerPrefsWrapper.SetInt("FTB_" + strCategory + _Id + "_IsFriend", _IsFriend == true ? 1 : 0);
		}

		//-----------------------------------------------------------
		public void Load(int nIndex, string strCategory)
		{
			//code----------------------
			_Id = PlayerPrefsWrapper.GetString("FTBID_" + strCategory + nIndex, string.Empty);
			// The id must be read first, because every other key is built from it; if slot nIndex
			// was never saved, the id comes back empty and the other keys are built with it.
			_Alias = PlayerPrefsWrapper.GetStringSecure("FTB_" + strCategory + _Id + "_Alias", string.Empty);
			_AvatarPath = PlayerPrefsWrapper.GetString("FTB_" + strCategory + _Id + "_AvatarPath", string.Empty);
			_Category = PlayerPrefsWrapper.GetString("FTB_" + strCategory + _Id + "_Category", string.Empty);
			_Value = PlayerPrefsWrapper.GetInt("FTB_" + strCategory + _Id + "_Value", 0);
			_Rank = PlayerPrefsWrapper.GetInt("FTB_" + strCategory + _Id + "_Rank", 0);
			_IsFriend = PlayerPrefsWrapper.GetInt("FTB_" + strCategory + _Id + "_IsFriend", 0) == 1;
		}
	}
	#endregion
}
