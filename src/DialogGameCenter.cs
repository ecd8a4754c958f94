/*
 * Shows a friends high-score list with login controls for IDFacebookWrapper and FriendsManager,
 * plus a push-notification prompt. Setting Visible to true lays out the login buttons, registers
 * static event handlers and, when logged in and online, asks FriendsManager for app friends.
 * EvAllAppFriendsLoaded passes that list through EvRetrieveFriendsScoresFinished to
 * DelayedShowSlots, which ranks and trims it; InitSlots then reuses or creates GUIFriend rows and
 * hands them to the scroller. The rows, the id-to-row dictionary and the collected scores are
 * shared state, reset each time the dialog is shown. Next and Back switch screens only after
 * FadeScreen finishes showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DialogGameCenter : TDialog
{	
	/// <summary>
	/// Raised after EvBtnLogInToFB has asked FriendsManager to log in. Being static, subscribers do
	/// not depend on any one dialog instance.
	/// </summary>
	public new static event Action EventBtnLoginToFbPressed;
	public new static event Action EventBtnLoginToGCPressed;
	
	#region Public
	/// <summary>
	/// Besides being cloned for each friend row, Awake reads its GUIFriend name colour as the
	/// default colour.
	/// </summary>
	public GameObject _FriendPrefab = null;
	public GameObject _InviteFriendPrefab = null;
	/// <summary>
	/// Parent of every instantiated row, so row positions are local to it.
	/// </summary>
	public Transform _AllItems = null;
	/// <summary>
	/// Its _ItemExt.y is the vertical step between rows in InitSlots.
	/// </summary>
	public DialogCOScrollerOpt _Scroll = null;
	public Color _PlayerNameColor;
	public Texture2D _DefaultAvatar;
	public TButton _LoginToFbFirstTime;
	public TButton _LoginToFb;
	public GameObject _LoggingToFb = null;
	public TButton _LoginOutFb;
	public GameObject _ActivatePushButton;
	public TextMesh _TextLogToFBFirstTime;
	public Transform _ScrollBar;
	public float _PosYItemsGCNotActive;
	public float _HeightItemsGCNotActive;
	public TButton _BtnBack;
	public TextMesh _DialogStatus;
	
	public DialogAnimInOutNormalized _PushInfoPopup;
	public GameObject _RootSignInToFB;
	public TextMesh _TxtSignInToFbScore;
	
	/// <summary>
	/// Added to SaveGame.CurrentNumCollectedStars when IDFacebookWrapper reports a first login.
	/// </summary>
	public int _NumStarsForLogInToFB = 250;
	public float _ScrollBarScaleYGCNotActive = 110.87f;
	public int _MaxNumFriendsToInvite = 5;
	/// <summary>
	/// Limit used by DelayedShowSlots to decide whether to cut the list to a window around the
	/// player.
	/// </summary>
	public int _MaxNumFriendsToShow = 10;
	#endregion
	
	
	#region Private
	/// <summary>
	/// Restored on reused rows that no longer belong to the player, since an earlier layout may
	/// have tinted them with _PlayerNameColor.
	/// </summary>
	Color m_DefaultPlayerNameColor;
	/// <summary>
	/// Slot index of the player's row, or -1 when the player is not in the list. Used to focus the
	/// scroller.
	/// </summary>
	int m_nPlayerIndex = -1;
	/// <summary>
	/// Snapshot of _Components taken in Awake. InitSlots rebuilds _Components from it each time, so
	/// invite buttons never accumulate.
	/// </summary>
	List<TDialogComponent> m_vDefaultButtons = new List<TDialogComponent>();
	/// <summary>
	/// Rows in display order. After InitSlots the last entry is the invite row.
	/// </summary>
	List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
	/// <summary>
	/// Friend id to row. It is cleared on every rebuild, so only ids in the current list can
	/// receive avatar updates.
	/// </summary>
	Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
	List<IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();
	
	#endregion
	
	
	#region Properties
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		// Showing refreshes buttons, handlers and data. Hiding drops every static subscription,
		// including any pending notification hook.
		set 
		{ 
			base.Visible = value;
	
			if(value == true)
			{
				InitFBButtons();
				RegisterEvents();
				InitDialog();
				
				// Until the push popup has been opened once (EvBtnActivatePushPressed stores
				// DGC_SNoti = 1), each show increments DGC_NumNoti. From the second show on, the
				// popup opens when FadeScreen ends hiding. Removing before adding keeps a single
				// subscription.
				if(PlayerPrefsWrapper.GetInt("DGC_SNoti", 0) == 0)
				{
					int numNoti = PlayerPrefsWrapper.GetInt("DGC_NumNoti", 0);
					numNoti++;
					
					PlayerPrefsWrapper.SetInt("DGC_NumNoti", numNoti);
					if(numNoti >= 2)
					{
						FadeScreen.EventEndHiding -= EvShowNotificationDialog;
						FadeScreen.EventEndHiding += EvShowNotificationDialog;
					}
				}
			}
			else
				UnregisterEvents();
		}
	}
	#endregion
	
	
	#region Monobehaviour
	public override void Awake()
	{
		base.Awake();	
		
		// Needs _Components to be filled by base.Awake. InitSlots later inserts at index 10 of
		// this list, so it must hold at least 10 entries.
		m_vDefaultButtons.AddRange(_Components);
		m_DefaultPlayerNameColor = _FriendPrefab.GetComponent<GUIFriend>()._FriendName.color;
	}
	
	public override void OnDestroy ()
	{
		// The events are static, so without this they would keep calling into a destroyed object.
		UnregisterEvents();
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Called from Visible and EvLoggedToGCSuccess. Unregistering first keeps each handler
	/// subscribed at most once, however often the dialog is shown.
	/// </summary>
	void RegisterEvents()
	{
		// Always Unregister before register
		UnregisterEvents();
		IDGameCenterWrapper.EventPlayerAuthenticated += EvLoggedToGCSuccess;
		IDGameCenterWrapper.EventPlayerAuthenticatedFailed += EvLoggedToGCFailed;
		
		IDFacebookWrapper.EventLoggedForTheFirstTime += EvLoggedtoFacebookFirstTime;
		IDFacebookWrapper.EventLoginFailed += EvLoggedToFacebookFailed;
		
		FriendsManager.EventStartLoggingToFb += EvStartLogginToFb;
		FriendsManager.EventLoginSuccess += EvLoggedToFbSuccess;
		FriendsManager.EventAllAppFriendsLoaded += EvAllAppFriendsLoaded;
		FriendsManager.EventLogoutFromFb += EvLogOutFromFb;
	}
	
	/// <summary>
	/// Also re-enables the login/logout buttons, which InitDialog disables while a friends request
	/// is pending.
	/// </summary>
	void UnregisterEvents()
	{
		IDFacebookWrapper.EventLoginFailed -= EvLoggedToFacebookFailed;
		IDFacebookWrapper.EventLoggedForTheFirstTime -= EvLoggedtoFacebookFirstTime;
		IDGameCenterWrapper.EventPlayerAuthenticated -= EvLoggedToGCSuccess;
		IDGameCenterWrapper.EventPlayerAuthenticatedFailed -= EvLoggedToGCFailed;
		
		FriendsManager.EventStartLoggingToFb -= EvStartLogginToFb;
		FriendsManager.EventLoginSuccess -= EvLoggedToFbSuccess;
		FriendsManager.EventAllAppFriendsLoaded -= EvAllAppFriendsLoaded;
		FriendsManager.EventLogoutFromFb -= EvLogOutFromFb;
		
		FadeScreen.EventEndHiding -= EvShowNotificationDialog;
		
		SetBtnLogInOutEnabled(true);
	}
	
	
	/// <summary>
	/// Four cases. When offline, ShowError shows the offline text whether or not the player is
	/// logged in. Logged out and online, the sign-in panel shows the stored high score. Logged in
	/// and online, only the logout button shows.
	/// </summary>
	void InitFBButtons()
	{
		_LoginToFb.Visible = false;
		_LoginToFbFirstTime.Visible = false;
		_LoggingToFb.SetActive(false);
		
		if(!IDFacebookWrapper.IsLoggedIn)
		{
			_LoginOutFb.Visible = false;
			
			if(!SystemManager.IsInternetConnection)
			{
				ShowError("Error");
			}
			else
			{
				_DialogStatus.gameObject.SetActive(false);
				// Stored under the selected stage's short name plus "_HiS", with 0 when absent.
				_TxtSignInToFbScore.text = PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.ShortSelectedStageName +"_HiS", 0).ToString();
				_RootSignInToFB.SetActive(true);
			}
		}
		else
		{
			if(!SystemManager.IsInternetConnection)
				ShowError("Error");
			else
			{
				_DialogStatus.gameObject.SetActive(false);
				_LoginOutFb.Visible = true;
				_RootSignInToFB.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Resets the shared list state and hides every row. When logged in and online, it disables the
	/// login buttons and requests friends; the result arrives through
	/// FriendsManager.EventAllAppFriendsLoaded, which re-enables them.
	/// </summary>
	void InitDialog()
	{
		m_vFriendsSlotDictionary.Clear();
		m_vFriendsScores.Clear();
		m_nPlayerIndex = -1;

		for(int i = 0; i < m_vFriendsSlot.Count; i++)
			m_vFriendsSlot[i].gameObject.SetActive(false);
		_Scroll._Slider.Visible = false;
		
		if(IDFacebookWrapper.IsLoggedIn && SystemManager.IsInternetConnection)
		{
			_DialogStatus.gameObject.SetActive(IDFacebookWrapper.IsLoggedIn);
			_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
			
			SetBtnLogInOutEnabled(false);
			
			TSingleton<FriendsManager>.singleton.UpdateAppFriends("GlobalHS", 1, 100);
		}

		// Once a non-zero PushAllowed has been stored by EvBtnNotificationYesPressed, the activate
		// button stays hidden.
		if(PlayerPrefsWrapper.HasKey("PushAllowed"))
		{
			int val = PlayerPrefsWrapper.GetInt("PushAllowed", 0);
			if(val != 0)
			{
				_ActivatePushButton.SetActive(false);
			}
		}
		
		_LoginToFbFirstTime.Visible = false;
		_LoginToFb.Visible = false;

		GetDialogComponent("BtnGameCenter").Visible = false;
		GetDialogComponent("BtnAchievements").Visible = false;
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Starts hidden; this also runs UnregisterEvents through the Visible setter.
		Visible = false;
	}
	

	
	/// <summary>
	/// Buttons are identified by GameObject name, so renaming a button in the scene breaks its case
	/// here.
	/// </summary>
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
			case "BtnNext":
				EvBtnNextPressed();
			
				break;
			case "BtnBack":
				EvBtnBackPressed();
				
				break;
			case "LogInText":
				EvBtnLogInToFB();
				
				break;
			case "LogInFristTimeText":
				EvBtnLogInToFB();
				
				break;
			case "LogOutText":
				EvBtnLogOutFromFB();
			
				break;
			case "BtnLogInToGC":
				EvBtnLoginToGCPressed();
			
				break;
			case "BtnGameCenter":
				EvBtnGameCenterPressed();
			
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
			case "BtnAchievements":
				EvBtnAchievementsPressed();
				break;
			case "BtnAndroidLogInFb":
				EvBtnLogInToFB();
				break;
			// Numeric names fall through to here. InitSlots names the invite row's button "0", so
			// pressing it opens the invite email composer.
			default:
				int nIDChallengeFriend;
				if(Int32.TryParse(coDialogComponent.name, out nIDChallengeFriend) == true)
					EvBtnChallengePressed(nIDChallengeFriend);
				
				break;
		}
	}
	
	void EvBtnAchievementsPressed()
	{
		// Cancels any pending delayed leaderboard, achievements or email coroutine, so only the
		// newest request runs.
		StopAllCoroutines();
	
		TSingleton<MainMenuMusicManager>.singleton.FadeOut();
		StartCoroutine(DelayShowAchievements());
	}
	
	void SetBtnLogInOutEnabled(bool bEnabled)
	{
		_LoginToFb.Enabled = bEnabled;
		_LoginToFbFirstTime.Enabled = bEnabled;
		_LoginOutFb.Enabled = bEnabled;
	}
	
	/// <summary>
	/// Hides the sign-in panel first. FriendsManager.EventStartLoggingToFb then switches the dialog
	/// to its logging-in layout.
	/// </summary>
	void EvBtnLogInToFB()
	{
		_RootSignInToFB.SetActive(false);
		
		TSingleton<FriendsManager>.singleton.LogInToFb();
		
		if(EventBtnLoginToFbPressed != null)
			EventBtnLoginToFbPressed();
	}
	
	void EvBtnLogOutFromFB()
	{
		TSingleton<FriendsManager>.singleton.LogOutFromFB();
		// Re-running the Visible setter rebuilds the buttons and clears the list for the
		// logged-out state.
		Visible = true;
	}
	
	void EvBtnLoginToGCPressed()
	{
		if(EventBtnLoginToGCPressed != null)
			EventBtnLoginToGCPressed();
	}
	
	void EvBtnNextPressed()
	{
		// The handler runs once the fade fully covers the screen. Removing before adding stops
		// repeated presses from queuing it twice.
		StopAllCoroutines();
		
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnNext;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}


	void EvBtnBackPressed()
	{
		StopAllCoroutines();

		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnBack;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	void EvBtnNotificationNoPressed()
	{
		_PushInfoPopup.Visible = false;
	}
	
	/// <summary>
	/// Storing PushAllowed = 1 makes InitDialog hide the activate button on later shows.
	/// </summary>
	void EvBtnNotificationYesPressed()
	{
		PlayerPrefsWrapper.SetInt("PushAllowed",1);
		if(PushNotifications.singleton != null)
			PushNotifications.singleton.Register();
		
		_PushInfoPopup.Visible = false;
		_ActivatePushButton.SetActive(false);
	}
	
	void EvBtnActivatePushPressed()
	{
		// Marks the popup as seen, which stops the Visible setter from counting shows and
		// auto-opening it.
		PlayerPrefsWrapper.SetInt("DGC_SNoti",1);
		
		_PushInfoPopup.Visible = true;
	}
	
	/// <summary>
	/// Escape closes the push popup if it is open; otherwise it acts like Back.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if(_PushInfoPopup.Visible)
		{
			EvBtnNotificationNoPressed();
		}
		else
		{
			EvBtnBackPressed();
		}
	}
	
	/// <summary>
	/// Unsubscribes itself so one Next press triggers one level load.
	/// </summary>
	public void EvFadeScreenEndShowingBtnNext()
	{
		Visible = false;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
		
		TSingleton<LevelLoadingScreen>.singleton.Visible = true;
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	public void EvFadeScreenEndShowingBtnBack()
	{
		Visible = false;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
		
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	void EvBtnGameCenterPressed()
	{
		StopAllCoroutines();
		
		TSingleton<MainMenuMusicManager>.singleton.FadeOut();
		StartCoroutine(DelayShowLeaderboard());
	}
	
	/// <summary>
	/// Re-enables the buttons that InitDialog disabled, then hands the list on.
	/// </summary>
	void EvAllAppFriendsLoaded(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		SetBtnLogInOutEnabled(true);
		EvRetrieveFriendsScoresFinished(vAllAppFriends);
	}
	
	/// <summary>
	/// Rebuilds the rows. It drops the previous invite row, fills existing rows in order (creating
	/// new ones below for extra friends) and appends a fresh invite row. It then destroys leftover
	/// rows and passes the transforms to the scroller. The incoming list must already be ranked and
	/// trimmed.
	/// </summary>
	void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		_DialogStatus.gameObject.SetActive(false);
		
		// RemoveBtn returns true only when the last row's invite button is still registered, which
		// identifies that row as the old invite row.
		if(m_vFriendsSlot.Count > 0 && RemoveBtn(m_vFriendsSlot[m_vFriendsSlot.Count-1]._InviteButton))
		{
			Destroy(m_vFriendsSlot[m_vFriendsSlot.Count-1].gameObject);
			m_vFriendsSlot.RemoveAt(m_vFriendsSlot.Count-1);
		}
		
		// Count + 1 is at least 1, so the block runs for any list, including an empty one.
		int nNumSlotsForPlayers = vAllAppFriends.Count + 1;
		
		if(nNumSlotsForPlayers > 0)
		{
			_DialogStatus.gameObject.SetActive(false);
			
			Vector3 vecPosition = Vector3.zero;
			
			// New rows start one step below the last surviving row. For example, with the last row
			// at y = -200 and _ItemExt.y = 50, the next row goes at -250.
			if(m_vFriendsSlot.Count == 0)
				vecPosition.y = _FriendPrefab.transform.localPosition.y;
			else
				vecPosition = m_vFriendsSlot[m_vFriendsSlot.Count-1].transform.localPosition - Vector3.up * _Scroll._ItemExt.y;
			
			m_vFriendsSlotDictionary.Clear();
			
			for(int i = 0; i < vAllAppFriends.Count; i++)
			{
				// Duplicate ids in the input are skipped, so each friend id maps to one slot; the
				// friend's slot follows those already placed.
				if(m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id) == false)
				{
					int nSlot = m_vFriendsSlotDictionary.Count;
					if(nSlot < m_vFriendsSlot.Count)
					{
						m_vFriendsSlot[nSlot].gameObject.SetActive(true);
						m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[nSlot]);
						// (nSlot + 1) % 2 alternates between 1 and 0 down the list.
						m_vFriendsSlot[nSlot].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (nSlot + 1)%2, true);
						
						// A reused row without an avatar falls back to _DefaultAvatar, so a
						// previous friend's picture does not linger.
						if(vAllAppFriends[i]._Avatar)
							m_vFriendsSlot[nSlot]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
						else
							m_vFriendsSlot[nSlot]._AvatarRenderer.material.mainTexture = _DefaultAvatar;
						
						if(TSingleton<FriendsManager>.singleton.IsPlayerID(vAllAppFriends[i]._Id))
						{
							m_vFriendsSlot[nSlot]._AvatarBgr.SetActive(true);
							m_vFriendsSlot[nSlot]._FriendName.color = _PlayerNameColor;
							m_vFriendsSlot[nSlot]._FriendScore.color = _PlayerNameColor;
							m_nPlayerIndex = nSlot;
						}
						else
						{
							m_vFriendsSlot[nSlot]._AvatarBgr.SetActive(false);
							// Reset in case this row held the player's colours in an earlier
							// layout.
							m_vFriendsSlot[nSlot]._FriendName.color = m_DefaultPlayerNameColor;
							m_vFriendsSlot[nSlot]._FriendScore.color = m_DefaultPlayerNameColor;
						}
					}
					else
					{
						// No free row left, so a new one is created at vecPosition, and
						// vecPosition steps down for the next one.
						GameObject goFriend = Instantiate(_FriendPrefab) as GameObject; 
						m_vFriendsSlot.Add(goFriend.GetComponent<GUIFriend>());
						Transform coTransformFriend = goFriend.transform;

						coTransformFriend.parent = _AllItems;
						coTransformFriend.localPosition = vecPosition;
						vecPosition -= Vector3.up * _Scroll._ItemExt.y;
						
						m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[nSlot]);
						m_vFriendsSlot[nSlot].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (nSlot + 1)%2, true);
						
						
						if(vAllAppFriends[i]._Avatar)
							m_vFriendsSlot[nSlot]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
						
						if(TSingleton<FriendsManager>.singleton.IsPlayerID(vAllAppFriends[i]._Id))
						{
							m_vFriendsSlot[nSlot]._AvatarBgr.SetActive(true);
							m_vFriendsSlot[nSlot]._FriendName.color = _PlayerNameColor;
							m_vFriendsSlot[nSlot]._FriendScore.color = _PlayerNameColor;
							m_nPlayerIndex = nSlot;
						}
						else
						{
							m_vFriendsSlot[nSlot]._AvatarBgr.SetActive(false);
						}
					}
				}
			}
			
			if(true)
			{
				// The invite row is always appended after the friends, at the next free position.
				GameObject goFriend = Instantiate(_InviteFriendPrefab) as GameObject;
				m_vFriendsSlot.Add(goFriend.GetComponent<GUIFriend>());
				Transform coTransformFriend = goFriend.transform;
				
				coTransformFriend.parent = _AllItems;
				coTransformFriend.localPosition = vecPosition;
				vecPosition -= Vector3.up * _Scroll._ItemExt.y;
				
				int nInviteSlot = m_vFriendsSlot.Count-1;
				
				List<TDialogComponent> vComponents = new List<TDialogComponent>();
				// The name "0" routes presses through the numeric default case of ButtonPressed.
				m_vFriendsSlot[nInviteSlot]._InviteButton.name = "0";
				vComponents.AddRange(m_vDefaultButtons);
				
				// Placing it at index 10 of the default buttons keeps the rest of _Components
				// stable. DelayedShowSlots reads this index back.
				vComponents.Insert(10, m_vFriendsSlot[nInviteSlot]._InviteButton);
				_Components = vComponents.ToArray();
			}
			
			// Remove Extra slots: those left from a longer list, between the friends and the invite
			// row, which moves up to the first of them
			for(int i = m_vFriendsSlot.Count-2; i >= m_vFriendsSlotDictionary.Count; --i)
			{
				// Example: 6 old friend rows, and a new list of 3. Rows 0–2 are reused and the
				// invite row becomes index 6. The loop then removes rows 5, 4 and 3 in turn, each
				// time moving the invite row to that row's position, so it ends just below the
				// third friend.
				m_vFriendsSlot[m_vFriendsSlot.Count-1].transform.localPosition = m_vFriendsSlot[i].transform.localPosition;
				RemoveBtn(m_vFriendsSlot[i]._InviteButton);
				
				Destroy(m_vFriendsSlot[i].gameObject);
				m_vFriendsSlot.RemoveAt(i);
			}
			
			
			Transform[] vItems = new Transform[m_vFriendsSlot.Count];
			for(int i = 0; i < vItems.Length; i++)
				vItems[i] = m_vFriendsSlot[i].transform;
			
			_Scroll.SetItems(vItems);
		}
	}
	
	
	/// <summary>
	/// Returns whether the button was registered, and unregisters it if so. Rebuilding the array
	/// keeps _Components free of destroyed buttons.
	/// </summary>
	bool RemoveBtn(TDialogComponent coButton)
	{
		List<TDialogComponent> vComponents = new List<TDialogComponent>(_Components);
		if(vComponents.Contains(coButton))
		{
			vComponents.Remove(coButton);
			_Components = vComponents.ToArray();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Applies a late-arriving avatar only if the friend still has a row in the current layout.
	/// </summary>
	void EvAvatarLoaded(IDGameCenterWrapper.GCFriend cFriend)
	{
		if(m_vFriendsSlotDictionary.ContainsKey(cFriend._Id) && cFriend._Avatar)
		{
			m_vFriendsSlotDictionary[cFriend._Id]._AvatarRenderer.material.mainTexture = cFriend._Avatar;
		}
	}
	
	void EvAvatarLoaded(string strPlayerID)
	{
		if(m_vFriendsSlotDictionary.ContainsKey(strPlayerID))
		{
			m_vFriendsSlotDictionary[strPlayerID]._AvatarRenderer.material.mainTexture = TSingleton<IDGameCenterWrapper>.singleton.GetPlayerPhoto(strPlayerID);
		}
	}
	#endregion
	
	
	#region events
	/// <summary>
	/// Stopping by name first leaves at most one pending re-show. Waiting a frame lets the login
	/// state settle before Visible rebuilds the dialog.
	/// </summary>
	void EvLoggedToFbSuccess()
	{
		StopCoroutine("DelayedInit");
		StartCoroutine("DelayedInit");
	}
	
	void EvLoggedtoFacebookFirstTime()
	{
		SaveGame.CurrentNumCollectedStars += _NumStarsForLogInToFB;
	}
	
	void EvLoggedToFacebookFailed(string strError)
	{
		// The refresh is deferred one frame and skipped if the dialog was hidden meanwhile.
		StartCoroutine(DelayInitLoggedToFacebookFailed());
	}
	
	IEnumerator DelayInitLoggedToFacebookFailed()
	{
		yield return null;
		if(Visible == true)
			InitFBButtons();
	}
	
	/// <summary>
	/// Re-registers handlers and reloads the list with the new authentication state.
	/// </summary>
	void EvLoggedToGCSuccess()
	{
		RegisterEvents();
		InitDialog();
	}
	
	void EvLoggedToGCFailed()
	{
	}
	
	/// <summary>
	/// Clears the list like InitDialog does, and shows the logging-in indicator and status text
	/// while the login is in progress.
	/// </summary>
	void EvStartLogginToFb()
	{
		m_vFriendsSlotDictionary.Clear();
		m_vFriendsScores.Clear();
		m_nPlayerIndex = -1;

		for(int i = 0; i < m_vFriendsSlot.Count; i++)
			m_vFriendsSlot[i].gameObject.SetActive(false);
		
		_Scroll._Slider.Visible = false;
		
		_LoginToFb.Visible = false;
		_LoginToFbFirstTime.Visible = false;
		_LoggingToFb.SetActive(true);
		_LoginOutFb.Visible = false;
		_DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
	}
	
	void EvLogOutFromFb()
	{
		_LoginToFb.Visible = true;
		_LoginToFbFirstTime.Visible = false;
		_LoggingToFb.SetActive(false);
		_LoginOutFb.Visible = false;
	}
	
	/// <summary>
	/// An empty result shows a localized error. Otherwise the scores are stored and the rows are
	/// built one frame later.
	/// </summary>
	void EvRetrieveFriendsScoresFinished(List<IDGameCenterWrapper.GCFriend> vFriendsScores)
	{
		if(vFriendsScores.Count == 0)
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_078"));
		}
		else
		{
			m_vFriendsScores.AddRange(vFriendsScores);
			
			StartCoroutine(DelayedShowSlots());
		}
		
	}
	
	void EvBtnChallengePressed(int nBntIndex)	
	{
		StartCoroutine(DelaysChallengeFriends());
	}
	
	IEnumerator DelaysChallengeFriends()
	{
		// Avoid timming issues (sometimes very quick)
		yield return new WaitForSeconds(0.5f);
		EtceteraWrapper.ShowEmailComposer(string.Empty, TSingleton<LocalizationManager>.singleton.GetText("ID_INVITE_EMAIL_TITLE"), TSingleton<LocalizationManager>.singleton.GetText("ID_INVITE_EMAIL_BODY"), true);
	}
	#endregion
	
	
	#region Private Methods
	/// <summary>
	/// Also discards collected scores. Offline always shows the offline text. Logged out and online
	/// shows the sign-in panel with the stored high score. Only when logged in and online is
	/// strError displayed.
	/// </summary>
	void ShowError(string strError)
	{
		m_vFriendsScores.Clear();
		
		if(IDFacebookWrapper.IsLoggedIn == false)
		{
			if(SystemManager.IsInternetConnection == false)
			{
				_DialogStatus.gameObject.SetActive(true);
				_RootSignInToFB.SetActive(false);
				_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
			}
			else
			{
				_DialogStatus.gameObject.SetActive(false);
				_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_081_A");
				_TxtSignInToFbScore.text = PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.ShortSelectedStageName +"_HiS", 0).ToString();
				_RootSignInToFB.SetActive(true);
			}
		}
		else
		{
			if(SystemManager.IsInternetConnection == false)
			{
				_DialogStatus.gameObject.SetActive(true);
				_RootSignInToFB.SetActive(false);
				_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
			}
			else
			{
				_DialogStatus.gameObject.SetActive(true);
				_RootSignInToFB.SetActive(false);
				_DialogStatus.text = strError;
			}
		}
	}
	
	/// <summary>
	/// Comparison for List.Sort that puts higher _Value first: it returns 1 when the first friend
	/// scores less.
	/// </summary>
	int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
	{
		if(cFr1._Value < cFr2._Value)
			return 1;
		else if(cFr1._Value > cFr2._Value)
			return -1;
		return 0;
	}
	
	/// <summary>
	/// On resume the menu music fades back in, if its singleton exists, since the leaderboard and
	/// achievements buttons faded it out.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(bPause == false && TSingleton<MainMenuMusicManager>.singleton)
		{
			TSingleton<MainMenuMusicManager>.singleton.FadeIn();
		}
	}
	
	void EvShowNotificationDialog()
	{
		EvBtnActivatePushPressed();
	}
	#endregion
	
	
	#region Coroutines
	public IEnumerator DelayShowLeaderboard()
	{
		
		// Avoid timming issues (sometimes very quick)
		yield return new WaitForSeconds(0.5f);
		TSingleton<IDGameCenterWrapper>.singleton.ShowLeaderboard("GlobalHS");
	}
	
	public IEnumerator DelayShowAchievements()
	{
		print("Show Achievements");
		// Avoid timming issues (sometimes very quick)
		yield return new WaitForSeconds(0.5f);
		TSingleton<IDGameCenterWrapper>.singleton.ShowAchievements();
	}
	
	IEnumerator DelayedInit()
	{
		yield return null;
		Visible = true;
	}
	
	IEnumerator DelayedButtons()
	{
		yield return null;
		InitFBButtons();
	}
	
	/// <summary>
	/// Ranks follow the incoming order (index + 1). When the list has more than
	/// _MaxNumFriendsToShow + 1 entries and the player ranks below the limit, it keeps a window
	/// ending one row after the player. Example: limit 10, 30 entries, player at index 14: start =
	/// 6, end = 15, giving 10 rows. If the player is absent, the whole list is kept.
	/// </summary>
	IEnumerator DelayedShowSlots()
	{
		yield return null;
		
		int nStartIndex = 0;
		int nEndIndex = m_vFriendsScores.Count - 1;
		int nPlayerIndex = -1;
		for(int i = 0; i < m_vFriendsScores.Count; i++)
		{
			m_vFriendsScores[i]._Rank = i + 1;
			if(TSingleton<FriendsManager>.singleton.IsPlayerID(m_vFriendsScores[i]._Id))
			{
				nPlayerIndex = i;
				
				if(m_vFriendsScores.Count - 1 > _MaxNumFriendsToShow)
				{
					if(((nPlayerIndex + 1)  > _MaxNumFriendsToShow))
					{
						nStartIndex = Mathf.Clamp(nPlayerIndex - _MaxNumFriendsToShow + 2, 0, m_vFriendsScores.Count - 1);
						nEndIndex =  Mathf.Clamp(nPlayerIndex + 1, 0, m_vFriendsScores.Count - 1);
					}
					else
					{
						nStartIndex = 0;
						nEndIndex = m_vFriendsScores.Count - 1;
					}
				}
				else
				{
					nStartIndex = 0;
					nEndIndex = m_vFriendsScores.Count - 1;
				}
				break;
			}
		}
		
		m_vFriendsScores = m_vFriendsScores.GetRange(nStartIndex, nEndIndex - nStartIndex + 1);
		
		// InitSlots sets m_nPlayerIndex while laying out the rows, so the focus below uses the
		// trimmed positions.
		InitSlots(m_vFriendsScores);
		
		if(m_nPlayerIndex > -1)
			_Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
		
		if(m_vFriendsScores.Count > 0)
		{
			string[] vIds = new string[m_vFriendsScores.Count];
				
			for(int i = 0; i < vIds.Length; i++)
				vIds[i] = m_vFriendsScores[i]._Id;
		}
		
		// Index 10 holds the invite button inserted by InitSlots. When it is active, turning it
		// off and on runs its OnDisable and OnEnable.
		if(_Components[10].gameObject.activeSelf)
		{
			_Components[10].gameObject.SetActive(false);
			_Components[10].gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Inspector menu action that rotates the last component to the front, e.g. [a, b, c] becomes
	/// [c, a, b]. It needs at least one component.
	/// </summary>
	[ContextMenu("MoveLastToFirst")]
	public void MovelastToFirst()
	{
		List<TDialogComponent> vComponents = new List<TDialogComponent>(_Components);
		
		vComponents.Insert(0, vComponents[vComponents.Count-1]);
		vComponents.RemoveAt(vComponents.Count-1);
		
		_Components = vComponents.ToArray();
	}
	#endregion
}
