/*
 * Drives a tournament details popup. Show fades it in and lays out either the unlocked view
 * (countdown text, progress ring, timer colour) or the locked view (friend count toward the unlock
 * threshold), then starts a once-per-second UpdateIt tick that Hide cancels. Init runs again
 * whenever the shown stage raises its state-changed event, so the layout follows the tournament's
 * state. While no scores are cached, Init calls RetrieveSurrounding to request friends' tournament
 * scores. The callback parses them into a list plus an id-keyed dictionary, sorts them by score
 * descending and fills three FriendSlot rows around the local player, or shows a status message.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using System;

public class PopUpTournamentsDetails : MonoBehaviour {
	#region Member Variables
	public DialogFadeInOut _Fade;
	public GameObject _RootLocked;
	public GameObject _RootUnlocked;
	public TextMesh _TextMeshTimeDescription;
	public Renderer _ProgressRing;
	public TextMesh _TextMeshTimer;
	public TextMesh _TextCurrentNumFriends;
	public TextMesh _TextNumFriendsDescription;
	public Transform _UnlockProgressBar;

	public Color _ColorTextTimerTournamentActive = Color.white;
	public Color _ColorTextTimerTournamentNotActive = Color.red;
	public string _TextIDTournamentActive;
	public string _TextIDTournamentNotActive;


	public TextMesh _DialogStatus;
	public FriendSlot[] _FriendsList;

	/// <summary>
	/// Init refetches only while this is empty, so parsed results that matched at least one friend
	/// are reused on later Shows, while failed or empty results are fetched again.
	/// </summary>
	List<IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
	/// <summary>
	/// Holds the same entries keyed by _Id; parsing uses it to drop duplicate ids, and the callback
	/// uses it to find the local player's entry after sorting.
	/// </summary>
	Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	bool m_bErrorRetrievingSurroundings = false;

	bool m_bTournamentIsActvie = false;

	bool m_bIsUnlocked = false;

	/// <summary>
	/// Both scales are captured in Awake; the inverted copy negates x to mirror the ring while the
	/// tournament is active.
	/// </summary>
	Vector3 m_vProgressRingInitScale;
	Vector3 m_vProgressRingIvertScale;

	TournamentStageData m_TournamentStageData;

	#endregion

	#region Member Functions
	void Awake (){
		// Read before any Init changes localScale, so switching states always returns to the
		// authored scale.
		m_vProgressRingInitScale = _ProgressRing.transform.localScale;
		m_vProgressRingIvertScale = m_vProgressRingInitScale;
		m_vProgressRingIvertScale.x *= -1.0f;
	}

	public void Show(TournamentStageData cStage){
		_Fade.Visible = true;
		Init (cStage);

		// The first tick comes after one second; Init has already called UpdateIt when unlocked,
		// so the timer is filled at once.
		InvokeRepeating("UpdateIt", 1.0f, 1.0f);
	}

	public void Hide(){
		_Fade.Visible = false;
		// Only the tick stops; the stage's state-changed handler stays subscribed.
		CancelInvoke("UpdateIt");
	}

	public void SetVisible(bool bVisible){
		_Fade.SetVisible(bVisible);
	}

	void Init(TournamentStageData cStage){
		// Removing before adding keeps one subscription per stage however often Init runs,
		// including when EvTournamentChangedState calls it.
		cStage.EventTournamentChangedState -= EvTournamentChangedState;
		cStage.EventTournamentChangedState += EvTournamentChangedState;

		cStage.CheckUnlocked ();
		m_TournamentStageData = cStage;

		_TextNumFriendsDescription.text = string.Format( TSingleton<LocalizationManager>.singleton.GetText("ID_M_014"), 
						TSingleton<GlobalGameData>.singleton._NumGCFriendsToUnlock);

		_RootUnlocked.SetActive( cStage.Unlocked );
		_RootLocked.SetActive( !cStage.Unlocked );

		m_bTournamentIsActvie = cStage.IsTournamentActive;
		m_bIsUnlocked = cStage.Unlocked;
		if(cStage.Unlocked){
			_TextMeshTimeDescription.text = cStage.IsTournamentActive ? TSingleton<LocalizationManager>.singleton.GetText(_TextIDTournamentActive) :
																		TSingleton<LocalizationManager>.singleton.GetText(_TextIDTournamentNotActive);
			
			_ProgressRing.transform.localScale = cStage.IsTournamentActive ? m_vProgressRingIvertScale : m_vProgressRingInitScale;
			Util.SetTextColorKeepAlpha(_TextMeshTimer, cStage.IsTournamentActive ? _ColorTextTimerTournamentActive : 
																					_ColorTextTimerTournamentNotActive);
			
			UpdateIt ();
		}else{
			_TextCurrentNumFriends.text = TSingleton<FriendsManager>.singleton.NumAppFriendsNoPlayer + " / " +
											TSingleton<GlobalGameData>.singleton._NumGCFriendsToUnlock;

			// The bar's y scale is the friend count over the threshold, clamped to 0..1; for
			// example, 3 of 5 gives 0.6 and 7 of 5 gives 1.
			_UnlockProgressBar.localScale = new Vector3(1.0f, 
				Mathf.Clamp01( (float)TSingleton<FriendsManager>.singleton.NumAppFriendsNoPlayer / 
								(float)TSingleton<GlobalGameData>.singleton._NumGCFriendsToUnlock),
				1.0f);
		}

		// Skipped when earlier results are cached, so a state change does not trigger a new
		// request.
		if( m_vFriendsLeaderboardsList.Count == 0 ){
			RetrieveSurrounding();
		}
    }

	void UpdateIt(){
		float fTimeRemaining = (float)Tournament.singleton.getTimeSpan().TotalSeconds;
		float fTotalTime = (float)Tournament.singleton.getTotalTimeSpan().TotalSeconds;
		// Max(1, total) guards against a zero total; for example, 1800 s left of 3600 gives 0.5.
		float fPercent = fTimeRemaining / (Mathf.Max(1.0f, fTotalTime) );

		// Active: the offset runs from 0.5 at full time down to -0.5 at zero. Inactive: it runs
		// the opposite way, from -0.5 to 0.5.
		if( m_bTournamentIsActvie ){
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fPercent, 0.0f));
		}else{
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - fPercent, 0.0f));
		}

		// Remaining seconds are rounded up, so 59.2 s shows 0:01:00. Hours come from TotalHours,
		// so times past a day stay in the hours field, e.g. 90061 s shows 25:01:01.
		TimeSpan ts = new TimeSpan (0, 0, Mathf.CeilToInt (fTimeRemaining));
		_TextMeshTimer.text = Mathf.FloorToInt ((float)ts.TotalHours).ToString () + ":" +
			ts.Minutes.ToString ("D2") + ":" + ts.Seconds.ToString("D2");
	}
	
	void OnApplicationPause(bool bPause) {
		if (bPause == false && enabled == true) {
			if (Tournament.singleton) {
			}
		}
	}

	void EvTournamentChangedState(TournamentStageData cStageData){
		// Earlier Inits may have subscribed to other stages; only the stage currently shown
		// triggers a relayout.
		if( cStageData == m_TournamentStageData ){
			Init (cStageData);
		}
	}


	void RetrieveSurrounding(){
		m_bErrorRetrievingSurroundings = false;

		// Slots stay hidden until the callback fills them.
		for( int f=0; f < _FriendsList.Length; f++ ){
			_FriendsList[f].Visible = false;
		}

		_DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText( "ID_M_082" );

		List<IDGameCenterWrapper.GCFriend> appFriends = TSingleton<FriendsManager>.singleton.GetAllAppFriends ();
		string[] strFriendLongIds = new string[ appFriends.Count ];
		for (int i = 0; i < appFriends.Count; i++) {
			strFriendLongIds[i] = appFriends[i]._Id;
		}

		// With no app friends, no request is sent and the error path runs. The ids are sent as one
		// JSON array.
		if (strFriendLongIds.Length > 0) {
			IDLeaderboards.getScore ("tournamentA:" + Tournament.singleton.LeaderboardID() + ":GLOB", Json.encode (strFriendLongIds), EvRetrieveTournamentAllScoresCompleted);
		}else{
			ShowError( TSingleton<LocalizationManager>.singleton.GetText("ID_M_078") );
		}
	}

	void ShowError(string strError){
		_DialogStatus.gameObject.SetActive(true);
		// Precedence: the not-logged-in message comes first, then the no-internet message, and
		// only then the caller's text.
		if( !IDFacebookWrapper.IsLoggedIn ){
			_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText( "ID_M_081_A" );
		}else if (SystemManager.IsInternetConnection == false) {
			_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText( "ID_M_083" );
		}else{
			_DialogStatus.text = strError;
		}

		m_bErrorRetrievingSurroundings = true;
	}

	void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon){
		if (bSuccess) {
			_DialogStatus.gameObject.SetActive(false);
			JsonArray jsonScores = null;
			// A decode failure is logged and leaves jsonScores null, which skips everything below,
			// cached lists included.
			try{
				jsonScores = (JsonArray) Json.jsonDecode( jSon );
			}catch(Exception cEx){
				jsonScores = null;
				Debug.LogError( this.GetType().ToString () + " -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + cEx.Message );
			}

			if (jsonScores != null) {
				// Cleared only after a response parses, so a failed request keeps the previous
				// results.
				m_vFriendsLeaderboardsList.Clear ();
				m_vFriendsLeaderboardsDictionary.Clear();
				foreach (var json in jsonScores) {
					JsonObject jObj = null;
					try{
						// Each element is turned back into text and decoded as an object; elements
						// that fail are logged and skipped.
						jObj = (JsonObject) Json.jsonDecode( json.ToString() );
					}catch(Exception cEx){
						jObj = null;
						Debug.LogError( "DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + cEx.Message );
					}

					if(jObj != null) {
						string strPlayerId = jObj ["id"].ToString ();
						int nScore;
						
						bool bIdValid = !string.IsNullOrEmpty( strPlayerId );
						bool bValueIsInt = int.TryParse ( jObj ["val"].ToString () , out nScore);
						
						// Entries need a non-empty id and an integer val; for example, "12.5"
						// fails TryParse and is dropped.
						if ( bIdValid && bValueIsInt ) {
							// A mapped Game Center id is swapped for its Facebook id before the
							// friend lookup.
							if( TSingleton<FriendsManager>.singleton.HasGCidFBid(strPlayerId) ){
								strPlayerId = TSingleton<FriendsManager>.singleton.GetGCidToFBid(strPlayerId);
							}

							IDGameCenterWrapper.GCFriend gcFriend = TSingleton<FriendsManager>.singleton.GetAppFriend(strPlayerId);
							if(gcFriend != null){
								// A new GCFriend carries the parsed score, so the app friend
								// record itself is left unchanged.
								IDGameCenterWrapper.GCFriend gcAuxFriend = new IDGameCenterWrapper.GCFriend(false, strPlayerId, gcFriend._Alias, gcFriend._AvatarPath, (long)nScore);
								
								// The first occurrence of an id wins; later duplicates are
								// dropped.
								if ( !m_vFriendsLeaderboardsDictionary.ContainsKey( gcAuxFriend._Id )) {
									m_vFriendsLeaderboardsList.Add( gcAuxFriend );
									m_vFriendsLeaderboardsDictionary.Add( gcAuxFriend._Id, gcAuxFriend );
								}
							}
						}
					}
				}

				try{
					// The Facebook id is preferred, with the Game Center id used when it is
					// missing or empty; a player absent from the results gets the error message.
					string strMyId = (TSingleton<FriendsManager>.singleton.MeFb != null) ? TSingleton<FriendsManager>.singleton.MeFb._Id : string.Empty;
					if( string.IsNullOrEmpty(strMyId) && TSingleton<FriendsManager>.singleton.MeGC != null ){
						strMyId = TSingleton<FriendsManager>.singleton.MeGC._Id;
					}

					if( !string.IsNullOrEmpty(strMyId) && m_vFriendsLeaderboardsDictionary.ContainsKey(strMyId) ){
						m_vFriendsLeaderboardsList.Sort(SortFriends);
						
						// IndexOf finds the same object that was added to both collections.
						int nMyIndex = m_vFriendsLeaderboardsList.IndexOf( m_vFriendsLeaderboardsDictionary[strMyId] );
						if( nMyIndex >= 0 ){
							// The window shows ranks 1-3 when the player is first, the two above
							// plus self when last, and otherwise one above, self and one below.
							// Example: with 5 entries and the player at index 4, indices 2-4 fill
							// slots 0-2 as ranks 3-5.
							if( nMyIndex == 0 ){
								InitSlot(0, nMyIndex);
								InitSlot(1, nMyIndex + 1);
								InitSlot(2, nMyIndex + 2);
							}else if( nMyIndex == m_vFriendsLeaderboardsList.Count - 1 ){
								if( nMyIndex > 1 ){
									InitSlot(0, nMyIndex - 2);
									InitSlot(1, nMyIndex - 1);
									InitSlot(2, nMyIndex);
								}else if( nMyIndex == 1 ){
									// With two entries the window is indices 0-2; InitSlot hides
									// slot 2 because index 2 is out of range.
									InitSlot(0, nMyIndex - 1);
									InitSlot(1, nMyIndex);
									InitSlot(2, nMyIndex + 1);
								}else{
									InitSlot(0, nMyIndex);
									InitSlot(1, nMyIndex + 1);
									InitSlot(2, nMyIndex + 2);
								}
							}else{
								InitSlot(0, nMyIndex - 1);
								InitSlot(1, nMyIndex);
								InitSlot(2, nMyIndex + 1);
							}
						}else{
							ShowError( TSingleton<LocalizationManager>.singleton.GetText( "ID_M_077" ) );
						}
					}else{
						ShowError( TSingleton<LocalizationManager>.singleton.GetText( "ID_M_077" ) );
					}
				}catch( System.Exception ){
					ShowError( TSingleton<LocalizationManager>.singleton.GetText( "ID_M_077" ) );
				}
			}
		} else {
			ShowError( TSingleton<LocalizationManager>.singleton.GetText( "ID_M_077" ) );
		}
	}

	/// <summary>
	/// Gives a descending order: the higher _Value sorts first, and equal values return 0.
	/// </summary>
	int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2){
		if( cFr1._Value < cFr2._Value ){
			return 1;
		}else if( cFr1._Value > cFr2._Value ){
			return -1;
		}

		return 0;
	}

	void InitSlot(int nSlotIndex, int nFriendIndex){
		if( nFriendIndex >= 0 && nFriendIndex < m_vFriendsLeaderboardsList.Count ){
			// The alias is refreshed from the current friend record, with "PLAYER" as the
			// fallback.
			IDGameCenterWrapper.GCFriend gcFriend = TSingleton<FriendsManager>.singleton.GetAppFriend(m_vFriendsLeaderboardsList[nFriendIndex]._Id);
			if(gcFriend != null){
				m_vFriendsLeaderboardsList[nFriendIndex]._Alias = gcFriend._Alias;
			}else{
				m_vFriendsLeaderboardsList[nFriendIndex]._Alias = "PLAYER";
			}

			// The rank shown is the list index plus one; the long score is cast to int for
			// display.
			_FriendsList[nSlotIndex].Init(nFriendIndex+1, m_vFriendsLeaderboardsList[nFriendIndex]._Alias, (int)m_vFriendsLeaderboardsList[nFriendIndex]._Value );
			_FriendsList[nSlotIndex].Visible = true;
		}else{
			_FriendsList[nSlotIndex].Visible = false;
		}
	}

	#endregion

	#region Clases
	/// <summary>
	/// Groups the three text fields of one leaderboard row; Visible is set-only and toggles all
	/// three objects together.
	/// </summary>
	[System.Serializable]
	public class FriendSlot{
		public TextMesh _Rank;
		public TextMesh _Alias;
		public TextMesh _Score;
		
		public void Init(int nRank, string strAlias, int nScore){
			_Rank.text = nRank.ToString();
			// The alias is shown in upper case.
			_Alias.text = strAlias.ToUpper();
			_Score.text = nScore.ToString();
		}
		
		public bool Visible{
			set{
				_Rank.gameObject.SetActive(value);
				_Alias.gameObject.SetActive(value);
				_Score.gameObject.SetActive(value);
			}
		}
	}
	#endregion
}
