/*
 * Connects the game to Facebook login, friend lists, a friends leaderboard and avatar downloads,
 * and reports every outcome through static events. Login is left to platform subclasses. Once a
 * session exists, GetPlayerData fetches the local player and stores it both in m_Player and in the
 * friend map. It then requests friends, and OnGetPlayerFriends decides whether login success or
 * failure is raised. GetLeaderBoard sends every id in that map to IDLeaderboards and fills each
 * matching friend's _Value from the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IDFacebookWrapper : TSingleton<IDFacebookWrapper>
{
	#region MEMBERS

	// YOUR FB APP ID

	private const string FB_APP_ID = "YOUR_FB_APP_ID";

	public const string			ICON_URL				= "http://www.game-site.example/fbicon.png";

	public int					_FacebookLogInBonus		= 200;

	/// <summary>
	/// Blocks overlapping GetPlayerData calls; it is set before getMe and cleared once that reply
	/// is handled, which happens before the friends reply arrives.
	/// </summary>
	protected bool m_bRetrievingPlayerScore = false;
	/// <summary>
	/// A value of -1 means no score is known yet; ReportScore only ever raises it, so reporting 50
	/// then 30 leaves BestScore at 50.
	/// </summary>
	protected int m_nBestScore = -1;

	private IDGameCenterWrapper.GCFriend m_Player = new IDGameCenterWrapper.GCFriend();
	/// <summary>
	/// Keyed by Facebook id. It also holds the local player, added in OnGetPlayerData, so it is not
	/// empty once that player is fetched, even with zero friends. Entries are never removed.
	/// </summary>
	private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	#endregion
	#region EVENTS
	public static event System.Action<string> EventRetrievePlayersDataFailed;
	public static event System.Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventRetrievePlayersDataSuccess;
	public static event System.Action<string, Texture2D>	EventAvatarLoaded;
	public static event System.Action<Dictionary<string, IDGameCenterWrapper.GCFriend>>	EventLeaderboardLoadedSuccess;
	public static event System.Action<string>				EventLeaderboardLoadedFailed;
	public static event System.Action						EventReportScoreCompleted;
	public static event System.Action<string>				EventReportScoreFailed;
	public static event System.Action						EventLoginSuccess;
	public static event System.Action<string>				EventLoginFailed;
	public static event System.Action						EventLoggedForTheFirstTime;
	#endregion
	#region PROPERTIES

	public int					BestScore		{ get{ return m_nBestScore; } }

	public string				PlayerID		{ get{ return m_Player._Id; } }
	public string				PlayerName		{ get{ return m_Player._Alias; } }
	public Texture2D			PlayerFbAvatar	{ get{ return m_Player._Avatar; } }
	public IDGameCenterWrapper.GCFriend		LocalPlayer		{ get{ return m_Player; } }

	public static bool			IsLoggedIn		{get{ return FacebookAndroid.isSessionValid(); }}

	/// <summary>
	/// Builds a new dictionary over the same GCFriend objects, so field changes made through the
	/// copy also show up in the wrapper's map.
	/// </summary>
	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetFriends() { return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends); }

	#endregion
	#region METHODS
	protected override void Awake()
	{
		base.Awake();
		if(TSingleton<IDFacebookWrapper>.singleton == this)
		{
		}
	}

	protected override void OnDestroy()
	{
		if(TSingleton<IDFacebookWrapper>.singleton == this)
		{
		}

		base.OnDestroy();
	}
	#endregion
	#region P31 METHODS
	protected virtual void LoginSuccess()
	{
	}

	protected virtual void LoginFailed( Prime31.P31Error error )
	{
	}

	//	Re-authentication Methods
	protected virtual void ReauthSuccess()
	{
		Debug.Log(" *** Facebook >> ReauthSuccess ***  permissionIsValid: ");

		// In this class CheckPermissions always returns true, so a successful reauthorization
		// always leads to a player data request.
		if(CheckPermissions(false))
			GetPlayerData();
	}

	protected virtual void ReauthFailed(Prime31.P31Error error)
	{
		Debug.Log(" *** Facebook >> ReauthFailed ***  permissionIsValid: ");

		FireEventLoginFailed("ReauthFailed");
	}
	#endregion
	#region EVENT METHODS

	protected void FireEventLoginSuccess()
	{
		// The secure flag is checked before EventLoginSuccess fires. On the first login, listeners
		// therefore get EventLoggedForTheFirstTime ahead of EventLoginSuccess, and later logins
		// skip it.
		if(PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) == 0)
		{
			EvLoggedToFbForTheFirstTime();
		}

		if(EventLoginSuccess != null)
			EventLoginSuccess();
	}

	protected void FireEventLoginFailed(string strError)
	{
		if(EventLoginFailed != null)
			EventLoginFailed(strError);
	}

	protected void EvLogInFailed(Prime31.P31Error error)
	{
		FireEventLoginFailed(error.message);
	}

	#endregion
	#region REPORT SCORE

	public virtual void Login()
	{
	}

	public virtual void Logout()
	{
	}

	public virtual bool CheckPermissions(bool requestIfNeeded=true)
	{
		return true;
	}

	//	GET

	public void ReportScore(int nScore, string strLeaderboardID)
	{
		// Returns with no event when there is no session or permissions are refused, so listeners
		// waiting for a report result get no callback.
		if(!IsLoggedIn)
			return;

		if(!CheckPermissions(true))
			return;

		// The best score is raised before the server answers and is kept even if the report fails.
		if(nScore > BestScore)
			m_nBestScore = nScore;
		
		IDLeaderboards.reportScore(nScore, strLeaderboardID, m_Player._Id, EvReportScoreCompleted);
	}

	protected void EvReportScoreCompleted(bool bResult, string strData)
	{
		if(bResult)
		{
			if(EventReportScoreCompleted != null)
				EventReportScoreCompleted();
		}
		else
		{
			if(EventReportScoreFailed != null)
				EventReportScoreFailed("Facebook >> EventReportScoreFailed");
		}
	}
	#endregion
	#region GET PLAYER DATA
	public virtual void GetPlayerData()
	{
		// if already retrieving the player score wait for it to finish to avoid let other wrappers call this function causing multiple calls to the network.
		if (m_bRetrievingPlayerScore) 
			return;

		m_bRetrievingPlayerScore = true;

		Facebook.instance.getMe(OnGetPlayerData);
	}

	protected void OnGetPlayerData(string error, FacebookMeResult result)
	{
		if(string.IsNullOrEmpty(error))
		{
			if(result != null)
			{				
                // The avatar path is built from the id and asks the Graph API for a 128 by 128
                // picture.
                m_Player._Id            = result.id;
                m_Player._Alias         = result.name;
                m_Player._AvatarPath    = "http://graph.facebook.com/" + m_Player._Id + "/picture?width=128&height=128";

				// The player is stored as a new GCFriend built from m_Player, or an existing entry
				// is refreshed with Init. The friends request follows only on this success path.
				if(!m_vFriends.ContainsKey(m_Player._Id))
					m_vFriends.Add(m_Player._Id, new IDGameCenterWrapper.GCFriend(m_Player));
				else
					m_vFriends[m_Player._Id].Init(m_Player);


				//	REQUEST	PLAYER FRIENDS
				Facebook.instance.getFriends(OnGetPlayerFriends);
			}
			else
			{
				FireEventLoginFailed("OnGetPlayerData -> Failed -> Empty Data");
			}
		}
		else
		{
			FireEventLoginFailed("OnGetPlayerData -> Failed -> " + error);
		}

		m_bRetrievingPlayerScore = false;
	}

	/// <summary>
	/// The request error is not reported directly; the outcome depends only on the map size. If the
	/// friends call fails but the local player is already stored, Count is 1 and login success is
	/// still raised.
	/// </summary>
	protected void OnGetPlayerFriends(string error, FacebookFriendsResult result)
	{
		if(string.IsNullOrEmpty(error))
		{
			List<FacebookFriend> friends = result.data;
			if(friends != null)
			{
				for(int nFriend = 0; nFriend < friends.Count; nFriend++)
				{
					FacebookFriend friend = friends[nFriend];					
					
					if(!m_vFriends.ContainsKey(friend.id))
					{
						IDGameCenterWrapper.GCFriend gcFriend = new IDGameCenterWrapper.GCFriend();
						gcFriend._Id	= friend.id;
						gcFriend._Alias	= friend.name;
						gcFriend._AvatarPath = "http://graph.facebook.com/" + gcFriend._Id + "/picture?width=128&height=128";
						m_vFriends.Add(gcFriend._Id, gcFriend);
					}
					else
					{
						m_vFriends[friend.id]._Alias		= friend.name;	
						m_vFriends[friend.id]._AvatarPath= "http://graph.facebook.com/" + friend.id + "/picture?width=128&height=128";
					}
				}
			}
		}

		if(m_vFriends.Count > 0)
			FireEventLoginSuccess();
		else
			FireEventLoginFailed("OnGetPlayerFriends -> Failed");
	}
	#endregion
	#region GET LEADERBOARDS

	public void GetLeaderBoard(string strLeaderboardID)
	{
		// Without a session nothing is sent, and neither leaderboard event fires.
		if( IsLoggedIn )
		{
			//	REQUEST LEADERBOARD
			string[] tUserFriends = new string[m_vFriends.Count];
			// The array is filled in map order and includes the local player, so the request also
			// covers the player's own id.
			int nFriendCount = 0;
			foreach(var vFb in m_vFriends)
			{
				tUserFriends[nFriendCount] = vFb.Value._Id;
				nFriendCount++;	
			}
			
			if(tUserFriends.Length > 0)
				IDLeaderboards.getScore(strLeaderboardID, Prime31.Json.encode(tUserFriends), EvRetrieveFBScoresCompleted);
			else
				EvRetrieveFBScoresFailed("Num Friends = 0");
		}
	}

	protected void EvRetrieveFBScoresCompleted(bool bSuccess, string jSon)
	{
		if( bSuccess )
			EvRetrieveFBScoreSuccess(jSon);
		else
			EvRetrieveFBScoresFailed(jSon);
	}

	protected void EvRetrieveFBScoreSuccess(string jSon)
	{ 
        Prime31.JsonArray scoreList = null;
        try
        {
            // The reply must decode to a JSON array. A decode error or a wrong type is logged, and
            // the method then returns without raising either leaderboard event.
            scoreList = (Prime31.JsonArray) Prime31.Json.jsonDecode(jSon);
        }
        catch(System.Exception exc)
        {
            scoreList = null;
            Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + exc.Message);
        }

		if( scoreList == null )
			return;
        
		Dictionary<string, IDGameCenterWrapper.GCFriend> vFbFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

		foreach( var vFriend in	scoreList )
		{
			Prime31.JsonObject score = null;
            
			try
			{
				score = (Prime31.JsonObject) Prime31.Json.jsonDecode(vFriend.ToString());
			}
			catch(System.Exception exc)
			{
				score = null;
				Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + exc.Message);
			}

			if( score != null )
			{
                string	sID		= score["id"].ToString();
                int		nVal	= 0;
                
                bool bIDSet			= !string.IsNullOrEmpty(sID);
                bool bValGot		= int.TryParse(score["val"].ToString(),	out nVal);

				// For example, an element with id "123" and val "450", where 123 is in the map,
				// sets that friend's _Value to 450 and adds it to the result. Ids not in the map
				// and non-numeric values are dropped.
				if( bIDSet && bValGot && m_vFriends.ContainsKey(sID) )
				{
					m_vFriends[sID]._Value = nVal;
					vFbFriends.Add(sID, m_vFriends[sID]);
				}
			}
		}

		if(EventLeaderboardLoadedSuccess != null)
			EventLeaderboardLoadedSuccess(vFbFriends);
	}

	protected void EvRetrieveFBScoresFailed(string strError)
	{
		// strError is discarded, so listeners always receive the same fixed text.
		if(EventLeaderboardLoadedFailed != null)
			EventLeaderboardLoadedFailed("EvRetrieveFBScoresFailed");
	}
	#endregion
	#region LOAD AVATAR

	public void Precache(IDGameCenterWrapper.GCFriend cFbFriend)
	{
		this.StartCoroutine( DownloadAvatar(cFbFriend._Id, cFbFriend._AvatarPath) );
	}

	public void LoadAvatar(IDGameCenterWrapper.GCFriend cFbFriend)
	{
		this.StartCoroutine( DownloadAvatar(cFbFriend._Id, cFbFriend._AvatarPath) );
	}

	public void LoadAvatar( IDGameCenterWrapper.GCFriend[] cFbFriends )
	{
		for( int c = 0; c < cFbFriends.Length; c++ )
			this.StartCoroutine( DownloadAvatar(cFbFriends[c]._Id, cFbFriends[c]._AvatarPath) );
	}
	
	public void LoadAvatar(string strPlayerID, string strAvatarPath)
	{
		this.StartCoroutine( DownloadAvatar(strPlayerID, strAvatarPath) );
	}

	protected IEnumerator DownloadAvatar(string strPlayerID, string strAvatarPath)
	{
		WWW www     = new WWW(strAvatarPath);
		
		// Yielding the WWW object resumes only after the request finishes, so the loop below is a
		// fallback capped at 4 seconds of frame time.
		yield return www;
		
		float elapsedTime = 0.0f;
		// Wait until download is done
		while (!www.isDone)
		{
			elapsedTime += Time.deltaTime;

			if (elapsedTime >= 4.0f)
				break;

			yield return null;
		}

		// Raised on success, error or timeout alike. The texture is not stored on any GCFriend
		// here, so a listener must assign it if ClearAvatars is to free it later.
		if(EventAvatarLoaded != null)
			EventAvatarLoaded(strPlayerID, www.texture);
		www.Dispose();
	}
	#endregion
	#region GET APP FRIENDS

	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends()
	{
		return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
	}

	#endregion
	#region OTHER METHODS

	protected void EvLoggedToFbForTheFirstTime()
	{
		PlayerPrefsWrapper.SetIntSecure("LoggedToFb", 1);

		if(EventLoggedForTheFirstTime != null)
			EventLoggedForTheFirstTime();
	}

	public void ClearAvatars()
	{
		// Only avatars held in the friend map are destroyed; that includes the local player's
		// stored entry but not m_Player itself.
		var vPairList = m_vFriends.GetEnumerator();
		while(vPairList.MoveNext())
		{
			if(vPairList.Current.Value._Avatar)
			{
				Destroy(vPairList.Current.Value._Avatar);
				vPairList.Current.Value._Avatar = null;
			}
		}
	}

	public void RetrievePlayersData(string[] tPlayersId)
	{
		Dictionary<string, object> dictParams = new Dictionary<string, object>();
		// Ids are joined with commas, so {"1","2"} becomes "1,2", and are sent as the ids
		// parameter of a Graph request on the root path.
		dictParams.Add("ids", string.Join(",", tPlayersId));
		
		// The reply is read as an object keyed by id. Any parse or cast failure, or a missing id
		// or name field, lands in the catch and raises the failure event.
		Facebook.instance.graphRequest("", Prime31.HTTPVerb.GET, dictParams, (error, data) => {
			if(data != null)
			{
				try
				{
					Prime31.JsonObject hashResult = Prime31.Json.decode<Prime31.JsonObject>(data.ToString());
					Dictionary<string, IDGameCenterWrapper.GCFriend> retrievedFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
					foreach (var hashPlayer in hashResult)
					{
						Dictionary<string, object> hashPlayerData = (Dictionary<string, object>) hashPlayer.Value;
						string playerId = hashPlayerData["id"].ToString();
						
						if(!string.IsNullOrEmpty(playerId) && !retrievedFriends.ContainsKey(playerId))
						{
							bool appFriendOrFriend = this.m_vFriends.ContainsKey(playerId) ;
							
							retrievedFriends.Add(playerId, new IDGameCenterWrapper.GCFriend(appFriendOrFriend, playerId, hashPlayerData["name"].ToString(), string.Empty));
						}
					}
					
					if(EventRetrievePlayersDataSuccess != null)
						EventRetrievePlayersDataSuccess(retrievedFriends);
				}
				catch(System.Exception)
				{
					if(EventRetrievePlayersDataFailed != null)
						EventRetrievePlayersDataFailed("RetrievePlayerDataFailed");
				}
			}
			else
			{
				if(EventRetrievePlayersDataFailed != null)
					EventRetrievePlayersDataFailed("RetrievePlayerDataFailed");
			}
		});
	}
	#endregion
	#region IF_Put_APP_IN_BACKGROUND_DO_SOMETHING
	private void OnApplicationPause(bool bPause)
	{
	}
	#endregion
    #region HAS_TOKEN
    /// <summary>
    /// The base answer is always false; the Android subclass checks its access token instead.
    /// </summary>
    public virtual bool HasToken { get { return false; } }
    #endregion
}
