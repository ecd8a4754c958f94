/*
 * Shows the end-of-stage score summary as a chain of callbacks. The points are computed when
 * DialogGamePanel's next button fires, and the dialog is shown after the game-over dialog
 * finishes; the counters start once the fade screen has hidden. Each ScoreCounter or AnimControl
 * completion event starts the next step: base points, then the stars, rescued-people,
 * destroyed-objects and shield bonuses are added into the total counter, and then mission medals
 * raise the multiplier. Shared fields carry the running total and current multiplier between
 * steps, and a skip flag set by the first touch makes every later step fast-forward as it starts.
 * Leaving goes through a fade that opens the next dialog.
 */
using UnityEngine;
using System;

/** @cond */

public class DialogStageSummary : TDialog  
{
    /// <summary>
    /// One medal slot. Completed becomes true through SetCompleted, and this class offers no way
    /// back. Visible only toggles the renderer's GameObject, so InitComponents can hide every medal
    /// and still keep its completed state for ShowMedal to reveal later.
    /// </summary>
    [Serializable]
    public class MedalData
    {
        public Renderer       _Renderer;
        bool                  m_bCompleted = false;

        public bool Completed
        {
            get { return m_bCompleted; }
        }

        public bool Visible
        {
            set { _Renderer.gameObject.SetActive(value); }
            get { return _Renderer.gameObject.activeSelf; }
        }
        
        public void SetCompleted(Material coMaterialIconCompleted)
        {
            _Renderer.material = coMaterialIconCompleted;
            m_bCompleted = true;
        }
    }


    public TextMesh       _TextCurrentStage;
    public string         _TextIDStage;
    public GameObject     _ButtonsRoot;
    public TButton        _BtnNextStage;
    public Animation      _AnimShowMedals;

    public TextMesh       _TextBaseScore;
    public AnimControl    _AdditionalPointsAnimControl;
    public ScoreCounter   _BasePointsCounter;
    
    public TextMesh       _StarsSummary;
    public AnimControl    _StarsPointsAnimControl;
    public ScoreCounter   _StarsPointsCounter;
    public TextMesh       _StarsBonusPoints;
    public GameObject     _StarsBonusSlot;
    public Renderer       _RendererStarsIcon;
    public Material       _MaterialStarsIconPerfect;
    public AnimControl    _StarsPerfectPointsAnimControl;
    public TextMesh       _PeopleSavedSummary;
    public AnimControl    _PeopleSavedPointsAnimControl;
    public ScoreCounter   _PeopleSavedPointsCounter;
    public TextMesh       _PeopleSavedBonusPoints;
    public GameObject     _PeopleSavedBonusSlot;
    public Renderer       _RendererPeopleSavedIcon;
    public Material       _MaterialPeopleSavedIconPerfect;
    public AnimControl    _PeopleSavedPerfectPointsAnimControl;
    public TextMesh       _DestroyedObjects;
    public AnimControl    _DestroyedObjectsPointsAnimControl;
    public ScoreCounter   _DestroyedObjectsPointsCounter;
    public TextMesh       _DestroyedObjectsBonusPoints;
    public GameObject     _DestroyedObjectsBonusSlot;
    public Renderer       _RendererDestroyedObjectsIcon;
    public Material       _MaterialDestroyedObjectsPerfect;
    public AnimControl    _DestroyedObjectsPerfectPointsAnimControl;
    public GameObject     _ShieldRoot;
      public AnimControl    _ShieldPointsAnimControl;
      public ScoreCounter   _ShieldPointsCounter;
      public TextMesh       _ShieldBonusPoints;
      public GameObject     _ShieldBonusSlot;
      public AnimControl    _ShieldPerfectPointsAnimControl;
      public Renderer       _RendererShieldIcon;
      public Material       _MaterialShieldPerfect;

    public TextMesh       _Multiplier;
    public string         _MultiplierTextID;

    public AnimControl    _TotalPointsAnimControl;
    public ScoreCounter   _TotalPointsCounter;
    public TextMesh       _TextTotalPointsTitleBar;
    public Color          _ColorPerfect;
    public DialogBounceScaleInOut _AnimScaleMultiplier;

    public GameObject     _MedalsAllMissionsCompleted;
    public MedalData[]    _MedalsDataAllMissionsCompleted;

    public Renderer       _RendererDifficultyIcon;
    public Material[]     _DifficultyMaterials; 

    public DialogBounceScaleInOut  _TextBasePointsScaleAnim;
  
    public AudioClip      _SfxMultiplierUp;
    public AudioClip      _SfxNewHiScore;
    public GameObject     _FxNewHiScore;

    /// <summary>
    /// Speed factor passed to every FastForward call, both when the player skips and when later
    /// steps start with the skip flag already set.
    /// </summary>
    public float          _FastForwardAnim = 3f;

