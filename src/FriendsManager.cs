/*
 * Keeps one merged list of the player's Game Center and Facebook friends who have scores on a
 * leaderboard, driven by callbacks from the two wrapper singletons. Login and friend requests set
 * busy flags. Each completion handler clears its own flag and, if no other source is still busy,
 * raises EventAllAppFriendsLoaded with the sorted merged list. When both lists hold friends, Game
 * Center ids are mapped to Facebook ids through PlayerPrefs and a server request. Matched Game
 * Center entries are then folded into their Facebook twin so that a person is counted once. Score,
 * rank and avatar helpers read the same two dictionaries.
 */
using System;
using System.Collections;
using UnityEngine;
using Prime31;
using System.Collections.Generic;

/// <summary>
/// Unity singleton that owns both friend dictionaries, the GC-to-FB id map and the flags that order
/// the asynchronous login and retrieval callbacks.
/// </summary>
public class FriendsManager : TSingleton<FriendsManager>
{

	/// <summary>
	/// Busy flags: each is set when a request goes out and cleared by its result handler. The "last
	/// one" checks in the handlers read the other source's flags to decide which completion raises
	/// EventAllAppFriendsLoaded.
	/// </summary>
	private bool m_bLoggingToFb = false;
	private bool m_bRetrievingFriendsFromFb = false;
	/// <summary>
	/// The player's own Facebook record, built on login and refreshed with score data when the
	/// player appears in the fetched Facebook list.
	/// </summary>
	private IDGameCenterWrapper.GCFriend m_MeFb = null;

	private bool m_bLoggingToGC = false;
	private bool m_bRetrievingFriendsFromGC = false;
	/// <summary>
	/// The player's own Game Center record, created on authentication with the local identifier and
	/// alias, then synced from the fetched list.
	/// </summary>
	private IDGameCenterWrapper.GCFriend m_MeGC = null;

	/// <summary>
	/// True while the GC-to-FB id request is in flight. It blocks UpdateAppFriends and LogInToFb,
	/// and holds back the all-friends event in the Game Center handlers and the Facebook success
	/// handler.
	/// </summary>
	private bool m_bRetrievingID = false;

	// First: gc
	// Second: fb
	private Dictionary<string, string> m_vGCidToFbid = new Dictionary<string, string>();
	
	
	// Dictionary for player's fb friends that also play the game
	private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vAppFbFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	
	// Dictionary for player's gc friends that also play the game
	private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vAppGCFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	// List of player's gc or fb friends that also play the game
	private List<IDGameCenterWrapper.GCFriend> m_vCachedSortedAllAppFriends = new List<IDGameCenterWrapper.GCFriend>();
	/// <summary>
	/// Filled only through the CachedSortedTurnamentFriends setter; nothing in this class sorts it.
	/// </summary>
	private List<IDGameCenterWrapper.GCFriend> m_vCachedSortedTurnamentFriends = new List<IDGameCenterWrapper.GCFriend>();

	/// <summary>
	/// Static events, so listeners subscribe without holding the instance; each is raised only
	/// after a null check.
	/// </summary>
	public static event Action<List<IDGameCenterWrapper.GCFriend>> EventAllAppFriendsLoaded;
	public static event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventFbAppFriendsLoaded;
	public static event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventGCAppFriendsLoaded;
	public static event Action<string, Texture2D> EventFriendAvatarLoaded;

	public static event Action EventStartLoggingToGC;
	public static event Action EventStartLoggingToFb;
	public static event Action EventLogoutFromFb;
	public static event Action EventLoginSuccess;

	#region Accessors
	/// <summary>
	/// Raw sum of both dictionaries. After ReplaceGCFriendsWithFBFriends, a person matched on both
	/// networks counts once because the GC entry is removed.
	/// </summary>
	public int NumAllAppFriends
	{
		get
		{
			return m_vAppFbFriends.Count + m_vAppGCFriends.Count;
		}
	}

	public int NumAppFbFriends
	{
		get
		{
			return m_vAppFbFriends.Count;
		}
	}

	public int NumAppGCFriends
	{
		get
		{
			return m_vAppGCFriends.Count;
		}
	}

	/// <summary>
	/// Subtracts at most one for the player's own entry. For example, 3 FB and 2 GC friends with
	/// MeFb among the FB ones gives 4, and still 4 if MeGC is also in the GC list.
	/// </summary>
	public int NumAppFriendsNoPlayer
	{
		get
		{
			int nNumAppFriends = this.NumAllAppFriends;

			if ((this.MeFb != null && !string.IsNullOrEmpty(this.MeFb._Id) && m_vAppFbFriends.ContainsKey(this.MeFb._Id)) ||
				(this.MeGC != null && !string.IsNullOrEmpty(this.MeGC._Id) && m_vAppGCFriends.ContainsKey(this.MeGC._Id)))
			{
				return nNumAppFriends - 1;
			}

			return nNumAppFriends;
		}
	}

	public IDGameCenterWrapper.GCFriend MeGC
	{
		get
		{
			return m_MeGC;
		}
	}

	public IDGameCenterWrapper.GCFriend MeFb
	{
		get
		{
			return m_MeFb;
		}
	}

