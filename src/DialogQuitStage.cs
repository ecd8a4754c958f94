/*
 * Runs the in-stage pause dialog. It mirrors the options controls for volume and control type,
 * shows the selected stage's name, difficulty multiplier and mission list, and handles quitting to
 * the main menu or restarting. Main Menu and Restart store the pressed button's name in
 * m_strNextAction and open an are-you-sure panel. Yes raises a static event and fades the screen
 * in, and EvFadeScreenEndShowing carries out the stored action once the fade ends. The mission
 * details are refreshed each time Stage.EventStartGame fires, and the static events let listeners
 * outside the dialog react to each step.
 */
using UnityEngine;
using System;
using System.Collections;

public class DialogQuitStage : TDialog
{
    // ----------------------------------------
    // EVENTS
    // ----------------------------------------
    public static event Action EventQuitStage;
    public static event Action EventRestartStage;
    /// <summary>
    /// The three Btn events fire at the moment of choice: main menu and restart once Yes is
    /// confirmed, resume when the dialog closes.
    /// </summary>
    public static event Action EventBtnMainMenuPressed;
    public static event Action EventBtnRestartPressed;
    public static event Action EventBtnResumePressed;
    // ----------------------------------------
    // CLASSES
    // ----------------------------------------
    [System.Serializable]
    public class MissionData
    {
        public TextMesh _Description;
        public Renderer _StatusIcon;

        /// <summary>
        /// Filled in Awake from the icon's starting material, so an icon switched to the completed
        /// material can be put back.
        /// </summary>
        public Material _MaterialMissionNotCompleted;
    }

    // ----------------------------------------
    // ATTRIBUTES
    // ----------------------------------------
    private TDialogComponent            m_CoLastBtnPressed;
    public SliderHorizontal             _SliderMusic;
    public SliderHorizontal             _SliderSfx;
    public SliderHorizontal             _SliderControl;
    public TCheckBox[]                  _ControlTypeCheckBox;
    public TextMesh                     _TextNumShips;
    public DialogAnimInOutNormalized    _AnimAreYouSure;

    private float                       m_fMusicVolume = 1.0f;
    private float                       m_fSfxVolume = 1.0f;

    /// <summary>
    /// Holds "BtnMainMenu" or "BtnRestart" from the Main Menu or Restart press until the end of the
    /// fade; it is written only while the confirmation panel is hidden.
    /// </summary>
    private string                      m_strNextAction;

    // Details 
    public string       _StageLocalizationID;
    public string       _BonusStageLocalizationID;
    public string       _TournamentLocalizationID;

    public Color        _ColorMissionCompleted;
    public Color        _ColorMissionNotCompleted;

    public TextMesh     _DetailsStageName;
    public TextMesh     _DetailsDifficultyMultiplier;
    public GameObject   _DifficultyData_Default;
    public GameObject   _DifficultyData_Hard;
    public GameObject   _DifficultyData_Insine;
    public MissionData[] _MissionsDetails;

    // ----------------------------------------
    // PROPERTIES
    // ----------------------------------------
    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;