    /// <summary>
    /// Set by the first touch through SkipAnimation. Each step of the counter chain checks it right
    /// after starting its counter or animation and fast-forwards if it is set.
    /// </summary>
    bool                  m_bSkipAnimation = false; 
    /// <summary>
    /// True when the counter chain should run after the fade hides;
    /// EvEndMultiplierPointsToTotalPoints clears it once the chain has finished.
    /// </summary>
    bool                  m_bShowAnimation = true; 
    bool                  m_bShowDialogFiendBeated = false;

    /// <summary>
    /// Set by InitPoints when this result beats the stored stage score. It is read at the end of
    /// the chain to recolour the total and to play the high-score effect once.
    /// </summary>
    bool                  m_bNewHiScore;
    bool                  m_bFxNewHiScorePlayed;
    
    int                   m_nBasePoints            = 0;
    int                   m_nPerfectShieldPoints   = 0;
    int                   m_nPerfectStarPoints     = 0;
    int                   m_nPerfectDestructionPoints = 0;
    int                   m_nPerfectSavedHumansPoints = 0;
    int                   m_nTotalPoints           = 0;
    /// <summary>
    /// Sum of base points and the four perfect bonuses before any multiplier; UpdateAnimMedal
    /// multiplies it by the current multiplier to show each medal step.
    /// </summary>
    int                   m_nTotalPointsNotMultiplied = 0;

    /// <summary>
    /// Final multiplier: the difficulty value plus the missions manager's multiplier.
    /// m_nCurrentMultiplierPoints starts at the difficulty value alone and rises by one for each
    /// revealed medal.
    /// </summary>
    int                   m_nMultiplierPoints          = 1;   
    int                   m_nCurrentMultiplierPoints   = 1;   

    int                   m_nStageHiScore = 0;
    int                   m_nAllStagesHiScore = 0;

    /// <summary>
    /// Running total shown by _TotalPointsCounter; each bonus step starts the counter from this
    /// value and then adds its own bonus.
    /// </summary>
    int                   m_nCurrentTotalPoints = 0;
    /// <summary>
    /// Format string taken from _Multiplier's authored text in Awake; string.Format fills its first
    /// placeholder with the multiplier, so that text must contain one.
    /// </summary>
    string                m_strTextMultiplier;

    DialogStageFriendsToBeat   m_CODialogStageFirendsToBeat;

#region LeaderBoards
    public static event Action<int> EventNewHiScore;
    public static event Action EventStartAnimation;
    /// <summary>
    /// Caches the multiplier format before anything overwrites _Multiplier.text. The dialog hooks
    /// into the stage, game-over and panel events only outside tournament stages. OnDestroy removes
    /// the handlers unconditionally, which C# allows even for handlers that were never added.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_strTextMultiplier = _Multiplier.text;
        if (GameSettings.IsSelectedTournamentStage == false)
        {
            Stage    .EventGameOver += EvGameOver;
            Stage    .EventGameCompleted += EvGameWon;
            DialogGameOver.EventEndShowing += InitAndShowDialog;
            DialogGamePanel.EventBtnNextPressed += EvBtnCollectStarsPressed;
        }
    }
