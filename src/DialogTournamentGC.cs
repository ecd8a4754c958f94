/*
 * Shows a tournament ranking on three pages: world, regional with its surrounding list, and
 * friends. Each time it becomes visible it checks the Facebook friend list. With friends, it
 * requests all tournament scores for their ids. If the player is not logged in, it shows a login
 * popup instead; otherwise it shows an error. The score callback parses the JSON into four
 * list/dictionary pairs, then asks the Facebook wrapper for player data on the collected ids. That
 * second callback fills in aliases, drops rows the wrapper did not return, and one frame later
 * feeds the lists to the ranking pages. The dialog also handles push-notification opt-in, back
 * navigation through a fade, and a login that re-runs setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

public class DialogTournamentGC : TDialog
{
	public RankingMover _RankingMover;
	public DialogAnimInOutNormalized _PushInfoPopup;
    public GameObject _ActivatePushButton;
    public TextMesh _DialogStatus;
    //Android
    public GameObject _RootLogInFbAndroid;
    public TextMesh _TxtSignInToFbScore;

    /// <summary>
    /// Each list holds rows in display order. Its matching dictionary holds the same GCFriend
    /// objects keyed by id. An alias set through a dictionary therefore shows up in the list, and a
    /// removal must be applied to both. Every pair is cleared when a new score response arrives.
    /// </summary>
    List<IDGameCenterWrapper.GCFriend> m_vWorldLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
    List<IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
    List<IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsSurroundingList = new List<IDGameCenterWrapper.GCFriend>();
    List<IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();

    Dictionary<string, IDGameCenterWrapper.GCFriend> m_vWorldLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    Dictionary<string, IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    Dictionary<string, IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsSurroundingDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
            // Every time the dialog becomes visible, InitDialog runs again, so each opening sends
            // a fresh score request.
            if (base.Visible == true)
            {
				InitDialog();
			}
		}
	}

    /// <summary>
    /// Write-only property. Showing the popup also fills its text with the stored best score for
    /// the selected stage, read from the key ShortSelectedStageName + "_HiS" with 0 as the default.
    /// </summary>
    public bool RootPopUpFbLogInVisible
    {
        set { 
            _RootLogInFbAndroid.SetActive(value);
            if(value == true)
            {
                _TxtSignInToFbScore.text = PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.ShortSelectedStageName + "_HiS", 0).ToString();
            }
        }
    }

	protected override void Start()
	{
		base.Start();	
		// Setting false does not call InitDialog, so no request is sent until the dialog is first
		// shown.
		Visible = false;
	}
	
    /// <summary>
    /// Removes every static-event handler this class may subscribe, so those events do not call
    /// back into a destroyed dialog.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        IDGameCenterWrapper.EventRetrievePlayersDataFinished -= EvRetrievePlayersDataCompleted;
        IDGameCenterWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
        IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;
        IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed; 
        FriendsManager.EventLoginSuccess -= EvLoggedToFbSuccess;
        IDFacebookWrapper.EventLoginFailed -= EvLoggedToFbFailed;
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
    }

	void InitDialog()
	{
        // The ranking mover is reset before any data arrives. Its pages are filled later by
        // DelayInitScroll.
        _RankingMover.Init();

        Dictionary<string, IDGameCenterWrapper.GCFriend> vFbFriends = TSingleton<IDFacebookWrapper>.singleton.GetAppFbFriends();
        // Three outcomes. With known Facebook friends, scores are requested. Without friends and
        // not logged in, the login popup is shown. Logged in but with no friends, an error is
        // shown.
        if(vFbFriends != null && vFbFriends.Count > 0)
        {
            RootPopUpFbLogInVisible = false;
            // The friend ids are the dictionary keys, JSON-encoded as an array. They are sent with
            // the leaderboard key "tournamentA:" followed by the tournament's leaderboard id.
            string[] aFbIds = (new List<string>(vFbFriends.Keys)).ToArray();
            _DialogStatus.gameObject.SetActive(true);
            _DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082"); 
            IDLeaderboards.getAllScore("tournamentA:" + Tournament.singleton.LeaderboardID(), Prime31.Json.encode(aFbIds), EvRetrieveTournamentAllScoresCompleted);
        }
        else if(IDFacebookWrapper.IsLoggedIn == false)
        {
            RootPopUpFbLogInVisible = true;
        } 
        else 
        {
            RootPopUpFbLogInVisible = false;
            ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077")); 
        }

        // push popup
        if (PlayerPrefsWrapper.HasKey("PushAllowed"))
        {
            // The activate button is hidden only when the key exists with a non-zero value. It is
            // never re-shown here, so a button hidden earlier stays hidden.
            int nVal = PlayerPrefsWrapper.GetInt("PushAllowed", 0);
            if (nVal != 0)
            {
                _ActivatePushButton.SetActive(false);
            }
        }
    }

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch( coDialogComponent.name )
		{
			case "BtnBack":
				EvBtnBackPressed();
				break;
			case "BtnActivatePush":
				EvBtnActivatePushPressed();
				break;
			case "BtnNotificationNo":
				EvBtnNotificationNoPressed();
				break;
			case "BtnNotificationYes":
				EvBtnNotificationYesPressed();
				break;
            case "BtnGameCenter":
                EvBtnGameCenterPressed();
                break;
            // The dot buttons select page indexes 0 to 2. These follow the page order filled in
            // DelayInitScroll: 0 is world, 1 is regional, 2 is friends.
            case "Dot_1":
                _RankingMover.MoveTo(0);
                break;
            case "Dot_2":
                _RankingMover.MoveTo(1);
                break;
            case "Dot_3":
                _RankingMover.MoveTo(2);
                break;
            case "BtnAndroidLogInFb":
                EvBtnLogInToFB();
                break;
		}
	}

    #region GET_RANKING
    void ShowError(string strError)
    {
        // When the player is not logged in, the given message is ignored and the login popup is
        // shown instead.
        if(IDFacebookWrapper.IsLoggedIn == false)
        {
            _DialogStatus.gameObject.SetActive(false);
            RootPopUpFbLogInVisible = true;
            return;
        }

        _DialogStatus.gameObject.SetActive(true);
        // With no internet connection, a fixed localized message replaces the passed text.
        if(SystemManager.IsInternetConnection == false)
        {
            _DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
        }
        else 
        {
            _DialogStatus.text = strError;
        }
    }

    /// <summary>
    /// Expects a JSON object with four arrays. "friends" holds objects with "id" and "val".
    /// "regional", "local_surrounding" and "global" are flat arrays that alternate an id with a
    /// score. A failed request or a response with no usable ids ends in ShowError.
    /// </summary>
    void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon)
    {
        if (bSuccess == true)
        {
            Dictionary<string, IDGameCenterWrapper.GCFriend> vAllIds = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
            JsonObject decodeObj = Json.decode<JsonObject>(jSon);
            JsonArray friendsArray = (JsonArray)decodeObj["friends"];

            m_vFriendsLeaderboardsDictionary.Clear();
            m_vFriendsLeaderboardsList.Clear();
            //friends
            string strID = string.Empty;
            // A friend whose "val" is not a valid long is still added, with a score of 0. Empty
            // ids are skipped, and for a repeated id only the first entry is kept.
            foreach (object obj in friendsArray)
            {
                JsonObject friendObj = Json.decode<JsonObject>(obj.ToString());
                long lVal = 0;
                if (long.TryParse(friendObj["val"].ToString(), out lVal) == true)
                {
                    strID = friendObj["id"].ToString();
                    if (string.IsNullOrEmpty(strID) == false && m_vFriendsLeaderboardsDictionary.ContainsKey(strID) == false)
                    {
                        // The rank passed here is just the insertion position. It is overwritten
                        // after sorting.
                        IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(true, strID, strID, string.Empty, lVal, m_vFriendsLeaderboardsList.Count + 1);
                        m_vFriendsLeaderboardsList.Add(cGCFriendNew);
                        m_vFriendsLeaderboardsDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                        if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                        {
                            vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                        }
                    }
                }
                else
                {
                    strID = friendObj["id"].ToString();
                    if (string.IsNullOrEmpty(strID) == false && m_vFriendsLeaderboardsDictionary.ContainsKey(strID) == false)
                    {
                        IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(true, strID, strID, string.Empty, 0, m_vFriendsLeaderboardsList.Count+1);
                        m_vFriendsLeaderboardsList.Add(cGCFriendNew);
                        m_vFriendsLeaderboardsDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                        if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                        {
                            vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                        }
                    } 
                }
            }
            if(m_vFriendsLeaderboardsList.Count > 0)
            {
                // SortFriends orders by score, highest first. List.Sort is not stable, so tied
                // scores may come out in any order. For example, scores 5, 20, 5 give 20 rank 1,
                // and the two 5s get ranks 2 and 3 in either order.
                m_vFriendsLeaderboardsList.Sort(SortFriends);
                for (int i = 0; i < m_vFriendsLeaderboardsList.Count; ++i)
                {
                    m_vFriendsLeaderboardsList[i]._Rank = i + 1;
                }
            }

            //regional
            JsonArray regionalArrayValue = (JsonArray)decodeObj["regional"];
            int nItem = 0;
            string strIDTemp = string.Empty;
            m_vLocalLeaderboardsDictionary.Clear();
            m_vLocalLeaderboardsList.Clear();
            foreach (object obj in regionalArrayValue)
            {
                // Even positions carry the id and odd positions carry that id's score. For
                // example, ["a","10","b","x"] gives a with 10 and b with 0, since "x" fails to
                // parse. A trailing id with no score after it is dropped. Unlike the friends
                // array, scores are parsed as int, so values beyond int range are stored as 0.
                if ((nItem % 2) == 0)
                {
                    strIDTemp = obj.ToString();
                }
                else
                {
                    int nVal = 0;
                    if (int.TryParse(obj.ToString(), out nVal) == true)
                    {
                        if (string.IsNullOrEmpty(strIDTemp) == false && m_vLocalLeaderboardsDictionary.ContainsKey(strIDTemp) == false)
                        {
                            // Regional ranks keep the server's order; this section is not sorted.
                            IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(false, strIDTemp, strIDTemp, string.Empty, nVal, m_vLocalLeaderboardsList.Count + 1);
                            m_vLocalLeaderboardsList.Add(cGCFriendNew);
                            m_vLocalLeaderboardsDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                            if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                            {
                                vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                            }
                        }
                    } 
                    else
                    {
                        if (string.IsNullOrEmpty(strIDTemp) == false && m_vLocalLeaderboardsDictionary.ContainsKey(strIDTemp) == false)
                        {
                            IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(false, strIDTemp, strIDTemp, string.Empty, 0, m_vLocalLeaderboardsList.Count + 1);
                            m_vLocalLeaderboardsList.Add(cGCFriendNew);
                            m_vLocalLeaderboardsDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                            if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                            {
                                vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                            }
                        }
                    }
                }
                ++nItem;
            }

            //local surrounding
            JsonArray surrondingArrayValue = (JsonArray)decodeObj["local_surrounding"];
            // The counter and pending id are reset, so pairing restarts at an even position for
            // this array.
            nItem = 0;
            strIDTemp = string.Empty;
            m_vLocalLeaderboardsSurroundingDictionary.Clear();
            m_vLocalLeaderboardsSurroundingList.Clear();
            foreach (object obj in surrondingArrayValue)
            {
                if ((nItem % 2) == 0)
                {
                    strIDTemp = obj.ToString();
                }
                else
                {
                    int nVal = 0;
                    if (int.TryParse(obj.ToString(), out nVal) == true)
                    {
                        if (string.IsNullOrEmpty(strIDTemp) == false && m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strIDTemp) == false)
                        {
                            // Same pairing and duplicate rules as the regional array, applied to
                            // the surrounding list.
                            IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(false, strIDTemp, strIDTemp, string.Empty, nVal, m_vLocalLeaderboardsSurroundingList.Count + 1);
                            m_vLocalLeaderboardsSurroundingList.Add(cGCFriendNew);
                            m_vLocalLeaderboardsSurroundingDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                            if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                            {
                                vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                            }
                        }
                    } 
                    else
                    {
                        if (string.IsNullOrEmpty(strIDTemp) == false && m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strIDTemp) == false)
                        {
                            IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(false, strIDTemp, strIDTemp, string.Empty, 0, m_vLocalLeaderboardsSurroundingList.Count + 1);
                            m_vLocalLeaderboardsSurroundingList.Add(cGCFriendNew);
                            m_vLocalLeaderboardsSurroundingDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                            if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                            {
                                vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                            }
                        }
                    }
                }
                ++nItem;
            }
            
            //global
            JsonArray worldArrayValue = (JsonArray)decodeObj["global"];
            nItem = 0;
            strIDTemp = string.Empty;
            m_vWorldLeaderboardsDictionary.Clear();
            m_vWorldLeaderboardsList.Clear();
            foreach (object obj in worldArrayValue)
            {
                if ((nItem % 2) == 0)
                {
                    strIDTemp = obj.ToString();
                }
                else
                {
                    int nVal = 0;
                    if (int.TryParse(obj.ToString(), out nVal) == true)
                    {
                        if (string.IsNullOrEmpty(strIDTemp) == false && m_vWorldLeaderboardsDictionary.ContainsKey(strIDTemp) == false)
                        {
                            // Same pairing and duplicate rules again, for the world list. Ranks
                            // follow the server's order.
                            IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(false, strIDTemp, strIDTemp, string.Empty, nVal, m_vWorldLeaderboardsList.Count + 1);
                            m_vWorldLeaderboardsList.Add(cGCFriendNew);
                            m_vWorldLeaderboardsDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                            if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                            {
                                vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                            }
                        }
                    } 
                    else
                    {
                        if (string.IsNullOrEmpty(strIDTemp) == false && m_vWorldLeaderboardsDictionary.ContainsKey(strIDTemp) == false)
                        {
                            IDGameCenterWrapper.GCFriend cGCFriendNew = new IDGameCenterWrapper.GCFriend(false, strIDTemp, strIDTemp, string.Empty, 0, m_vWorldLeaderboardsList.Count + 1);
                            m_vWorldLeaderboardsList.Add(cGCFriendNew);
                            m_vWorldLeaderboardsDictionary.Add(cGCFriendNew._Id, cGCFriendNew);
                            if (vAllIds.ContainsKey(cGCFriendNew._Id) == false)
                            {
                                vAllIds.Add(cGCFriendNew._Id, cGCFriendNew);
                            }
                        }
                    } 
                }
                ++nItem;
            }

            if (vAllIds.Count > 0)
            {
                // Removing each handler before adding it keeps exactly one subscription when
                // scores are fetched more than once.
                IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;
                IDFacebookWrapper.EventRetrievePlayersDataSuccess += EvRetrievePlayersDataCompleted;
                IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
                IDFacebookWrapper.EventRetrievePlayersDataFailed += EvRetrievePlayersDataFailed;
                List<string> vIds = new List<string>();
                foreach(var pair in vAllIds)
                {
                    // Ids containing "G:" are left out of the request. Whether their rows survive
                    // the pruning in EvRetrievePlayersDataCompleted depends on the returned
                    // dictionary holding those ids.
                    if (pair.Value._Id.Contains("G:") == false)
                    {
                        vIds.Add(pair.Value._Id);
                    }
                }
                TSingleton<IDFacebookWrapper>.singleton.RetrievePlayersData(vIds.ToArray());
            }
            else
            {
                ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077")); 
            }
        }
        else
        {
            ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077")); 
        }
    }

    void EvRetrievePlayersDataCompleted(Dictionary<string, IDGameCenterWrapper.GCFriend> gcFriends)
    {
        // Removing the success handler makes it one-shot for this request.
        IDGameCenterWrapper.EventRetrievePlayersDataFinished -= EvRetrievePlayersDataCompleted;
        IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;

        foreach(var val in gcFriends)
        {
            IDGameCenterWrapper.GCFriend cGCFr = null;
            // When FriendsManager maps this id to a Facebook id, that friend's alias is used.
            // Otherwise the alias from the returned data is used. The same value goes into each of
            // the four tables that contain the id.
            if (TSingleton<FriendsManager>.singleton.HasGCidFBid(val.Value._Id) == true)
            {
                cGCFr = TSingleton<FriendsManager>.singleton.GetAppFbFriend(TSingleton<FriendsManager>.singleton.GetGCidToFBid(val.Value._Id));
            }
            if (m_vFriendsLeaderboardsDictionary.ContainsKey(val.Value._Id) == true)
            {
                m_vFriendsLeaderboardsDictionary[val.Value._Id]._Alias = (cGCFr == null) ? val.Value._Alias : cGCFr._Alias;
            }
            if (m_vLocalLeaderboardsDictionary.ContainsKey(val.Value._Id) == true)
            {
                m_vLocalLeaderboardsDictionary[val.Value._Id]._Alias = (cGCFr == null) ? val.Value._Alias : cGCFr._Alias;
            }
            if (m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(val.Value._Id) == true)
            {
                m_vLocalLeaderboardsSurroundingDictionary[val.Value._Id]._Alias = (cGCFr == null) ? val.Value._Alias : cGCFr._Alias;
            }
            if (m_vWorldLeaderboardsDictionary.ContainsKey(val.Value._Id) == true)
            {
                m_vWorldLeaderboardsDictionary[val.Value._Id]._Alias = (cGCFr == null) ? val.Value._Alias : cGCFr._Alias;
            }
        }

        // Walking backwards keeps RemoveAt from shifting entries not yet visited. Each dictionary
        // entry is removed first, while the list index still points at it. Rows the wrapper did
        // not return are dropped. Remaining friend rows keep their earlier _Rank, so ranks can
        // have gaps.
        for (int i = m_vFriendsLeaderboardsList.Count-1; i >= 0; --i)
        {
            if (gcFriends.ContainsKey(m_vFriendsLeaderboardsList[i]._Id) == false)
            {
                m_vFriendsLeaderboardsDictionary.Remove(m_vFriendsLeaderboardsList[i]._Id);
                m_vFriendsLeaderboardsList.RemoveAt(i);
            }
        }
        for (int i = m_vLocalLeaderboardsList.Count - 1; i >= 0; --i)
        {
            if (gcFriends.ContainsKey(m_vLocalLeaderboardsList[i]._Id) == false)
            {
                m_vLocalLeaderboardsDictionary.Remove(m_vLocalLeaderboardsList[i]._Id);
                m_vLocalLeaderboardsList.RemoveAt(i);
            }
        }
        for (int i = m_vLocalLeaderboardsSurroundingList.Count - 1; i >= 0; --i)
        {
            if (gcFriends.ContainsKey(m_vLocalLeaderboardsSurroundingList[i]._Id) == false)
            {
                m_vLocalLeaderboardsSurroundingDictionary.Remove(m_vLocalLeaderboardsSurroundingList[i]._Id);
                m_vLocalLeaderboardsSurroundingList.RemoveAt(i);
            }
        }
        for (int i = m_vWorldLeaderboardsList.Count - 1; i >= 0; --i)
        {
            if (gcFriends.ContainsKey(m_vWorldLeaderboardsList[i]._Id) == false)
            {
                m_vWorldLeaderboardsDictionary.Remove(m_vWorldLeaderboardsList[i]._Id);
                m_vWorldLeaderboardsList.RemoveAt(i);
            }
        }

        StartCoroutine(DelayInitScroll());
    }

    IEnumerator DelayInitScroll()
    {
        // Waits one frame before hiding the status text and filling the three pages.
        yield return null;
        _DialogStatus.gameObject.SetActive(false);
        _RankingMover._Pages[0].InitScroll(m_vWorldLeaderboardsList);
        // The regional page receives both the regional list and its surrounding list.
        _RankingMover._Pages[1].InitScroll(m_vLocalLeaderboardsList, m_vLocalLeaderboardsSurroundingList);
        _RankingMover._Pages[2].InitScroll(m_vFriendsLeaderboardsList);
    }

    void EvRetrievePlayersDataFailed(string strError)
    {
        // The status is hidden first; ShowError then shows it again with a message when logged in,
        // or shows the login popup when not.
        _DialogStatus.gameObject.SetActive(false);
        IDGameCenterWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
        IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
        ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
    }
    #endregion

	#region PUSH
	void EvBtnActivatePushPressed()
    {
		// Both flags are stored as soon as the activate button is pressed, before the popup is
		// answered. The button is then hidden.
		PlayerPrefsWrapper.SetInt("DGC_SNoti", 1);
		_PushInfoPopup.Visible = true;
        PlayerPrefsWrapper.SetInt("PushAllowed", 1);
        _ActivatePushButton.SetActive(false);
    }

	void EvBtnNotificationNoPressed()
	{
		_PushInfoPopup.Visible = false;
	}

	void EvBtnNotificationYesPressed()
	{
        PlayerPrefsWrapper.SetInt("PushAllowed", 1);

		// Registration is skipped when no PushNotifications instance exists. The flag and the
		// button state are still updated.
		if (PushNotifications.singleton != null)
		{
			PushNotifications.singleton.Register ();
		}
        _PushInfoPopup.Visible = false;
        _ActivatePushButton.SetActive(false);
	}
	#endregion

	#region METHODS
	public override void EvKeyESCPressed()
	{
		// Escape closes the push popup first when it is open. Only otherwise does it leave the
		// dialog.
		if (_PushInfoPopup.Visible)
		{
			EvBtnNotificationNoPressed ();
		} 
		else
		{
			EvBtnBackPressed ();
		}
	}

	void EvBtnBackPressed()
	{
        // Stops pending coroutines, including a scroll fill, a delayed leaderboard and a
        // name-started DelayedInit. None of them then run after leaving.
        StopAllCoroutines();
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnBack;
		TSingleton<FadeScreen>.singleton.Visible = true;

        // Dropping the login handlers means a login that finishes after leaving does not re-run
        // InitDialog.
        FriendsManager.EventLoginSuccess -= EvLoggedToFbSuccess;
        IDFacebookWrapper.EventLoginFailed -= EvLoggedToFbFailed;
	}

	public void EvFadeScreenEndShowingBtnBack()
	{
		// One-shot handler: it hides this dialog, unsubscribes, opens the stage selection dialog,
		// then fades back out.
		Visible = false;
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
    #endregion

    #region GC SELECTION
    void EvBtnGameCenterPressed()
    {
        // Stops any pending scroll fill, fades out the menu music, then opens the platform
        // leaderboard "GlobalHS" after half a second.
        StopAllCoroutines();
        TSingleton<MainMenuMusicManager>.singleton.FadeOut();
        StartCoroutine(DelayShowLeaderboard());
    }

    public IEnumerator DelayShowLeaderboard()
    {
        yield return new WaitForSeconds(0.5f);
        TSingleton<IDGameCenterWrapper>.singleton.ShowLeaderboard("GlobalHS");
    }

    /// <summary>
    /// Returns 1 when the first score is lower, which sorts the list in descending order.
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

        return 0;
    }
    #endregion

    #region FB_LOGIN
    void EvBtnLogInToFB()
    {
        // Handlers are re-added with a remove-then-add, so repeated presses keep one subscription
        // each. The popup is hidden before the login starts.
        FriendsManager.EventLoginSuccess -= EvLoggedToFbSuccess;
        FriendsManager.EventLoginSuccess += EvLoggedToFbSuccess;
        IDFacebookWrapper.EventLoginFailed -= EvLoggedToFbFailed;
        IDFacebookWrapper.EventLoginFailed += EvLoggedToFbFailed;
        RootPopUpFbLogInVisible = false;
        TSingleton<FriendsManager>.singleton.LogInToFb();
    }

    void EvLoggedToFbSuccess()
    {
        // Stopping by name affects only coroutines started by name, so DelayedInit is started by
        // name.
        StopCoroutine("DelayedInit");
        StartCoroutine("DelayedInit");
    }

    void EvLoggedToFbFailed(string strError)
    {
        // Failure is handled like success: the message is ignored and setup re-runs. InitDialog
        // then shows the login popup again if the player is still not logged in.
        StopCoroutine("DelayedInit");
        StartCoroutine("DelayedInit");
    }

    IEnumerator DelayedInit()
    {
        // Waits one frame, then rebuilds the dialog through InitDialog.
        yield return null;
        InitDialog();
    }
    #endregion

    /// <summary>
    /// Editor context-menu action that rotates _Components so the last element becomes first. For
    /// example, [A,B,C] becomes [C,A,B,C] after the insert and [C,A,B] after removing the last
    /// element. It needs at least one component; with none, the index lookup throws.
    /// </summary>
    [ContextMenu("MoveLastToFirst")]
    public void MovelastToFirst()
    {
        List<TDialogComponent> vTemp = new List<TDialogComponent>(_Components);
        vTemp.Insert(0, vTemp[vTemp.Count - 1]);
        vTemp.RemoveAt(vTemp.Count - 1);
        _Components = vTemp.ToArray();
    }
}