            // On show, the hangar count is refreshed first and written as count/max; for example,
            // 3 of 5 ships gives "3/5".
            if(value)
            {
                TSingleton<Hangar>.singleton.UpdateNumPlanesInHangar();
                _TextNumShips.text = TSingleton<Hangar>.singleton.NumPlanesInHangar + "/" + TSingleton<Hangar>.singleton._MaxNUmPlanesInhangar;
            }
            else
            {
                // Hiding stops every coroutine of the dialog, which ends FadeInMusicVolume if it
                // is running.
                StopAllCoroutines();
            }
        }
    }

	public DialogQuitStage()
	{
    }
	
    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    public override void Awake()
    {
        base.Awake();

        for(int i = 0; i < _MissionsDetails.Length; ++i)
        {
            _MissionsDetails[i]._MaterialMissionNotCompleted = _MissionsDetails[i]._StatusIcon.material;
        }

        m_fSfxVolume   = GameSettings.SfxVolume;
        m_fMusicVolume = GameSettings.MusicVolume;

        // Stage.EventStartGame is static, so the subscription is removed in OnDestroy; without
        // that, a destroyed dialog would still be called.
        Stage.EventStartGame += EvStartGame;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Stage.EventStartGame -= EvStartGame;
    }
     
    protected override void Start()
    {
        base.Start();
      
        // Applies the saved control type and volumes, then hooks the slider handlers so that only
        // later moves are saved.
        SelectControlType(GameSettings.ControlType);
   
        _SliderMusic.Value = m_fMusicVolume;
        _SliderMusic.EventValueChanged += EvMusicVolumeChanged;

        _SliderSfx.Value = m_fSfxVolume;
        _SliderSfx.EventValueChanged += EvSfxVolumeChanged;

        _SliderControl.EventBtnUp    += EvSliderControlUp;
        _SliderControl.EventBtnClick += EvSliderControlClick;
    }
    
    /// <summary>
    /// Only A and B are mapped here, so the pause dialog offers TOUCH and RELATIVE_TOUCH; other
    /// names are ignored apart from being recorded.
    /// </summary>
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        m_CoLastBtnPressed = coDialogComponent;

        switch(coDialogComponent.name)
        {
            case "BtnMainMenu"     : EvBtnMainMenuPressed(); break;
            case "BtnRestart"      : EvBtnRestartPressed(); break;
            case "BtnResume"       : EvBtnResumePressed(); break;
            case "BtnYes"          : EvBtnYesPressed(); break;
            case "BtnNo"           : EvBtnNoPressed(); break;
            case "A"               : SelectControlType(GameSettings.EControlType.TOUCH); break;
            case "B"               : SelectControlType(GameSettings.EControlType.RELATIVE_TOUCH); break;
        }
    }

    /// <summary>
    /// A tap with no movement flips both Value and PrevValue between 0 and 1, so the release
    /// handler sees no drag.
    /// </summary>
    private void EvSliderControlClick()
    {
        if(_SliderControl.Value == _SliderControl.PrevValue)
        {
            if(_SliderControl.Value <= 0.5f)
            {
                _SliderControl.Value     = 1.0f;
                _SliderControl.PrevValue = 1.0f;
            }
            else
            {
                _SliderControl.Value     = 0.0f;
                _SliderControl.PrevValue = 0.0f;
            }
        }
    }

    /// <summary>
    /// A drag snaps to the end it moved toward, e.g. PrevValue 0 and Value 0.3 gives 1 and
    /// RELATIVE_TOUCH; a release with no movement uses the 0.5 threshold.
    /// </summary>
    private void EvSliderControlUp()
    {
        if(_SliderControl.Value != _SliderControl.PrevValue)
        {
            _SliderControl.Value = _SliderControl.Value - _SliderControl.PrevValue >= 0 ? 1.0f : 0.0f;
        }

        if(_SliderControl.Value <= 0.5f)
        {
            SelectControlType(GameSettings.EControlType.TOUCH);
        }
        else
        {
            SelectControlType(GameSettings.EControlType.RELATIVE_TOUCH);
        }
    }

    /// <summary>
    /// The checkbox index equals the enum's integer value; TOUCH sets the switch to 0, any other
    /// type sets it to 1, and the choice is saved at once.
    /// </summary>
    private void SelectControlType(GameSettings.EControlType eControlType)
    {
        for(int i = 0; i < _ControlTypeCheckBox.Length; ++i)
        {
            _ControlTypeCheckBox[i].Selected = (i == (int)eControlType);
        }

        if(eControlType == GameSettings.EControlType.TOUCH)
        {
            _SliderControl.Value     = 0.0f;
            _SliderControl.PrevValue = 0.0f;
        }
        else
        {
            _SliderControl.Value     = 1.0f;
            _SliderControl.PrevValue = 1.0f;
        }

        GameSettings.ControlType = eControlType;
    }

    /// <summary>
    /// Music volume is only saved here; unlike the options dialog, no music manager is updated.
    /// </summary>
    private void EvMusicVolumeChanged(float fVolume)
    {
        GameSettings.MusicVolume = fVolume;
    }

    private void EvSfxVolumeChanged(float fVolume)
    {
        GameSettings.SfxVolume = fVolume;
    }

    /// <summary>
    /// Ignored while the confirmation panel is visible, so a second press cannot replace the
    /// pending action; Restart follows the same rule.
    /// </summary>
    private void EvBtnMainMenuPressed()
    {
        if(!_AnimAreYouSure.Visible)
        {
            m_strNextAction = m_CoLastBtnPressed.name;
            ShowConfirm(true);
        }
    }

    private void EvBtnRestartPressed()
    {
        if(!_AnimAreYouSure.Visible)
        {
            m_strNextAction = m_CoLastBtnPressed.name;
            ShowConfirm(true);
        }
    }

    /// <summary>
    /// Does nothing unless the confirmation panel reports IsActive. The fade-end handler is
    /// subscribed before the fade starts. For the main menu it also starts raising the listener
    /// volume and adds EvEndFadingToMainMenu, which hides this dialog when the fade ends.
    /// </summary>
    private void EvBtnYesPressed()
    {
        if(_AnimAreYouSure.IsActive)
        {
            FadeScreen.EventEndShowing += EvFadeScreenEndShowing;

            if(m_strNextAction == "BtnMainMenu")
            {
                StartCoroutine(FadeInMusicVolume());
                if(EventBtnMainMenuPressed != null)
                {
                    EventBtnMainMenuPressed();
                }

                FadeScreen.EventEndShowing += EvEndFadingToMainMenu;
            }
            else
            {
                if(EventBtnRestartPressed != null)
                {
                    EventBtnRestartPressed();
                }
            }

            // The fade time is reset to the default before showing, so a time set earlier through
            // SetFadeTime does not carry into this fade.
            TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
            TSingleton<FadeScreen>.singleton.Visible = true;
        }
    }

    /// <summary>
    /// One-shot handler that unsubscribes itself and hides the dialog when the fade to the main
    /// menu ends.
    /// </summary>
    private void EvEndFadingToMainMenu()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToMainMenu;
        SetVisible(false);
    }

    private void EvBtnNoPressed()
    {
        if(_AnimAreYouSure.IsActive)
        {
            ShowConfirm(false);
        }
    }

    /// <summary>
    /// Escape first closes the confirmation panel if it is visible, and only otherwise resumes.
    /// </summary>
    public override void EvKeyESCPressed()
    {
        if(_AnimAreYouSure.Visible)
        {
            EvBtnNoPressed();
        }
        else
        {
            EvBtnResumePressed();
        }
    }

    /// <summary>
    /// Hiding through the Visible property also stops any running coroutines before listeners are
    /// told about the resume.
    /// </summary>
    private void EvBtnResumePressed()
    {
        Visible = false;
        
        if(EventBtnResumePressed != null)
        {
            EventBtnResumePressed();
        }
    }

    /// <summary>
    /// Unsubscribes itself so each confirmed action runs once, and puts Time.timeScale back to 1
    /// before acting on m_strNextAction.
    /// </summary>
    private void EvFadeScreenEndShowing()
    {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Time.timeScale = 1.0f;
        
        switch(m_strNextAction) 
        {
            case "BtnMainMenu":
                if(EventQuitStage != null)
                {
                    EventQuitStage();
                }

                // When leaving to the menu, a ShowTutorial value of 2 is changed to 1 and recorded
                // as a shop tutorial launch; other values are left as they are.
                if(SaveGame.ShowTutorial == 2)
                {
                    SaveGame.ShowTutorial = 1;
                    GameStatistics.ShopTutorialLaunched();
                }
                TSingleton<DialogManager>.singleton.HideDialog("DialogGamePanel");
                TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");

                IDAdsManager.ShowAd("StageSelector");

                TSingleton<FadeScreen>.singleton.Visible = false;
                AudioListener.volume = 1.0f;
                break; 
            
            case "BtnRestart":
                if(EventRestartStage != null)
                {
                    EventRestartStage();
                }
                // Reloads the scene whose name is the selected stage name.
                Application.LoadLevel(GameSettings.SelectedStageName);
                break; 
            
            case "BtnResume": 
                break;
        }
        // The listener volume is set to full on every path, whatever level the fade-in coroutine
        // had reached.
        AudioListener.volume = 1.0f;
    }

    /// <summary>
    /// Yes and No are enabled only while the confirmation is shown, and every other TButton is set
    /// the opposite way. Components that are not a TButton give null from the cast and are skipped.
    /// </summary>
    private void ShowConfirm(bool bShow)
    {
        for(int i = 0; i < _Components.Length; ++i)
        {
            TButton comp = _Components[i] as TButton;

            if(comp)
            {
                if((comp.name != "BtnYes") && (comp.name != "BtnNo"))
                {
                    comp.Enabled = !bShow;
                }
                else
                {
                    comp.Enabled = bShow;
                }
            }
        }

        if(bShow)
        {
            _AnimAreYouSure.Visible = true;
        }
        else
        {
            _AnimAreYouSure.Visible = false;
        }
    }


    /// <summary>
    /// The base multiplier comes from the difficulty, plus one for each completed mission. For
    /// example, Hard with 2 missions completed gives 6 + 2 = 8; a difficulty not in the switch
    /// starts at 0.
    /// </summary>
    public int GetMultiplier(EGameDifficulty eDifficulty)
    {
        int iMultiplier = 0;

        switch(eDifficulty)
        {
            case EGameDifficulty.Default: iMultiplier = 1; break;
            case EGameDifficulty.Hard  : iMultiplier = 6; break;
            case EGameDifficulty.Insane: iMultiplier = 11; break;
        }

        for(int i = 0; i < TSingleton<MissionsManager>.singleton._Missions.Length; ++i)
        {
            iMultiplier += TSingleton<MissionsManager>.singleton._Missions[i].Completed ? 1 : 0;
        }

        return iMultiplier;
    }

    private void UpdateDetails()
    {
        // The difficulty block is shown only for the selected difficulty, and on Default only once
        // all missions are complete.
        bool isVisible = GameSettings.SelectedDifficulty != EGameDifficulty.Default || TSingleton<MissionsManager>.singleton.AllMissionCompleted;
        switch(GameSettings.SelectedDifficulty)
        {
            case EGameDifficulty.Default : 
                _DifficultyData_Default.SetActive(isVisible);
                _DifficultyData_Hard.SetActive(false);
                _DifficultyData_Insine.SetActive(false);
                break;
            case EGameDifficulty.Hard    :           
                _DifficultyData_Default.SetActive(false);
                _DifficultyData_Hard.SetActive(isVisible);
                _DifficultyData_Insine.SetActive(false);
                break; 
            case EGameDifficulty.Insane  : 
                _DifficultyData_Default.SetActive(false);
                _DifficultyData_Hard.SetActive(false);
                _DifficultyData_Insine.SetActive(isVisible);
                break; 
        }
        // The stage number is padded to two digits, so stage 3 shows as the localized name
        // followed by "03".
        _DetailsStageName.text              = TSingleton<LocalizationManager>.singleton.GetText(GetStageNameID(GameSettings.SelectedStageType)) + " " + GameSettings.SelectedStage.ToString("D2");
        _DetailsDifficultyMultiplier.text   = "x" + GetMultiplier(GameSettings.SelectedDifficulty);

        // Rows beyond the number of missions are hidden; rows that have a mission get its text,
        // color and icon.
        for(int i = 0; i < _MissionsDetails.Length; ++i)
        {
            if(i < TSingleton<MissionsManager>.singleton._Missions.Length)
            {
                _MissionsDetails[i]._Description.gameObject.SetActive(true);
                _MissionsDetails[i]._Description.text = TSingleton<MissionsManager>.singleton._Missions[i].Description;

                if(TSingleton<MissionsManager>.singleton._Missions[i].Completed)
                {
                    // Copies the text's current alpha into the stored color before applying it, so
                    // the alpha the text already has is kept; the serialized color field is
                    // changed in place.
                    _ColorMissionCompleted.a = _MissionsDetails[i]._Description.color.a;
                    _MissionsDetails[i]._Description.color = _ColorMissionCompleted;
                    Util.SetMaterialKeepAlpha(_MissionsDetails[i]._StatusIcon, TSingleton<MissionsManager>.singleton._Missions[i]._MaterialIconMissionCompleted);
                }
                else
                {
                    _ColorMissionNotCompleted.a = _MissionsDetails[i]._Description.color.a;
                    _MissionsDetails[i]._Description.color = _ColorMissionNotCompleted;
                    Util.SetMaterialKeepAlpha(_MissionsDetails[i]._StatusIcon, _MissionsDetails[i]._MaterialMissionNotCompleted);
                }
            }
            else
            {
                _MissionsDetails[i]._Description.gameObject.SetActive(false); 
            }
        }    
    }

    /// <summary>
    /// Maps a stage type to its localization ID; an unknown type logs an error and falls back to
    /// the normal stage ID.
    /// </summary>
    private string GetStageNameID(GameSettings.EStageType eStageType)
    {
        switch(eStageType)
        {
            case GameSettings.EStageType.BONUS      : return _BonusStageLocalizationID;
            case GameSettings.EStageType.NORMAL     : return _StageLocalizationID;
            case GameSettings.EStageType.TOURNAMENT : return _TournamentLocalizationID;
        }

        Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
        return _StageLocalizationID;
    }

    private void EvStartGame()
    {
        UpdateDetails();
    }

    /// <summary>
    /// Moves the listener volume 60% of the remaining gap toward 1 each frame, e.g. 0.2, 0.68,
    /// 0.872. The loop never ends by itself and runs until the dialog's coroutines are stopped.
    /// </summary>
    public IEnumerator FadeInMusicVolume()
    {
        while(true)
        {
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 1.0f, 0.6f);
            yield return null;
        }
    }
}