#endregion

    /// <summary>
    /// Looks up the friends dialog through DialogManager, then starts hidden until
    /// InitAndShowDialog shows it.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        m_CODialogStageFirendsToBeat = TSingleton<DialogManager>.singleton.GetDialog("DialogFriendsToBeat") as DialogStageFriendsToBeat;

        Visible = false;
    }

    public override void OnDestroy()
    {
        Stage    .EventGameOver          -= EvGameOver;
        Stage    .EventGameCompleted     -= EvGameWon;
        DialogGamePanel.EventBtnNextPressed -= EvBtnCollectStarsPressed;
        DialogGameOver.EventEndShowing   -= InitAndShowDialog;
        // Removed here as well because InitAndShowDialog subscribes it and only
        // EvFadeScreenEndHiding normally removes it. If the dialog is destroyed before the fade
        // ends, the static event would otherwise still reference it.
        FadeScreen.EventEndHiding        -= EvFadeScreenEndHiding;
        
        base.OnDestroy();
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        switch (coDialogComponent.name) 
        {
            case "BtnNextStage":
                {
                    EvBtnNextStagePressed();
                    break;
                }
        }
    }

    /// <summary>
    /// The first press anywhere on the dialog skips the animation. Later presses go straight to the
    /// base handler, so a following button click is still processed.
    /// </summary>
    public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
    {
        if (m_bSkipAnimation == false)
        {
            SkipAnimation();
        }

        return base.EvMouseButtonDown(nID, vPos, coCamera);
    }

    /// <summary>
    /// Runs when the game-over dialog finishes. It resets the widgets from the scores InitPoints
    /// stored, shows the dialog, and makes the fade screen visible at once before asking it to
    /// hide. The counter chain starts only in EvFadeScreenEndHiding, once that hide completes.
    /// </summary>
    void InitAndShowDialog()
    {   
        // InitComponents seeds the base counter from m_nBasePoints, so InitPoints must already
        // have run for this stage; otherwise the previous or zero value appears.
        InitComponents();
        TSingleton<DialogManager>.singleton.ShowDialog("DialogSummaryStage");
        m_bShowAnimation = true;
        TSingleton<FadeScreen>.singleton.SetVisble(true);
        TSingleton<FadeScreen>.singleton.Visible = false;

        FadeScreen.EventEndHiding += new Action(EvFadeScreenEndHiding);
    }

    /// <summary>
    /// Shows the dialog as it was left, with the next button ready. It does not subscribe to the
    /// fade's end event, so no counter chain restarts.
    /// </summary>
    void ShowDialogNoInit()
    {   
        TSingleton<DialogManager>.singleton.ShowDialog("DialogSummaryStage");
        m_bShowAnimation = false;
        _BtnNextStage.Visible = true;
        TSingleton<FadeScreen>.singleton.SetVisble(true);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    /// <summary>
    /// ESC acts like the next button, but only while that button's Visible flag is set, which
    /// InitComponents and ShowDialogNoInit both do.
    /// </summary>
    public override void  EvKeyESCPressed()
    {
        if (_BtnNextStage.Visible == true)
        {
            EvBtnNextStagePressed();
        }

        return;
    }

    /// <summary>
    /// Starts the fade that covers the screen; the dialog switch happens in EvEndFadingOut once the
    /// fade has fully shown. The tournament data refresh only runs when a Tournament singleton
    /// exists.
    /// </summary>
    void EvBtnNextStagePressed()
    {
        if (Tournament.singleton != null)
        {
            Tournament.singleton.RefreshServerData();
        }

        FadeScreen.EventEndShowing += new Action(EvEndFadingOut);
        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    void EvEndFadingOut()
    {
        // Removing a new Action built from the same method works because delegate equality
        // compares target and method, which makes this handler one-shot.
        FadeScreen.EventEndShowing -= new Action(EvEndFadingOut);
        // PrepareDialogFriendsToBeat sets m_bShowDialogFiendBeated to true, and that flag decides
        // the branch below.
        PrepareDialogFriendsToBeat();

        Visible = false;
        
        if (m_bShowDialogFiendBeated == false)
        {
            TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");
			IDAdsManager.ShowAd("StageSelector");
        }
        else
        {
            TSingleton<DialogManager>.singleton.ShowDialog("DialogFriendsToBeat");
        }
        // Hides the fade again only after the next dialog has been shown, so the switch happens
        // behind a covered screen.
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    void EvGameOver()
    {
    }

    void EvGameWon()
    {
    }


    /// <summary>
    /// Default gives 1, Hard 6 and Insane 11; any other difficulty value falls back to 1.
    /// </summary>
    int GetDifficultyMultiplier() 
    {
        switch (GameSettings.SelectedDifficulty)
        {
            case EGameDifficulty.Default:   return (1);
            case EGameDifficulty.Hard:      return (6);
            case EGameDifficulty.Insane:    return (11);
        }

        return (1);
    }

    /// <summary>
    /// Computes every score value in one pass. Example: Hard (6) with a mission multiplier of 2
    /// gives a multiplier of 8. Then 1000 base points plus a 500 all-stars bonus give 1500
    /// unmultiplied and 12000 in total.
    /// </summary>
    void InitPoints()
    {
        m_nMultiplierPoints = GetDifficultyMultiplier();
        m_nCurrentMultiplierPoints = m_nMultiplierPoints;
        m_nMultiplierPoints += TSingleton<MissionsManager>.singleton.GetMultiplier();

        m_nBasePoints = Stage.singleton.Points;

        // Special bonus for collecting all the stars
        if (Stage.singleton._Stats_StarsTotal > 0 && Stage.singleton._Stats_StarsTotal <= Stage.singleton._Stats_StarsCollected)
        {
            // The test uses <=, so collecting more stars than the stage total still earns the
            // bonus; a stage with no stars never grants it.
            m_nPerfectStarPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForAllStars;
        }
        else
        {
            m_nPerfectStarPoints = 0;
        }

        // Special bonus for rescuing all humans
        if (Stage.singleton._Stats_HumansTotal > 0 && Stage.singleton._Stats_HumansTotal == Stage.singleton._Stats_HumanRescued)
        {
            // Unlike the stars test, this one requires an exact match, and a stage with no humans
            // never grants the bonus.
            m_nPerfectSavedHumansPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForSavedPeople;
        }
        else
        {
            m_nPerfectSavedHumansPoints = 0;
        }

        // Special bonus for destroying all objects
        if (Stage.singleton._Stats_UnitsTotal > 0 && Stage.singleton._Stats_UnitsDestroyed == Stage.singleton._Stats_UnitsTotal)
        {
            // Also an exact match, and it needs a non-zero unit total.
            m_nPerfectDestructionPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForDestroyedObjects;
        }
        else
        {
            m_nPerfectDestructionPoints = 0;
        }

        // Special bonus for never touching the shield
        m_nPerfectShieldPoints = 0;
        // Exact float comparison: the bonus needs the minimal shield fraction to be exactly 1.0,
        // so any drop, however small, loses it.
        if (Stage.singleton.MinimalShield01 == 1.0f)
        {
            m_nPerfectShieldPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForUntouched;
        }


        m_nTotalPointsNotMultiplied = m_nBasePoints + m_nPerfectStarPoints + m_nPerfectSavedHumansPoints + m_nPerfectDestructionPoints + m_nPerfectShieldPoints;
        m_nTotalPoints = m_nTotalPointsNotMultiplied * m_nMultiplierPoints;

        // The per-stage high score is stored under the short stage name plus "_HiS" and defaults
        // to 0 when absent.
        m_nStageHiScore = PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.ShortSelectedStageName + "_HiS", 0);
        // The comparison is strict, so equalling the record is not new. Either way the stage key
        // is written back and the global score is reported. Only this branch sets m_bNewHiScore
        // and raises EventNewHiScore, which passes the all-stages score rather than this stage's
        // total.
        if (m_nTotalPoints > m_nStageHiScore)
        {
            PlayerPrefsWrapper.SetIntSecureCloud(GameSettings.ShortSelectedStageName + "_HiS", m_nTotalPoints);

            m_nAllStagesHiScore = GlobalGameData.GlobalHiScore;

            TSingleton<FriendsManager>.singleton.CacheSortedAllAppFriends();
            TSingleton<IDGameCenterWrapper>.singleton.ReportScore(m_nAllStagesHiScore, "GlobalHS", true);

            m_bNewHiScore = true;
            if (EventNewHiScore != null)
            {
                EventNewHiScore(m_nAllStagesHiScore);
            }
        }
        else
        {
            PlayerPrefsWrapper.SetIntSecureCloud(GameSettings.ShortSelectedStageName + "_HiS", m_nStageHiScore);

            m_nAllStagesHiScore = GlobalGameData.GlobalHiScore;
            TSingleton<FriendsManager>.singleton.CacheSortedAllAppFriends();
            TSingleton<IDGameCenterWrapper>.singleton.ReportScore(m_nAllStagesHiScore, "GlobalHS", true);
        }
    }

    void PrepareDialogFriendsToBeat()
    {
        m_bShowDialogFiendBeated = true;
    }

    /// <summary>
    /// Puts the widgets into their pre-animation state. The stage title gets a two-digit number
    /// (stage 3 shows "03"), the base counter is set to its final value and the total to zero.
    /// Every bonus counter, slot and the shield row are hidden, and the buttons root stays inactive
    /// until the chain ends.
    /// </summary>
    void InitComponents()
    {
        _TextCurrentStage.text = TSingleton<LocalizationManager>.singleton.GetText(_TextIDStage) + " " + GameSettings.SelectedStage.ToString("D2");

        _BasePointsCounter          .Init(m_nBasePoints, m_nBasePoints);
        _TotalPointsCounter         .Init(0, 0);
        _StarsPointsCounter         .gameObject.SetActive(false);
        _PeopleSavedPointsCounter   .gameObject.SetActive(false);
        _DestroyedObjectsPointsCounter.gameObject.SetActive(false);
        _ShieldPointsCounter        .gameObject.SetActive(false);
        _StarsBonusSlot             .SetActive(false);
        _PeopleSavedBonusSlot       .SetActive(false);
        _DestroyedObjectsBonusSlot  .SetActive(false);
        _ShieldBonusSlot            .SetActive(false);
        _ShieldRoot                 .SetActive(false);
        _AnimScaleMultiplier        .SetVisible(false);
        _MedalsAllMissionsCompleted .SetActive(false);
        // Difficulties map to material slots 0, 1 and 2. Any other value keeps the renderer's
        // current material, which is still tinted below.
        switch (GameSettings.SelectedDifficulty)
        {
            case EGameDifficulty.Default:
                _RendererDifficultyIcon.material = _DifficultyMaterials[0];
                break;
            case EGameDifficulty.Hard:
                _RendererDifficultyIcon.material = _DifficultyMaterials[1];
                break;
            case EGameDifficulty.Insane:
                _RendererDifficultyIcon.material = _DifficultyMaterials[2];
                break;
        }

        _RendererDifficultyIcon.material.color = _ColorPerfect;
        // The difficulty icon stays hidden until ShowDifficultyIcon activates it.
        _RendererDifficultyIcon.gameObject.SetActive(false);
        // Set medals
        TMission[] coMissions = TSingleton<MissionsManager>.singleton._Missions;
        // The index check ignores missions beyond the medal array. Medals are marked completed
        // here, but the next loop hides them all, so ShowMedal can reveal them one by one.
        for (int nMission = 0; nMission < coMissions.Length; nMission++)
        {
            if (coMissions[nMission].Completed == true && nMission < _MedalsDataAllMissionsCompleted.Length)
            {
                _MedalsDataAllMissionsCompleted[nMission].SetCompleted(coMissions[nMission]._MaterialIconMissionCompleted);
            }
        }

        for (int nMedal = 0; nMedal < _MedalsDataAllMissionsCompleted.Length; nMedal++)
        {
            _MedalsDataAllMissionsCompleted[nMedal].Visible = false;
        }

        _TextTotalPointsTitleBar.text              = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_002");


        _BtnNextStage.Visible = true;
        _ButtonsRoot.SetActive(false);
    
                // Show the Shop tutorial
                if (SaveGame.ShowTutorial == 2)
                {
                    // Moves the tutorial state from 2 to 1 and records the launch; other states
                    // are left unchanged.
                    SaveGame.ShowTutorial = 1;
                    GameStatistics.ShopTutorialLaunched();
                }
    }

    /// <summary>
    /// One-shot handler for the end of the fade hide. It switches the base-points scale animation
    /// off and then on, and starts the chain with EvEndCounterBasicPoints. EventStartAnimation is
    /// raised even when m_bShowAnimation is false.
    /// </summary>
    void EvFadeScreenEndHiding()
    {
        FadeScreen.EventEndHiding -= new Action(EvFadeScreenEndHiding);

        if (m_bShowAnimation == true)
        {
            _TextBasePointsScaleAnim.SetVisible(false);
            _TextBasePointsScaleAnim.Visible = true;

            EvEndCounterBasicPoints();
        }

        if (EventStartAnimation != null)
        {
            EventStartAnimation();
        }
    }

    /// <summary>
    /// First link of the chain: counts the total from 0 up to the base points and continues in
    /// EvEndCounterBasicPointsToTotalPoints when the counter reports it has finished.
    /// </summary>
    void EvEndCounterBasicPoints()
    {
        m_nCurrentTotalPoints = m_nBasePoints;
        _TotalPointsCounter.Init(0, m_nCurrentTotalPoints);
        _TotalPointsCounter.EventEndCounting += new Action(EvEndCounterBasicPointsToTotalPoints);
        _TotalPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _TotalPointsCounter.FastForward(_FastForwardAnim);
        }
    }

    /// <summary>
    /// Shows the star percentage, truncated: with 7 of 9 stars, 100f * 7 / 9 = 77.7, which is shown
    /// as 77. With no stars in the stage it shows 0.
    /// </summary>
    void EvEndCounterBasicPointsToTotalPoints()
    {
        _TotalPointsCounter.EventEndCounting -= new Action(EvEndCounterBasicPointsToTotalPoints);

        int nPercentStars = 0;
        if (Stage.singleton._Stats_StarsTotal > 0)
        {
            nPercentStars = (int)(100f * Stage.singleton._Stats_StarsCollected / Stage.singleton._Stats_StarsTotal);
        }

        _StarsPointsCounter.Init(0, nPercentStars);
        _StarsPointsCounter.EventEndCounting += new Action(EvEndCounterStars);
        _StarsPointsCounter.gameObject.SetActive(true);
        _StarsPointsCounter .StartAnim();

        if (m_bSkipAnimation == true)
        {
            _StarsPointsCounter.FastForward(_FastForwardAnim);
        }
    }

    /// <summary>
    /// With the all-stars bonus, recolours the stars row, shows the bonus slot and waits for the
    /// perfect-points animation to end before adding the bonus. Without it, the chain goes straight
    /// on to the rescued-people step so it keeps moving.
    /// </summary>
    void EvEndCounterStars()
    {
        if (m_nPerfectStarPoints > 0)
        {
            _RendererStarsIcon.material     = _MaterialStarsIconPerfect;
            _StarsSummary.color             = _ColorPerfect;

            _StarsBonusPoints.text = "+" + m_nPerfectStarPoints;
            _StarsPerfectPointsAnimControl.EventEndAnimation += new Action(EvEndAnimStarsPerfect);
            _StarsBonusSlot.SetActive(true);
            _StarsBonusPoints.audio.Play();

            if (m_bSkipAnimation == true)
            {
                _StarsPerfectPointsAnimControl.FastForward(_FastForwardAnim);
            }
        }
        else
        {
            _StarsBonusSlot.SetActive(false);

            EvEndCounterStarsPointsToTotalPoints();
        }
    }

    /// <summary>
    /// Sets the running total outright to base plus star bonus instead of adding, which holds
    /// because this is the first bonus step; the counter animates up from the base value.
    /// </summary>
    void EvEndAnimStarsPerfect()
    {
        m_nCurrentTotalPoints = m_nBasePoints + m_nPerfectStarPoints;
        _TotalPointsCounter.Init(m_nBasePoints, m_nCurrentTotalPoints);
        _TotalPointsCounter.EventEndCounting += new Action(EvEndCounterStarsPointsToTotalPoints);
        _TotalPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _TotalPointsCounter.FastForward(_FastForwardAnim);
        }
    }
    
    /// <summary>
    /// Counts rescued people, passing the stage's human total as a third argument to Init.
    /// </summary>
    void EvEndCounterStarsPointsToTotalPoints()
    {
        _TotalPointsCounter.EventEndCounting -= new Action(EvEndCounterStarsPointsToTotalPoints);

        _PeopleSavedPointsCounter.Init(0, Stage.singleton._Stats_HumanRescued, Stage.singleton._Stats_HumansTotal);
        _PeopleSavedPointsCounter.EventEndCounting += new Action(EvEndCounterSavedHumas);
        _PeopleSavedPointsCounter.gameObject.SetActive(true);
        _PeopleSavedPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _PeopleSavedPointsCounter.FastForward(_FastForwardAnim);
        }
    }

    /// <summary>
    /// Same pattern as the stars step: the bonus animation runs first when every human was rescued;
    /// otherwise the chain goes straight on to the destruction step.
    /// </summary>
    void EvEndCounterSavedHumas()
    {
        if (m_nPerfectSavedHumansPoints > 0)
        {
            _RendererPeopleSavedIcon.material           = _MaterialPeopleSavedIconPerfect;
            _PeopleSavedSummary.color               = _ColorPerfect;

            _PeopleSavedBonusPoints.text = "+" + m_nPerfectSavedHumansPoints;
            _PeopleSavedPerfectPointsAnimControl.EventEndAnimation += new Action(EvEndAnimSavedHumasPerfect);
            _PeopleSavedBonusSlot.SetActive(true);
            _PeopleSavedBonusPoints.audio.Play();

            if (m_bSkipAnimation == true)
            {
                _PeopleSavedPerfectPointsAnimControl.FastForward(_FastForwardAnim);
            }
        }
        else
        {
            _PeopleSavedBonusSlot.SetActive(false);

            EvEndSavedHumasPointsToTotalPoints();
        }
    }

    void EvEndAnimSavedHumasPerfect()
    {
        // The counter is set up before m_nCurrentTotalPoints is increased, so it runs from the old
        // total to the new one; for example, 1500 plus a 300 bonus counts from 1500 to 1800.
        _TotalPointsCounter.Init(m_nCurrentTotalPoints, m_nCurrentTotalPoints + m_nPerfectSavedHumansPoints);
        m_nCurrentTotalPoints += m_nPerfectSavedHumansPoints;
        _TotalPointsCounter.EventEndCounting += new Action(EvEndSavedHumasPointsToTotalPoints);
        _TotalPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _TotalPointsCounter.FastForward(_FastForwardAnim);
        }
    }

    /// <summary>
    /// The destroyed percentage uses FloorToInt, so 7 of 9 units (77.7%) shows 77; a stage with no
    /// units shows 0.
    /// </summary>
    void EvEndSavedHumasPointsToTotalPoints()
    {
        _TotalPointsCounter.EventEndCounting -= new Action(EvEndSavedHumasPointsToTotalPoints);

        int nPercentDestroyed = 0;
        if (Stage.singleton._Stats_UnitsTotal > 0)
        {
            nPercentDestroyed = Mathf.FloorToInt(((float)Stage.singleton._Stats_UnitsDestroyed / (float)Stage.singleton._Stats_UnitsTotal) * 100);
        }

        _DestroyedObjectsPointsCounter.Init(0, nPercentDestroyed);
        _DestroyedObjectsPointsCounter.EventEndCounting += new Action(EvEndCounterDestruction);
        _DestroyedObjectsPointsCounter.gameObject.SetActive(true);
        _DestroyedObjectsPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _DestroyedObjectsPointsCounter.FastForward(_FastForwardAnim);
        }
    }

    /// <summary>
    /// Same pattern again; without the bonus it continues to the shield step.
    /// </summary>
    void EvEndCounterDestruction()
    {
        if (m_nPerfectDestructionPoints > 0)
        {
            _DestroyedObjectsBonusPoints.text = "+" + m_nPerfectDestructionPoints;
            _RendererDestroyedObjectsIcon.material   = _MaterialDestroyedObjectsPerfect;
            _DestroyedObjects.color             = _ColorPerfect;
            _DestroyedObjectsPerfectPointsAnimControl.EventEndAnimation += new Action(EvEndAnimDestructionsPerfect);
            _DestroyedObjectsBonusSlot.SetActive(true);
            _DestroyedObjectsBonusPoints.audio.Play();

            if (m_bSkipAnimation == true)
            {
                _DestroyedObjectsPerfectPointsAnimControl.FastForward(_FastForwardAnim);
            }
        }
        else
        {
            _DestroyedObjectsBonusSlot.SetActive(false);

            EvEndDestructionsPointsToTotalPoints();
        }
    }

    void EvEndAnimDestructionsPerfect()
    {
        _TotalPointsCounter.Init(m_nCurrentTotalPoints, m_nCurrentTotalPoints + m_nPerfectDestructionPoints);
        m_nCurrentTotalPoints += m_nPerfectDestructionPoints;
        _TotalPointsCounter.EventEndCounting += new Action(EvEndDestructionsPointsToTotalPoints);
        _TotalPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _TotalPointsCounter.FastForward(_FastForwardAnim);
        }
    }
    
    /// <summary>
    /// The shield row appears only when the shield bonus was earned. In that case MinimalShield01
    /// is exactly 1.0 and the counter runs to 100. Otherwise the row stays hidden and the chain
    /// moves on to the medals.
    /// </summary>
    void EvEndDestructionsPointsToTotalPoints()
    {
        _TotalPointsCounter.EventEndCounting -= new Action(EvEndDestructionsPointsToTotalPoints);

        if (m_nPerfectShieldPoints > 0)
        {
            _ShieldRoot.SetActive(true);
            
            // Bonus points for shield
            int nMinShield = Mathf.RoundToInt(Stage.singleton.MinimalShield01 * 100);
            _ShieldPointsCounter.Init(0, nMinShield);
            _ShieldPointsCounter.EventEndCounting += new Action(EvEndCounterShield);
            _ShieldPointsCounter.gameObject.SetActive(true);
            _ShieldPointsCounter.StartAnim();

            if (m_bSkipAnimation == true)
            {
                _ShieldPointsCounter.FastForward(_FastForwardAnim);
            }
        }
        else
        {
            _ShieldBonusSlot.SetActive(false);

            EvEndCounterShieldPointsToTotalPoints();
        }
    }

    /// <summary>
    /// Only reached from the shield counter, which starts only when the bonus is positive, so the
    /// bonus branch is the one taken in this flow.
    /// </summary>
    void EvEndCounterShield()
    {
        if (m_nPerfectShieldPoints > 0)
        {
            _ShieldBonusPoints.text = "+" + m_nPerfectShieldPoints;

            _ShieldPerfectPointsAnimControl.EventEndAnimation += new Action(EvEndAnimShieldPerfect);
            _ShieldBonusSlot.SetActive(true);
	        _ShieldBonusPoints.audio.Play();

            _RendererShieldIcon.material = _MaterialShieldPerfect;
            
        
            if (m_bSkipAnimation == true)
            {
                _ShieldPerfectPointsAnimControl.FastForward(_FastForwardAnim);
            }
        }
        else
        {
            _ShieldBonusSlot.SetActive(false);

            EvEndCounterShieldPointsToTotalPoints();
        }
    }

    /// <summary>
    /// Adds the shield bonus to the running total in the same way as the other bonus steps, then
    /// moves on to the medals.
    /// </summary>
    void EvEndAnimShieldPerfect()
    {
        _TotalPointsCounter.Init(m_nCurrentTotalPoints, m_nCurrentTotalPoints + m_nPerfectShieldPoints);
        m_nCurrentTotalPoints += m_nPerfectShieldPoints;
        _TotalPointsCounter.EventEndCounting += new Action(EvEndCounterShieldPointsToTotalPoints);
        _TotalPointsCounter.StartAnim();

        if (m_bSkipAnimation == true)
        {
            _TotalPointsCounter.FastForward(_FastForwardAnim);
        }
    }
    
    /// <summary>
    /// Ends the bonus phase. Normally it plays AnimShowMedals, whose animation events call
    /// ShowMedal to reveal medals one at a time. When skipping, it applies the difficulty display,
    /// reveals every completed medal at once, stops the animation and finishes the chain directly.
    /// </summary>
    void EvEndCounterShieldPointsToTotalPoints()
    {
        _TotalPointsCounter.EventEndCounting -= new Action(EvEndCounterShieldPointsToTotalPoints);
        
        _MedalsAllMissionsCompleted.SetActive(true);

        if (m_bSkipAnimation == false)
        {
            _AnimShowMedals.Play("AnimShowMedals");
            AudioSource.PlayClipAtPoint(_SfxMultiplierUp, Vector3.zero, GameSettings.SfxVolume);
        }
        else
        {
            ShowDifficultyIcon();

            for (int nMedal = 0; nMedal < _MedalsDataAllMissionsCompleted.Length; nMedal++)
            {
                if (_MedalsDataAllMissionsCompleted[nMedal].Completed == true)
                {
                    UpdateAnimMedal(nMedal);
                }
            }

            _AnimShowMedals.Stop();

            EvEndMultiplierPointsToTotalPoints();
        }
	}

    /// <summary>
    /// Reveals one medal and raises the shown multiplier by one, then sets the total counter
    /// straight to the unmultiplied sum times the new multiplier, without counting. Example: on
    /// Hard (6) with 1500 unmultiplied points, the first medal makes the multiplier 7 and the total
    /// 10500.
    /// </summary>
    void UpdateAnimMedal(int nIndex)
    {
        m_nCurrentMultiplierPoints++;
        _MedalsDataAllMissionsCompleted[nIndex].Visible = true;
        _Multiplier.text = string.Format(m_strTextMultiplier, m_nCurrentMultiplierPoints);

        // Update the total points
        m_nCurrentTotalPoints = m_nTotalPointsNotMultiplied * m_nCurrentMultiplierPoints;
		_TotalPointsCounter.Init(m_nCurrentTotalPoints, m_nCurrentTotalPoints);

        _AnimScaleMultiplier.SetVisible(false);
        _AnimScaleMultiplier.Visible = true;
        AudioSource.PlayClipAtPoint(_SfxMultiplierUp, Vector3.zero, GameSettings.SfxVolume);
    }

    // This function is called from the ShowMedal animation, using animation events
    public void ShowMedal() 
    {
        // Reveals the first completed medal that is still hidden. The chain finishes when no such
        // medal is left or when the one just shown is the last slot. Example with four slots and
        // medals 0 and 2 completed: the first call shows 0, the second shows 2 and continues
        // because 2 is not the last index, and the third finds nothing and finishes.
        int nMedalToShow = -1;

        for (int nMedal = 0; nMedal < _MedalsDataAllMissionsCompleted.Length; nMedal++)
        {
            if (_MedalsDataAllMissionsCompleted[nMedal].Completed == true && _MedalsDataAllMissionsCompleted[nMedal].Visible == false)
            {
                nMedalToShow = nMedal;
                UpdateAnimMedal(nMedal);
                break;
            }
        }

        if (nMedalToShow == -1 || nMedalToShow == _MedalsDataAllMissionsCompleted.Length - 1)
        {
            _AnimShowMedals.Stop();

            EvEndMultiplierPointsToTotalPoints();
        }

    }

    /// <summary>
    /// The four numbered entry points all do the same thing: each just calls ShowMedal.
    /// </summary>
    public void ShowMedal1()
    {
        ShowMedal();
    }
    public void ShowMedal2()
    {
        ShowMedal();
    }
    public void ShowMedal3()
    {
        ShowMedal();
    }
    public void ShowMedal4()
    {
        ShowMedal();
    }
	
	/// <summary>
	/// Shows the difficulty icon and writes the difficulty multiplier alone into the multiplier
	/// text. It sets the total counter and running total to the final multiplied total, which
	/// already includes the missions multiplier. In the skip path, UpdateAnimMedal runs right after
	/// and overwrites both.
	/// </summary>
	public void ShowDifficultyIcon()
    {
           
        _Multiplier.text = string.Format(m_strTextMultiplier, GetDifficultyMultiplier());

        _AnimScaleMultiplier.SetVisible(false);
        _AnimScaleMultiplier.Visible = true;
        _RendererDifficultyIcon.gameObject.SetActive(true);
		_TotalPointsCounter.Init(m_nTotalPoints , m_nTotalPoints);
        m_nCurrentTotalPoints = m_nTotalPoints;
        // For difficulties other than Default, the multiplier scale animation is toggled a second
        // time.
        if(GameSettings.SelectedDifficulty != EGameDifficulty.Default)
        {
            _AnimScaleMultiplier.SetVisible(false);
            _AnimScaleMultiplier.Visible = true;
        }
    }
    /// <summary>
    /// Final link: shows a new record in the highlight colour and plays the high-score sound and
    /// effect at most once per dialog instance. It then clears m_bShowAnimation and turns on the
    /// buttons root.
    /// </summary>
    void EvEndMultiplierPointsToTotalPoints()
    {
        if(m_bNewHiScore == true)
        {
            _TotalPointsCounter ._TextMesh.color    = _ColorPerfect;
            _TextTotalPointsTitleBar.text              = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_001");
            _TextTotalPointsTitleBar.color          = _ColorPerfect;
        }

        _TotalPointsCounter.EventEndCounting -= new Action(EvEndMultiplierPointsToTotalPoints);

        if (m_bNewHiScore == true && m_bFxNewHiScorePlayed == false)
        {
            m_bFxNewHiScorePlayed = true;
            AudioSource.PlayClipAtPoint(_SfxNewHiScore, Vector3.zero, GameSettings.SfxVolume);

            if (_FxNewHiScore)
            {
                _FxNewHiScore.SetActive(true);
            }
        }

        m_bShowAnimation = false;
        _ButtonsRoot.SetActive(true);
        
        // The buttons root was inactive when SkipAnimation ran, and GetComponentsInChildren skips
        // inactive objects by default, so its animations are fast-forwarded here instead.
        if (m_bSkipAnimation == true)
        {
            AnimControl[] acAnimations = _ButtonsRoot.GetComponentsInChildren<AnimControl>();
            for (int na = 0; na < acAnimations.Length; na++)
            {
                acAnimations[na].FastForward(_FastForwardAnim);
            }
        }
    }


    /// <summary>
    /// Fast-forwards every animation and counter that is active under the dialog, then sets the
    /// flag so steps that start later fast-forward themselves. Inactive ones are not found by this
    /// default GetComponentsInChildren call.
    /// </summary>
    void SkipAnimation()
    {
        AnimControl[] acAnimations = GetComponentsInChildren<AnimControl>();
        for (int na = 0; na < acAnimations.Length; na++)
        {
            acAnimations[na].FastForward(_FastForwardAnim);
        }

        ScoreCounter[] acScoreCounter = GetComponentsInChildren<ScoreCounter>();
        for (int na = 0; na < acScoreCounter.Length; na++)
        {
            acScoreCounter[na].FastForward(_FastForwardAnim);
        }

        m_bSkipAnimation = true;
	}

    /// <summary>
    /// Computes the scores when the game panel's next button fires; InitComponents later reads the
    /// m_nBasePoints set here.
    /// </summary>
    void EvBtnCollectStarsPressed()
    {
        InitPoints();
    }
}

/** @endcond */
