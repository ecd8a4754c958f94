/*
 * Drives the stage-selection screen: it builds the state of the normal, bonus and tournament
 * stages from saved progress, keeps one stage selected, and shows a details popup whose type
 * (details, locked, poll, coming soon or tournament) follows from that stage's unlock state.
 * Showing the dialog (Visible = true) runs Init, which counts unlocked stages, applies tutorial
 * visibility and re-selects the stage stored in GameSettings. Update then keeps the hangar
 * countdown, plane count and start-button state current until the hangar is full. Leaving the
 * screen goes through the fade screen: each exit button subscribes an EventEndShowing handler that
 * unsubscribes itself, hides this dialog and opens the next dialog or scene. Pressing the start
 * button takes a plane from the hangar, and releasing it without acting gives the plane back; when
 * the hangar is empty, an ad overlay tied to the "AdsForShip" location appears, and poll stages
 * unlock from locally stored vote counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DialogSelectStage : TDialog
{
    /// <summary>
    /// Review-prompt state shared by all instances and loaded from prefs in Awake;
    /// DelayedAskForReview prompts only when it is 2 and then sets it to 1.
    /// </summary>
    private static int m_nAskForReviewActivated = 0;

    public float _FadeTimeToStage = 0.2f;

    public Color _ColorStageLocked;
    public Color _ColorStageUnlocked;

    public Material[] _MaterialMedalsOn;
    public Material[] _MaterialMedalsOff;

    public string _StageLocalizationID;
    public string _BonusStageLocalizationID;

    public string _MaxNumPlanesID;

    public TextMesh _DetailsStageName;
    public TextMesh _DetailsStageScore;

    public PopUpStageDetails _PopUpStageDetails;

    public GameObject _NewItemExclamationMark;

    public TextMesh _TimeToNextPlane;
    public TextMesh _Ships;
    public ProgressRingOffset _ProductionRing;

    public GameObject _HangarInfo;
    public TButton _BtnUpgradeShop;
    public ButtonStartGame _BtnStartStage;
    public TButton _BtnOptions;
    public TButton _BtnSpeedUpHangar;
    public TButton _BtnLeaderboards;
    public TButton _BtnTournamentLeaderboards;

    public TButton _BtnShowAds;

    public DialogAnimInOutNormalized _DialogQuitGame;

    public DialogAnimInOutNormalized _DialogFullScreenAds;
    public DialogAnimInOutNormalized _DialogAnimPoll;

    public GameObject _FullScreenAdsNoInternet;
    public GameObject _FullScreenAdsNA;
    public GameObject _FullScreenAdsWatch;
    public GameObject _FullScreenAdsThanks;

    public TextMesh _BonusStageLockedText;
    public TextMesh _BonusStageLockedName;

    public TextMesh _DialogCommingSonneStageName;

    public DialogInOut _NavigationButtons;

    public DialogSelectStageAnimation _DialogSelectStageAnimation;

    public GameObject _FxTutorialPressBtn;
    public GameObject _FxStageUnlocked;
    public GameObject _FxStageJustUnlocked;
    public GameObject _FxPressBtnAds;

    public AudioSource _SfxDetailsFadeIn;
    public GameObject _SfxMissionBegins;

    public NormalStageData[] _Stages;
    public BonusStageData[] _BonusStages;
    public TournamentStageData[] _TournamentStages;

    public GameObject[] m_Vips;

    public GameObject m_PollBar;
    public TextMesh m_PollSectorText;
    public TextMesh m_PollResultText;
    public TextMesh m_PollToGoText;
    public TextMesh m_PollPilotsText;
    /// <summary>
    /// Localization IDs read from the poll labels in Awake; they are kept because InitPollBar
    /// overwrites those labels with formatted text and needs the original format strings each time.
    /// </summary>
    private string m_orgToGoText;
    private string m_orgPilotsText;
    private string m_orgPollSectorText;

    /// <summary>
    /// The setter writes to prefs only when the value actually changes, so assigning the same value
    /// again costs no save.
    /// </summary>
    public static int AskForReviewActivated
    {
        get
        {
            return m_nAskForReviewActivated;
        }
        set
        {
            if (m_nAskForReviewActivated != value)
            {
                m_nAskForReviewActivated = value;
                PlayerPrefsWrapper.SetInt("AskForReview", value);
            }
        }
    }

    public int NumUnlockedStages
    {
        get
        {
            return m_nUnlockedStages;
        }
    }

    /// <summary>
    /// Holds the completed-missions count from MissionsManager, taken in Init; every stage's medal
    /// requirement is compared against this number.
    /// </summary>
    public int NumTotalMedals
    {
        get
        {
            return m_nTotalMedals;
        }
    }


    /// <summary>
    /// Tutorial step copied from SaveGame in InitTutorialComponents; at 0 the tutorial is off, and
    /// only then do the shop handlers request and show the shop ad.
    /// </summary>
    private int m_nShowTutorial = 2;

    /// <summary>
    /// When true, a return to this dialog shows stage details at once (in Init and in
    /// EvFadeScreenEndHiding) instead of waiting for the intro animation. It is set by the shop,
    /// leaderboard and tournament paths and after the first details show; starting a stage, opening
    /// the shop or going back clears it.
    /// </summary>
    private bool m_bBackFromUpgradeShop;
    /// <summary>
    /// True when the "ShowStageSelector" pref was 1 (or absent) at Awake; Start then shows this
    /// dialog directly instead of the news dialog.
    /// </summary>
    private bool m_bFromMainMenu;
    /// <summary>
    /// Set once an ad for a ship is launched. It blocks a second launch, and the next application
    /// resume uses it to fade the menu music back in.
    /// </summary>
    private bool m_bFullScreenAdsLaunched;
    /// <summary>
    /// Set only by a user selection of an unlocked stage, so that EvEndHidingDetails plays the
    /// details fade-in sound for that selection and not for the one Init makes.
    /// </summary>
    private bool m_bStagePressed;
    /// <summary>
    /// While true (the quit dialog or the ad overlay is open), EvEndHidingDetails does not reopen
    /// details, and Update leaves the start button alone when the hangar is not full.
    /// </summary>
    private bool m_bLockShowingMissionDetails;
    /// <summary>
    /// Set on the first start press and never cleared in this class, so later presses neither start
    /// the mission again nor take planes on touch down.
    /// </summary>
    private bool m_bStartMission;

    /// <summary>
    /// Index into the array chosen by GameSettings.SelectedStageType; the stage numbers written to
    /// GameSettings are this value plus one.
    /// </summary>
    private int m_nSelectedStageIndex;
    private int m_nTotalMedals;
    /// <summary>
    /// Number of unlocked normal stages, counted in InitStages and raised by TryUnlockStages.
    /// Selecting a stage at or beyond this index does not make it the current unlocked selection.
    /// </summary>
    private int m_nUnlockedStages;

    /// <summary>
    /// One-based number of the stage whose poll bar was built last; InitPollBar sets it, and the
    /// vote handler subtracts one to get the array index.
    /// </summary>
    private int m_nPollSelectedStage;

    /// <summary>
    /// Locked-stage message computed when a stage is selected. It is copied to the locked-text
    /// label when the details popup finishes hiding and then reset to empty.
    /// </summary>
    private string m_strTextNotAvailable = string.Empty;

    private GameObject m_GOTutorialFxPressBtn;
    /// <summary>
    /// Holds every TextMesh under the speed-up button, inactive ones included, so Update can write
    /// the current cost into each of them.
    /// </summary>
    private TextMesh[] m_tCostSpeedUpHangar;

    private DialogNews m_CODialogNews;
    private DialogUpgradeShop m_CODialogUpgradeShop;

    public GameObject _TournamentButton;

    /// <summary>
    /// The events are static, so listeners attach to the class rather than to an instance; each one
    /// is checked for null before it is raised.
    /// </summary>
    public static event Action EventStageSelected;
    public static event Action EventStartStage;
    public static event Action EventDialogActivated;
    public static event Action EventBtnStartStagePressed;
    public static event Action EventBtnMainMenuPressed;
    public static event Action EventBtnUpgradeShopPressed;
    public static event Action EventBtnGameCenterPressed;
    public static event Action EventBtnShowAdsPressed;
    public static event Action EventNewPlaneFromAd;
    public static event Action<DialogSelectStage> EventAnimationAwardMedalsCompleted;

    public StagesMover _StagesMover;

    public TextMesh _TextAnimPopUpStageJustUnlocked;
    public Animation _AnimPopUpStageJustUnlocked;

    public override bool Visible
    {
        set
        {
            base.Visible = value;

            // Each handler is removed before it is added, so showing the dialog several times
            // leaves exactly one subscription. The fade-end handler also removes itself after one
            // call, which is why it has to be added again on every show.
            if (value)
            {
                IDAdsAdapter_Vungle.EventVungleDidFinish -= EvNewPlaneFromAd;
                IDAdsAdapter_Vungle.EventVungleDidFinish += EvNewPlaneFromAd;

                IDAdsAdapter_Supersonic.EventSupersonicDidFinish -= EvNewPlaneFromAd;
                IDAdsAdapter_Supersonic.EventSupersonicDidFinish += EvNewPlaneFromAd;

                FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
                FadeScreen.EventEndHiding += EvFadeScreenEndHiding;

                // Init rebuilds all stage state on every show, so medals, unlocks and hangar
                // changes made while the dialog was hidden are picked up.
                Init();
            }
            else
            {
                // The fade-end handler is not removed here; it unsubscribes itself once the fade
                // finishes.
                IDAdsAdapter_Vungle.EventVungleDidFinish -= EvNewPlaneFromAd;

                IDAdsAdapter_Supersonic.EventSupersonicDidFinish -= EvNewPlaneFromAd;
            }
        }
        get
        {
            return base.Visible;
        }
    }

    public override void Awake()
    {
        base.Awake();

        m_nAskForReviewActivated = PlayerPrefsWrapper.GetInt("AskForReview", 0);

        // Gives stage 1 a non-zero cloud status the first time, so later checks never find it at
        // 0.
        if (PlayerPrefsWrapper.GetIntCloud("Stage1Status", 0) == 0)
        {
            PlayerPrefsWrapper.SetIntCloud("Stage1Status", 1);
        }

        // Reads the flag and resets it in one step. Only the first Awake after the pref is set to
        // 1, or while the pref is absent, sees true; any later load sees 0 and goes through the
        // news dialog in Start.
        m_bFromMainMenu = PlayerPrefsWrapper.GetInt("ShowStageSelector", 1) == 1;
        PlayerPrefsWrapper.SetInt("ShowStageSelector", 0);

        m_tCostSpeedUpHangar = _BtnSpeedUpHangar.GetComponentsInChildren<TextMesh>(true);

        // Popup and start-button events are subscribed once here, unlike the fade and ad events,
        // which follow the dialog's visibility.
        _PopUpStageDetails.EventEndShowing += EvEndShowingDetails;
        _PopUpStageDetails.EventEndHiding += EvEndHidingDetails;
        _BtnStartStage.EventTouchDown += EvBtnStartGameDown;
        _BtnStartStage.EventTouchUp += EvBtnStartGameUp;

        m_orgPollSectorText = m_PollSectorText.GetComponent<LocalizationTextMesh>()._TextID;
        m_orgToGoText = m_PollToGoText.GetComponent<LocalizationTextMesh>()._TextID;
        m_orgPilotsText = m_PollPilotsText.GetComponent<LocalizationTextMesh>()._TextID;

        // Tournaments report changes of state, so the start button can follow them while a
        // tournament is selected.
        for (int i = 0; i < _TournamentStages.Length; ++i)
            _TournamentStages[i].EventTournamentChangedState += EvTournamentStateChanged;
    }

    public override void OnDestroy()
    {
        // Static events hold a reference to this instance, so the handlers must be removed here;
        // otherwise they would keep calling into a destroyed dialog.
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
        DialogUpgradeShop.EventEndHidingToStage -= EvDialogUpgradeShopEndHiding;

        IDAdsAdapter_Vungle.EventVungleDidFinish -= EvNewPlaneFromAd;
        IDAdsAdapter_Supersonic.EventSupersonicDidFinish -= EvNewPlaneFromAd;

        base.OnDestroy();
    }

    private void OnApplicationPause(bool bPause)
    {
        // Acts only on resume (bPause false); pausing does nothing here.
        if (bPause == false)
        {
            if (m_bFullScreenAdsLaunched)
            {
                // Clearing the flag also allows the next ad launch in DelayShowAdForShip.
                m_bFullScreenAdsLaunched = false;
                if (TSingleton<MainMenuMusicManager>.singleton)
                {
                    TSingleton<MainMenuMusicManager>.singleton.FadeIn();
                }
            }
            // Promotions may change while the app is away, so VIP markers and the shop exclamation
            // mark are refreshed after resuming.
            StartCoroutine(UpdatePromotions());
        }
    }

    IEnumerator UpdatePromotions()
    {
        // Waits one frame before refreshing.
        yield return null;

        InitVIPs();
        if (m_CODialogUpgradeShop)
        {
            // The exclamation mark shows when the shop has something new for the current star
            // count, or when any discount is active.
            _NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars) || Promocje.singleton && Promocje.singleton.IsAnyDiscountAvailable);
        }
    }

    protected override void Start()
    {
        base.Start();

        // These must be fetched before Visible is set below, because Init reads
        // m_CODialogUpgradeShop.
        m_CODialogNews = TSingleton<DialogManager>.singleton.GetDialog("DialogNews") as DialogNews;
        m_CODialogUpgradeShop = TSingleton<DialogManager>.singleton.GetDialog("DialogUpgradeShop") as DialogUpgradeShop;

        // Coming from the main menu shows this dialog and hides the news. Otherwise the fade
        // screen is hidden at once, this dialog stays hidden, and the news dialog opens with its
        // next button and input active.
        if (m_bFromMainMenu)
        {
            TSingleton<GUICamera>.singleton._Vignette.SetActive(false);
            Visible = true;
            m_CODialogNews.Visible = false;
        }
        else
        {
            TSingleton<FadeScreen>.singleton.SetVisble(false);
            Visible = false;
            m_CODialogNews._BtnNext.SetActive(true);
            TSingleton<DialogManager>.singleton.ShowDialog("DialogNews");
            GameInput.IsActive = true;
        }

        if (TSingleton<IDAdsManager>.singleton)
        {
            if (TSingleton<IDAdsManager>.singleton.InitAds())
            {
            }
        }

        // The "AdsForShip" location is initialized only when the hangar holds 3 or fewer planes:
        // with 2 planes it is initialized, with 5 it is not.
        if (TSingleton<IDAdsManager>.singleton && TSingleton<Hangar>.singleton.NumPlanesInHangar <= 3) 
        {
            IDAdsManager.InitializeLocation("AdsForShip");
        }
    }

    private void Init()
    {
        // The counter is reset before InitStages counts again, because Init runs on every show.
        m_nUnlockedStages = 0;
        m_nTotalMedals = TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum();

        InitVIPs();

        InitStages();

        _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.NONE);

        // Converts the stored one-based stage into an index with a floor of 0: SelectedStage 3
        // gives index 2, and 0 gives 0. Selecting through the normal handler sets the index, the
        // start-button state and the popup hiding in one place.
        EvBtnStagePressed(Mathf.Clamp(GameSettings.SelectedStage - 1, 0, GlobalGameData.GetMaxNumStages(GameSettings.SelectedStageType)), GameSettings.SelectedStageType);
        // Focuses on the newly selected stage's root, so this must follow the selection call.
        _StagesMover.SetFocus(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Root.localPosition);

        // Cleared after the programmatic selection, so the details fade-in sound is not played for
        // it.
        m_bStagePressed = false;
        UpdateDetails(m_nSelectedStageIndex);
        _NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars) || Promocje.singleton && Promocje.singleton.IsAnyDiscountAvailable);

        // The hangar counter runs while this screen is open; Update turns it off when the hangar
        // is full.
        TSingleton<Hangar>.singleton.EnableCounter = true;

        // A selected tournament counts as a return, so the navigation buttons show at once;
        // ShowStageDetailsNow returns early for tournaments.
        if (GameSettings.IsSelectedTournamentStage)
            m_bBackFromUpgradeShop = true;

        _NavigationButtons.SetVisible(m_bBackFromUpgradeShop);

        InitTutorialComponents();

        if (m_bBackFromUpgradeShop)
        {
            ShowStageDetailsNow();
        }
            
        // Turns Update back on, since Update switches itself off whenever the hangar is full.
        enabled = true;
    }

    private void InitTutorialComponents()
    {
        // Values other than 0, 1 and 2 leave every button's visibility as it was.
        m_nShowTutorial = SaveGame.ShowTutorial;
        switch (m_nShowTutorial)
        {
            // tutorial off
            case 0:
                _BtnOptions.Visible = true;
                // The leaderboard and tournament-leaderboard buttons are never shown together; a
                // tournament stage shows only the tournament one.
                _BtnLeaderboards.Visible = (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT) ? false : true;
                _BtnStartStage.Visible = true;
                _HangarInfo.SetActive(true);
                _BtnUpgradeShop.Visible = true;
                _BtnTournamentLeaderboards.Visible = !_BtnLeaderboards.Visible;
                // The speed-up button appears only while the hangar can still take planes.
                _BtnSpeedUpHangar.Visible = !TSingleton<Hangar>.singleton.IsMaxPlanesInHangar;
                break;
            // show _FxTutorialPressBtn
            case 1:
                _BtnOptions.Visible = false;
                _BtnLeaderboards.Visible = false;
                _BtnStartStage.Visible = false;
                _HangarInfo.SetActive(false);
                _BtnUpgradeShop.Visible = true;
                _BtnTournamentLeaderboards.Visible = false;
                _BtnSpeedUpHangar.Visible = false;
                // Input stays off until the navigation buttons finish showing;
                // EvEndShowingNavigationButtons then turns it back on and unsubscribes itself.
                GameInput.IsActive = false;
                _NavigationButtons._EvEndShowing -= EvEndShowingNavigationButtons;
                _NavigationButtons._EvEndShowing += EvEndShowingNavigationButtons;
                break;
            // show start button
            case 2:
                _BtnOptions.Visible = false;
                _BtnLeaderboards.Visible = false;
                _BtnUpgradeShop.Visible = false;
                _BtnStartStage.Visible = true;
                _HangarInfo.SetActive(true);
                _BtnSpeedUpHangar.Visible = !TSingleton<Hangar>.singleton.IsMaxPlanesInHangar;
                _BtnTournamentLeaderboards.Visible = false;
                break;
        }
    }

    private void Update()
    {
        if (!TSingleton<Hangar>.singleton.IsMaxPlanesInHangar)
        {
            // The time left is rounded up to whole seconds: 3725.2 s becomes 3726 s, shown as
            // "01:02:06".
            TimeSpan diff = new TimeSpan(0, 0, Mathf.CeilToInt(TSingleton<Hangar>.singleton.GetTimeLeft()));
            if (diff.TotalSeconds > 0)
            {
                _TimeToNextPlane.text = diff.Hours.ToString("D2") + ":" + diff.Minutes.ToString("D2") + ":" + diff.Seconds.ToString("D2");
                // The count is zero-padded to two digits, so 3 planes out of 10 reads "03/10".
                _Ships.text = TSingleton<Hangar>.singleton.NumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton._MaxNUmPlanesInhangar;
            }
            else
            {
                _TimeToNextPlane.text = TSingleton<LocalizationManager>.singleton.GetText(_MaxNumPlanesID);
                _Ships.text = TSingleton<Hangar>.singleton._MaxNUmPlanesInhangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton._MaxNUmPlanesInhangar;
            }

            // The ring is filled with the hangar's 0..1 production fraction.
            _ProductionRing.Fill(TSingleton<Hangar>.singleton.GetTimeLeft01());
            int nCostSpeedUpHangar = TSingleton<Hangar>.singleton.SpeedUpCost;
            for (int i = 0; i < m_tCostSpeedUpHangar.Length; ++i)
                m_tCostSpeedUpHangar[i].text =  nCostSpeedUpHangar.ToString();

            // The start button is updated only when the stage can start, the button is not held (a
            // held button has already taken a plane) and no overlay lock is set.
            if (
                GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage &&
                _BtnStartStage.IsPressed == false &&
                m_bLockShowingMissionDetails == false
                )
            {
                // Speed-up is enabled only when the stars cover its cost; with cost 50 and 40
                // stars it stays disabled.
                _BtnSpeedUpHangar.Enabled = SaveGame.CurrentNumCollectedStars >= nCostSpeedUpHangar;
                SetStartStageButtonState((TSingleton<Hangar>.singleton.NumPlanesInHangar > 0) ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED);
            }
        }
        else
        {
            _TimeToNextPlane.text = TSingleton<LocalizationManager>.singleton.GetText(_MaxNumPlanesID);
            _Ships.text = TSingleton<Hangar>.singleton.NumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton._MaxNUmPlanesInhangar;
            _ProductionRing.Fill(1);
            // With a full hangar the production counter stops and the speed-up button is hidden.
            TSingleton<Hangar>.singleton.EnableCounter = false;
            _BtnSpeedUpHangar.Visible = false;
            if (
                GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage && 
                _BtnStartStage.IsPressed == false
                )
            {
                SetStartStageButtonState(ButtonStartGame.EState.ACTIVE);
            }
        }

        // Dezaktywuj sie jesli hangar pelny
        enabled = !TSingleton<Hangar>.singleton.IsMaxPlanesInHangar;
    }

    private void UpdateDetails(int nStageIndex)
    {
        // The difficulty is stored per stage index under the prefix plus "_SelDif" plus the index,
        // defaulting to 0. Index 2 reads prefix + "_SelDif2", whatever the stage type.
        GameSettings.SelectedDifficulty = (EGameDifficulty)PlayerPrefsWrapper.GetInt(GameSettings.StageNamePrefix + "_SelDif" + nStageIndex, 0);

        _PopUpStageDetails.UpdateDetails(GetStage(nStageIndex, GameSettings.SelectedStageType), nStageIndex, GameSettings.SelectedStageType);
    }

    public override void EvKeyESCPressed()
    {
        // Closes the innermost layer first: the ad overlay, then the quit dialog; with neither
        // open, the key opens the quit dialog.
        if (_DialogFullScreenAds.Visible)
        {
            EvBtnFullscreenAdsBack();
        } 
        else if (_DialogQuitGame.Visible)
        {
            EvQuitGameCancel();
        }
        else
        {
            EvQuitGamePressed();
        }
    }

    private void EvQuitGamePressed()
    {
        _DialogQuitGame.Visible = true;
        EnableNavigationButtons(false);
        // The lock keeps the details popup from reopening when its hide animation ends, and keeps
        // Update from changing the start button.
        m_bLockShowingMissionDetails = true;
        HideStageDetails();
        _BtnShowAds.Visible = false;
        // The ads button and its highlight effect are hidden while the quit dialog is up.
        FXManager.SetFxEnabled(false, _FxPressBtnAds);
    }

    private void EvQuitGameCancel()
    {
        _DialogQuitGame.Visible = false;
        m_bLockShowingMissionDetails = false;
        EnableNavigationButtons(true);
        _NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars));
        // Selecting the current stage again restores the start-button state before the details are
        // shown.
        EvBtnStagePressed(m_nSelectedStageIndex, GameSettings.SelectedStageType);
        ShowStageDetails();
    }

    private void EvQuitGameOk()
    {
        Application.Quit();
    }

    public void AnimationShowStageDetails()
    {
        // Skipped on returns, because Init or EvFadeScreenEndHiding has already shown the details
        // then.
        if (!m_bBackFromUpgradeShop)
        {
            _PopUpStageDetails.ShowStageDetails(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), m_nSelectedStageIndex);
        }
    }

    public void AnimationComletedMedals()
    {
        // Once the medal animation ends, the selected stage shows its small medal rows; listeners
        // then receive this dialog.
        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).ShowSmallMedalsRows();

        if (EventAnimationAwardMedalsCompleted != null)
        {
            EventAnimationAwardMedalsCompleted(this);
        }
    }

    public bool AnimationShowBtnDifficulty(bool bPlaySfx)
    {
        return _PopUpStageDetails.ShowBtnDifficulty(bPlaySfx, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType));
    }

    public bool AnimationShowMedalJustCompleted()
    {
        // The review prompt is scheduled only when the popup actually showed a newly completed
        // medal.
        bool bMedalShown = _PopUpStageDetails.ShowMedalJustCompleted(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), m_nSelectedStageIndex);

        if (bMedalShown)
        {
            AskForReview();
        }

        return bMedalShown;
    }

    public void AnimationShowNavigationButtons()
    {
        _NavigationButtons.Visible = true;

        // Tutorial visibility is applied again after the navigation group shows; in tutorial step
        // 1 this also arms the handler that restores input.
        InitTutorialComponents(); 
    }

    public bool IsStageJustUnlocked()
    {
        // The loops use the TOTAL_NUM_STAGES and TOTAL_NUM_BONUS_STAGES constants rather than the
        // array lengths, so each array must hold at least that many entries.
        for (int i = 0; i < GlobalGameData.TOTAL_NUM_STAGES; i++)
        {
            if (_Stages[i].JustUnlocked)
            {
                return true;
            }
        }

        for (int i = 0; i < GlobalGameData.TOTAL_NUM_BONUS_STAGES; i++)
        {
            if (_BonusStages[i].JustUnlocked)
            {
                return true;
            }
        }

        return false;
    }

    public void ShowStageJustUnlocked()
    {
        // Each just-unlocked stage gets an effect whose destruction calls this method again. By
        // then JustUnlocked is false, so the later pass takes the else branch and places
        // exclamation marks where they are flagged.
        for (int i = 0; i < GlobalGameData.TOTAL_NUM_STAGES; i++)
        {
            if (_Stages[i].JustUnlocked)      
            {
                _Stages[i].CreateFxJustUnlocked(_FxStageJustUnlocked, EvFxStageJustUnlockedDestroyed);
                _Stages[i].IconLockedVisible = false;
                _Stages[i].JustUnlocked = false;

                // The popup text is formatted with the two-digit stage number, so index 2 shows
                // "03"; only normal stages raise this popup.
                _TextAnimPopUpStageJustUnlocked.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_STAGE_UNLOCKED"), (i + 1).ToString("D2"));
                PopUpJustUnlockedVisible = true;

            }
            else if (_Stages[i].ExclamationMarkVisible)
            {
                _Stages[i].CreateExclamationMark(_FxStageUnlocked);
            }
        }

        for (int i = 0; i < GlobalGameData.TOTAL_NUM_BONUS_STAGES; i++)
        {
            if (_BonusStages[i].JustUnlocked)
            {
                _BonusStages[i].CreateFxJustUnlocked(_FxStageJustUnlocked, EvFxStageJustUnlockedDestroyed);
                _BonusStages[i].IconLockedVisible = false;
                _BonusStages[i].JustUnlocked = false;
            }
            else if (_BonusStages[i].ExclamationMarkVisible)
            {
                _BonusStages[i].CreateExclamationMark(_FxStageUnlocked);
            }
        }
    }

    public void SetStartStageButtonState(ButtonStartGame.EState eState)
    {
        // Besides the start button, this method controls the ads button and its highlight.
        _BtnStartStage.State = eState;

        bool bHangarIsEmpty = TSingleton<Hangar>.singleton.NumPlanesInHangar == 0;
        // The ads button is shown only when the hangar is empty. It is enabled only when an
        // "AdsForShip" ad is available and the internet is up.
        _BtnShowAds.Visible = bHangarIsEmpty;
        if (bHangarIsEmpty)
        {
            bool bIsAvailable = false;
            if (TSingleton<IDAdsManager>.singleton)
            {
                bIsAvailable = IDAdsManager.IsAdvertAvailable("AdsForShip");
            }
            _BtnShowAds.Enabled = bIsAvailable && SystemManager.IsInternetConnection;
        }
        else if (m_bLockShowingMissionDetails)
        {
            // With planes available and an overlay lock set, NOT_AVAILABLE overrides the requested
            // state.
            _BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
        }
        // The open quit dialog hides the ads button whatever the hangar holds.
        _BtnShowAds.Visible &= !_DialogQuitGame.Visible;
        // The highlight effect runs only when the hangar is empty, the ads button is enabled and
        // the quit dialog is closed.
        FXManager.SetFxEnabled(bHangarIsEmpty && _BtnShowAds.Enabled && !_DialogQuitGame.Visible, _FxPressBtnAds);
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        // Cleared first, so only a stage selection that succeeds for an unlocked stage sets it
        // again.
        m_bStagePressed = false;
        // Dispatches on the component's name; names with no case do nothing.
        switch (coDialogComponent.name)
        {
            // "btnstage_N" maps to index N-1; the bonus and tournament buttons both use index 0 of
            // their own arrays.
            case "btnstage_1": EvBtnStagePressed(0, GameSettings.EStageType.NORMAL); break;
            case "btnstage_2": EvBtnStagePressed(1, GameSettings.EStageType.NORMAL); break;
            case "btnstage_3": EvBtnStagePressed(2, GameSettings.EStageType.NORMAL); break;
            case "btnstage_4": EvBtnStagePressed(3, GameSettings.EStageType.NORMAL); break;
            case "btnstage_5": EvBtnStagePressed(4, GameSettings.EStageType.NORMAL); break;
            case "btnstage_6": EvBtnStagePressed(5, GameSettings.EStageType.NORMAL); break;
            case "btnstage_7": EvBtnStagePressed(6, GameSettings.EStageType.NORMAL); break;
            case "btnstage_8": EvBtnStagePressed(7, GameSettings.EStageType.NORMAL); break;
            case "btnstage_b1": EvBtnStagePressed(0, GameSettings.EStageType.BONUS); break;
            case "btnstage_tournament": EvBtnStagePressed(0, GameSettings.EStageType.TOURNAMENT); break;

            case "BtnOptions": EvBtnBackPressed(); break;
            case "BtnSHOP": EvBtnShopPressed(); break;

            case "BtnGO": EvBtnStartGamePressed(); break;

            case "BtnDificulty_L": EvBtnPrevDifficultyPressed(); break;
            case "BtnDificulty_R": EvBtnNextDifficultyPressed(); break;

            case "BtnSpeedUpHangar": EvBtnSpeedUpPressed(); break;

            case "BtnGCTournaments":
            case "BtnGameCenter": EvBtnGameCenterPressed(); break;

            case "BtnAdsCancel": 
            case "BtnAdsThanks":
            case "BtnAdsNA":
                EvBtnFullscreenAdsBack(); break;

            case "BtnAdsShow": EvBtnFullscreenAdsShow(); break;

            case "BtnAdsForShip": EvBtnAdsForShipPressed();  break;
            case "BtnAdsForShipNA": EvBtnAdsForShipNAPressed();  break;

            case "BtnPollVoteYES": EvBtnPollVoteYESPressed(); break;

            case "Dot_1": _PopUpStageDetails._DifficultyMover.MoveTo(0); break;
            case "Dot_2": _PopUpStageDetails._DifficultyMover.MoveTo(1); break;
            case "Dot_3": _PopUpStageDetails._DifficultyMover.MoveTo(2); break;

            case "BtnQuitGameCancel": EvQuitGameCancel(); break;
            case "BtnQuitGameOk": EvQuitGameOk(); break;
        }
    }

    void EvFxStageJustUnlockedDestroyed()
    {
        // Runs when a just-unlocked effect is destroyed and starts the next pass over the stages.
        ShowStageJustUnlocked();
    }

    IEnumerator DelayedFade()
    {
        // Waits 0.5 s before showing the fade screen; EvEndFadingToStage runs when that fade ends.
        yield return new WaitForSeconds(0.5f);
        TSingleton<FadeScreen>.singleton.Visible = true;
        yield break;
    }

    private StageData GetStage(int idx, GameSettings.EStageType eStageType)
    {
        switch (eStageType)
        {
            // Each type indexes its own array, so the same index can mean different stages.
            case GameSettings.EStageType.BONUS: return _BonusStages[idx];
            case GameSettings.EStageType.NORMAL: return _Stages[idx];
            case GameSettings.EStageType.TOURNAMENT: return _TournamentStages[idx];
        }

        // An unknown stage type logs an error and falls back to the normal array at the same
        // index.
        Debug.LogError("DialogSelectStage -> GetStage -> Nieznany Typ! Uzupelnic!");
        return _Stages[idx];
    }

    private void HideStageDetails()
    {
        // The selection is stored as a one-based number before hiding. When the hide ends,
        // EvEndHidingDetails shows the details again unless the lock is set.
        GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
        _PopUpStageDetails.Hide();
    }

    private void ShowStageDetailsNow()
    {
        // Used on returns; it sets the popup type directly through SetVisible rather than through
        // Show, and does nothing for tournaments.
        if (GameSettings.IsSelectedTournamentStage)
            return;

        if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage)
        {
            _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.STAGE_DETAILS);
            // A startable stage shows its details, with the start button ACTIVE when there are
            // planes and DISABLED when there are none.
            SetStartStageButtonState((TSingleton<Hangar>.singleton.NumPlanesInHangar > 0) ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED);
        }
        else
        {
            SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE); 
            // For a stage that cannot start, a stage that is not unlocked by poll always gets the
            // locked popup. A poll stage gets the poll or coming-soon popup only when the previous
            // stage is completed and the medals suffice. For example, at index 5 with index 4
            // completed, 30 medals against 25 needed and too few votes, the poll popup is shown.
            if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).IsUnlockedByPoll == false)
            {
                _BonusStageLockedName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
            }
            else if (IsStageCompleted(m_nSelectedStageIndex - 1, GameSettings.SelectedStageType) && NumTotalMedals >= GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumMedalsToUnlock)
            {
                if(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).SufficientNumVotes)
                {
                    _DialogCommingSonneStageName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                    _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.COMMING_SOON);
                }
                else
                {
                    // The poll bar is built before the popup becomes visible, which also records
                    // the stage in m_nPollSelectedStage for the vote button.
                    InitPollBar(m_nSelectedStageIndex, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumVotesToUnlock);
                    _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.POLL);
                }
            }
            else
            {
                _BonusStageLockedName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
            }
        }
    }

    private bool IsStageCompleted(int nStageIndex, GameSettings.EStageType eStageType)
    {
        // A negative index counts as completed, so the first stage (index 0, whose predecessor is
        // -1) always passes the previous-stage check.
        if (nStageIndex >= 0)
        {
            return GetStage(nStageIndex, eStageType).Completed;
        }
        else
        {
            return true;
        }
    }

    private void ShowStageDetails()
    {
        // The animated counterpart of ShowStageDetailsNow uses Show and branches on Unlocked
        // rather than CanStartStage. It also returns early for tournaments, whose details
        // SelectTournament shows.
        if (GameSettings.IsSelectedTournamentStage)
            return;

        if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
        {
            _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.STAGE_DETAILS);
        }
        else
        {
            if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).IsUnlockedByPoll == false)
            {
                // The locked label reads the stage name text plus the two-digit number, so index 4
                // gives its text followed by "05".
                _BonusStageLockedName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
            }
            else if (IsStageCompleted(m_nSelectedStageIndex - 1, GameSettings.SelectedStageType) && NumTotalMedals >= GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumMedalsToUnlock)
            {
                if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).SufficientNumVotes)
                {
                    _DialogCommingSonneStageName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                    _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.COMMING_SOON);
                }
                else
                {
                    // Here the poll popup is shown first and the bar is built afterwards, the
                    // reverse of the order in ShowStageDetailsNow.
                    _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.POLL);
                    InitPollBar(m_nSelectedStageIndex, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumVotesToUnlock);
                }
            }
            else
            {
                _BonusStageLockedName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
            }
        }
    }

    private void EnableNavigationButtons(bool bEnabled)
    {
        _BtnOptions.Enabled = bEnabled;
        _BtnUpgradeShop.Enabled = bEnabled;
        _BtnLeaderboards.Enabled = bEnabled;
        // Speed-up is enabled only when enabling is requested and the stars cover its cost.
        _BtnSpeedUpHangar.Enabled = bEnabled && !(SaveGame.CurrentNumCollectedStars < TSingleton<Hangar>.singleton.SpeedUpCost);
    }

    private void EvBtnStartGamePressed()
    {
        // The guard lets only the first press start a mission.
        if (!m_bStartMission)
        {
            m_bStartMission = true;

            if (_SfxMissionBegins != null)
                TSingleton<SfxManager>.singleton.Play(_SfxMissionBegins);

            GameSettings.SelectedStage = (m_nSelectedStageIndex + 1);
            m_bBackFromUpgradeShop = false;
            GameStatistics.GameSessions++;
            GameStatistics.GameSessionsAfterTutorial++;
            // The handler removes itself when the fade ends.
            FadeScreen.EventEndShowing += EvEndFadingToStage;
            StartCoroutine(DelayedFade());
            TSingleton<Hangar>.singleton.EnableCounter = false;
            // Update is stopped so it no longer changes the start button or ship labels during the
            // fade to the stage.
            enabled = false;

            if (EventBtnStartStagePressed != null)
            {
                EventBtnStartStagePressed();
            }

            // The ship label is refreshed here because Update is off; it shows the count after the
            // plane taken on touch down.
            _Ships.text = TSingleton<Hangar>.singleton.NumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton._MaxNUmPlanesInhangar;
            if (HerokuStatistics.singleton != null) 
            {
                HerokuStatistics.singleton.PrepareNextStatistics();
            }
        }
    }

    private void EvBtnNextDifficultyPressed()
    {
        _PopUpStageDetails._DifficultyMover.MoveToNextPage();
    }

    private void EvBtnPrevDifficultyPressed()
    {
        _PopUpStageDetails._DifficultyMover.MoveToPrevPage();
    }

    private void EvBtnShopPressed()
    {
        if (m_nShowTutorial == 0)
        {
            // The shop ad is requested at once and shown after the fade in EvEndFadingToShop, and
            // only with the tutorial off.
            IDAdsManager.RequestAd("UpgradeShop", 0f);
        }
        m_bBackFromUpgradeShop = false;

        // With a locked selection, the stored stage number becomes the unlocked count: with 3
        // unlocked stages it is 3, the last of them when they are contiguous.
        if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
        {
            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
        {
            GameSettings.SelectedStage = (m_nSelectedStageIndex + 1);
        }

        // Removing before adding keeps a single subscription across repeated shop visits.
        DialogUpgradeShop.EventEndHidingToStage -= EvDialogUpgradeShopEndHiding;
        DialogUpgradeShop.EventEndHidingToStage += EvDialogUpgradeShopEndHiding;
        FadeScreen.EventEndShowing += EvEndFadingToShop;
        TSingleton<FadeScreen>.singleton.Visible = true;

        // Switches off the tutorial highlight on the shop button, if one was created.
        FXManager.SetFxEnabled(false, m_GOTutorialFxPressBtn);

        GameStatistics.ShopVisited();

        if (EventBtnUpgradeShopPressed != null)
        {
            EventBtnUpgradeShopPressed();
        }
    }

    private void EvBtnBackPressed()
    {
        // Stores the same selection rule as the shop, then fades to the main menu with the hangar
        // counter and Update stopped.
        if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
        {
            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
        {
            GameSettings.SelectedStage = (m_nSelectedStageIndex + 1);
        }

        m_bBackFromUpgradeShop = false;
        FadeScreen.EventEndShowing += EvEndFadingToMainMenu;
        TSingleton<FadeScreen>.singleton.Visible = true;
        TSingleton<Hangar>.singleton.EnableCounter = false;
        enabled = false;
        if (EventBtnMainMenuPressed != null)
        {
            EventBtnMainMenuPressed();
        }
    }

    private void EvEndShowingDetails()
    {
        // The popup is forwarded the event only when the flag was already set. The flag is then
        // set, so after the first details show any later show counts as a return.
        if (m_bBackFromUpgradeShop)
        {
            _PopUpStageDetails.EvEndShowingDetails(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType));
        }

        m_bBackFromUpgradeShop = true;
    }

    private void EvBtnSpeedUpPressed()
    {
        int nCost = TSingleton<Hangar>.singleton.SpeedUpCost;
        // The cost is checked again at press time, then deducted: 120 stars with cost 50 leaves 70
        // before the hangar speeds up.
        if (SaveGame.CurrentNumCollectedStars >= TSingleton<Hangar>.singleton.SpeedUpCost)
        {
            GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Stars);
            SaveGame.CurrentNumCollectedStars -= nCost;
            TSingleton<Hangar>.singleton.SpeedUp();
        }
    }

    private void EvBtnStartGameDown(bool bButtonActive)
    {
        if (!m_bStartMission)
        {
	        // The plane is taken at touch down, so Update sees the new count right away, for
	        // example 10/10 becomes 9/10.
	        TSingleton<Hangar>.singleton.NumPlanesInHangar--;
        }
        // The counter is turned on because taking a plane can leave a full hangar no longer full.
        TSingleton<Hangar>.singleton.EnableCounter = true;
        // Shows the input-capturing layer over the stages and switches the selected stage's button
        // to its pressed look.
        _DialogSelectStageAnimation._BtnCaptureInputFromStages.Visible = true;
        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchDown.SetActive(true);
        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchUp.SetActive(false);
    }

    private void EvBtnStartGameUp(bool bPerformAction)
    {
        // A release without action hides the capture layer again; a release with bPerformAction
        // keeps the plane taken.
        if (!bPerformAction)
        {
            // Given back only when EvBtnStartGameDown took it.
            if (!m_bStartMission)
            {
                TSingleton<Hangar>.singleton.NumPlanesInHangar++;
            }
            _DialogSelectStageAnimation._BtnCaptureInputFromStages.Visible = false;
        }
        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchDown.SetActive(false);
        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchUp.SetActive(true);
    }

    private void EvBtnGameCenterPressed()
    {
        if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
        {
            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
        {
            GameSettings.SelectedStage = (m_nSelectedStageIndex + 1);
        }
        // The flag is set so that coming back from the leaderboard shows details immediately.
        FadeScreen.EventEndShowing += EvEndFadingToGameCenter;
        TSingleton<FadeScreen>.singleton.Visible = true;

        m_bBackFromUpgradeShop = true;

        if (EventBtnGameCenterPressed != null)
        {
            EventBtnGameCenterPressed();
        }
    }

    private void EvBtnTournamentGCPressed()
    {
        if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
        {
            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
        {
            GameSettings.SelectedStage = (m_nSelectedStageIndex + 1);
        }

        FadeScreen.EventEndShowing += EvEndFadingToGameCenter;
        TSingleton<FadeScreen>.singleton.Visible = true;

        m_bBackFromUpgradeShop = true;

        if (EventBtnGameCenterPressed != null)
        {
            EventBtnGameCenterPressed();
        }
    }

    private void EvBtnStagePressed(int nStage, GameSettings.EStageType eStageType)
    {
        // Routes a selection by stage type; each branch keeps its own rules for locked stages.
        switch (eStageType)
        {
            case GameSettings.EStageType.BONUS: SelectBonusStage(nStage);   break;
            case GameSettings.EStageType.NORMAL: SelectStage(nStage);       break;
            case GameSettings.EStageType.TOURNAMENT: SelectTournament(nStage); break;
        }
    }

    private void SelectStage(int nStage)
    {
        // Leaving a tournament selection swaps back to the normal leaderboard button.
        if (_BtnTournamentLeaderboards.Visible)
        {
            _BtnTournamentLeaderboards.Visible = false;
            _BtnLeaderboards.Visible = true;
        }

        // Missing medals are passed as the format argument: 12 needed with 9 held gives 3. One
        // message is used when the previous stage is completed, another when it is not, and a
        // third when the medals suffice but the stage is still locked.
        if (!_Stages[nStage].Unlocked)
        {
            if (_Stages[nStage]._MedalsToUnlock > NumTotalMedals)
            {
                if (IsStageCompleted(nStage - 1, GameSettings.EStageType.NORMAL))
                {
                    m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_028"), _Stages[nStage]._MedalsToUnlock - NumTotalMedals);
                }
                else
                {
                    m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_029"), _Stages[nStage]._MedalsToUnlock - NumTotalMedals);
                }
            }
            else
            {
                m_strTextNotAvailable = TSingleton<LocalizationManager>.singleton.GetText("ID_M_090");
            }

            // A locked normal stage still becomes the selection, with the start button
            // NOT_AVAILABLE.
            GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
            m_nSelectedStageIndex = nStage;
            GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
            HideStageDetails();
            SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
        }
        else if (nStage < m_nUnlockedStages)
        {
            // Reached only for an unlocked stage below the unlocked count; an unlocked stage at or
            // above that count changes nothing before the mover call.
            m_bStagePressed = true;

            if (_Stages[nStage].ExclamationMarkVisible)
            {
                _Stages[nStage].ExclamationMarkVisible = false;
                // Pressing the stage whose exclamation mark is showing also plays the unlocked
                // popup's exit animation.
                PopUpJustUnlockedVisible = false;  
            }            

           	GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
            m_nSelectedStageIndex = nStage;
            GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
            HideStageDetails();
            // The start button becomes ACTIVE with planes in the hangar and DISABLED with none.
            SetStartStageButtonState((TSingleton<Hangar>.singleton.NumPlanesInHangar > 0) ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED);

            if (EventStageSelected != null)
            {
                EventStageSelected();
            }
        }

        // The mover always centers on the current selection, even when the pressed stage was not
        // selected.
        _StagesMover.MoveTo(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Root.localPosition);
    }

    private void SelectBonusStage(int nStage)
    {
        if (_BtnTournamentLeaderboards.Visible)
        {
            _BtnTournamentLeaderboards.Visible = false;
            _BtnLeaderboards.Visible = true;
        }

        // A locked bonus stage does not change the selected index or type; only its name, the
        // message and the button state change, and the shop exclamation mark is hidden.
        if (!_BonusStages[nStage].Unlocked)
        {
            if (_BonusStages[nStage]._MedalsToUnlock > NumTotalMedals)
            {
                if (IsStageCompleted(nStage - 1, GameSettings.EStageType.BONUS))
                {
                    m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_028"), _BonusStages[nStage]._MedalsToUnlock - NumTotalMedals);
                }
                else
                {
                    m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_029"), _BonusStages[nStage]._MedalsToUnlock - NumTotalMedals);
                }
            }
            else
            {                
                m_strTextNotAvailable = TSingleton<LocalizationManager>.singleton.GetText("ID_M_090");
            }

            // Bonus names use the bonus text and the two-digit number, so bonus index 0 shows
            // "01".
            _BonusStageLockedName.text = TSingleton<LocalizationManager>.singleton.GetText(_BonusStageLocalizationID) + " " + (nStage + 1).ToString("D2");
            HideStageDetails();
            SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE); 
            _NewItemExclamationMark.SetActive(false);
        }
        else if (nStage < m_nUnlockedStages)
        {
            m_bStagePressed = true;

            if (_BonusStages[nStage].ExclamationMarkVisible)
            {
                _BonusStages[nStage].ExclamationMarkVisible = false;
            }

            GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
            m_nSelectedStageIndex = nStage;
            GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
            GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
            HideStageDetails();

            if (EventStageSelected != null)
            {
                EventStageSelected();
            }
        }

        _StagesMover.MoveTo(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Root.localPosition);
    }

    private void SelectTournament(int nStage)
    {
        _BtnTournamentLeaderboards.Visible = true;
        _BtnLeaderboards.Visible = false;

        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
        GameSettings.SelectedStageType = GameSettings.EStageType.TOURNAMENT;
        // A tournament always sits at index 0, and the stage number sent to GameSettings comes
        // from the tournament rather than from the index.
        GameSettings.SelectedStage = Tournament.singleton.LevelID();
        m_nSelectedStageIndex = 0;
        GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
        _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.TOURNAMENT);

        // Tournaments always run at the default difficulty.
        GameSettings.SelectedDifficulty = EGameDifficulty.Default;
        TournamentStageData coTournament = (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType) as TournamentStageData);
        _StagesMover.MoveTo(coTournament._Root.localPosition);
        // An active tournament follows the plane count (ACTIVE or DISABLED); an inactive one shows
        // NOT_AVAILABLE.
        if (coTournament.IsTournamentActive == true)
        {
            SetStartStageButtonState((TSingleton<Hangar>.singleton.NumPlanesInHangar > 0) ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED);
        }
        else
        {
            SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
        }
    }

    private void EvEndShowingNavigationButtons()
    {
        // Ends tutorial step 1: input is restored, the one-shot handler is removed and the press
        // highlight is spawned at the shop button.
        GameInput.IsActive = true;
        _NavigationButtons._EvEndShowing -= EvEndShowingNavigationButtons;
        if (_FxTutorialPressBtn)
        {
            m_GOTutorialFxPressBtn = Instantiate(_FxTutorialPressBtn, _BtnUpgradeShop.transform.position, _FxTutorialPressBtn.transform.rotation) as GameObject;
        }
        _NewItemExclamationMark.SetActive(true);
    }

    private void EvEndFadingToStage()
    {
        // Each fade handler removes itself first, so one exit runs its follow-up exactly once.
        FadeScreen.EventEndShowing -= EvEndFadingToStage;
        Visible = false;
        // Unlike the path in Start, the news dialog opens here without its next button.
        m_CODialogNews._BtnNext.SetActive(false);
        TSingleton<DialogManager>.singleton.ShowDialog("DialogNews");
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    private void EvEndFadingToShop()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToShop;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShop");
        // Shows the ad requested when the shop button was pressed, again only with the tutorial
        // off.
        if (m_nShowTutorial == 0)
        {
            IDAdsManager.ShowAd("UpgradeShop");
        }
        Visible = false;
        _PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.NONE);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    public void EvEndFadingToMainMenu()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToMainMenu;
        // Just-unlocked flags and their marks are cleared on stage and bonus entries before the
        // main-menu scene loads.
        for (int i = 0; i < GlobalGameData.TOTAL_NUM_STAGES; i++)
        {
            if (_Stages[i].JustUnlocked)
            {
                _Stages[i].JustUnlocked = false;
                _Stages[i].HideExclamationMark();   // Wy³acza migaj¹cy wykrzyknik
                _Stages[i].HideJustUnlockedFx();    // Wy³¹cza efekt gwiazdki
            }
        }

        for (int i = 0; i < GlobalGameData.TOTAL_NUM_BONUS_STAGES; i++)
        {
            if (_BonusStages[i].JustUnlocked)
            {
                _BonusStages[i].JustUnlocked = false;
                _BonusStages[i].HideExclamationMark();   // Wy³acza migaj¹cy wykrzyknik
                _BonusStages[i].HideJustUnlockedFx();    // Wy³¹cza efekt gwiazdki
            }
        }

        Application.LoadLevel("MainMenu");
    }

    private void EvDialogUpgradeShopEndHiding()
    {
        // Sets the flag before showing this dialog by its own name, so that Init, run through
        // Visible, treats the show as a return.
        m_bBackFromUpgradeShop = true;
        TSingleton<DialogManager>.singleton.ShowDialog(name);
    }

    private void EvFadeScreenEndHiding()
    {
        // Runs once per show, because the Visible setter adds it again each time.
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
        
        // On a return, unlock effects and stage details appear once the fade has cleared.
        if (m_bBackFromUpgradeShop)
        {
            ShowStageJustUnlocked();
            ShowStageDetailsNow();
        }

        if (EventDialogActivated != null)
        {
            EventDialogActivated();
        }
    }

    private void EvEndHidingDetails()
    {
        // A pending locked message is applied once and then cleared, so it is not reused for the
        // next stage.
        if (!string.IsNullOrEmpty(m_strTextNotAvailable))
        {
            _BonusStageLockedText.text = m_strTextNotAvailable;
            m_strTextNotAvailable = string.Empty;
        }

        UpdateDetails(m_nSelectedStageIndex);

        if (m_bStagePressed)
        {
            _SfxDetailsFadeIn.Play();
        }
        // With an overlay open, the details stay hidden until the overlay closes.
        if (!m_bLockShowingMissionDetails)
        {
            ShowStageDetails();
        }
    }

    private void EvEndFadingToGameCenter()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToGameCenter;
        Visible = false;

        // A tournament opens the tournament leaderboard dialog; every other stage type opens the
        // general one.
        if (GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT)
            TSingleton<DialogManager>.singleton.ShowDialog("DialogGameCenter");
        else
            TSingleton<DialogManager>.singleton.ShowDialog("DialogTournamentGC");

        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    IEnumerator DelayStartStage()
    {
        yield return null;

        Visible = false;
        TSingleton<FadeScreen>.singleton.SetVisble(true);
        
        if (EventStartStage != null)
        {
            EventStartStage();
        }

        TSingleton<FadeScreen>.singleton.SetFadeTime(_FadeTimeToStage);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    private void EvBtnAdsForShipPressed()
    {
        GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Ad);
        // With the remove-ads purchase, the ad is shown and the new-plane event is raised right
        // away, with no overlay.
        if (BillingManager.IAPRemoveAds)
        {
            IDAdsManager.ShowAd("AdsForShip");
            if (EventNewPlaneFromAd != null)
            {
                EventNewPlaneFromAd();
            }
        }
        else
        {
            bool bAdsAvailable = false;
            if (TSingleton<IDAdsManager>.singleton)
            {
                bAdsAvailable = IDAdsManager.IsAdvertAvailable("AdsForShip");
            }
            Debug.Log("AdForShip available: " + bAdsAvailable);
            // Exactly one panel is shown: no internet; internet but no ad; or internet with an ad,
            // which shows the watch panel.
            _FullScreenAdsNoInternet.SetActive(!SystemManager.IsInternetConnection);
            _FullScreenAdsNA.SetActive(!bAdsAvailable && SystemManager.IsInternetConnection);
            _FullScreenAdsWatch.SetActive(bAdsAvailable && SystemManager.IsInternetConnection);
            _FullScreenAdsThanks.SetActive(false);
            EnableNavigationButtons(false);
            _DialogFullScreenAds.Visible = true;
            m_bLockShowingMissionDetails = true;
            HideStageDetails();
        }
    }

    private void EvBtnAdsForShipNAPressed()
    {
        _FullScreenAdsNoInternet.SetActive(!SystemManager.IsInternetConnection);
        // Shows the no-internet panel when offline and the not-available panel when online.
        _FullScreenAdsNA.SetActive(SystemManager.IsInternetConnection);
        _FullScreenAdsWatch.SetActive(false);
        _FullScreenAdsThanks.SetActive(false);
        EnableNavigationButtons(false);
        _DialogFullScreenAds.Visible = true;
        m_bLockShowingMissionDetails = true;
        HideStageDetails();
    }

    private void EvBtnPollVoteYESPressed()
    {
        // One vote per stage per device, recorded in the "_voted" pref.
        if (PlayerPrefsWrapper.GetInt("poll_level" + m_nPollSelectedStage + "_voted", 0) == 1)
        {
            return;
        }
            
        PlayerPrefsWrapper.SetInt("poll_level" + m_nPollSelectedStage + "_voted", 1);
        string levelCounterID = "counter:poll_level" + m_nPollSelectedStage;

        // The remote counter is raised before the local count changes.
        HerokuStatistics.CounterInc(levelCounterID);
        int nVotes;
        // The local count is stored as a string that defaults to "1": a stored "4" becomes "5",
        // and a string that fails to parse is left as it is.
        if (int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nPollSelectedStage, "1"), out nVotes))
        {
            nVotes++;
            PlayerPrefsWrapper.SetString("poll_level" + m_nPollSelectedStage, nVotes.ToString());
        } 

        // m_nPollSelectedStage is 1-based, so the stage index is one less.
        InitPollBar(m_nPollSelectedStage - 1, GetStage(m_nPollSelectedStage - 1, GameSettings.SelectedStageType).NumVotesToUnlock);
        GetStage(m_nPollSelectedStage - 1, GameSettings.SelectedStageType).SetMarkerUnlockedVisible(false, _FxStageUnlocked);

        // TryUnlockStage takes the one-based number; if it succeeds, the stage is initialized
        // again as a normal stage.
        if (TryUnlockStage(m_nPollSelectedStage))
        {
            GetStage(m_nPollSelectedStage - 1, GameSettings.SelectedStageType).Init(m_nPollSelectedStage, this, GameSettings.EStageType.NORMAL);
        }

    }

    private void EvNewPlaneFromAd()
    {
        // Every panel is cleared and the overlay hidden at once; DelayShowAdThanks shows the
        // thanks panel a frame later.
        _FullScreenAdsNoInternet.SetActive(false);
        _FullScreenAdsNA.SetActive(false);
        _FullScreenAdsWatch.SetActive(false);
        _FullScreenAdsThanks.SetActive(false);
        EnableNavigationButtons(false);
        _DialogFullScreenAds.SetVisible(false);
        StartCoroutine(DelayShowAdThanks());
    }

    IEnumerator DelayShowAdThanks()
    {
        yield return null;

        _FullScreenAdsThanks.SetActive(true);
        // The thanks panel keeps the lock set and the start button NOT_AVAILABLE until the overlay
        // is closed.
        m_bLockShowingMissionDetails = true;
        HideStageDetails();
        _DialogFullScreenAds.Visible = true;
        SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
    }

    private void EvBtnFullscreenAdsBack()
    {
        // Closing the overlay removes the lock and selects the current stage again, which restores
        // the start-button state before the details reappear.
        m_bLockShowingMissionDetails = false;
        EnableNavigationButtons(true);
        _NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars));
        _DialogFullScreenAds.Visible = false;
        EvBtnStagePressed(m_nSelectedStageIndex, GameSettings.SelectedStageType);
        ShowStageDetails();
    }

    private void EvBtnFullscreenAdsShow()
    {
        // Stops every coroutine on this component, including any pending delayed thanks or review
        // prompt, before the ad coroutine starts.
        StopAllCoroutines();

        TSingleton<MainMenuMusicManager>.singleton.FadeOut();

        EvBtnFullscreenAdsBack();

        StartCoroutine(DelayShowAdForShip());
    }

    IEnumerator DelayShowAdForShip()
    {
        // The flag blocks a second launch until the next application resume clears it.
        if (!m_bFullScreenAdsLaunched)
        {
            GameInput.IsActive = false;
            // Without the remove-ads purchase, there is a 1 s wait with input off before launch.
            if (!BillingManager.IAPRemoveAds)
                yield return new WaitForSeconds(1f);

            m_bFullScreenAdsLaunched = true;
            if (EventBtnShowAdsPressed != null)
            {
                EventBtnShowAdsPressed();
            }

            _DialogFullScreenAds.SetVisible(false);

            yield return new WaitForEndOfFrame();
            GameInput.IsActive = true;
            if (TSingleton<IDAdsManager>.singleton)
            {
                IDAdsManager.ShowAd("AdsForShip");
                // With the remove-ads purchase, the plane is granted right after ShowAd, through
                // the new-plane event.
                if (BillingManager.IAPRemoveAds && EventNewPlaneFromAd != null)
                {
                    EventNewPlaneFromAd();
                }
            }
        }

        yield return 0;
    }

    private void InitVIPs()
    {
        // Every VIP marker is turned off first, so at most one is active afterwards.
        for (int i = 0; i < m_Vips.Length; ++i)
            m_Vips[i].SetActive(false);

        if (Promocje.singleton != null && Promocje.singleton.isVipAvailable())
        {
            // The VIP stage is one-based: stage 3 turns on m_Vips[2], and values outside the array
            // are ignored.
            int nVipStage = Promocje.singleton.getVipStage() - 1;
            if (nVipStage >= 0 && nVipStage < m_Vips.Length)
                m_Vips[nVipStage].SetActive(true);
        }
    }

    private void InitStages()
    {
        for (int i = 0; i < _Stages.Length; i++)
        {
            // Stage numbers passed to Init are one-based.
            _Stages[i].Init(i + 1, this, GameSettings.EStageType.NORMAL);

            if (_Stages[i].Unlocked)
            {
                m_nUnlockedStages++;
            }

            // Any stage still flagged for an exclamation mark replays the unlocked popup with its
            // number.
            if (_Stages[i].ExclamationMarkVisible)
            {
                _TextAnimPopUpStageJustUnlocked.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_STAGE_UNLOCKED"), (i + 1).ToString("D2"));
                PopUpJustUnlockedVisible = true;
            }
        }

        // Only the first locked stage among the first TOTAL_NUM_STAGES - 2 stages is considered,
        // and the loop stops there whether or not that stage unlocks. It unlocks when the medals
        // suffice and the previous stage is completed, but poll and coming-soon stages are left to
        // the loops below.
        for (int i = 0; i < GlobalGameData.TOTAL_NUM_STAGES - 2; ++i)
        {
            if (!_Stages[i].Unlocked)
            {
                if (NumTotalMedals >= _Stages[i]._MedalsToUnlock && _Stages[i - 1].Completed)
                {
                    if (!_Stages[i].IsUnlockedByPoll &&  !_Stages[i]._CommingSoon)
                    {
                        _Stages[i].SetJustUnlocked();
                        m_nUnlockedStages++;
                    }
                }
                break;
            }
        }

        // Locked poll stages that are not marked coming soon are unlocked from stored votes, and
        // each success raises the unlocked count.
        for (int i = 0; i < _Stages.Length; ++i)
        {
            if (_Stages[i].IsUnlockedByPoll && !_Stages[i].Unlocked)
            {
                if (!_Stages[i]._CommingSoon)
                {
                    if(TryUnlockStage(i + 1))
                    {
                        m_nUnlockedStages++;
                    }
                }
            }
        }

        for (int i = 0; i < _Stages.Length; ++i)
        {
            // Coming-soon poll stages only get their progress icon updated and are never unlocked
            // here.
            if(_Stages[i].IsUnlockedByPoll && _Stages[i]._CommingSoon)
            {
                UpdateCommingSoonStageIcon(i + 1);
            }
        }

        for (int i = 0; i < _BonusStages.Length; i++)
        {
            _BonusStages[i].Init(i + 1, this, GameSettings.EStageType.BONUS);
        }

        // Among bonus stages, the first locked one becomes just unlocked once the medals suffice;
        // there is no previous-stage requirement.
        for (int i = 0; i < _BonusStages.Length; ++i)
        {
            if (!_BonusStages[i].Unlocked)
            {
                if (NumTotalMedals >= _BonusStages[i]._MedalsToUnlock)
                {
                    _BonusStages[i].SetJustUnlocked();
                }
                break;
            }
        }

        for (int i = 0; i < _TournamentStages.Length; i++)
        {
            _TournamentStages[i].Init(i + 1, this, GameSettings.EStageType.TOURNAMENT);
        }
    }

    public void TryUnlockStages()
    {
        // Tries the stage numbers TOTAL_NUM_STAGES - 2 and TOTAL_NUM_STAGES - 1 (one-based): with
        // 8 stages that is stages 6 and 7, at indices 5 and 6.
        if (TryUnlockStage(GlobalGameData.TOTAL_NUM_STAGES - 2))
        {
            m_nUnlockedStages++;
        }
        if (TryUnlockStage(GlobalGameData.TOTAL_NUM_STAGES - 1))
        {
            m_nUnlockedStages++;
        }
    }

    private bool TryUnlockStage(int nStageNr)
    {
        // Requires the previous stage's saved status to equal 2 and the completed missions to
        // cover this stage's medal requirement; the index nStageNr - 1 is this stage.
        if (PlayerPrefsWrapper.GetInt("Stage" + (nStageNr - 1) + "Status", 0) == 2 && GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumMedalsToUnlock <= TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum())
        {
            string strStatusKey = "Stage" + nStageNr + "Status";
            // A stage already at status 2 counts as unlocked with no vote check.
            if (PlayerPrefsWrapper.GetInt(strStatusKey, 0) != 2)
            {
                int nVotes;
                if (int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + nStageNr, "1"), out nVotes))
                {
                    // With enough votes, the stage is marked as voted and its progress bar hidden;
                    // it is flagged just unlocked only when its status was 0.
                    if(nVotes >= GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock)
                    { 
                        PlayerPrefsWrapper.SetInt("poll_level" + nStageNr + "_voted", 1);
                        GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(false, 0f);
                        if (PlayerPrefsWrapper.GetInt(strStatusKey, 0) == 0)
                        {
                            GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetJustUnlocked();
                        }           
                        return true;
                    }
                    else
                    {     
                        // Too few votes show the progress as a fraction (30 of 120 gives 0.25),
                        // and the stage's status key is deleted.
                        GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(true, (float)nVotes / (float)GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock);
                        PlayerPrefsWrapper.DeleteKey(strStatusKey);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        // When the requirement fails, the progress bar is hidden and the method returns false.
        GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(false, 0f);
        return false;
    }

    private bool UpdateCommingSoonStageIcon(int nStageNr)
    {
        // Follows the same checks as TryUnlockStage, but never flags the stage just unlocked;
        // enough votes show a full progress bar instead.
        if (PlayerPrefsWrapper.GetInt("Stage" + (nStageNr - 1) + "Status", 0) == 2 && GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumMedalsToUnlock <= TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum())
        {
            string strStatusKey = "Stage" + nStageNr + "Status";
            if (PlayerPrefsWrapper.GetInt(strStatusKey, 0) != 2)
            {
                int nVotes;
                if (int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + nStageNr, "1"), out nVotes))
                {
                    if (nVotes >= GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock)
                    {
                        PlayerPrefsWrapper.SetInt("poll_level" + nStageNr + "_voted", 1);
                        GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(true, 1f);

                        return true;
                    }
                    else
                    {
                        GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(true, (float)nVotes / (float)GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock);
                        PlayerPrefsWrapper.DeleteKey(strStatusKey);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(false, 0f);
        return false;
    }

    private void InitPollBar(int nStageIndex, int nNumVotesToUnlock)
    {
        int nMaxVotes = nNumVotesToUnlock;
        int nCurrentVotes = 0;
        // Records the one-based stage number for the vote button.
        m_nPollSelectedStage = (nStageIndex + 1);
        // Votes default to "1"; if the stored string fails to parse, nCurrentVotes stays 0.
        int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nPollSelectedStage, "1"), out nCurrentVotes);

        // The bar scale is the vote fraction, at least 0.15 and at most 1. With 200 needed, 20
        // votes give 0.1, raised to 0.15, and 150 votes give 0.75.
        float fScale = Mathf.Max(0.01f, Mathf.InverseLerp(0, nMaxVotes, Mathf.Min(nCurrentVotes, nNumVotesToUnlock)));
        fScale = Mathf.Clamp(fScale, 0.15f, 1);
        m_PollBar.transform.localScale = new Vector3(1, fScale, 1);

        // The displayed votes are held to at most three below the target: with 200 needed, 150
        // votes show "75%", while 250 show "98%" with 3 to go.
        nCurrentVotes = Mathf.Clamp(nCurrentVotes, 0, nMaxVotes - 3);
        m_PollResultText.text = Mathf.FloorToInt(Mathf.InverseLerp(0, nMaxVotes, nCurrentVotes) * 100f) + "%  ";
        // The percentage label sits at the bar's right edge, one unit toward the camera on z.
        m_PollResultText.transform.position = m_PollBar.renderer.bounds.center + Vector3.right * m_PollBar.renderer.bounds.size.x * 0.5f + new Vector3(0, 0, -1);

        m_PollSectorText.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(m_orgPollSectorText), nStageIndex + 1);
        // The vote and to-go numbers are wrapped in color rich-text tags before formatting.
        m_PollPilotsText.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(m_orgPilotsText), "<color=#f7ca4d>" + nCurrentVotes.ToString() + "</color>");
        m_PollToGoText.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(m_orgToGoText), "<color=#b0fbef>" + (nMaxVotes - nCurrentVotes).ToString() + "</color>");
    }

    private bool PopUpJustUnlockedVisible
    {

        set
        {
            if (value)
            {

                // Rewinding before playing restarts the animation from its first frame even if it
                // has already played.
                _AnimPopUpStageJustUnlocked.Rewind("StageUnlockedIn");
                _AnimPopUpStageJustUnlocked.Play("StageUnlockedIn");
            }
            else
            {
                _AnimPopUpStageJustUnlocked.Rewind("StageUnlockedOut");
                _AnimPopUpStageJustUnlocked.Play("StageUnlockedOut");
            }
        }
    }

    public void AskForReview()
    {
        StartCoroutine(DelayedAskForReview());
    }

    IEnumerator DelayedAskForReview()
    {
        // Waits one second, then prompts only when the state is 2. Any positive state is then set
        // to 1, which the setter also saves, so one setting of 2 gives at most one prompt.
        yield return new WaitForSeconds(1);
        if (AskForReviewActivated > 0)
        {
            string title = TSingleton<LocalizationManager>.singleton.GetText("ID_M_091");
            string message = TSingleton<LocalizationManager>.singleton.GetText("ID_M_092");

            if (AskForReviewActivated == 2)
            {                
                EtceteraWrapper.AskForReview(0, 0f, 24f, title, message, "YOUR_APP_STORE_ID", false);
            }
            AskForReviewActivated = 1;
        }
    }

    private void EvTournamentStateChanged(TournamentStageData cTournament)
    {
        // Reacts only while a tournament is selected: unlocked and active gives ACTIVE, unlocked
        // and inactive gives DISABLED_ACTIVE, and locked gives DISABLED.
        if (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT)
            SetStartStageButtonState(cTournament.Unlocked ? (cTournament.IsTournamentActive ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED_ACTIVE) : ButtonStartGame.EState.DISABLED);
    }

    [ContextMenu("MoveItems")]
    public void MoveItems()
    {
        // An editor menu action that rotates the component list so the last element comes first:
        // [A, B, C] becomes [C, A, B]. It expects at least one component.
        List<TDialogComponent> components = new List<TDialogComponent>(_Components);
        components.RemoveAt(components.Count - 1);

        components.Insert(0, _Components[_Components.Length - 1]);

        _Components = components.ToArray();
    }
}
