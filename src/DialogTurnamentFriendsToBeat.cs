/*
 * Fills a friends-to-beat dialog on a tournament stage with Facebook friends' tournament scores.
 * After the global tournament score is reported, the app's Facebook friend ids are sent to the
 * tournament leaderboard and the returned JSON becomes a ranked list of known app friends. That
 * list is passed to EvBeatenFriend together with the list FriendsManager held before, and is then
 * stored back in FriendsManager. Every failure goes through ShowError, which chooses between an
 * offline message, the given error text and the Facebook login popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

//--------------------------------------------------------------
/// <summary>
/// Dialog turnament friends to be beat.
/// </summary>

//--------------------------------------------------------------
public class DialogTurnamentFriendsToBeat : DialogStageFriendsToBeat
{
    /// <summary>
    /// Holds the ranking from FriendsManager as it was before this fetch; it stays null until the
    /// first successful score response.
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> m_vCachedLeaderboard = null;
    public List<IDGameCenterWrapper.GCFriend> m_vCurrentLeaderboard = new List<IDGameCenterWrapper.GCFriend>();

    #region DialogFriendsToBeat implementation
    public override void Awake()
    {
        base.Awake();

        // The game-over hook is only added on a tournament stage, so other stages never open this
        // dialog from game over.
        if (GameSettings.IsSelectedTournamentStage)
        {
            DialogGameOver.EventEndShowing += EvDialogGameOverEndShowing;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Removing a handler that was never added does nothing in C#, so this is also fine when
        // Awake skipped the subscription.
        DialogGameOver.EventEndShowing -= EvDialogGameOverEndShowing;
        UnregisterEventsForScore();
    }

    protected override void RegisterEventsForScore()
    {
        // Removing the handlers first means repeated registration leaves one subscription each, so
        // a report does not trigger the fetch twice.
        UnregisterEventsForScore();

        IDGameCenterWrapper.EventReportGlobalTournamentScore += EvReportGlobalTournamentScoreCompleted;
        IDGameCenterWrapper.EventReportRegionalTournamentScore += EvReportRegionalTournamentScoreCompleted;
    }

    protected override void UnregisterEventsForScore()
    {
        IDGameCenterWrapper.EventReportGlobalTournamentScore -= EvReportGlobalTournamentScoreCompleted;
        IDGameCenterWrapper.EventReportRegionalTournamentScore -= EvReportRegionalTournamentScoreCompleted;
    }

    void EvReportGlobalTournamentScoreCompleted(bool result, string data)
    {
        if (result == false)
        {
            ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_076"));
            return;
        }

        Dictionary<string, IDGameCenterWrapper.GCFriend> dFbFriends = TSingleton<IDFacebookWrapper>.singleton.GetAppFbFriends();
        if (dFbFriends != null && dFbFriends.Count > 0)
        {
            // Friends exist, so the login popup and info text are hidden while the score request
            // is pending.
            RootPopUpFbLogInVisible = false;
            _Info.gameObject.SetActive(false);

            string[] pArrIds = new List<string>(dFbFriends.Keys).ToArray();
            // The leaderboard key is built as "tournamentA:", then the tournament leaderboard id,
            // then ":GLOB". The friend ids are sent as a JSON array.
            IDLeaderboards.getScore("tournamentA:" + Tournament.singleton.LeaderboardID() + ":GLOB", Json.encode(pArrIds), EvRetrieveTournamentScoresCompleted);
        }
        else
        {
            ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
        }
    }

    void EvReportRegionalTournamentScoreCompleted(bool result, string data)
    {
    }

    //---------------------------------------
    void EvRetrieveTournamentScoresCompleted(bool bSuccess, string jSon)
    {
        if (bSuccess)
        {
            EvRetrieveTournamentScoreSuccess(jSon);
        }
        else
        {
            EvRetrieveTournamentScoresFailed();
        }
    }

    //---------------------------------------
    void EvRetrieveTournamentScoreSuccess(string jSon)
    {
        JsonArray jScores = null;
        try
        {
            jScores = Json.jsonDecode(jSon) as JsonArray;
        }
        catch (Exception ex)
        {
            jScores = null;
            UnityEngine.Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + ex.Message);
        }

        // A reply that is not a JSON array ends the handler without ShowError, so the dialog keeps
        // its current state.
        if (jScores == null)
        {
            return;
        }

        m_vCurrentLeaderboard.Clear();
        foreach (var vObject in jScores)
        {
            JsonObject jEntry = null;
            try
            {
                // Each element is turned back into text and decoded again. Elements that are not
                // JSON objects are skipped.
                jEntry = Json.jsonDecode(vObject.ToString()) as JsonObject;
            }
            catch (Exception ex)
            {
                jEntry = null;
                UnityEngine.Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + ex.Message);
            }
            if (jEntry == null) continue;

            string strId = jEntry["id"].ToString();
            int iVal;
            bool bStringValid = string.IsNullOrEmpty(strId) == false;
            bool bParseIsValid = int.TryParse(jEntry["val"].ToString(), out iVal);
            if (bStringValid && bParseIsValid)
            {
                // An id that FriendsManager maps from a Game Center id is switched to the Facebook
                // id before the friend lookup.
                if (TSingleton<FriendsManager>.singleton.HasGCidFBid(strId))
                {
                    strId = TSingleton<FriendsManager>.singleton.GetGCidToFBid(strId);
                }
               
                IDGameCenterWrapper.GCFriend cFriend = TSingleton<FriendsManager>.singleton.GetAppFriend(strId);
                // Ids that FriendsManager does not know as app friends are dropped from the
                // ranking.
                if (cFriend != null)
                {
                    m_vCurrentLeaderboard.Add(new IDGameCenterWrapper.GCFriend(false, strId, cFriend._Alias, cFriend._AvatarPath, iVal));
                }
            }
        }

        m_vCurrentLeaderboard.Sort(SortFriends);
        for (int i = 0; i < m_vCurrentLeaderboard.Count; i++)
        {
            // Ranks start at 1 in sorted order. For example, values 50, 120 and 80 become 120, 80
            // and 50 with ranks 1, 2 and 3. Equal values still get distinct ranks, and their order
            // is not fixed.
            m_vCurrentLeaderboard[i]._Rank = i + 1;
        }

        // FriendsManager hands out a copy of its list, so the Adds below fill this copy only.
        m_vCachedLeaderboard = TSingleton<FriendsManager>.singleton.CachedSortedTurnamentFriends;
        // With no earlier ranking, the cached list is seeded with copies of the current entries,
        // so EvBeatenFriend compares the fresh ranking with itself.
        if (m_vCachedLeaderboard.Count == 0)
        {
            for (int i = 0; i < m_vCurrentLeaderboard.Count; ++i)
            {                
                m_vCachedLeaderboard.Add(new IDGameCenterWrapper.GCFriend(m_vCurrentLeaderboard[i]));
            }
        }

        EvBeatenFriend(m_vCachedLeaderboard, m_vCurrentLeaderboard);
        RetrieveFriendsProfileImages();

        // The error text is shown only when both lists are empty; otherwise the info label is
        // hidden.
        if (m_vCachedLeaderboard.Count + m_vCurrentLeaderboard.Count == 0)
        {
            ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_074"));
        }
        else
        {
            _Info.gameObject.SetActive(false);
        }

        if (Visible)
        {
            StartCoroutine(DelayedShowSlots());
        }

        // An empty result does not replace a ranking stored by an earlier fetch.
        if (m_vCurrentLeaderboard.Count > 0)
        {
            // FriendsManager stores a copy of the list, so the next Clear on m_vCurrentLeaderboard
            // leaves the cache as it is.
            TSingleton<FriendsManager>.singleton.CachedSortedTurnamentFriends = m_vCurrentLeaderboard;
        }
    }

    //---------------------------------------
    void EvRetrieveTournamentScoresFailed()
    {
        ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
    }

    /// <summary>
    /// Shows the error.
    /// </summary>
    /// <param name="strError">String error.</param>
    protected override void ShowError(string strError)
    {
        m_bError = true;

        // A missing connection takes priority: the offline text replaces strError and the login
        // popup is hidden.
        if (SystemManager.IsInternetConnection == false)
        {
            _Info.gameObject.SetActive(true);
            _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
            RootPopUpFbLogInVisible = false;
            return;
        }

        // When logged in, strError is shown. When logged out, the login popup is shown instead and
        // the error text is never displayed.
        if (IDFacebookWrapper.IsLoggedIn == true)
        {
            RootPopUpFbLogInVisible = false;
            _Info.gameObject.SetActive(true);
            _Info.text = strError;
        }
        else
        {
            _Info.gameObject.SetActive(false);
            RootPopUpFbLogInVisible = true;
        }
    }

    void EvDialogGameOverEndShowing()
    {
        // The dialog is opened by its name string, so that name must match the registration in
        // DialogManager.
        TSingleton<DialogManager>.singleton.ShowDialog("DialogTurnamentFriendsToBeat");
        TSingleton<FadeScreen>.singleton.SetVisble(true);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        // The comparison is reversed so higher scores sort first, and equal values compare as 0.
        if (cFr1._Value < cFr2._Value) return 1;
        if (cFr1._Value > cFr2._Value) return -1;
        return 0;
    }
    #endregion
}