	/// <summary>
	/// Prefers the Facebook alias, then the Game Center one, and falls back to the literal "Alias"
	/// when the player has neither record.
	/// </summary>
	public string MeAlias
	{
		get
		{
			if (this.MeFb != null)
			{
				return this.MeFb._Alias;
			}
			else if (this.MeGC != null)
			{
				return this.MeGC._Alias;
			}

			return "Alias";
		}
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers see it emptied by CacheSortedAllAppFriends or
	/// LogOutFromFB.
	/// </summary>
	public List<IDGameCenterWrapper.GCFriend> CachedSortedAllAppFriends
	{
		get
		{
			return m_vCachedSortedAllAppFriends;
		}
	}

	public int NumCachedSortedAllAppFriends
	{
		get
		{
			return m_vCachedSortedAllAppFriends.Count;
		}
	}
	/// <summary>
	/// Both accessors copy the list, so adding or removing on either side leaves the other
	/// untouched; the friend objects inside are still shared.
	/// </summary>
	public List<IDGameCenterWrapper.GCFriend> CachedSortedTurnamentFriends
	{
		get
		{
			return new List<IDGameCenterWrapper.GCFriend>(m_vCachedSortedTurnamentFriends);
		}
		set
		{
			m_vCachedSortedTurnamentFriends = new List<IDGameCenterWrapper.GCFriend>(value);
		}
	}
	#endregion

	// MonoBehaviour

	protected override void Awake()
	{
		// Only the instance that is the singleton after base.Awake subscribes to the wrapper and
		// dialog events, so other copies receive none of them.
		base.Awake();

		if (TSingleton<FriendsManager>.singleton == this)
		{
			IDGameCenterWrapper.EventProfilePhotoLoaded += EvGCAvatarLoaded;
			IDGameCenterWrapper.EventPlayerAuthenticated += EvPlayerAuthenticated;
			IDGameCenterWrapper.EventPlayerAuthenticatedFailed += EvPlayerAuthenticatedFailed;
			IDGameCenterWrapper.EventNoAppFriendsRetrieved += EvNoAppFriendsRetrievedFromGC;
			IDGameCenterWrapper.EventFinishedRetrieveAppFriends += EvFinishedRetrieveAppGCFriends;
			IDGameCenterWrapper.EventFailedRetrieveAppFriends += EvFailedRetrieveAppGCFriends;
			IDFacebookWrapper.EventLoginSuccess += EvLoggedToFbSuccess;
			IDFacebookWrapper.EventLoginFailed += EvLoggedToFbFailed;
			IDFacebookWrapper.EventLeaderboardLoadedSuccess += EvFinishedRetrieveAppFbFriends;
			IDFacebookWrapper.EventLeaderboardLoadedFailed += EvFailedRetrieveAppFbFriends;

			IDFacebookWrapper.EventAvatarLoaded += EvFbAvatarLoaded;

			DialogGameCenter.EventBtnLoginToGCPressed += EvStartLogginToGC;
		}

	}

	protected override void OnDestroy()
	{
		// Unsubscribes the same handlers before base.OnDestroy; the static events would otherwise
		// keep calling into the destroyed instance.
		if (TSingleton<FriendsManager>.singleton == this)
		{
			IDGameCenterWrapper.EventProfilePhotoLoaded -= EvGCAvatarLoaded;
			IDGameCenterWrapper.EventPlayerAuthenticated -= EvPlayerAuthenticated;
			IDGameCenterWrapper.EventPlayerAuthenticatedFailed -= EvPlayerAuthenticatedFailed;
			IDGameCenterWrapper.EventNoAppFriendsRetrieved -= EvNoAppFriendsRetrievedFromGC;
			IDGameCenterWrapper.EventFinishedRetrieveAppFriends -= EvFinishedRetrieveAppGCFriends;
			IDGameCenterWrapper.EventFailedRetrieveAppFriends -= EvFailedRetrieveAppGCFriends;
			IDFacebookWrapper.EventLoginSuccess -= EvLoggedToFbSuccess;
			IDFacebookWrapper.EventLoginFailed -= EvLoggedToFbFailed;
			IDFacebookWrapper.EventLeaderboardLoadedSuccess -= EvFinishedRetrieveAppFbFriends;
			IDFacebookWrapper.EventLeaderboardLoadedFailed -= EvFailedRetrieveAppFbFriends;
			
			IDFacebookWrapper.EventAvatarLoaded -= EvFbAvatarLoaded;

			DialogGameCenter.EventBtnLoginToGCPressed -= EvStartLogginToGC;
		}

		base.OnDestroy();
	}

	private void Start()
	{

	}

	// External Functions

	// Friend update

	public void UpdateAppFriends(string strLeaderboardID, int nStartIndex, int nRange)
	{
		// The whole refresh is skipped while an id mapping is pending. Each network is then asked
		// only if it is logged in and not already being fetched, so a second call during a fetch
		// does not send a duplicate request.
		if (!m_bRetrievingID)
		{
			if (!m_bRetrievingFriendsFromGC && TSingleton<IDGameCenterWrapper>.singleton.IsPlayerAuthenticated())
			{
				m_bRetrievingFriendsFromGC = true;
				TSingleton<IDGameCenterWrapper>.singleton.RetrieveAppFriends(strLeaderboardID, nStartIndex, nRange);
			}

			if (!m_bRetrievingFriendsFromFb && IDFacebookWrapper.IsLoggedIn)
			{
				m_bRetrievingFriendsFromFb = true;
				TSingleton<IDFacebookWrapper>.singleton.GetLeaderBoard(strLeaderboardID);
			}
		}
	}

	// Friend list getters

	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends()
	{
		// Returns copies of the dictionaries, but the friend objects are shared, so edits to them
		// reach the stored ones.
		return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vAppFbFriends);
	}

	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppGCFriends()
	{
		return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vAppGCFriends);
	}

	public int GetAppGCFriendsNo()
	{
		return m_vAppGCFriends.Count;
	}

	public List<IDGameCenterWrapper.GCFriend> GetAllAppFriends()
	{
		// Facebook entries come first, then Game Center, each in dictionary order; ranks are not
		// touched.
		List<IDGameCenterWrapper.GCFriend> vRet = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);
		vRet.AddRange(m_vAppGCFriends.Values);
		return vRet;
	}

	public List<IDGameCenterWrapper.GCFriend> GetSortedAllAppFriends()
	{
		// Sorts by score, highest first, and writes 1-based ranks onto the stored friend objects
		// themselves, so each call rewrites _Rank for every holder. Example: scores 80, 120 and 50
		// end as ranks 2, 1 and 3. Equal scores have no defined order because List.Sort is
		// unstable.
		List<IDGameCenterWrapper.GCFriend> vReturn = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);
		vReturn.AddRange(m_vAppGCFriends.Values);

		// Sort
		vReturn.Sort(SortFriends);
		
		// Put the correct rank
		for (int i = 0; i < vReturn.Count; i++)
		{
			vReturn[i]._Rank = i + 1;
		}

		return vReturn;
	}

	// GC Specific
	public IDGameCenterWrapper.GCFriend GetAppGCFriend(string strId)
	{
		// A null or empty id returns null without a lookup.
		if (!string.IsNullOrEmpty(strId) && m_vAppGCFriends.ContainsKey(strId))
		{
			return m_vAppGCFriends[strId];
		}

		return null;
	}

	// Fb Specific
	public IDGameCenterWrapper.GCFriend GetAppFbFriend(string strId)
	{
		if (!string.IsNullOrEmpty(strId) && m_vAppFbFriends.ContainsKey(strId))
		{
			return m_vAppFbFriends[strId];
		}

		return null;
	}

	// Both Specific
	public IDGameCenterWrapper.GCFriend GetAppFriend(string strId)
	{
		// Game Center is checked before Facebook, so an id present in both returns the GC entry.
		if (!string.IsNullOrEmpty(strId))
		{
			if (m_vAppGCFriends.ContainsKey(strId))
			{
				return m_vAppGCFriends[strId];
			}
			else if (m_vAppFbFriends.ContainsKey(strId))
			{
				return m_vAppFbFriends[strId];
			}
		}

		return null;
	}

	public List<IDGameCenterWrapper.GCFriend> GetFriendsToBeat()
	{
		// Walks from the lowest score upward and removes entries until it reaches the player's FB
		// or GC id, leaving the player and everyone ranked above. If the player is not in the
		// list, it ends up empty. Example: order A, Me, B, C gives A, Me.
		List<IDGameCenterWrapper.GCFriend> vColFriends = GetSortedAllAppFriends();

		//Clear from the list all the people with hiscore higher than the player's
		for (int i = vColFriends.Count - 1; i >= 0; i--)
		{
			if (vColFriends[i]._Id != IDFacebookWrapper.singleton.PlayerID && vColFriends[i]._Id != IDGameCenterWrapper.singleton.GetPlayerIdentifier())
			{
				vColFriends.RemoveAt(i);
			}
			else
				break;
		}

		return vColFriends;
	}

	public List<IDGameCenterWrapper.GCFriend> GetFriendsToBeat(int nHiScore)
	{
		// Trims by score instead: trailing entries below nHiScore are removed, and the first entry
		// at or above it stops the walk. Example: scores 90, 70, 40 with nHiScore 60 leave 90, 70.
		List<IDGameCenterWrapper.GCFriend> vColFriends = GetSortedAllAppFriends();

		//Clear from the list all the people with hiscore higher than the player's
		for (int i = vColFriends.Count - 1; i >= 0; i--)
		{
			if (vColFriends[i]._Value < nHiScore)
			{
				vColFriends.RemoveAt(i);
			}
			else
				break;
		}

		return vColFriends;
	}

	public long GetPlayerHiScore()
	{
		// The Game Center record wins when the GC list is non-empty. Returns 0 when neither record
		// exists or the matching list is empty.
		if (m_vAppGCFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeGC != null)
		{
			return TSingleton<FriendsManager>.singleton.MeGC._Value;
		}
        else if (m_vAppFbFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeFb != null)
		{
			return TSingleton<FriendsManager>.singleton.MeFb._Value;
		}

		return 0;
	}

	public void SetPlayerHiScore(int nHiScore)
	{
		// bFound is set whenever the player is listed, even if the score is not higher, so the
		// first-play branch below runs only when the player is in neither list.
		bool bFound = false;

		// Compute GCFriends
        if (m_vAppGCFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeGC != null && m_vAppGCFriends.ContainsKey(TSingleton<FriendsManager>.singleton.MeGC._Id))
		{
			// The score is raised only when nHiScore beats the stored one. MeGC and the dictionary
			// entry are separate objects, synced by Init rather than shared, so both are written.
			if (m_vAppGCFriends[TSingleton<FriendsManager>.singleton.MeGC._Id]._Value < nHiScore)
			{
				TSingleton<FriendsManager>.singleton.MeGC._Value = nHiScore;
				m_vAppGCFriends[TSingleton<FriendsManager>.singleton.MeGC._Id]._Value = nHiScore;

				List<IDGameCenterWrapper.GCFriend> vColFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppGCFriends.Values);

				vColFriends.Sort(SortFriends);

				int nRank = 1;
				
				// One pass over the score-sorted list swaps the _Rank of neighbours whose ranks
				// are out of order; ranks 2, 1, 3 become 1, 2, 3. nRank is only the swap
				// temporary.
				for (int i = 0; i < vColFriends.Count - 1; i++)
				{
					if (vColFriends[i]._Rank > vColFriends[i + 1]._Rank)
					{
						nRank = vColFriends[i]._Rank;
						vColFriends[i]._Rank = vColFriends[i + 1]._Rank;
						vColFriends[i + 1]._Rank = nRank;
					}
				}
			}

			bFound = true;
		}

		// Compute FbFriends
        if (m_vAppFbFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeFb != null && m_vAppFbFriends.ContainsKey(TSingleton<FriendsManager>.singleton.MeFb._Id))
		{
			// Same update on the Facebook side; the GC branch above does not prevent this one from
			// running too.
			if (m_vAppFbFriends[TSingleton<FriendsManager>.singleton.MeFb._Id]._Value < nHiScore)
			{
				TSingleton<FriendsManager>.singleton.MeFb._Value = nHiScore;
				m_vAppFbFriends[TSingleton<FriendsManager>.singleton.MeFb._Id]._Value = nHiScore;

				List<IDGameCenterWrapper.GCFriend> vColFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);

				vColFriends.Sort(SortFriends);

				int nRank = 1;

				for (int i = 0; i < vColFriends.Count - 1; i++)
				{
					if (vColFriends[i]._Rank > vColFriends[i + 1]._Rank)
					{
						nRank = vColFriends[i]._Rank;
						vColFriends[i]._Rank = vColFriends[i + 1]._Rank;
						vColFriends[i + 1]._Rank = nRank;
					}
				}
			}

			bFound = true;
		}

		// If this is the very first time we play this game and we are not connected
		if (!bFound)
		{
			// First-play path: GC is preferred, and a copy of MeGC carrying the new score is added
			// so the player appears in the list. If neither record exists, nothing is stored.
			if (TSingleton<FriendsManager>.singleton.MeGC != null)
			{
				TSingleton<FriendsManager>.singleton.MeGC._Value = nHiScore;
				IDGameCenterWrapper.GCFriend playerGC = new IDGameCenterWrapper.GCFriend(TSingleton<FriendsManager>.singleton.MeGC);
				m_vAppGCFriends.Add(playerGC._Id, playerGC);

				List<IDGameCenterWrapper.GCFriend> vColFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppGCFriends.Values);

				vColFriends.Sort(SortFriends);

				int nRank = 1;
				
				for (int i = 0; i < vColFriends.Count - 1; i++)
				{
					if (vColFriends[i]._Rank > vColFriends[i + 1]._Rank)
					{
						nRank = vColFriends[i]._Rank;
						vColFriends[i]._Rank = vColFriends[i + 1]._Rank;
						vColFriends[i + 1]._Rank = nRank;
					}
				}
			}
			else if (TSingleton<FriendsManager>.singleton.MeFb != null)
			{
				TSingleton<FriendsManager>.singleton.MeFb._Value = nHiScore;
				IDGameCenterWrapper.GCFriend playerFb = new IDGameCenterWrapper.GCFriend(TSingleton<FriendsManager>.singleton.MeFb);
				m_vAppFbFriends.Add(playerFb._Id, playerFb);

				List<IDGameCenterWrapper.GCFriend> vColFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);

				vColFriends.Sort(SortFriends);

				int nRank = 1;
				
				for (int i = 0; i < vColFriends.Count - 1; i++)
				{
					if (vColFriends[i]._Rank > vColFriends[i + 1]._Rank)
					{
						nRank = vColFriends[i]._Rank;
						vColFriends[i]._Rank = vColFriends[i + 1]._Rank;
						vColFriends[i + 1]._Rank = nRank;
					}
				}
			}
		}
	}

	/// <summary>
	/// Comparison for List.Sort giving descending score order. With _Value 50 and 80 it returns 1,
	/// so 80 is placed first; equal values return 0.
	/// </summary>
	private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
	{
		if (cFr1._Value < cFr2._Value)
		{
			return 1;
		}
		else if (cFr1._Value > cFr2._Value)
		{
			return -1;
		}
		else
		{
			return 0;
		}
	}

	private void SaveGCidToFbid()
	{
		// Persists each GC id → FB id pair to PlayerPrefs with the GC id as key, the same key
		// RetrieveFBidFromGCFriends reads back.
		foreach (KeyValuePair<string, string> pair in m_vGCidToFbid)
		{
			PlayerPrefsWrapper.SetString(pair.Key, pair.Value);
		}
	}

	public bool IsPlayerID(string strID)
	{
		// True if strID matches either of the player's own records; a null record is skipped.
		return (m_MeGC != null && m_MeGC._Id == strID) || (m_MeFb != null && m_MeFb._Id == strID);
	}

	public bool IsPlayingGame(string strID)
	{
		if (!string.IsNullOrEmpty(strID))
		{
			return (m_vAppGCFriends.ContainsKey(strID) || m_vAppFbFriends.ContainsKey(strID));
		}

		return false;
	}

	private void RetrieveFBidFromGCFriends()
	{
		// Runs only when both lists hold friends. GC friends not yet mapped are looked up in
		// PlayerPrefs first: hits go straight into m_vGCidToFbid, and misses are sent to the
		// server as a JSON array. Example: GC friends A (stored) and B (not stored) map A locally
		// and request [B].
		if (m_vAppFbFriends.Count > 0 && m_vAppGCFriends.Count > 0)
		{

			List<string> vIds = new List<string>();

			Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator iterO = m_vAppGCFriends.GetEnumerator();
			string strId = string.Empty;

			while (iterO.MoveNext())
			{
				if (!m_vGCidToFbid.ContainsKey(iterO.Current.Value._Id))
				{
					strId = PlayerPrefsWrapper.GetString(iterO.Current.Value._Id, string.Empty);
					
					if (string.IsNullOrEmpty(strId))
					{
						vIds.Add(iterO.Current.Value._Id);
					}
					else
					{
						m_vGCidToFbid.Add(iterO.Current.Value._Id, strId);
					}
				}
			}

			// m_bRetrievingID is raised before the request, and the callback's handlers clear it.
			// When nothing is missing, the failure handler is called directly, because it still
			// records the player's own pair, merges the lists and raises the event.
			if (vIds.Count > 0)
			{
				m_bRetrievingID = true;
				NetTransporter.SendData("get_gc2fb", Json.encode(vIds.ToArray()), EvRetrieveFBidFromGCFriendsCompleted);
			}
			else
			{
				EvRetrieveFBidFromGCFriendsFailed("gc_id count = 0");
			}
		}
	}

	public void CacheSortedAllAppFriends()
	{
		// Rebuilds the cache from the sorted list, wrapping each entry in a new GCFriend built
		// from it. The cache stays empty when there are no friends.
		m_vCachedSortedAllAppFriends.Clear();

		if (NumAllAppFriends > 0)
		{
			List<IDGameCenterWrapper.GCFriend> vFriends = GetSortedAllAppFriends();

			for (int i = 0; i < vFriends.Count; i++)
			{
				m_vCachedSortedAllAppFriends.Add(new IDGameCenterWrapper.GCFriend(vFriends[i]));
			}
		}
	}

	// Events

	// GC

	private void EvStartLogginToGC()
	{
		// A press while already authenticated, logging in or fetching does nothing. Listeners hear
		// EventStartLoggingToGC before the login call.
		if (!TSingleton<IDGameCenterWrapper>.singleton.IsPlayerAuthenticated() && !m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
		{
			m_bLoggingToGC = true;

			if (EventStartLoggingToGC != null)
			{
				EventStartLoggingToGC();
			}
			
			TSingleton<IDGameCenterWrapper>.singleton.LoginToGameCenter();
		}
	}

	private void EvPlayerAuthenticated()
	{
		m_bLoggingToGC = false;

		// The last argument is an empty string; score data is filled in later by Init once the
		// player appears in the fetched list.
		m_MeGC = new IDGameCenterWrapper.GCFriend(true, TSingleton<IDGameCenterWrapper>.singleton.GetPlayerIdentifier(), TSingleton<IDGameCenterWrapper>.singleton.GetPlayerAlias(), string.Empty);

		// Fetches the named leaderboard from position 1 with range 100. This also refreshes
		// Facebook if it is logged in.
		UpdateAppFriends("GlobalHS", 1, 100);
	}

	private void EvPlayerAuthenticatedFailed()
	{
		m_bLoggingToGC = false;

		// Still raises the merged list from whatever is held, but only if no Facebook login, fetch
		// or id lookup is pending, since that one will raise it.
		if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID && EventAllAppFriendsLoaded != null)
		{
			EventAllAppFriendsLoaded(GetSortedAllAppFriends());
		}
	}

	private void EvNoAppFriendsRetrievedFromGC()
	{
		// An empty GC result still reports the current GC dictionary and may complete the load.
		m_bRetrievingFriendsFromGC = false;

		if (EventGCAppFriendsLoaded != null)
		{
			EventGCAppFriendsLoaded(m_vAppGCFriends);
		}

		// Last one
		if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID && EventAllAppFriendsLoaded != null)
		{
			EventAllAppFriendsLoaded(GetSortedAllAppFriends());
		}
	}

	private void EvFinishedRetrieveAppGCFriends(string strLeaderboardID, Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends)
	{
		m_bRetrievingFriendsFromGC = false;


		// Merges into the existing dictionary: new ids are added and known ones are updated in
		// place with Init, so objects held elsewhere see the new data. Entries missing from this
		// result stay.
		Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator iterO = vFriends.GetEnumerator();
		
		while (iterO.MoveNext()) 
		{
			if (!m_vAppGCFriends.ContainsKey(iterO.Current.Value._Id))
			{
				m_vAppGCFriends.Add(iterO.Current.Value._Id, iterO.Current.Value);
			}
			else
			{
				m_vAppGCFriends[iterO.Current.Value._Id].Init(iterO.Current.Value);
			}
		}
		
		// Copies the player's fetched entry into MeGC so its score and rank match the list.
		if (m_MeGC != null && m_vAppGCFriends.ContainsKey(m_MeGC._Id))
		{
			m_MeGC.Init(m_vAppGCFriends[m_MeGC._Id]);
		}

		if (EventGCAppFriendsLoaded != null)
		{
			EventGCAppFriendsLoaded(m_vAppGCFriends);
		}
		
		// Last one
		if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
		{
			// With Facebook friends present, the id mapping runs first, and its handlers raise the
			// all-friends event instead.
			if (m_vAppFbFriends.Count > 0)
			{
				RetrieveFBidFromGCFriends();
			}
			else
			{
				if (EventAllAppFriendsLoaded != null)
				{
					EventAllAppFriendsLoaded(GetSortedAllAppFriends());
				}
			}
		}
	}

	private void EvFailedRetrieveAppGCFriends()
	{
		m_bRetrievingFriendsFromGC = false;

		// Last one
		if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID && EventAllAppFriendsLoaded != null)
		{
			EventAllAppFriendsLoaded(GetSortedAllAppFriends());
		}
	}

	private void EvGCAvatarLoaded(string strPlayerID)
	{
		if (EventFriendAvatarLoaded != null)
		{
			EventFriendAvatarLoaded(strPlayerID, TSingleton<IDGameCenterWrapper>.singleton.GetPlayerPhoto(strPlayerID));
		}
	}
	
	public void LoadAvatar(IDGameCenterWrapper.GCFriend gcFriend)
	{
		// Single-friend wrapper around the id array overload.
		LoadAvatars(new string[] { gcFriend._Id });
	}

	public void LoadAvatars(IDGameCenterWrapper.GCFriend[] gcFriends)
	{
		// An empty array requests nothing.
		if (gcFriends.Length > 0)
		{
			string[] tPlayers = new string[gcFriends.Length];

			for (int i = 0; i < tPlayers.Length; i++)
			{
				tPlayers[i] = gcFriends[i]._Id;
			}

			LoadAvatars(tPlayers);
		}
	}
	
	public void LoadAvatars(string[] tPlayersID)
	{
		// Nothing is requested offline. Facebook ids are loaded one at a time with the stored
		// avatar path, and only when logged in. Game Center ids are collected into one
		// RetrieveFriendsData call, and ids in neither list are ignored. Results come back through
		// EvFbAvatarLoaded and EvGCAvatarLoaded as EventFriendAvatarLoaded.
		if (SystemManager.IsInternetConnection)
		{
			List<string> lstPlayersId = new List<string>();
			
			for(int i = 0; i < tPlayersID.Length; i++)
			{
				if (!string.IsNullOrEmpty(tPlayersID[i]))
				{
					if (m_vAppFbFriends.ContainsKey(tPlayersID[i] ))
					{
						if (IDFacebookWrapper.IsLoggedIn)
						{
							IDFacebookWrapper.singleton.LoadAvatar(tPlayersID[i], m_vAppFbFriends[tPlayersID[i]]._AvatarPath);
						}
					}
					else if (m_vAppGCFriends.ContainsKey(tPlayersID[i]))
					{
						lstPlayersId.Add(tPlayersID[i]);
					}
				}
			}
			
			// Now we can put the cases together for GC friends:

			if (lstPlayersId.Count > 0)
			{
				TSingleton<IDGameCenterWrapper>.singleton.RetrieveFriendsData(lstPlayersId.ToArray(), true, false);
			}
		}
	}

	public void LogInToFb()
	{
		// Ignored while already logged in, or while a login, fetch or id lookup is in progress.
		if (!IDFacebookWrapper.IsLoggedIn && !m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
		{
			m_bLoggingToFb = true;

			if (EventStartLoggingToFb != null)
			{
				EventStartLoggingToFb();
			}

			IDFacebookWrapper.singleton.Login();
		}
	}

	public void LogOutFromFB()
	{
		if (IDFacebookWrapper.IsLoggedIn)
		{
			// Drops the id map, the cached list and all Facebook friends before logging out. GC
			// entries removed by earlier merging are not put back here; they return only when the
			// next GC fetch adds them.
			m_vGCidToFbid.Clear();
			m_vCachedSortedAllAppFriends.Clear();
			m_vAppFbFriends.Clear();
			
			IDFacebookWrapper.singleton.Logout();

			if (EventLogoutFromFb != null)
			{
				EventLogoutFromFb();
			}
		}
	}
	
	private void EvLoggedToFbSuccess()
	{
		m_bLoggingToFb = false;

		// Builds MeFb from the wrapper's local player, announces the login, then refreshes both
		// networks.
		m_MeFb = new IDGameCenterWrapper.GCFriend(IDFacebookWrapper.singleton.LocalPlayer);

		if (EventLoginSuccess != null)
		{
			EventLoginSuccess();
		}

		UpdateAppFriends("GlobalHS", 1, 100);
	}

	private void EvLoggedToFbFailed(string strError)
	{
		m_bLoggingToFb = false;

		// On failure the merged list is still raised, unless Game Center is logging in or
		// fetching.
		if (!m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
		{
			if (EventAllAppFriendsLoaded != null)
			{
				EventAllAppFriendsLoaded(GetSortedAllAppFriends());
			}
		}
	}
	
	private void EvFailedRetrieveAppFbFriends(string strError)
	{
		m_bRetrievingFriendsFromFb = false;

		if (!m_bLoggingToGC && !m_bRetrievingFriendsFromGC && EventAllAppFriendsLoaded != null)
		{
			EventAllAppFriendsLoaded(GetSortedAllAppFriends());
		}
	}

	private void EvFinishedRetrieveAppFbFriends(Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends)
	{
		m_bRetrievingFriendsFromFb = false;

		// Unlike the GC handler, this replaces the whole Facebook dictionary with a copy of the
		// result, so friends missing from it are dropped.
		m_vAppFbFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>(vFriends);

		// Now assign fb id to "me"
		if (m_MeFb != null && m_vAppFbFriends.ContainsKey(m_MeFb._Id))
		{
			m_MeFb.Init(m_vAppFbFriends[m_MeFb._Id]);
		}

		if (EventFbAppFriendsLoaded != null)
		{
			EventFbAppFriendsLoaded(m_vAppFbFriends);
		}

		// Last one
		if (!m_bLoggingToGC && !m_bRetrievingFriendsFromGC && !m_bRetrievingID)
		{
			// A non-empty GC list needs the id mapping, whose handlers then raise the all-friends
			// event.
			if (m_vAppGCFriends.Count > 0)
			{
				RetrieveFBidFromGCFriends();
			}
			else
			{
				if (EventAllAppFriendsLoaded != null)
				{
					EventAllAppFriendsLoaded(GetSortedAllAppFriends());
				}
			}
		}
	}
	
	/// <summary>
	/// GC id - FB id requests
	/// </summary>
	/// <param name="bSuccess"> It tells if the data successfully retrieved from the url </param>
	/// <param name="strJson"> Json string containing the dictionary of GC id and FB id pairs </param>

	private void EvRetrieveFBidFromGCFriendsCompleted(bool bSuccess, string strJson)
	{
		// Routes the NetTransporter callback; an unsuccessful transfer takes the failure path with
		// a fixed message.
		if (bSuccess)
		{
			EvRetrieveFBidFromGCFriendsSuccess(strJson);
		}
		else
		{
			EvRetrieveFBidFromGCFriendsFailed("Error!");
		}
	}

	private void EvRetrieveFBidFromGCFriendsSuccess(string strJson)
	{
		// Cleared first, so every exit below, including the failure calls, leaves the lookup
		// finished.
		m_bRetrievingID = false;

		Dictionary<string, object> dicAnswer = null;
		
		try
		{
			// A parse exception or a null result goes to the failure handler, which still merges
			// using the mappings already known.
			dicAnswer = Json.decode<Dictionary<string, object>>(strJson);
		}
		catch (Exception e)
		{
			EvRetrieveFBidFromGCFriendsFailed("EvRetrieveFBidFromGCFriendsSuccess -> " + e.Message);
			return;
		}

		if (dicAnswer == null)
		{
			EvRetrieveFBidFromGCFriendsFailed("gc_to_fb = null");
		}
		else
		{
			// No gc_id -> fb_id key found
			if (!dicAnswer.ContainsKey(IDGameCenterWrapper.singleton.GetPlayerIdentifier()))
			{
				Hashtable table = new Hashtable();
				table.Add("gc", IDGameCenterWrapper.singleton.GetPlayerIdentifier());
				table.Add("fb", IDFacebookWrapper.singleton.PlayerID);

				// Send this data to the DB
				NetTransporter.SendData("send_gc2fb", Json.encode(table), null);

				dicAnswer.Add(IDGameCenterWrapper.singleton.GetPlayerIdentifier(), IDFacebookWrapper.singleton.PlayerID);
			}
			else
			{
				if (dicAnswer[IDGameCenterWrapper.singleton.GetPlayerIdentifier()] as string != IDFacebookWrapper.singleton.PlayerID)
				{
					// If the fb ids mismatch
					dicAnswer[IDGameCenterWrapper.singleton.GetPlayerIdentifier()] = IDFacebookWrapper.singleton.PlayerID;
					
					Hashtable table = new Hashtable();
					table.Add("gc", IDGameCenterWrapper.singleton.GetPlayerIdentifier());
					table.Add("fb", IDFacebookWrapper.singleton.PlayerID);
					
					// Send this data to the DB
					NetTransporter.SendData("send_gc2fb", Json.encode(table), null);
				}
			}

			string strFBid = string.Empty;
			string strGCid = string.Empty;

			Dictionary<string, object>.Enumerator iterD = dicAnswer.GetEnumerator();

			// Every returned pair overwrites the local map. A value that is not a string becomes
			// null through as, and ReplaceGCFriendsWithFBFriends skips such pairs.
			while (iterD.MoveNext())
			{
				strFBid = iterD.Current.Value as string;

				strGCid = iterD.Current.Key;

				if (!m_vGCidToFbid.ContainsKey(strGCid))
				{
					m_vGCidToFbid.Add(strGCid, strFBid);
				}
				else
				{
					m_vGCidToFbid[strGCid] = strFBid;
				}
			}

			// We can update the friends list 
			ReplaceGCFriendsWithFBFriends();

			if (EventAllAppFriendsLoaded != null)
			{
				EventAllAppFriendsLoaded(GetSortedAllAppFriends());
			}
		}
	}

	/// <summary>
	/// For each mapped pair where both the GC and the FB friend are listed, the FB entry keeps the
	/// higher score and the GC entry is removed. Example: GC A at 120 and FB a at 90 leave only a,
	/// now at 120. Pairs with an empty id or an unlisted friend are skipped.
	/// </summary>
	private void ReplaceGCFriendsWithFBFriends()
	{
		string strFBid = string.Empty;
		string strGCid = string.Empty;
		Dictionary<string, string>.Enumerator iterD = m_vGCidToFbid.GetEnumerator();
		
		while (iterD.MoveNext())
		{
			strFBid = iterD.Current.Value;
			
			strGCid = iterD.Current.Key;

			if (!string.IsNullOrEmpty(strGCid) && m_vAppGCFriends.ContainsKey(strGCid) && !string.IsNullOrEmpty(strFBid) && m_vAppFbFriends.ContainsKey(strFBid))
			{
				if (m_vAppGCFriends[strGCid]._Value > m_vAppFbFriends[strFBid]._Value)
				{
					m_vAppFbFriends[strFBid]._Value = m_vAppGCFriends[strGCid]._Value;
				}

				// Removing from m_vAppGCFriends is allowed here because the loop enumerates
				// m_vGCidToFbid, not that dictionary.
				m_vAppGCFriends.Remove(strGCid);
			}
		}
	}
	
	private void EvRetrieveFBidFromGCFriendsFailed(string strError)
	{
		// Same own-pair check as the success path, but against the local map. It then merges and
		// raises the event, so the load completes on both outcomes.
		m_bRetrievingID = false;

		if (!m_vGCidToFbid.ContainsKey(IDGameCenterWrapper.singleton.GetPlayerIdentifier()))
		{
			Hashtable table = new Hashtable();
			table.Add("gc", IDGameCenterWrapper.singleton.GetPlayerIdentifier());
			table.Add("fb", IDFacebookWrapper.singleton.PlayerID);
			
			// Send this data to the DB
			NetTransporter.SendData("send_gc2fb", Json.encode(table), null);

			m_vGCidToFbid.Add(IDGameCenterWrapper.singleton.GetPlayerIdentifier(), IDFacebookWrapper.singleton.PlayerID);
		}
		else
		{
			if (m_vGCidToFbid[IDGameCenterWrapper.singleton.GetPlayerIdentifier()] != IDFacebookWrapper.singleton.PlayerID)
			{
				m_vGCidToFbid[IDGameCenterWrapper.singleton.GetPlayerIdentifier()] = IDFacebookWrapper.singleton.PlayerID;

				Hashtable table = new Hashtable();
				table.Add("gc", IDGameCenterWrapper.singleton.GetPlayerIdentifier());
				table.Add("fb", IDFacebookWrapper.singleton.PlayerID);
				
				// Send this data to the DB
				NetTransporter.SendData("send_gc2fb", Json.encode(table), null);
			}
		}

		// We can update the friends list 
		ReplaceGCFriendsWithFBFriends();

		if (EventAllAppFriendsLoaded != null)
		{
			EventAllAppFriendsLoaded(GetSortedAllAppFriends());
		}
	}

	private void EvFbAvatarLoaded(string strFriendID, Texture2D coTexture)
	{
		if (EventFriendAvatarLoaded != null)
		{
			EventFriendAvatarLoaded(strFriendID, coTexture);
		}
	}

	public bool HasGCidFBid(string strGCid)
	{
		// A null or empty id returns false without touching the dictionary, whose lookup would
		// throw on a null key.
		if (!string.IsNullOrEmpty(strGCid))
		{
			return m_vGCidToFbid.ContainsKey(strGCid);
		}

		return false;
	}

	public string GetGCidToFBid(string strGCid)
	{
		// Returns an empty string when no mapping exists.
		if (HasGCidFBid(strGCid))
		{
			return m_vGCidToFbid[strGCid];
		}

		return string.Empty;
	}

	// Debug functions

	public void PrintFbFriends()
	{
		// Debug dump of the Facebook dictionary's ids and aliases.
		print("Print Fb Friends !!!!!!!!!!!!!!!!!!!");

		Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator iterO = m_vAppFbFriends.GetEnumerator();

		while (iterO.MoveNext())
		{
			print("FB Friend -> id: " + iterO.Current.Value._Id + " Alias: " + iterO.Current.Value._Alias);
		}
	}

	public void PrintGCFriends()
	{
		// Debug dump of the Game Center dictionary's ids and aliases.
		print("Print GC Friends !!!!!!!!!!!!!!!!!!!");
		
		Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator iterO = m_vAppGCFriends.GetEnumerator();
		
		while (iterO.MoveNext())
		{
			print("GC Friend -> id: " + iterO.Current.Value._Id + " Alias: " + iterO.Current.Value._Alias);
		}
	}

	public void PrintAllFriends()
	{
		print("Print All Friends !!!!!!!!!!!!!!!!!!!");

		// Uses the unsorted merged list, Facebook entries first.
		List<IDGameCenterWrapper.GCFriend> vFriends = GetAllAppFriends();

		for (int i = 0; i < vFriends.Count; i++)
		{
			print("Friend -> id: " + vFriends[i]._Id + " Alias: " + vFriends[i]._Alias);
		}
	}

	public void PrintGCToFB()
	{
		print("Print GameCenter ID To FB ID !!!!!!!!!!!!!!!!!!!");

		// Lists each GC id with its mapped FB id.
		Dictionary<string, string>.Enumerator iterO = m_vGCidToFbid.GetEnumerator();
		
		while (iterO.MoveNext())
		{
			print("GC id: " + iterO.Current.Key + " -> FB id: " + iterO.Current.Value);
		}
	}
}
