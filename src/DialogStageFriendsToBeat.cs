/*
 * Shows the stage's friends leaderboard after a game and animates how places changed since the
 * last cached ranking. Score-report callbacks from the game-center and Facebook wrappers start a
 * friends reload, and EvAllAppFriendsLoaded passes the cached and current sorted lists to
 * EvBeatenFriend. EvBeatenFriend aligns the cached list to the current set of ids, builds one
 * GUIFriend slot per entry and starts the first move. StartAnim finds the first row where the
 * lists disagree, moves that cached entry into place and reorders the slots. Update then runs a
 * timed state machine (refresh score, wait, slide rows, wait) that calls StartAnim again after
 * each move until the lists match. Visible, the fade-screen events and the Next button handle
 * showing the dialog, the login prompts and leaving to the stage selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogStageFriendsToBeat : TDialog 
{
	/// <summary>
	/// Durations in seconds of the timed animation stages; each timer in Update counts up to one of
	/// these, or jumps straight to it when m_bSkipSlotAnimation is set.
	/// </summary>
	public float _TimeWaitBeforeRefreshScore = 0.5f;
	public float _TimeWaitAfterRefreshScore = 0.5f;
	public float _TimeMovingPlayer = 0.5f;
	public float _TimeWaitAfterMovingPlayer = 0.5f;	
	public float _TimeMovingFocus = 0.5f;
	public float _AnimScrollSpeed = -82;
	
	/// <summary>
	/// Prefab cloned once per leaderboard entry by CreateSlot; its own local position is where the
	/// first slot goes, and each later slot sits one _Scroll._ItemExt.y lower.
	/// </summary>
	public GameObject _FriendPrefab;
	public Transform _AllItems;
	/// <summary>
	/// Scroller that receives the slot transforms in InitSlots through SetItems and applies every
	/// row movement of the animation.
	/// </summary>
	public DialogCOScrollerOpt _Scroll;	
	public Color _PlayerNameColor;
	public Color _PlayerChangedColor;
	public Texture2D _DefaultAvatar;	
	public AnimationCurve _AnimTimeFocus;
	public TextMesh _Info;
	public GameObject _TutorialHarvestStar;
	
	// -------------------------------------------------
	// Fb no posted score
	// Root Sign In to FB
	public GameObject _RootSignInToFB;
	public TextMesh _TxtSignInToFbScore;	
	
	
	//*********************************************
	private enum EAnimState
	{
		NOT_ACTIVE,
	
		MOVING_PLAYER,
		WAIT_AFTER_MOVING_PLAYER,
		MOVING_FOCUS,
	
		WAIT_TO_REFRESH_SCORE,
		WAIT_AFTER_REFRESH_SCORE,
		UPDATING_SCORES
	}
	/// <summary>
	/// Current stage of the per-frame animation run by Update. UPDATING_SCORES is set when the fade
	/// ends before any move is known, so EvBeatenFriend can recognise it and start the animation
	/// itself; NOT_ACTIVE makes Update disable the component.
	/// </summary>
	private EAnimState m_eAnimState = EAnimState.NOT_ACTIVE;
	//*********************************************
	
	private int m_nEndAnimIndex = -1;
	/// <summary>
	/// Index pair for the move in progress: m_nEndAnimIndex is the first row where the cached and
	/// current lists differ, m_nStartAnimIndex is where that friend sat in the cached list. Both
	/// are -1 when nothing is left to animate.
	/// </summary>
	private int m_nStartAnimIndex = -1;
		
	protected bool m_bError;	
	private bool m_bReportScoreCompleted = false;
	/// <summary>
	/// Set by StartAnim when the scroller reports the moving rows as not visible; each timed stage
	/// then finishes in a single frame.
	/// </summary>
	private bool m_bSkipSlotAnimation = false;
	/// <summary>
	/// Row of the local player in the slot list, -1 until InitSlot finds the player's id; StartAnim
	/// keeps it in step as rows move.
	/// </summary>
	private int m_nPlayerIndex = 0;
	/// <summary>
	/// Count, clamped to 0..6, of friends that were below the player in the cached list and are
	/// above the player in the current one. It offsets the first focus and drops by one each time a
	/// friend passes the player, so it can go below 0.
	/// </summary>
	private int m_nNumPlayersBeatedMe = 0;
	
	/// <summary>
	/// False while SaveGame.ShowTutorial is non-zero; then no slot shows stars to harvest and no
	/// harvest buttons are added to _Components.
	/// </summary>
	private bool m_bShowCollectCoins = true;
	
	/// <summary>
	/// Elapsed-time accumulators, one per timed stage; each is reset to 0 when its stage ends.
	/// </summary>
	private float m_fUpdateMovingTimer = 0;
	private float m_fUpdateWaitToRefreshTimer = 0;
	private float m_fUpdateWaitAfterRefreshTimer = 0;
	private float m_fUpdateWaitAfterMovingPlayerTimer = 0;
	
	/// <summary>
	/// Totals for one slide: Align for the rows between the two indices, Selected for the moving
	/// row, All for the whole list. The Prev fields hold how much has already been applied, so each
	/// frame moves only the difference.
	/// </summary>
	private float m_fDeltaFocusAlign = 0;
	private float m_fDeltaFocusAll = 0;
	private float m_fDeltaFocusSelected = 0;
	private float m_fPrevDeltaFocusAlign = 0;
	private float m_fPrevDeltaFocusAll = 0;
	private float m_fPrevDeltaFocusSelected = 0;
		
	//***********************************
	private List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
	/// <summary>
	/// Maps a player id to its slot, so avatars that load later find the right row whatever its
	/// list position.
	/// </summary>
	private Dictionary<string /* strPlayerID */, GUIFriend /* coSlot */> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();	
	//***********************************
	private Dictionary< string /* strPlayerID */, IDGameCenterWrapper.GCFriend > m_vCachedFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	/// <summary>
	/// Id lookups over the cached and current lists, rebuilt by EvBeatenFriend; ids are keys, so
	/// each list must hold every id at most once or Dictionary.Add throws.
	/// </summary>
	private Dictionary< string /* strPlayerID */, IDGameCenterWrapper.GCFriend > m_vCurrentFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();	
	/// <summary>
	/// Cached is the ranking shown before this update and is rewritten one move at a time towards
	/// Current. StartAnim indexes both in parallel, and after EvBeatenFriend they hold the same set
	/// of ids.
	/// </summary>
	private List< IDGameCenterWrapper.GCFriend > m_vCashedFriendsList = null;
	private List< IDGameCenterWrapper.GCFriend > m_vCurrentFriendsList = null;
	
	/// <summary>
	/// Shows or hides the Facebook sign-in panel; when shown, it fills the score text with the
	/// securely stored high score for the selected stage, 0 if none is stored.
	/// </summary>
	public bool RootPopUpFbLogInVisible
	{
		set
		{
			_RootSignInToFB.SetActive(value);
			if(value)
			{
				_TxtSignInToFbScore.text = PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.ShortSelectedStageName + "_HiS", 0).ToString();	
			}
		}
	}


	public bool IsError
	{
		get
		{
			return m_bError;
		}
	}
	
	private bool m_bShowHarvestTutorial = false;
	private GameObject m_GOTutorialHarvestStars = null;
	private int m_nTutorialHarvestIndex = -1;
	
	public override bool Visible 
	{
		get
		{
			return base.Visible;
		}
		set
		{
			// Showing rewires the fade-end handler and runs InitDialog; hiding drops the
			// friends-loaded subscription, so a load that arrives afterwards does not rebuild the
			// hidden slots.
			base.Visible = value;
			if(value)
			{
				FadeScreen.EventEndHiding -= new Action(this.EvFadeScreenEndHiding); // czasami z dwukrotnie rejestruje zdarzenie						
				FadeScreen.EventEndHiding += new Action(this.EvFadeScreenEndHiding);
				InitDialog();
			}
			else
			{
				UnregisterEventsForGameCenter();
			}
		}
	}
	
	public static event Action< List< IDGameCenterWrapper.GCFriend > > EventBeatedFriends;
	
	/// <summary>
	/// True only for the player's own row; -1 never matches, even while m_nPlayerIndex is also -1.
	/// </summary>
	private bool IsPlayer(int nPlayerIndex)
	{
		return nPlayerIndex != -1 ? (m_nPlayerIndex == nPlayerIndex) : false;
	}
	/// <summary>
	/// True while a move found by StartAnim is pending or running.
	/// </summary>
	private bool IsAnimActive
	{
		get
		{
			return (m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1);
		}
	}
	
	private TDialogComponent[] m_tBaseComponents;
	/// <summary>
	/// Keeps the inspector-assigned components in m_tBaseComponents, so InitSlots rebuilds
	/// _Components from them each time instead of appending harvest buttons to an already extended
	/// array. Score-report handlers are subscribed here rather than on show, so they run whether or
	/// not the dialog is visible.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		m_tBaseComponents = _Components;
		_Info.gameObject.SetActive(true);
		
		RootPopUpFbLogInVisible = false;
        				
		Stage.EventStartGame += new Action(this.EvStartGame);
		
		RegisterEventsForScore();
		
		m_COAudio = audio;
	}
	
	private AudioSource m_COAudio;
	
	/// <summary>
	/// Removes every static-event handler this instance added; static events would otherwise keep
	/// the delegates, and with them this object, reachable after destruction.
	/// </summary>
	public override void OnDestroy()
	{
		Stage.EventStartGame -= new Action(this.EvStartGame);
		
		FriendsManager.EventFriendAvatarLoaded -= new Action<string /* strPlayerID */, Texture2D>(this.EvAvatarLoaded);
		
		UnregisterEventsForScore();
		
		UnregisterEventsForGameCenter();
		
		base.OnDestroy();
	}
	/// <summary>
	/// Starts hidden with Update disabled; setting Visible to false here also drops any
	/// friends-loaded subscription.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		Visible = false;
		enabled = false;
		
		_Info.text = LocalizationManager.singleton.GetText("ID_M_082");
	}
	
	/// <summary>
	/// Chooses what the dialog shows before data arrives. Without a Facebook login it shows an
	/// error when offline or the sign-in panel when online. When logged in it hides both and
	/// disables Update, leaving the friends-loaded path to fill the list.
	/// </summary>
	protected void InitDialog()
	{		
		if(!IDFacebookWrapper.IsLoggedIn)
		{
			if(!SystemManager.IsInternetConnection)
			{
				ShowError("Error");
			}
			else
			{
				_Info.gameObject.SetActive(false);
            	RootPopUpFbLogInVisible = true;
			}
		}
		else
		{
			_Info.gameObject.SetActive(false);
			RootPopUpFbLogInVisible = false;
			
            enabled = false;
            if(m_nEndAnimIndex != -1 && m_nStartAnimIndex != -1)
            {
                _Info.gameObject.SetActive(false); 
            }
         }
         
	}
	
	//*************************************************	
	private void Update()
	{		
		// Each case advances one stage of the move animation; UPDATING_SCORES has no case and so
		// does nothing per frame.
		switch(m_eAnimState)
		{
			case EAnimState.NOT_ACTIVE:
				enabled = false;
				break;
			case EAnimState.MOVING_FOCUS:
				UpdateMovingFocus();
				break;
			case EAnimState.MOVING_PLAYER:
				UpdateMovingPlayer();
				break;
			case EAnimState.WAIT_TO_REFRESH_SCORE:
				UpdateWaitToRefreshScore();
				break;
			case EAnimState.WAIT_AFTER_MOVING_PLAYER:
				UpdateWaitAfterMovingPlayer();
				break;
			case EAnimState.WAIT_AFTER_REFRESH_SCORE:
				UpdateWaitAfterRefreshScore();
				break;
		}
	}
	
	/// <summary>
	/// On resume, while the dialog is shown and no score report has completed since the last game
	/// start, InitDialog runs again so the login and connection state is checked anew.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(Visible && !m_bReportScoreCompleted && !bPause)
		{
			InitDialog();
		}
	}
	
	/// <summary>
	/// Pause after a row has finished sliding; when it elapses, EvEndMovingPlayer finalises the row
	/// and looks for the next move.
	/// </summary>
	private void UpdateWaitAfterMovingPlayer()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitAfterMovingPlayerTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
		}
		
		if(m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer)
        {
            m_fUpdateWaitAfterMovingPlayerTimer = 0;
            EvEndMovingPlayer();
        }
	}
	
	/// <summary>
	/// Slides rows for one move. Each part takes the same eased step: curve(t) * total minus what
	/// was already applied, so the sum over all frames equals curve(1) * total at any frame rate.
	/// Example: total -20 and curve 0.4 on one frame applies -8; if the next frame reaches curve 1,
	/// it applies -20 - (-8) = -12.
	/// </summary>
	private void UpdateMovingPlayer()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateMovingTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateMovingTimer = _TimeMovingPlayer;
		}
		
		// Clamped so the curve is never sampled past 1 and the last frame lands exactly on the
		// totals.
		if(m_fUpdateMovingTimer >= _TimeMovingPlayer)
        {
            m_fUpdateMovingTimer = _TimeMovingPlayer;
        }
        
        // fAlignDelta keeps this frame's step for the in-between rows, so the list-wide shift
        // below can apply it in reverse.
        float fAlignDelta = 0;
        float fDeltaFocus = 0;
		// poloz na srodek
		fDeltaFocus = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusAlign - m_fPrevDeltaFocusAlign;
		// update pomocniczej wartosci
		m_fPrevDeltaFocusAlign += fDeltaFocus;
		// wcisnij w gore wszystki elementy, tak aby podgladany byl tylko jeden
		_Scroll.MoveItems(fDeltaFocus, m_nEndAnimIndex + 1, m_nStartAnimIndex);
		
		fAlignDelta = fDeltaFocus;
		// wez gracza w gore o wartosc z utworzonej listy
		fDeltaFocus = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusSelected - m_fPrevDeltaFocusSelected;
		// update pomocniczej wartosci
		m_fPrevDeltaFocusSelected += fDeltaFocus;
		// przesun zaznaczony element
		_Scroll.MoveItems(fDeltaFocus, m_nEndAnimIndex, m_nEndAnimIndex);

		
		// When the moved row is the player's, the whole list also shifts by the eased share of
		// m_fDeltaFocusAll.
		if(IsPlayer(m_nEndAnimIndex))
		{
			// gracza ustaw na srodek
			fDeltaFocus = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusAll - m_fPrevDeltaFocusAll;
			// update pomocniczej wartosci
			m_fPrevDeltaFocusAll += fDeltaFocus;
				
			_Scroll.MoveItems(fDeltaFocus, 0, _Scroll._Items.Length - 1);
		}
		else if(m_nEndAnimIndex < m_nPlayerIndex && 
				m_nStartAnimIndex >= m_nPlayerIndex && 
				m_nPlayerIndex >= 7 &&
				m_nNumPlayersBeatedMe < 0 &&
				_Scroll.CanMoveUp(-fAlignDelta))	// kolejni gracze leca w dol
		{
			// When a friend passes the player from below, the player is at index 7 or more and
			// m_nNumPlayersBeatedMe is already below 0, the whole list shifts opposite to the
			// in-between rows, if the scroller allows it.
			_Scroll.MoveItems(-fAlignDelta, 0, _Scroll._Items.Length - 1);
		}		
        
        // The timer is reset here because the next stage keeps its own timer.
        if(m_fUpdateMovingTimer >= _TimeMovingPlayer)
        {			
			m_fUpdateMovingTimer = 0;
			m_eAnimState = EAnimState.WAIT_AFTER_MOVING_PLAYER;			
        }
	}
	
	
	private void UpdateAfterMovingPlayer()
	{		
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitAfterMovingPlayerTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
		}
		
		if(m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer)
        {			
			m_fUpdateWaitAfterMovingPlayerTimer = 0;
			m_eAnimState = EAnimState.MOVING_FOCUS;
        }
	}
	/// <summary>
	/// Highlights the row that just arrived and goes straight to the score refresh; this stage
	/// takes no time of its own.
	/// </summary>
	private void UpdateMovingFocus()
	{		
		m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;
		SelectPlayer(m_nEndAnimIndex);
	}	
	/// <summary>
	/// Waits, then writes the friend's current score into the cached entry at the target row and
	/// shows it on that slot. All timers are cleared so the stages that follow start from zero.
	/// </summary>
	private void UpdateWaitToRefreshScore()
	{		
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitToRefreshTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitToRefreshTimer = _TimeWaitBeforeRefreshScore;
		}
		
		if(m_fUpdateWaitToRefreshTimer >= _TimeWaitBeforeRefreshScore)
        {
            m_fUpdateWaitAfterRefreshTimer = 0;
            m_fUpdateWaitToRefreshTimer = 0;
			m_fUpdateMovingTimer = 0;
			m_fUpdateWaitAfterMovingPlayerTimer = 0;
			m_eAnimState = EAnimState.WAIT_AFTER_REFRESH_SCORE;
			
			m_vCashedFriendsList[m_nEndAnimIndex]._Value = m_vCurrentFriendsList[m_nEndAnimIndex]._Value;
			m_vFriendsSlot[m_nEndAnimIndex].SetFriendScore((int)m_vCashedFriendsList[m_nEndAnimIndex]._Value);			
        }
	}
	/// <summary>
	/// After the refresh pause, prepares the totals for the next slide and enters MOVING_PLAYER.
	/// Example with item height 20, start 5 and end 2: Align is -20 for each pushed row, and
	/// Selected is 20 * 3 = 60 for the moving row, which StartAnim has already placed at index 2 in
	/// the slot list.
	/// </summary>
	private void UpdateWaitAfterRefreshScore()
	{		
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitAfterRefreshTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterRefreshTimer = _TimeWaitAfterRefreshScore;
		}
		
		if(m_fUpdateWaitAfterRefreshTimer >= _TimeWaitAfterRefreshScore)
        {
			m_fUpdateWaitAfterRefreshTimer = 0;
            m_fUpdateWaitToRefreshTimer = 0;
			m_fUpdateMovingTimer = 0;
			m_fUpdateWaitAfterMovingPlayerTimer = 0;
			
			m_fPrevDeltaFocusAlign = 0;
			m_fPrevDeltaFocusAll = 0;
			m_fPrevDeltaFocusSelected = 0;
			m_eAnimState = EAnimState.MOVING_PLAYER;

			// podczas nastepnej animacji zamien miejscami dwa elementy niz je powoli przesuwaj
			m_fDeltaFocusAlign = -_Scroll._ItemExt.y;
			m_fDeltaFocusSelected = _Scroll._ItemExt.y * (m_nStartAnimIndex - m_nEndAnimIndex);
			// nie mozna wycentrowac poniewaz najnizsza 
			if(_Scroll._Items[m_nEndAnimIndex].localPosition.y + 
				m_nStartAnimIndex * _Scroll._ItemExt.y -
				(_Scroll._ScrollHeight / 2.0f - _Scroll._ItemExt.y / 2.0f) < m_fDeltaFocusSelected)
			{
				// Taken when v = y + start * height - (scroll height / 2 - height / 2) is below
				// Selected, with y the row's local y; the list then moves by -v. Example: height
				// 20, scroll height 200, y -100, start 5 gives v = -100 + 100 - 90 = -90, which is
				// below 60, so All = 90.
				m_fDeltaFocusAll = -(_Scroll._Items[m_nEndAnimIndex].localPosition.y + 
					m_nStartAnimIndex * _Scroll._ItemExt.y -
					(_Scroll._ScrollHeight / 2.0f - _Scroll._ItemExt.y / 2.0f));
			}
			else
			{
				// Otherwise the list moves back by exactly the moving row's offset.
				m_fDeltaFocusAll = -m_fDeltaFocusSelected;
			}
			
			// jesli gracz ma index od 0 do 7 nie mozna go wycentrowac
			if(m_nEndAnimIndex == m_nPlayerIndex && m_nPlayerIndex >= 7)
			{
				// For the player's own row at index 7 or more, All is replaced when the row's
				// target y lies above -(scroll height / 2 - 3.5 heights); it becomes that limit
				// minus the target y. Example: scroll height 200 and height 20 give a limit of
				// -30, so a target y of -10 gives All = -30 - (-10) = -20.
				if(_Scroll._Items[m_nEndAnimIndex].localPosition.y +
					m_fDeltaFocusSelected >
					-(_Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y))
				{
					m_fDeltaFocusAll = -(_Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y) - (_Scroll._Items[m_nEndAnimIndex].localPosition.y +
					m_fDeltaFocusSelected);
				}
			}
			
			// Moves the row by -4 on z for the length of the slide; EvEndMovingPlayer adds the 4
			// back.
			_Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0, 0, -4);
        }
	}
	
	
	/// <summary>
	/// Ends one move: clears the row highlight, shows the friend's current rank, raises the ranks
	/// of the rows pushed down, then asks StartAnim for the next difference. If there is another
	/// move, the cycle restarts at MOVING_FOCUS; otherwise the animation stops and the harvest
	/// tutorial is placed.
	/// </summary>
	private void EvEndMovingPlayer()
	{
		m_vFriendsSlot[m_nEndAnimIndex].SetBgrColor(0);
		if(m_nEndAnimIndex < m_vFriendsSlot.Count)
		{
			m_vFriendsSlot[m_nEndAnimIndex]._FriendIndex.text = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank.ToString();
		}
		else
		{
			Debug.LogError("DialogStageFriendsToBeat -> EvEndMovingPlayer -> Nie powinien tu wejsc !");
		}
		
		// Example: end 2 and start 5 raise the ranks of rows 3, 4 and 5 by one.
		SetPositionNr(m_nEndAnimIndex, m_nStartAnimIndex);
		_Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0, 0, 4);
		
		// The component stays enabled only if another move was found.
		enabled = StartAnim(false);
		_Scroll.ScrollEnabled = false;
		
		if(enabled)
		{
			m_eAnimState = EAnimState.MOVING_FOCUS;
		}
		else
		{
			m_eAnimState = EAnimState.NOT_ACTIVE;
			EvAnimationCompleted(false);
		}
	}

	//*************************************************		
    protected override void 
	ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {		
		// Buttons are told apart by object name; InitSlot renamed each harvest button to the index
		// its slot had when it was created.
		switch(coDialogComponent.name)
		{	
			case "BtnNext":
				EvBtnNextPressed();
				break;
			case "BtnAndroidLogInFb":
				EvBtnLogInToFB();
				break;
			default:
			{		
				int nHarvestIndex = -1;
				if(Int32.TryParse(coDialogComponent.name, out nHarvestIndex))
				{					
					// Rows are reordered during the animation, so the slot is found by the index
					// it stored through SetFriendID rather than by its list position.
					for(int i = 0; i != m_vFriendsSlot.Count; ++i)
					{
						if(m_vFriendsSlot[i].GetIndex() == nHarvestIndex)
						{
							m_vFriendsSlot[i].HarvestStars();
				
							// Any harvest turns the tutorial off for later sessions; the marker is
							// removed only when the tapped row is the one it was attached to.
							if(m_bShowHarvestTutorial)
							{
								PlayerPrefsWrapper.SetInt("ShowHarestStarTutorial", 0);
								if(i == m_nTutorialHarvestIndex && m_GOTutorialHarvestStars)
								{
									Destroy(m_GOTutorialHarvestStars);
									m_nTutorialHarvestIndex = -1;
								}
							}
						}
					}
				}
				
			}
			break;
		}
    }
	
	
	
	/// <summary>
	/// Starts a Facebook login from the sign-in panel. Login handlers are removed before being
	/// added, so repeated presses leave one subscription each, and the info text replaces the panel
	/// while the login runs.
	/// </summary>
	private void EvBtnLogInToFB()
	{
		StopCoroutine("DelayedInit");
		
		FriendsManager.EventLoginSuccess -= new Action(this.EvLoggedToFbSuccess);
		FriendsManager.EventLoginSuccess += new Action(this.EvLoggedToFbSuccess);
			
		IDFacebookWrapper.EventLoginFailed -= new Action<string>(this.EvLoggedToFbFailed);
		IDFacebookWrapper.EventLoginFailed += new Action<string>(this.EvLoggedToFbFailed);
				
					
		_Info.gameObject.SetActive(true);
		_Info.text = LocalizationManager.singleton.GetText("ID_M_082");
		
		RootPopUpFbLogInVisible = false;
		
		FriendsManager.singleton.LogInToFb();
	}
	/// <summary>
	/// After a successful login, reports the global high score and drops both login handlers, so
	/// one login is handled only once.
	/// </summary>
	private void EvLoggedToFbSuccess()
	{
		IDGameCenterWrapper.singleton.ReportScore(GlobalGameData.GlobalHiScore, "GlobalHS",true );
		
		FriendsManager.EventLoginSuccess -= new Action(this.EvLoggedToFbSuccess);		
		IDFacebookWrapper.EventLoginFailed -= new Action<string>(this.EvLoggedToFbFailed);
	}
	/// <summary>
	/// On failure, the dialog is re-initialised one frame later through DelayedInit, which brings
	/// back the sign-in panel or the offline error.
	/// </summary>
	private void EvLoggedToFbFailed(string strError)
	{
		FriendsManager.EventLoginSuccess -= new Action(this.EvLoggedToFbSuccess);		
		IDFacebookWrapper.EventLoginFailed -= new Action<string>(this.EvLoggedToFbFailed);
					
		StopCoroutine("DelayedInit");
		StartCoroutine(DelayedInit());
	}
	private IEnumerator DelayedInit()
	{
		yield return null;
		InitDialog();
	}
	
	
	//*************************************************
	// Handle msg register
	protected virtual void RegisterEventsForScore()
	{
		// Unsubscribing first keeps a repeated call from adding a second copy of each handler.
		UnregisterEventsForScore();
		
		IDGameCenterWrapper.EventReportScoreFinished += new Action<string>(this.EvReportScoreFinished);
		IDGameCenterWrapper.EventReportScoreFailed += new Action<string>(this.EvReportScoreFailed);			
			
		// na wszelki wypadek dla FB, gdyby gracz pierw zalogowal sie na FB i od razu wszedl do dialogu
		IDFacebookWrapper.EventReportScoreCompleted += new Action(this.EvFbReportScoreFinished);			
		IDFacebookWrapper.EventReportScoreFailed += new Action<string>(this.EvFbReportScoreFailed);					
	}
	
	protected virtual void UnregisterEventsForScore()
	{
		IDGameCenterWrapper.EventReportScoreFinished -= new Action<string>(this.EvReportScoreFinished);
		IDGameCenterWrapper.EventReportScoreFailed -= new Action<string>(this.EvReportScoreFailed);
		
		IDFacebookWrapper.EventReportScoreCompleted -= new Action(this.EvFbReportScoreFinished);
		IDFacebookWrapper.EventReportScoreFailed -= new Action<string>(this.EvFbReportScoreFailed);
	}
	
	/// <summary>
	/// The friends-loaded subscription is dropped when the dialog hides, on destroy and once a load
	/// arrives.
	/// </summary>
	private void UnregisterEventsForGameCenter()
	{
		FriendsManager.EventAllAppFriendsLoaded -= new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);
	}
	private void RegisterEventsForGameCenter()
	{
		UnregisterEventsForGameCenter();
		FriendsManager.EventAllAppFriendsLoaded += new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);	
	}
	//*******************************************	
	public override void EvKeyESCPressed()
	{
		// Escape behaves like the Next button.
		EvBtnNextPressed();
	}
	/// <summary>
	/// Leaves the dialog: drops the login and avatar handlers, stops coroutines and the animation,
	/// then starts the screen fade. The dialog is swapped for the stage selector only once the fade
	/// has finished showing.
	/// </summary>
	public void EvBtnNextPressed()
	{
		FriendsManager.EventLoginSuccess -= new Action(this.EvLoggedToFbSuccess);		
		IDFacebookWrapper.EventLoginFailed -= new Action<string>(this.EvLoggedToFbFailed);
			
		FriendsManager.EventFriendAvatarLoaded -= new Action<string /* strPlayerID */, Texture2D>(this.EvAvatarLoaded);
		
		StopAllCoroutines();
		
		m_eAnimState = EAnimState.NOT_ACTIVE;
		
		FadeScreen.EventEndShowing -= new Action(this.EvEndFadingToDialogSelectStage);
        FadeScreen.EventEndShowing += new Action(this.EvEndFadingToDialogSelectStage);
        
        FadeScreen.singleton.Visible = true;
	}
		
    /// <summary>
    /// Unsubscribes itself first, so it runs once per Next press, then hides this dialog, opens the
    /// stage selector and an ad, and fades the screen back out.
    /// </summary>
    public void EvEndFadingToDialogSelectStage() 
	{
        FadeScreen.EventEndShowing -= new Action(this.EvEndFadingToDialogSelectStage);        
		
		Visible = false;
			        
		DialogManager.singleton.ShowDialog("DialogSelectStage");
		
		IDAdsManager.ShowAd("StageSelector");
		FadeScreen.singleton.Visible = false;
    }
	
	/// <summary>
	/// Rebuilds the slot list from the given entries in their order. All old slots are destroyed
	/// first, so slots match the entries one to one and InitSlot recomputes m_nPlayerIndex. Only
	/// friends with stars to harvest that appear in vFriendsWithStars get a harvest button in
	/// _Components. An empty list keeps the old slots but hides them.
	/// </summary>
	private void InitSlots(List < IDGameCenterWrapper.GCFriend > vAllAppFriends, 
						Dictionary< string , IDGameCenterWrapper.GCFriend > vFriendsWithStars)
	{			
		FriendsManager.EventFriendAvatarLoaded -= new Action<string /* strPlayerID */, Texture2D>(this.EvAvatarLoaded);
		FriendsManager.EventFriendAvatarLoaded += new Action<string /* strPlayerID */, Texture2D>(this.EvAvatarLoaded);
		
		m_nPlayerIndex = -1;
		m_nNumPlayersBeatedMe = 0;
		
		if(vAllAppFriends.Count > 0)
		{
			m_vFriendsSlotDictionary.Clear();
			
			for(int i = 0; i != m_vFriendsSlot.Count; ++i)
			{
				Destroy(m_vFriendsSlot[i].gameObject);
			}
			
			m_vFriendsSlot.Clear();
			
			List<TDialogComponent> vChildren = new List<TDialogComponent>();
			for(int i = 0; i != vAllAppFriends.Count; ++i)
			{
				CreateSlot();
				InitSlot(i, m_vFriendsSlot[i], vAllAppFriends[i]);
				
				if(m_vFriendsSlot[i].HasStarsToHarvest && vFriendsWithStars.ContainsKey(vAllAppFriends[i]._Id))
				{
					vChildren.Add(m_vFriendsSlot[i]._HarvestButton);
					m_vFriendsSlot[i].ShowStarsToharvest();
				}
			}

			if(m_bShowCollectCoins)
			{
				List<TDialogComponent> vComponents = new List<TDialogComponent>(m_tBaseComponents);
				vComponents.AddRange(vChildren);
				_Components = vComponents.ToArray();
			}
			else
			{				
				_Components = m_tBaseComponents;
			}
			
			// The scroller receives the slot transforms in list order, the same order StartAnim
			// indexes later.
			Transform[] vTrans = new Transform[m_vFriendsSlot.Count];
			for(int i = 0; i != vTrans.Length; ++i)
			{
				vTrans[i] = m_vFriendsSlot[i].COTransform;
			}
			_Scroll.SetItems(vTrans);
			
			CalcNumPlayersBeatedMe(m_nPlayerIndex);
		}
		else
		{
			HideAllSlots();
		}
	}

	/// <summary>
	/// Appends a new slot under _AllItems, one item height below the last one, or at the prefab's
	/// local position for the first slot.
	/// </summary>
	private void CreateSlot()
	{
		Vector3 vLocalPosition = Vector3.zero;
		if(m_vFriendsSlot.Count > 0)
		{
			vLocalPosition = m_vFriendsSlot[m_vFriendsSlot.Count - 1].LocalPosition - Vector3.up * _Scroll._ItemExt.y;		
		}
		else
		{
			vLocalPosition = _FriendPrefab.transform.localPosition;	
		}
		
		GUIFriend coSlot = (Instantiate(_FriendPrefab) as GameObject).GetComponent<GUIFriend>();
		
		m_vFriendsSlot.Add(coSlot);
		coSlot.Parent = _AllItems;
		coSlot.LocalPosition = vLocalPosition;
		
		return;
	}
	
	/// <summary>
	/// Fills a slot from one entry. Stored harvest counts are read per friend id and forced to 0
	/// for the player or when collecting is off; only slots with stars get a friend id and a button
	/// named after nIndex. A missing avatar falls back to _DefaultAvatar until EvAvatarLoaded
	/// replaces it.
	/// </summary>
	private void InitSlot(int nIndex, GUIFriend coSlot, IDGameCenterWrapper.GCFriend gcFriend)
	{
		coSlot.gameObject.SetActive(true);
		int harvestStarCount = PlayerPrefsWrapper.GetInt("harvest_" + gcFriend._Id, 0);
		if(!m_bShowCollectCoins || FriendsManager.singleton.IsPlayerID(gcFriend._Id))
		{
			harvestStarCount = 0;
		}
		
		m_vFriendsSlotDictionary.Add(gcFriend._Id, m_vFriendsSlot[m_vFriendsSlot.Count-1]);
		coSlot.InitForGC(gcFriend._Rank, gcFriend._Alias, (int)gcFriend._Value, 0, harvestStarCount);
		
		if(harvestStarCount > 0)
		{
			coSlot.SetFriendID(gcFriend._Id, nIndex);
			coSlot._HarvestButton.name = nIndex.ToString();	
		}		

		if(gcFriend._Avatar)
		{
			coSlot._AvatarRenderer.material.mainTexture = gcFriend._Avatar;
		}
		else
		{
			coSlot._AvatarRenderer.material.mainTexture = _DefaultAvatar;
		}
				
		// The player's row gets the avatar background and player colours and records its index.
		// InitSlots calls this right after CreateSlot, so the last slot in the list is this same
		// slot.
		if(FriendsManager.singleton.IsPlayerID(gcFriend._Id))
		{
			coSlot._AvatarBgr.SetActive(true);
			coSlot._FriendName.color = _PlayerNameColor;
			coSlot._FriendScore.color = _PlayerNameColor;
			
			m_nPlayerIndex = nIndex;
		}
		else
		{
			m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(false);
		}
	
	}
	
	/// <summary>
	/// Deactivates the slots without destroying them; used when the friend list is empty.
	/// </summary>
	private void HideAllSlots()
	{
		for(int i = 0; i < m_vFriendsSlot.Count; ++i)
		{
			m_vFriendsSlot[i].gameObject.SetActive(false);
		}	
	}
	
	/// <summary>
	/// Counts rows i that differ between the current and cached lists where the friend at current
	/// row i is above the player's current row but sits below nCurrentPlayerPos in the cached list.
	/// Example: cached [A, P, B, C] and current [B, A, P, C], with P the player at cached index 1:
	/// row 0 holds B, found at cached index 2 &gt; 1 with 0 &lt; 2, so the count is 1.
	/// </summary>
	private void CalcNumPlayersBeatedMe(int nCurrentPlayerPos)
	{	
		if(nCurrentPlayerPos > -1)
		{			
			int nCurrentPlayerIndex = -1;
			for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)
			{
				if(FriendsManager.singleton.IsPlayerID(
					m_vCurrentFriendsList[i]._Id))
				{
					nCurrentPlayerIndex = i;
					break;
				}
			}
			
			for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)
			{
	            if(m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id ||
					(m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id &&
					m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value)
					)
				{					
					// Scans from the end; ids are unique, so the first match is the only one.
					for(int j = m_vCashedFriendsList.Count - 1; j >= 0; --j)
					{
						if(m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[j]._Id &&
							i < nCurrentPlayerIndex &&
							j > nCurrentPlayerPos)
						{
							++m_nNumPlayersBeatedMe;
							break;
						}
					}	
				}
	        }
			m_nNumPlayersBeatedMe = Mathf.Clamp(m_nNumPlayersBeatedMe, 0, 6);
		}
	}
	
	/// <summary>
	/// Runs once after the fade has finished hiding. If a move is already pending, the animation
	/// starts at once and the slots are refreshed a frame later; otherwise UPDATING_SCORES tells
	/// EvBeatenFriend to start the animation when data arrives.
	/// </summary>
	private void EvFadeScreenEndHiding()
	{
		FadeScreen.EventEndHiding -= new Action(this.EvFadeScreenEndHiding);
		
		_Scroll.ScrollEnabled = false;
		if(m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1)
        {
            enabled = true;
            m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;			
			_Info.gameObject.SetActive(false);
			RootPopUpFbLogInVisible = !IDFacebookWrapper.IsLoggedIn;
				
			StartCoroutine(DelayedShowSlots());
        }
        else
        {
			m_eAnimState = EAnimState.UPDATING_SCORES;
            enabled = false;
        }
	}
	
	/// <summary>
	/// A late avatar is applied only to an id that has a slot, and only when a texture actually
	/// arrived.
	/// </summary>
	private void EvAvatarLoaded(string strPlayerID, Texture2D coAvatar)
	{	
		if(!string.IsNullOrEmpty(strPlayerID) &&
			m_vFriendsSlotDictionary.ContainsKey(strPlayerID) &&
			coAvatar)
		{
			m_vFriendsSlotDictionary[strPlayerID]._AvatarRenderer.material.mainTexture = coAvatar;
		}
	}
	
	// Prepare data to display
	public void EvBeatenFriend(	List< IDGameCenterWrapper.GCFriend > vCachedSortedFriends,	// cache wartosci							
								List< IDGameCenterWrapper.GCFriend > vCurrentSortedFriends)	// aktualne wartosci
	{
		// Harvesting stays off while SaveGame.ShowTutorial is non-zero; the tutorial marker keeps
		// showing until a harvest stores 0 under the pref key.
		m_bShowCollectCoins = SaveGame.ShowTutorial == 0;
		m_bShowHarvestTutorial = PlayerPrefsWrapper.GetInt("ShowHarestStarTutorial", 1) == 1;
		// The cached list is stored by reference, so the removals and inserts below also change
		// the list the caller passed in.
		m_vCashedFriendsList = vCachedSortedFriends;
		m_vCurrentFriendsList = vCurrentSortedFriends;
		m_vCachedFriendsDictionary.Clear();
		m_vCurrentFriendsDictionary.Clear();		
		
		
			for(int i = 0; i < vCachedSortedFriends.Count; ++i)
			{
				m_vCachedFriendsDictionary.Add(vCachedSortedFriends[i]._Id, vCachedSortedFriends[i]);				
			}
			for(int i = 0; i < vCurrentSortedFriends.Count; ++i)
			{
				m_vCurrentFriendsDictionary.Add(vCurrentSortedFriends[i]._Id, vCurrentSortedFriends[i]);				
			}
			
			// dodaj tylko graczy obecnych oraz starych: jesli ktos zostal usuniety nie uwzgledniaj go
			List<IDGameCenterWrapper.GCFriend> vRemoveFriends = new List<IDGameCenterWrapper.GCFriend>();
			foreach(KeyValuePair < string, IDGameCenterWrapper.GCFriend > entry in m_vCachedFriendsDictionary)
			{
				if(!m_vCurrentFriendsDictionary.ContainsKey(entry.Key))
				{
					vRemoveFriends.Add(entry.Value);
				}
			}
			// Removals are collected first because a dictionary cannot be modified while it is
			// being enumerated.
			for(int i = 0; i < vRemoveFriends.Count; ++i)
			{
				m_vCashedFriendsList.Remove(vRemoveFriends[i]);	
				m_vCachedFriendsDictionary.Remove(vRemoveFriends[i]._Id);
			}		
		
		if(m_vCashedFriendsList.Count > 0)		
		{
			// New ids are split by rank against the first cached entry: better-ranked ones go on
			// top in their current order, the rest go to the bottom. Example: with a first cached
			// rank of 3, new friends of ranks 1 and 2 become the first two entries, rank 1 first.
			int nMinRank = m_vCashedFriendsList[0]._Rank;			
			List<IDGameCenterWrapper.GCFriend> vNewFriendsAbove = new List<IDGameCenterWrapper.GCFriend>();	
			List<IDGameCenterWrapper.GCFriend > vNewFriendsBelow = new List<IDGameCenterWrapper.GCFriend>();
			for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)			
			{
				if(!m_vCachedFriendsDictionary.ContainsKey(m_vCurrentFriendsList[i]._Id))
				{
					if(m_vCurrentFriendsList[i]._Rank < nMinRank)
					{
						vNewFriendsAbove.Add(m_vCurrentFriendsList[i]);
					}
					else
					{
						vNewFriendsBelow.Add(m_vCurrentFriendsList[i]);
					}
				}
			}
			
			// Inserting from the last to the first at index 0 keeps the new top entries in their
			// current order.
			for(int i = vNewFriendsAbove.Count - 1; i >= 0; --i)
			{
				m_vCashedFriendsList.Insert(0, new IDGameCenterWrapper.GCFriend(vNewFriendsAbove[i]));		
				m_vCachedFriendsDictionary.Add(vNewFriendsAbove[i]._Id, m_vCashedFriendsList[0]);
			}
			
			for(int i = 0; i < vNewFriendsBelow.Count; ++i)			
			{
				m_vCashedFriendsList.Add(new IDGameCenterWrapper.GCFriend(vNewFriendsBelow[i]));		
				m_vCachedFriendsDictionary.Add(vNewFriendsBelow[i]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count - 1]);
				
				// Each appended entry takes the rank after the entry before it, for example 7
				// after 6.
				if(m_vCashedFriendsList.Count - 2 >= 0)
				{
					m_vCashedFriendsList[m_vCashedFriendsList.Count-1]._Rank = m_vCashedFriendsList[m_vCashedFriendsList.Count - 2]._Rank + 1;
				}
			}
		}
		else
		{
			// With no cached ranking, the cached list is built from the current entries in the
			// same order.
			for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)			
			{
				m_vCashedFriendsList.Add(new IDGameCenterWrapper.GCFriend(m_vCurrentFriendsList[i]));
				m_vCachedFriendsDictionary.Add(m_vCurrentFriendsList[i]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count - 1]);
			}
		}
		
		//************************
		// find index of the player
		Dictionary< string , IDGameCenterWrapper.GCFriend > vFriendsWithStars = new Dictionary< string , IDGameCenterWrapper.GCFriend >();
		// Harvest stars are offered only in the window of up to ten rows around the player's
		// current row that GetStartEndIndex gives.
		int nCurrentPlayerIndex = -1;
		for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)
		{
			if(FriendsManager.singleton.IsPlayerID(
				m_vCurrentFriendsList[i]._Id))
			{
				nCurrentPlayerIndex = i;
				break;
			}
		}
		
		if(nCurrentPlayerIndex > -1)
		{
			int nStartIndex = 0;
			int nEndIndex = m_vCurrentFriendsList.Count - 1;
			GetStartEndIndex(nCurrentPlayerIndex, m_vCashedFriendsList.Count, out nStartIndex, out nEndIndex);
			
			for(int i = nStartIndex; i <= nEndIndex; ++i)
			{			
				vFriendsWithStars.Add(m_vCurrentFriendsList[i]._Id, m_vCurrentFriendsList[i]);			
			}
		}
		
		InitSlots(m_vCashedFriendsList, vFriendsWithStars);
		
		// Focus starts one row above the player, pushed down by the number of friends about to
		// pass the player.
		_Scroll.SetFocusOnItem(m_nPlayerIndex - 1 + m_nNumPlayersBeatedMe);
		
		// With a pending move, the target row is highlighted at once; the animation itself starts
		// either here, if the fade already ended, or later in EvFadeScreenEndHiding.
		if(StartAnim(true))
        {
            SelectPlayer(m_nEndAnimIndex);
            if(m_eAnimState == EAnimState.UPDATING_SCORES)
            {
                m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;
                enabled = true;
            }
        }
        else
        {
			// No differences: the list is final, so the harvest tutorial is placed at once.
			EvAnimationCompleted(true);
        }
	}
	
	private void SwitchSlots(int nSlot1, int nSlot2)
	{
		string strName1 = m_vFriendsSlot[nSlot1]._FriendName.text;
		string strName2 = m_vFriendsSlot[nSlot2]._FriendName.text;
		m_vFriendsSlot[nSlot1]._FriendName.text = strName2;
		m_vFriendsSlot[nSlot2]._FriendName.text = strName1;
		
		string strScore1 = m_vFriendsSlot[nSlot1]._FriendScore.text;
		string strScore2 = m_vFriendsSlot[nSlot2]._FriendScore.text;
		m_vFriendsSlot[nSlot1]._FriendScore.text = strScore2;
		m_vFriendsSlot[nSlot2]._FriendScore.text = strScore1;
		
		Texture coTxr1 = m_vFriendsSlot[nSlot1]._AvatarRenderer.material.mainTexture;
		Texture coTxr2 = m_vFriendsSlot[nSlot2]._AvatarRenderer.material.mainTexture;
		m_vFriendsSlot[nSlot1]._AvatarRenderer.material.mainTexture = coTxr2;
		m_vFriendsSlot[nSlot2]._AvatarRenderer.material.mainTexture = coTxr1;
		
		bool bBgr1Active = m_vFriendsSlot[nSlot1]._AvatarBgr.activeSelf;
		bool bBgr2Active = m_vFriendsSlot[nSlot2]._AvatarBgr.activeSelf;
		m_vFriendsSlot[nSlot1]._AvatarBgr.SetActive(bBgr2Active);
		m_vFriendsSlot[nSlot2]._AvatarBgr.SetActive(bBgr1Active);
		
		Color coName1Color = m_vFriendsSlot[nSlot1]._FriendName.color;
		Color coName2Color = m_vFriendsSlot[nSlot2]._FriendName.color;
		m_vFriendsSlot[nSlot1]._FriendName.color = coName2Color;
		m_vFriendsSlot[nSlot2]._FriendName.color = coName1Color;
		
		Color coScore1Color = m_vFriendsSlot[nSlot1]._FriendScore.color;
		Color coScore2Color = m_vFriendsSlot[nSlot2]._FriendScore.color;
		m_vFriendsSlot[nSlot1]._FriendScore.color = coScore2Color;
		m_vFriendsSlot[nSlot2]._FriendScore.color = coScore1Color;
		
		if(m_COAudio)
		{
			m_COAudio.Play();
		}
	}
	
	/// <summary>
	/// Ranks past the end of the cached list are skipped.
	/// </summary>
	private void SetPositionNr(int nStartPositionIndex, int nEndPositionIndex)
	{		
		for(int i = (nStartPositionIndex + 1); i <= nEndPositionIndex; ++i)
		{
			if(i < m_vCashedFriendsList.Count)
			{
				m_vCashedFriendsList[i]._Rank += 1;
				m_vFriendsSlot[i].SetFriendIndex(m_vCashedFriendsList[i]._Rank);
			}
		}			
	}
	
	/// <summary>
	/// Comparison for List.Sort that orders by score, highest first; equal scores compare as 0.
	/// </summary>
	private int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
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
	
	/// <summary>
	/// Finds and applies one move. End is the first row whose id or score differs between the
	/// current and cached lists; start is that friend's row in the cached list. Example: cached [A,
	/// B, C, D] and current [A, C, B, D] give end 1 and start 2, and moving C leaves the cached
	/// list equal to the current one. A changed score with the same order gives start equal to end.
	/// </summary>
	public bool StartAnim(bool bSetFocus)
	{
		m_nStartAnimIndex = -1;
		m_nEndAnimIndex = -1;	
		m_fUpdateMovingTimer = 0;
			
		// Find index
	    for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)
		{				
	        if(
				m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id ||
				(m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id &&
				m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value)
			)
			{
				m_nEndAnimIndex = i;
				break;	
			}
	    }
		
		if(m_nEndAnimIndex != -1)
		{
			for(int i = (m_vCashedFriendsList.Count - 1); i >= 0; --i)
			{
		        if(m_vCurrentFriendsList[m_nEndAnimIndex]._Id == m_vCashedFriendsList[i]._Id)
				{
					m_nStartAnimIndex = i;
					break;	
				}
		    }
		}
		
		if(m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1)
		{
			// zmien pozycje
			if(m_nStartAnimIndex == m_nPlayerIndex)
			{
				// The player moved up; friends whose current rank lies in (new rank, old rank] get
				// a push message. Example: old rank 8 and new rank 5 notify ranks 6, 7 and 8.
				m_nPlayerIndex = m_nEndAnimIndex;
			
				int nStartPosNr = m_vCashedFriendsList[m_nStartAnimIndex]._Rank;
				int nEndPosNr = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank;
				
				List<IDGameCenterWrapper.GCFriend> vBeatenFriends = new List<IDGameCenterWrapper.GCFriend>();
				for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)
				{
					if(	m_vCurrentFriendsList[i]._Rank > nEndPosNr &&
						m_vCurrentFriendsList[i]._Rank <= nStartPosNr)
					{
						vBeatenFriends.Add(m_vCurrentFriendsList[i]);
					}
				}
				
				if(vBeatenFriends.Count > 0 && PushNotifications.singleton != null)
				{
					for(int i = 0; i != vBeatenFriends.Count; ++i)
					{
						PushNotifications.singleton.SendPushMessage(vBeatenFriends[i]._Id, FriendsManager.singleton.MeAlias, "ID_PUSH_SCORE");
					}
				}
			}
			else if(m_nEndAnimIndex <= m_nPlayerIndex && m_nStartAnimIndex > m_nPlayerIndex)
			{
				// gracze z tyu przeskakuja gracza
				m_nPlayerIndex += 1;	
				
				m_bSkipSlotAnimation = !_Scroll.ItemsVisible(m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe);
				
				// One expected overtaker fewer remains; the value can go below 0, which
				// UpdateMovingPlayer checks.
				m_nNumPlayersBeatedMe -= 1;
			}
			else
			{
				m_bSkipSlotAnimation = !_Scroll.ItemsVisible(m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe);
			}
			
			// The same start-to-end move is applied to the cached list, the scroller and the slot
			// list.
			IDGameCenterWrapper.GCFriend cCurrentFriend = m_vCashedFriendsList[m_nStartAnimIndex];
			m_vCashedFriendsList.RemoveAt(m_nStartAnimIndex);
			m_vCashedFriendsList.Insert(m_nEndAnimIndex, cCurrentFriend);
			
			// wrotki koniecznej do przeskoczenia animacji, jesli element z pozycji poczatkowej i koncowej nie jest widoczny. Nie animuj.			
			_Scroll.MoveItem(m_nStartAnimIndex, m_nEndAnimIndex);
			SwitchFriendSlots(m_nStartAnimIndex, m_nEndAnimIndex);
		}
		else
		{
			// With nothing left to move, every slot shows the rank from the current list.
			for(int i = 0; i < m_vCurrentFriendsList.Count; ++i)
			{
				m_vFriendsSlot[i].SetFriendIndex(m_vCurrentFriendsList[i]._Rank);
			}
		}
		return (m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1);
	}
	
	/// <summary>
	/// Takes the slot out at nFrom and reinserts it at nTo, shifting the rows between by one.
	/// </summary>
	private void SwitchFriendSlots(int nFrom, int nTo)
	{
		GUIFriend cTmp = m_vFriendsSlot[nFrom];
		m_vFriendsSlot.RemoveAt(nFrom);
		m_vFriendsSlot.Insert(nTo, cTmp);
		
		return;
	}
	
	/// <summary>
	/// Highlights a row: the player's own id, checked against both the Facebook and game-center
	/// ids, gets the player colours, and any other friend gets the changed colour. SetBgrColor(1)
	/// marks the row until EvEndMovingPlayer resets it to 0.
	/// </summary>
	private void SelectPlayer(int nPlayerIndex)
	{
		if(	m_vCurrentFriendsList[nPlayerIndex]._Id == IDFacebookWrapper.singleton.PlayerID ||
			m_vCurrentFriendsList[nPlayerIndex]._Id == IDGameCenterWrapper.singleton.GetPlayerIdentifier())
		{
			m_vFriendsSlot[nPlayerIndex]._AvatarBgr.SetActive(true);
			m_vFriendsSlot[nPlayerIndex]._FriendName.color = _PlayerNameColor;
			m_vFriendsSlot[nPlayerIndex]._FriendScore.color = _PlayerNameColor;
		}
		else
		{
			m_vFriendsSlot[nPlayerIndex]._AvatarBgr.SetActive(false);
			m_vFriendsSlot[nPlayerIndex]._FriendName.color = _PlayerChangedColor;
			m_vFriendsSlot[nPlayerIndex]._FriendScore.color = _PlayerChangedColor;
		}
		m_vFriendsSlot[nPlayerIndex].SetBgrColor(1);
	}
	
	
	/// <summary>
	/// Requests avatars for the rows near the player: rows 0..11 by default, or from 7 above to 3
	/// below the player when the player is at index 7 or more, clamped to the list. Example: 30
	/// friends with the player at 10 requests rows 3..13, 11 ids.
	/// </summary>
	protected void RetrieveFriendsProfileImages()
	{        
		if(m_vCurrentFriendsList.Count > 0)
		{
			int nStartIndex = 0;
			int nEndIndex = Mathf.Clamp(11, 0, m_vCurrentFriendsList.Count - 1);
			for(int i = 0; i != m_vCurrentFriendsList.Count; ++i)
			{
				if(FriendsManager.singleton.IsPlayerID(m_vCurrentFriendsList[i]._Id))
				{
					if(i >= 7)
					{
						nStartIndex = Mathf.Clamp(i - 7, 0, m_vCurrentFriendsList.Count - 1);
						nEndIndex = Mathf.Clamp(i + 3, 0, m_vCurrentFriendsList.Count - 1);
					}
					else
					{
						nStartIndex = 0;
						nEndIndex = Mathf.Clamp(11, 0, m_vCurrentFriendsList.Count - 1);
					}
					break;
				}
			}

			string[] vPlayersToGetImage = new string[nEndIndex - nStartIndex + 1];
			for(int i = nStartIndex; i <= nEndIndex; ++i)
			{
				vPlayersToGetImage[i - nStartIndex] = m_vCurrentFriendsList[i]._Id;
			}
			
			FriendsManager.singleton.LoadAvatars(vPlayersToGetImage);
		}
	}
	
	/// <summary>
	/// Sets the error flag and picks what to show: offline always shows the offline text, not
	/// logged in while online shows the sign-in panel, and only a logged-in player who is online
	/// sees strError.
	/// </summary>
	protected virtual void ShowError(string strError)
	{
		m_bError = true;
		if(!IDFacebookWrapper.IsLoggedIn)
		{
			if(!SystemManager.IsInternetConnection)
			{
				_Info.text = LocalizationManager.singleton.GetText("ID_M_083");
				_Info.gameObject.SetActive(true);
				RootPopUpFbLogInVisible = false;
			}
			else
			{
				_Info.gameObject.SetActive(false);
				RootPopUpFbLogInVisible = true;
			}
		}
		else
		{
			if(!SystemManager.IsInternetConnection)
			{
				_Info.text = LocalizationManager.singleton.GetText("ID_M_083");
				_Info.gameObject.SetActive(true);
				RootPopUpFbLogInVisible = false;
			}
			else
			{
				_Info.gameObject.SetActive(true);
				_Info.text = strError;
				RootPopUpFbLogInVisible = false;
			}
	   	}
		
		return;
	}
	
	/// <summary>
	/// Data counts as ready when at least one app friend is known; the player's stored global high
	/// score is then passed to the friends manager.
	/// </summary>
	private bool CheckCorrectData()
	{
		if(FriendsManager.singleton.NumAllAppFriends > 0)
		{
			FriendsManager.singleton.SetPlayerHiScore(GlobalGameData.GlobalHiScore);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A frame after it is started, toggles every active slot off and on, shows the info text only
	/// when there are no slots, and shows the sign-in panel when not logged in to Facebook.
	/// </summary>
	protected IEnumerator DelayedShowSlots()
	{
		yield return null;
		int i = 0;
		while(i < m_vFriendsSlot.Count)			
		{
			GameObject go = m_vFriendsSlot[i].gameObject;
			if(go.activeSelf)
			{
				go.SetActive(false);
				go.SetActive(true);	
			}
			++i;
		}	
		
		_Info.gameObject.SetActive(m_vFriendsSlot.Count <= 0);
		RootPopUpFbLogInVisible = false;
		if(!IDFacebookWrapper.IsLoggedIn)
		{
			RootPopUpFbLogInVisible = true;
		}
	}
	
	/// <summary>
	/// Reveals harvest stars one slot at a time, every 0.1 seconds, between the two indices; slots
	/// without stars are skipped, and the tutorial marker is attached when its slot is reached.
	/// </summary>
	private IEnumerator StartAnimShowingMedals(int nStartIndex, int nEndIndex)
	{
		int nCurrentIndex = nStartIndex;
		
		while(nCurrentIndex <= nEndIndex)
		{
			yield return new WaitForSeconds(0.1f);

			// find star that has to be shown
			while((nCurrentIndex <= nEndIndex) && !m_vFriendsSlot[nCurrentIndex].HasStarsToHarvest)
			{
				++nCurrentIndex;
			}
			
			if(nCurrentIndex <= nEndIndex)
			{
				m_vFriendsSlot[nCurrentIndex].ShowStarsToharvest();
			
				if(m_bShowHarvestTutorial && nCurrentIndex == m_nTutorialHarvestIndex)
				{
					m_GOTutorialHarvestStars = Instantiate(_TutorialHarvestStar) as GameObject;
					m_GOTutorialHarvestStars.transform.parent = m_vFriendsSlot[nCurrentIndex]._HarvestButton.transform;
					m_GOTutorialHarvestStars.transform.localPosition = _TutorialHarvestStar.transform.position;
				}
			}
		
			++nCurrentIndex;
		}
	}

	
	/// <summary>
	/// Gives a window of up to ten rows, six above nIndex and three below, shifted to stay within
	/// 0..nNumSlots-1. Examples: nIndex 2 with 20 slots gives 0..9; nIndex 18 gives 10..19; with
	/// fewer than ten slots the window is the whole list.
	/// </summary>
	private void GetStartEndIndex(int nIndex, int nNumSlots, out int nStartIndex, out int nEndIndex)
	{
		int nNumVisibleSlots = _Scroll._NumVisibleSlots;
		nStartIndex = nIndex - 6;
		nEndIndex = nIndex + 3;
		
		if(nStartIndex < 0)
		{
			nEndIndex += Mathf.Abs(nStartIndex);
			nStartIndex = 0;
		}
		
		if(nEndIndex >= nNumSlots)
		{
			nStartIndex = nStartIndex - (nEndIndex - nNumSlots + 1);
			if(nStartIndex < 0)
			{
				nStartIndex = 0;
			}
			nEndIndex = nNumSlots - 1;
		}
	}
	
	/// <summary>
	/// Places the harvest tutorial marker once the moves are done, only while the tutorial is on
	/// and a marker prefab is set. It picks the nearest row with stars at or above the player
	/// within the window, or else the nearest one below.
	/// </summary>
	private void EvAnimationCompleted(bool bShowNowHarvestStars)
	{
		if(m_nPlayerIndex >= 0 && m_nPlayerIndex < m_vFriendsSlot.Count)
		{			
			int nStartIndex = 0;
			int nEndIndex = 0;
			GetStartEndIndex(m_nPlayerIndex, m_vFriendsSlot.Count, out nStartIndex, out nEndIndex);

			if(m_bShowHarvestTutorial && _TutorialHarvestStar)
			{
				// first try to show the most left star
				m_nTutorialHarvestIndex = -1;
				for(int i = m_nPlayerIndex; i >= nStartIndex; --i)
				{
					if(m_vFriendsSlot[i].HasStarsToHarvest)
					{
						m_nTutorialHarvestIndex = i;
						break;
					}
				}
				
				if(m_nTutorialHarvestIndex == -1)
				{
					for(int i = m_nPlayerIndex; i <= nEndIndex; ++i)
					{
						if(m_vFriendsSlot[i].HasStarsToHarvest)
						{
							m_nTutorialHarvestIndex = i;
							break;
						}
					}
				}

				if( m_nTutorialHarvestIndex > -1 &&
					m_vFriendsSlot[m_nTutorialHarvestIndex].HasStarsToHarvest)
				{
					// The prefab's own position is reused as the marker's local offset under the
					// harvest button.
					m_GOTutorialHarvestStars = Instantiate(_TutorialHarvestStar) as GameObject;
					m_GOTutorialHarvestStars.transform.parent = m_vFriendsSlot[m_nTutorialHarvestIndex]._HarvestButton.transform;
					m_GOTutorialHarvestStars.transform.localPosition = _TutorialHarvestStar.transform.position;
				}	
			}
		}
	}
	
	//*************************************************	
	private void EvStartGame()
	{
		// A new game means a new score to report, so resuming the app may run InitDialog again.
		m_bReportScoreCompleted = false;
	}
	//*************************************************		
	protected void EvReportScoreFinished(string strCategory)
	{		
		// A finished game-center report starts a friends reload for GlobalHS; the handler is
		// removed before being added, so only one load result is handled.
		m_bReportScoreCompleted = true;
				
		FriendsManager.EventAllAppFriendsLoaded -= new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);
		FriendsManager.EventAllAppFriendsLoaded += new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);
		FriendsManager.singleton.UpdateAppFriends("GlobalHS", 1, 100);
	}
	
	/// <summary>
	/// Handled only when not logged in to Facebook. With more than one known app friend, the
	/// existing list is displayed as if freshly loaded; otherwise an error is shown.
	/// </summary>
	private void EvReportScoreFailed(string strError)
	{
		if(!IDFacebookWrapper.IsLoggedIn)
		{
			if(FriendsManager.singleton.NumAllAppFriends > 1)
			{
				// check data
				EvAllAppFriendsLoaded(FriendsManager.singleton.GetAllAppFriends());
			}
			else
			{
				ShowError(LocalizationManager.singleton.GetText("ID_M_076"));
			}
		}
	}
	
	private void EvFbReportScoreFinished()
	{
		// in case when gameCenter works is possible that comes two callbacks from FB and GC
		if(!IDGameCenterWrapper.singleton.IsPlayerAuthenticated())
		{
			// Same reload as EvReportScoreFinished, skipped while game center is authenticated.
			m_bReportScoreCompleted = true;
				
			FriendsManager.EventAllAppFriendsLoaded -= new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);
			FriendsManager.EventAllAppFriendsLoaded += new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);
			FriendsManager.singleton.UpdateAppFriends("GlobalHS", 1 , 100);
		}
	}
	private void EvFbReportScoreFailed(string strError)
	{
		// in case when gameCenter works is possible that comes two callbacks from FB and GC
		if(!IDGameCenterWrapper.singleton.IsPlayerAuthenticated())
		{
			// Same handling as EvReportScoreFailed, under the same game-center check.
			if(FriendsManager.singleton.NumAllAppFriends > 1)
			{
				// check data
				EvAllAppFriendsLoaded(FriendsManager.singleton.GetAllAppFriends());
			}
			else
			{
				ShowError(LocalizationManager.singleton.GetText("ID_M_076"));
			}
		}
	}
	/// <summary>
	/// Handles one load and unsubscribes. A new list is built from the manager's sorted friends,
	/// while the cached list is passed as is and EvBeatenFriend edits it in place. Slots are
	/// refreshed a frame later only while the dialog is visible.
	/// </summary>
	protected void EvAllAppFriendsLoaded(List < IDGameCenterWrapper.GCFriend > vAllAppFriends)
	{
		FriendsManager.EventAllAppFriendsLoaded -= new Action<List< IDGameCenterWrapper.GCFriend >>(this.EvAllAppFriendsLoaded);
		// sprawdz czy poprawnie ustawiona zmienna
		if(CheckCorrectData())
		{			
			EvBeatenFriend(FriendsManager.singleton.CachedSortedAllAppFriends, new List< IDGameCenterWrapper.GCFriend >(FriendsManager.singleton.GetSortedAllAppFriends()));	
			RetrieveFriendsProfileImages();
			
			// An error appears only when both lists are empty.
			if(m_vCashedFriendsList.Count + m_vCurrentFriendsList.Count == 0)
			{
				ShowError(LocalizationManager.singleton.GetText("ID_M_077"));
			}
			else
			{
				_Info.gameObject.SetActive(false);
				RootPopUpFbLogInVisible = false;			
			}
			
			if(Visible)
			{
				StartCoroutine(DelayedShowSlots());
			}
		}
		else
		{
			ShowError(LocalizationManager.singleton.GetText("ID_M_077"));
		}
	}
}
