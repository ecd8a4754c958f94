/*
 * Connects the IDGameCenterWrapper interface to Google Play Games. Awake subscribes to GPGManager
 * events, builds tables between the game's leaderboard and achievement names and Play Games IDs,
 * and starts the plugin. Scores and achievements are always cached through the base class first
 * and sent only when signed in. Success callbacks map the Play ID back to the game name and clear
 * that cache entry, and the Show methods resend anything still cached. Friend data comes from
 * leaderboard scores, counted per round in RetrieveFriends. Avatar files are matched back to
 * players in EvProfilePhotoLoaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class IDGameCenterWrapperAndroid : IDGameCenterWrapper {
    public override string ServiceName { get { return "GOOGLE PLAY SERVICES"; } }
    public override string ShortServiceName { get { return "g+"; } }

    public const string GOOGLE_PLAY_CLIENT_ID = "YOUR_GOOGLE_PLAY_CLIENT_ID";

    /// <summary>
    /// Set by the authentication success event and cleared on failure or SignOut;
    /// IsPlayerAuthenticated also requires the plugin to report signed in.
    /// </summary>
    private bool m_bPlayerAuthentificated = false;
    /// <summary>
    /// Number of leaderboard score replies still awaited in the current RetrieveFriends round; each
    /// success or failure event decrements it, and the round completes when it reaches zero.
    /// </summary>
    private int m_nCounterFriendsLeaderboards = 0;

    /// <summary>
    /// Forward tables map the game's names to Play Games IDs for outgoing calls; the inverse tables
    /// map IDs in callbacks back to the names used as cache keys.
    /// </summary>
    private Dictionary<string, string> m_vLeaderboadDictionary = null;
    private Dictionary<string, string> m_vInvertLeaderboadDictionary = null;
    private Dictionary<string, string> m_vAchiementDictionary = null;
    private Dictionary<string, string> m_vInvertAchiementDictionary = null;

    private string m_strRetrieveScorePlayerID = string.Empty;
    /// <summary>
    /// Player IDs requested through RetrieveFriendsData; only the next such call clears it, so
    /// every later completed round reports data for these IDs again.
    /// </summary>
    private List<string> m_vRetrieveFriendsData = new List<string>();

    /// <summary>
    /// Whether the next completed round should request avatar images; reset to false once it has
    /// done so.
    /// </summary>
    private bool m_bRetrieveAvatars = false;

    GPGPlayerInfo m_PlayerInfo = null;

    protected override void Awake() {
        base.Awake();

        // Setup happens only on the surviving singleton, so a duplicate instance subscribes to
        // nothing and leaves the tables null.
        if (singleton == this) {
                // register event handlers
				GPGManager.authenticationSucceededEvent += EvPlayerAuthenticated;
				GPGManager.authenticationFailedEvent += EvPlayerAuthenticatedFailed;
				GPGManager.loadScoresSucceededEvent += EvFinishedRetrievedAppFriends;
                GPGManager.loadScoresFailedEvent += EvRetrievedAppFriendsFailed;
				GPGManager.profileImageLoadedAtPathEvent += EvProfilePhotoLoaded;
                GPGManager.submitScoreSucceededEvent += EvReportScoreFinished;
                GPGManager.submitScoreFailedEvent += EvReportScoreFailed;
                GPGManager.unlockAchievementSucceededEvent += EvAwardAchievementSucceeded;

				m_vLeaderboadDictionary = new Dictionary<string, string>() { 
                    { "GlobalHS", "CgkIqLeu8pkYEAIQBg"}
                };
                // Dictionary.Add throws on a repeated key, so every Play Games ID in the forward
                // table must be unique for this inversion to succeed.
                m_vInvertLeaderboadDictionary = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> val in m_vLeaderboadDictionary) {
                    m_vInvertLeaderboadDictionary.Add(val.Value, val.Key);
                }

                // SFA_23 and SFA_25 have no entry, so reporting them logs an error when signed in
                // and otherwise only caches them.
                m_vAchiementDictionary = new Dictionary<string, string>(){
                    {"SFA_00", "CgkIqLeu8pkYEAIQDw"},
                    {"SFA_01", "CgkIqLeu8pkYEAIQEA"},
                    {"SFA_02", "CgkIqLeu8pkYEAIQEQ"},
                    {"SFA_03", "CgkIqLeu8pkYEAIQEg"},
                    {"SFA_04", "CgkIqLeu8pkYEAIQEw"},
                    {"SFA_05", "CgkIqLeu8pkYEAIQFA"},
                    {"SFA_06", "CgkIqLeu8pkYEAIQFQ"},
                    {"SFA_07", "CgkIqLeu8pkYEAIQFg"},
                    {"SFA_08", "CgkIqLeu8pkYEAIQFw"},
                    {"SFA_09", "CgkIqLeu8pkYEAIQGA"},
                    {"SFA_10", "CgkIqLeu8pkYEAIQGQ"},
                    {"SFA_11", "CgkIqLeu8pkYEAIQGg"},
                    {"SFA_12", "CgkIqLeu8pkYEAIQGw"},
                    {"SFA_13", "CgkIqLeu8pkYEAIQHA"},
                    {"SFA_14", "CgkIqLeu8pkYEAIQHQ"},
                    {"SFA_15", "CgkIqLeu8pkYEAIQHg"},
                    {"SFA_16", "CgkIqLeu8pkYEAIQHw"},
                    {"SFA_17", "CgkIqLeu8pkYEAIQIA"},
                    {"SFA_18", "CgkIqLeu8pkYEAIQIQ"},
                    {"SFA_19", "CgkIqLeu8pkYEAIQIg"},
                    {"SFA_20", "CgkIqLeu8pkYEAIQIw"},
                    {"SFA_21", "CgkIqLeu8pkYEAIQJA"},
                    {"SFA_22", "CgkIqLeu8pkYEAIQJQ"},
                    {"SFA_24", "CgkIqLeu8pkYEAIQJg"},
                    {"SFA_26", "CgkIqLeu8pkYEAIQJw"}
                };
                m_vInvertAchiementDictionary = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> val in m_vAchiementDictionary) {
                    m_vInvertAchiementDictionary.Add(val.Value, val.Key);
                }

                PlayGameServices.init(GOOGLE_PLAY_CLIENT_ID, true, false, true);
        }
    }

    protected override void OnDestroy() {
        // Unsubscribes under the same singleton check that guarded subscription in Awake.
        if (singleton == this) {
            // remove event handlers
            GPGManager.authenticationSucceededEvent -= EvPlayerAuthenticated;
            GPGManager.authenticationFailedEvent -= EvPlayerAuthenticatedFailed;
            GPGManager.loadScoresSucceededEvent -= EvFinishedRetrievedAppFriends;
            GPGManager.loadScoresFailedEvent -= EvRetrievedAppFriendsFailed;
            GPGManager.profileImageLoadedAtPathEvent -= EvProfilePhotoLoaded;
            GPGManager.submitScoreSucceededEvent -= EvReportScoreFinished;
            GPGManager.submitScoreFailedEvent -= EvReportScoreFailed;
            GPGManager.unlockAchievementSucceededEvent -= EvAwardAchievementSucceeded;
        }

        base.OnDestroy();
    }

    public override bool IsGameCenterReady() {
        // Always true, so the Show methods fall through to the login branch whenever the player is
        // not authenticated.
        return true;
    }

    public override bool IsPlayerAuthenticated() {
        // Both conditions are needed: the flag changes only through this wrapper's events, while
        // the plugin check turns false when the plugin is no longer signed in even though the flag
        // is still set.
        return m_bPlayerAuthentificated && PlayGameServices.isSignedIn();
    }

    public override void LoginToGameCenter() {
        // Starts authentication only when not already signed in; the result arrives through
        // EvPlayerAuthenticated or EvPlayerAuthenticatedFailed.
        if (PlayGameServices.isSignedIn () == false) {
            PlayGameServices.authenticate();
        }
    }

    public override void SignOut() {
        if (PlayGameServices.isSignedIn()) {
            m_bPlayerAuthentificated = false;
            PlayGameServices.signOut();
        }
    }

    public override string GetPlayerIdentifier() {
        // m_PlayerInfo is filled on authentication, so before that both the ID and the alias are
        // empty strings.
        return m_PlayerInfo != null ? m_PlayerInfo.playerId : string.Empty;
    }

    public override string GetPlayerAlias() {
        return m_PlayerInfo != null ? m_PlayerInfo.name : string.Empty;
    }

    public override void LoadProfilePhotoForLocalPlayer() {
        // The local player must already be in m_vFriends, which only leaderboard scores fill; the
        // loaded file is then handled by EvProfilePhotoLoaded.
        if (IsPlayerAuthenticated() && GetFriend(GetPlayerIdentifier()) != null) {
            PlayGameServices.loadProfileImageForUri(GetFriend(GetPlayerIdentifier())._AvatarPath);
        }
    }

    public override Texture2D GetPlayerPhoto(string strPlayedID) {
		GCFriend playerInfo = GetFriend (strPlayedID);
		Texture2D playerPhoto = null;
		// Reads only a file whose path EvProfilePhotoLoaded has stored; a player without one
		// yields null.
		if (playerInfo != null && string.IsNullOrEmpty (playerInfo._AvartarStoragePath) == false && File.Exists (playerInfo._AvartarStoragePath) == true) {
			try {
				byte[] playerPhotoBytes = File.ReadAllBytes (playerInfo._AvartarStoragePath);
				if (playerPhotoBytes != null) {
					// LoadImage replaces the 128x128 size with the image's own size, which the
					// width check below then tests.
					playerPhoto = new Texture2D (128, 128, TextureFormat.ARGB32, false);
					playerPhoto.LoadImage (playerPhotoBytes);
				}

				// Images narrower than 64 pixels are discarded: a 32-pixel-wide file gives a
				// texture that is destroyed, and null is returned.
				if (playerPhoto != null && playerPhoto.width < 64) {
					Destroy (playerPhoto);
					playerPhoto = null;
				}
			} catch (Exception e) {
				Debug.LogWarning ("Nie udalo sie zaladowac zdjecie gracza " + strPlayedID + "\n" + e.Message);
				return null;
			}
        }

		return playerPhoto;
	}

	public override void ShowLeaderboard() {
		if (IsPlayerAuthenticated()) {
            // Cached scores are resent before the board is shown.
            SubmitSavedScore();
			PlayGameServices.showLeaderboards();
		} else if (IsGameCenterReady()) {
            // When not signed in, the method stores itself in the base class's m_LoginCallback and
            // starts login.
            m_LoginCallback = ShowLeaderboard;
            LoginToGameCenter();
        }
    }

	public override void ShowLeaderboard(string strLeaderboardID) {
		if (IsPlayerAuthenticated()) {
            SubmitSavedScore();
            string strLeaderboard = string.Empty;
			// A name missing from the table still shows the full list of leaderboards instead of
			// failing.
			if (m_vLeaderboadDictionary.TryGetValue(strLeaderboardID, out strLeaderboard)) {
                PlayGameServices.showLeaderboard(strLeaderboard, GPGLeaderboardTimeScope.AllTime);
			} else {
                PlayGameServices.showLeaderboards();
			}
		} else if (IsGameCenterReady()) {
            // The string overload uses separate callback and value fields, so the requested
            // leaderboard name is kept alongside it.
            m_LoginCallback_string = ShowLeaderboard;
            m_strLoginCallback_val = strLeaderboardID;
            LoginToGameCenter();
        }
    }

	public override void ShowAchievements() {
		if (IsPlayerAuthenticated()) {
            SubmitSavedAchievements();
			PlayGameServices.showAchievements();
		} else if (IsGameCenterReady()) {
            m_LoginCallback = ShowAchievements;
            LoginToGameCenter();
        }
    }

    public override void ResetAchievements() {
        Debug.LogError ("Android -> ResetAchievements -> Not Implemented");
    }

	/// <summary>
	/// Opens the leaderboard list without checking sign-in or resending cached scores.
	/// </summary>
	public override void ShowGCPanel() {
		PlayGameServices.showLeaderboards ();
    }

	public override void ReportScore(long lScore, string strLeaderboardName, bool bReportOnFacebook) {
        // Caching comes first and always happens, so the score stays cached until
        // EvReportScoreFinished removes it, and SubmitSavedScore can resend it meanwhile.
        CacheScore(lScore, strLeaderboardName);

        if (bReportOnFacebook) {
            IDFacebookWrapper.singleton.ReportScore((int)lScore, strLeaderboardName);
        }
		// An unknown leaderboard name, or no sign-in, leaves the score only in the cache.
		if (IsPlayerAuthenticated() && m_vLeaderboadDictionary.ContainsKey(strLeaderboardName)) {
            PlayGameServices.submitScore(m_vLeaderboadDictionary[strLeaderboardName], lScore);
        }
    }

	public override void IssueScoreChallenge(int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage) {
        Debug.LogError("Android -> IssueScoreChallenge -> Not Implemented!");
    }

    public override void ReportAchievement(string strAchievementID) {
        ReportAchievement(strAchievementID, 100.0f);
    }

    public override void ReportAchievement(string strAchievementID, float fPercent) {
        // An ID already recorded as complete is ignored entirely, so repeated 100 percent reports
        // send nothing.
        if (!m_vCompletedAchievements.ContainsKey(strAchievementID)) {
            // Only full completion marks the ID complete: 50 percent is cached but not marked, so
            // a later 100 percent report still goes through.
            if (fPercent >= 100.0f) {
                m_vCompletedAchievements.Add(strAchievementID, fPercent);
            }
            CacheAchievements(strAchievementID, fPercent);

            if (IsPlayerAuthenticated()) {
                if (m_vAchiementDictionary.ContainsKey(strAchievementID)) {
                    // Progress below 100 percent is never sent to Play Games here; it only stays
                    // in the cache.
                    if (fPercent >= 100.0f && m_vAchiementDictionary.ContainsKey(strAchievementID)) {
                        PlayGameServices.unlockAchievement(m_vAchiementDictionary[strAchievementID], true);
                    }
                } else {
                    Debug.LogError("Nie ma achievementu o ID = " + strAchievementID);
                }
            }
        }
    }

    public override void RetrieveAppFriends(string strLeadernboardID, int nStartIndex, int nRange) {
        if (IsPlayerAuthenticated()) {
			// The name must be in the leaderboard table, otherwise the indexer throws
			// KeyNotFoundException.
			PlayGameServices.loadScoresForLeaderboard(m_vLeaderboadDictionary[strLeadernboardID], GPGLeaderboardTimeScope.AllTime, true, false);
			}
    }

    public override void RetrieveFriends(bool bLoadProfileImages, bool bLoadLargeProfileImages) {
        if (IsPlayerAuthenticated()) {
            // The counter is set before any request goes out, one per leaderboard, so replies can
            // be counted down to the end of the whole round.
            m_nCounterFriendsLeaderboards = m_vLeaderboadDictionary.Count;
            foreach (KeyValuePair<string, string> val in m_vLeaderboadDictionary) {
                RetrieveAppFriends(val.Key, 0, 100);
            }
        }
    }

    public override void RetrieveFriendsData(string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages) {
        if (IsPlayerAuthenticated()) {
            // The list is replaced, not merged, and the avatar flag applies to the round started
            // on the next line.
            m_vRetrieveFriendsData.Clear();
            m_vRetrieveFriendsData.AddRange(strPlayerIdArray);

            m_bRetrieveAvatars = bLoadProfileImages;
            RetrieveFriends(bLoadProfileImages, bLoadLargeProfileImages);
        }
    }

    public override void RetrieveLocalPlayerScore(string strLeaderboardID, bool bOnlyFriends) {
        if (IsPlayerAuthenticated()) {
            Debug.LogError("Android -> RetrieveLocalPlayerScore -> Not Implemented!");
        }
    }

    public override void RetrievePlayerIDScore(string strLeaderboardID, string strPlayerID) {
        if (IsPlayerAuthenticated()) {
            Debug.LogError("Android -> RetrieveLocalPlayerScore -> Not Implemented!");
        }
    }

    public override void RetrieveScoresForPlayerIds(string[] strPlayerIdArray, string strLeaderboardId) {
        if (IsPlayerAuthenticated()) {
            Debug.LogError("Android -> RetrieveLocalPlayerScore -> Not Implemented!");
        }
    }

    private void EvRetrievedAppFriendsFailed(string strLeaderboard, string strError)  {
	    // A failed load still counts as a reply, so the round completes with whatever m_vFriends
	    // already holds; the same completion step appears in EvFinishedRetrievedAppFriends, and
	    // both copies must be changed together.
	    if (m_nCounterFriendsLeaderboards > 0) {
            --m_nCounterFriendsLeaderboards;
            if (m_nCounterFriendsLeaderboards == 0) {
                FireEventRetrieveFriendsFinished(m_vFriends);

                if (m_vRetrieveFriendsData.Count > 0) {
                    Dictionary<string, GCFriend> vData = new Dictionary<string, GCFriend>();
                    for (int i = 0; i < m_vRetrieveFriendsData.Count; ++i) {
                        if (m_vFriends.ContainsKey(m_vRetrieveFriendsData[i])) {
                            // Requested IDs not found among loaded players are left out; callers
                            // receive new GCFriend objects built from the stored ones.
                            vData.Add(m_vRetrieveFriendsData[i], new GCFriend(m_vFriends[m_vRetrieveFriendsData[i]]));

                            if (m_bRetrieveAvatars) {
                                PlayGameServices.loadProfileImageForUri(m_vFriends[m_vRetrieveFriendsData[i]]._AvatarPath);
                            }
                        }
                    }
                    m_bRetrieveAvatars = false;
                    FireEventRetrievePlayersDataFinished(vData);
                }
            }
        }
    }

    private void EvFinishedRetrievedAppFriends(List<GPGScore> list) {
        if (list.Count > 0) {
            // The leaderboard key is read from the first score, so m_vAppGCFriends is keyed by
            // Play Games ID, not by the game's name.
            string strLeaderboard = list [0].leaderboardId;
            if (!m_vAppGCFriends.ContainsKey(strLeaderboard)) {
                m_vAppGCFriends.Add(strLeaderboard, new Dictionary<string, GCFriend>());
            }

            for (int i = 0; i < list.Count; ++i) {
				// Existing entries are updated in place with Init, so objects already handed to
				// listeners keep the same identity; new players get a new entry.
				if (!m_vAppGCFriends [strLeaderboard].ContainsKey (list [i].playerId)) {
					m_vAppGCFriends [strLeaderboard].Add (list [i].playerId, new GCFriend (list [i]));
				} else {
					m_vAppGCFriends [strLeaderboard] [list [i].playerId].Init (list [i]);
				}

				// m_vFriends merges players from all leaderboards into one table keyed by player
				// ID.
				if (!m_vFriends.ContainsKey (list [i].playerId)) {
					m_vFriends.Add (list [i].playerId, new GCFriend (list [i]));
				} else {
					m_vFriends[list[i].playerId].Init (list [i]);
				}
            }

            FireEventFinishedRetrieveAppFriends(strLeaderboard, m_vAppGCFriends[strLeaderboard]);
        } else {
            // An empty reply fires its own event but still counts toward the round below.
            FireEventNoAppFriendsRetrieved();
        }

        // When the counter is already zero, as after a direct RetrieveAppFriends call, no
        // round-finished events fire.
        if (m_nCounterFriendsLeaderboards > 0) {
            --m_nCounterFriendsLeaderboards;
            if (m_nCounterFriendsLeaderboards == 0) {
                FireEventRetrieveFriendsFinished(m_vFriends);

                if (m_vRetrieveFriendsData.Count > 0) {
                    Dictionary<string, GCFriend> vData = new Dictionary<string, GCFriend>();
                    for (int i = 0; i < m_vRetrieveFriendsData.Count; ++i) {
                        if (m_vFriends.ContainsKey(m_vRetrieveFriendsData[i])) {
                            vData.Add(m_vRetrieveFriendsData[i], new GCFriend(m_vFriends[m_vRetrieveFriendsData[i]]));

                            if (m_bRetrieveAvatars) {
                                PlayGameServices.loadProfileImageForUri(m_vFriends[m_vRetrieveFriendsData[i]]._AvatarPath);
                            }
                        }
                    }
                    m_bRetrieveAvatars = false;
                    FireEventRetrievePlayersDataFinished(vData);
                }
            }
        }
    }

    protected void EvPlayerAuthenticated(string strPlayedID) {
        m_bPlayerAuthentificated = true;
        // The flag is set before RetrieveFriends, which checks IsPlayerAuthenticated and would
        // otherwise send nothing.
        m_PlayerInfo = PlayGameServices.getLocalPlayerInfo();
        RetrieveFriends (false, false);
        base.EvPlayerAuthenticated() ;
    }
    
    protected override void EvPlayerAuthenticatedFailed(string strError) {
        m_bPlayerAuthentificated = false;
        base.EvPlayerAuthenticatedFailed(strError);
    }

    private void EvReportScoreFinished(string strCathegory, Dictionary<string, object> vExtraData) {
        // Maps the Play Games ID back to the game's name to clear the cached score: success for
        // the ID stored under GlobalHS removes the cached GlobalHS entry. An ID absent from the
        // inverse table throws KeyNotFoundException.
        if (m_vCashedLeaderboards.ContainsKey(m_vInvertLeaderboadDictionary[strCathegory])) {
            m_vCashedLeaderboards.Remove(m_vInvertLeaderboadDictionary[strCathegory]);
        }
        FireEventReportScoreFinished(strCathegory);
    }

    private void EvReportScoreFailed(string strLeaderboardID, string strError) {
        // Failure leaves the score cached, so a later SubmitSavedScore resends it.
        FireEventReportScoreFailed(strError);
    }

    private void EvAwardAchievementSucceeded(string strAchievementID, bool bNewlyUnlocked) {
        // Same reverse mapping as for scores; the cached achievement is dropped whether or not it
        // was newly unlocked.
        if (m_vCashedAchievements.ContainsKey(m_vInvertAchiementDictionary[strAchievementID])) {
            m_vCashedAchievements.Remove(m_vInvertAchiementDictionary[strAchievementID]);
        }
    }

    void EvProfilePhotoLoaded(string path) {
		if (path == null || path == string.Empty) {
			return;
		}

		// Rebuilds part of the avatar URI from the stored file name: the text after the last
		// slash, minus .png, with dashes turned back into slashes, so a path ending in a-b.png
		// gives a/b.
		int iLastSeparateIndex = path.LastIndexOf("/");
		string avatarURL = path.Substring(iLastSeparateIndex + 1);
		avatarURL = avatarURL.Replace (".png", "");
		avatarURL = avatarURL.Replace ("-", "/");

		// Only the first friend whose avatar URI contains that text gets the file path, which
		// GetPlayerPhoto then reads.
		foreach (GCFriend info in m_vFriends.Values) {
			if (info != null && string.IsNullOrEmpty(info._AvatarPath) == false && info._AvatarPath.Contains (avatarURL) == true) {
				info._AvartarStoragePath = path;
                FireEventProfilePhotoLoaded(info._Id);
				break;
			}
		}
    }

	void EvProfilePhotoFailed(string error) {
	}

    public override void SubmitSavedAchievements() {
        if (IsPlayerAuthenticated()) {
            // Only entries at 100 percent with a known Play Games ID are sent; each stays cached
            // until EvAwardAchievementSucceeded removes it.
            foreach (KeyValuePair<string, float> val in m_vCashedAchievements) {
                if (val.Value >= 100.0f) {
                    if (m_vAchiementDictionary.ContainsKey(val.Key)) {
                        PlayGameServices.unlockAchievement(m_vAchiementDictionary[val.Key], true);
                    }
                }
            }
        }
    }

    public override void SubmitSavedScore() {
        if (IsPlayerAuthenticated()) {
            // Every cached score with a known leaderboard name is resent; it stays cached until
            // EvReportScoreFinished removes it.
            foreach (KeyValuePair<string, long> val in m_vCashedLeaderboards) {
                if (m_vLeaderboadDictionary.ContainsKey(val.Key)) {
                    PlayGameServices.submitScore(m_vLeaderboadDictionary[val.Key], val.Value);
                }
            }
        }
    }

	/// <summary>
	/// Strips the Play Games content URI prefix; a null URL, or one without the word content, gives
	/// an empty string.
	/// </summary>
	static string AvatarUrlToPath(string url) {
		string path = string.Empty;
		if (url != null && url.Contains ("content")) {
			path = url.Replace ("content://com.google.android.gms.games/", "");
		}
		return path;
	}
}
