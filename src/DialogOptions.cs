/*
 * Runs the options dialog. On start it reads the stored music, sound and control settings into its
 * sliders and check boxes, and from then on it writes every change straight back to GameSettings.
 * Two sliders work as two-position switches, one for cloud saving and one for control type, and
 * they snap to 0 or 1 on release or click. Resume, Help and Credits fade the screen in and
 * remember which button was pressed, and the next screen is chosen when the fade ends. The
 * handlers share m_COLastPressedButton and each switch's Value/PrevValue pair, so every handler
 * that changes a switch's state resets both values.
 */
using UnityEngine;
using System.Collections;

public class DialogOptions : TDialog
{
    // ----------------------------------------
    // ATTRIBUTES
    // ----------------------------------------
    private TDialogComponent            m_COLastPressedButton;
    public TCheckBox[]                  _ControlTypeCheckBox;
    public SliderHorizontal             _SliderMusic;
    public SliderHorizontal             _SliderSfx;
    public SliderHorizontal             _SliderCloud;
    public SliderHorizontal             _SliderControl;
    public TButton                      _BtnRestorePurchases;
    public GameObject                   _RootCloud;

    private float m_fMusicVolume = 1.0f;
    private float m_fSfxVolume = 1.0f;

	public DialogOptions()
	{
    }
	
    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    public override void Awake()
    {
        base.Awake();

        // The volumes are cached here and applied to the sliders in Start.
        m_fSfxVolume = GameSettings.SfxVolume;
        m_fMusicVolume = GameSettings.MusicVolume;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the fade handler in case the dialog is destroyed while a fade it started is
        // still running; otherwise the handler removes itself when the fade ends.
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
    }
     
    protected override void Start()
    {
        base.Start();
      
        SelectControlType(GameSettings.ControlType);

        //Turn ON visiblity of the fade screen 
        TSingleton<FadeScreen>.singleton.SetVisble(true);
     
        //Turn OFF slowly the fade screen
        TSingleton<FadeScreen>.singleton.Visible = false;
        Visible = true;

        _SliderMusic.Value = m_fMusicVolume;
        // The handler is attached only after the saved value is assigned; from then on each slider
        // move is written to GameSettings.
        _SliderMusic.EventValueChanged += EvMusicVolumeChanged;

        _SliderSfx.Value = m_fSfxVolume;
        _SliderSfx.EventValueChanged += EvSfxVolumeChanged;
     
        GameInput.IsActive = true;
        // Applies the saved cloud state through the same path as the buttons. That path also calls
        // EnableCloud or DisableCloud and, when cloud is on, records the cloud statistic.
        if (IDCloudWrapper.CloudEnabled)
        {
            EvBtnCloudOnPressed();
        }
        else
        {
            EvBtnCloudOffPressed();
        }

        // The slider handlers are hooked after the initial cloud state is applied, and that
        // initial state sets Value and PrevValue directly.
        _SliderCloud.EventBtnUp += EvSliderCloudUp;
        _SliderCloud.EventBtnClick += EvSliderCloudClick;

        _SliderControl.EventBtnUp += EvSliderControlUp;
        _SliderControl.EventBtnClick += EvSliderControlClick;

        // The cloud controls are hidden only after setup, so their state is still initialised.
        _RootCloud.SetActive(false);
    }

    /// <summary>
    /// Snaps the cloud switch on release: any drag jumps to the end it moved toward, and the result
    /// turns cloud on or off. For example, PrevValue 0 and Value 0.3 gives 1 (on), while PrevValue
    /// 1 and Value 0.8 gives 0 (off). A release with no movement keeps Value and falls through to
    /// the 0.5 threshold.
    /// </summary>
    private void EvSliderCloudUp()
    {
        if(_SliderCloud.Value != _SliderCloud.PrevValue)
        {
            _SliderCloud.Value = _SliderCloud.Value - _SliderCloud.PrevValue >= 0 ? 1.0f : 0.0f;
        }

        if(_SliderCloud.Value <= 0.5f)
        {
            EvBtnCloudOffPressed();
        }
        else
        {
            EvBtnCloudOnPressed();
        }
    }

    /// <summary>
    /// Turns a tap without movement into a toggle: when Value still equals PrevValue, both flip
    /// between 0 and 1, so a later comparison sees no drag.
    /// </summary>
    private void EvSliderCloudClick()
    {
        if(_SliderCloud.Value == _SliderCloud.PrevValue)
        {
            if(_SliderCloud.Value <= 0.5f)
            {
                _SliderCloud.Value     = 1.0f;
                _SliderCloud.PrevValue = 1.0f;
            }
            else
            {
                _SliderCloud.Value     = 0.0f;
                _SliderCloud.PrevValue = 0.0f;
            }
        }
    }

    /// <summary>
    /// Uses the same snapping rule as the cloud switch, with 0 mapped to TOUCH and 1 to
    /// RELATIVE_TOUCH; in this dialog JOYSTICK can be chosen only through the C button.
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
    /// Records the pressed component before dispatching on its GameObject name. Names not listed
    /// are ignored, but they still become the last pressed button.
    /// </summary>
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        m_COLastPressedButton = coDialogComponent;

        switch(coDialogComponent.name)
        {
            case "BtnResume"       : EvBtnResumePressed(); break;
            case "BtnNextLang"     : EvBtnNextLangPressed(); break;
            case "BtnPrevLang"     : EvBtnPrevLangPressed(); break;
            case "BtnCredits"      : EvBtnCreditsPressed(); break;
            case "BtnHelp"         : EvBtnHelpPressed(); break;
            case "A"               : SelectControlType(GameSettings.EControlType.TOUCH); break;
            case "B"               : SelectControlType(GameSettings.EControlType.RELATIVE_TOUCH); break;
            case "C"               : SelectControlType(GameSettings.EControlType.JOYSTICK); break;
            case "BtniCloudON"     : EvBtnCloudOnPressed(); break;
            case "BtniCloudOFF"    : EvBtnCloudOffPressed(); break;
            case "BtnRestorePurchases" : EvBtnRestorePurchasesPressed(); break;
        }
    }

    /// <summary>
    /// Turns cloud on, shows the On button in its touched look and the Off button in its released
    /// look, and sets both Value and PrevValue to 1 so the switch reads as on with no pending drag.
    /// Only enabling is recorded in GameStatistics.
    /// </summary>
    private void EvBtnCloudOnPressed()
    {
        TSingleton<IDCloudManager>.singleton.EnableCloud();

        TButton BtniCloudON  = GetDialogComponent("BtniCloudON") as TButton;
        BtniCloudON._GameObjectOnTouchDown.SetActive(true);
        BtniCloudON._GameObjectOnTouchUp.SetActive(false);

        TButton BtniCloudOFF = GetDialogComponent("BtniCloudOFF") as TButton;
        BtniCloudOFF._GameObjectOnTouchDown.SetActive(false);
        BtniCloudOFF._GameObjectOnTouchUp.SetActive(true);

        _SliderCloud.Value = 1;
        _SliderCloud.PrevValue = 1;

        GameStatistics.CloudEnabled();
    }

    /// <summary>
    /// Mirrors the On handler with the two button looks swapped and the switch set to 0.
    /// </summary>
    private void EvBtnCloudOffPressed()
    {
        TSingleton<IDCloudManager>.singleton.DisableCloud();

        TButton BtniCloudON  = GetDialogComponent("BtniCloudON") as TButton;
        BtniCloudON._GameObjectOnTouchDown.SetActive(false);
        BtniCloudON._GameObjectOnTouchUp.SetActive(true);

        TButton BtniCloudOFF = GetDialogComponent("BtniCloudOFF") as TButton;
        BtniCloudOFF._GameObjectOnTouchDown.SetActive(true);
        BtniCloudOFF._GameObjectOnTouchUp.SetActive(false);

        _SliderCloud.Value = 0;
        _SliderCloud.PrevValue = 0;
    }

    /// <summary>
    /// Input is switched off for half a second and turned back on before
    /// RestoreCompletedTransactions is called.
    /// </summary>
    IEnumerator RestorePurchases()
    {
        GameInput.IsActive = false;
        yield return new WaitForSeconds(0.5f);
        GameInput.IsActive = true;

        TSingleton<IDInAppManager>.singleton.RestoreCompletedTransactions();
    }

    private void EvBtnRestorePurchasesPressed()
    {
        StartCoroutine(RestorePurchases());
    }

    /// <summary>
    /// Sets the ShowStageSelector preference and fades the screen in; the switch to the level
    /// loading screen happens later, in EvFadeScreenEndShowing.
    /// </summary>
    private void EvBtnResumePressed()
    {
        PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);

        TSingleton<FadeScreen>.singleton.Visible = true;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
    }

    private void EvBtnCreditsPressed()
    {
        TSingleton<FadeScreen>.singleton.Visible = true;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
    }

    private void EvBtnHelpPressed()
    {
        TSingleton<FadeScreen>.singleton.Visible = true;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
    }

    /// <summary>
    /// Runs once per fade because it unsubscribes itself first. The dialog hides, the last pressed
    /// button's name picks the next screen, and each listed branch then fades the screen back out
    /// over it.
    /// </summary>
    public void EvFadeScreenEndShowing()
    {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Visible = false;

        switch(m_COLastPressedButton.name)
        {
            case "BtnResume": 
            {
                TSingleton<LevelLoadingScreen>.singleton.Visible = true;
                TSingleton<FadeScreen>.singleton.Visible = false;
                break; 
            }
           
            case "BtnHelp"  : 
            {
                TSingleton<DialogManager>.singleton.ShowDialog("DialogHelp");
                TSingleton<FadeScreen>.singleton.Visible = false;
                break; 
            }

            case "BtnCredits":
            {
                TSingleton<DialogManager>.singleton.ShowDialog("DialogCredits");
                TSingleton<FadeScreen>.singleton.Visible = false;
                break;
            }
        }
    }

    /// <summary>
    /// Steps to the next language by adding 1 to the enum value and wraps from INDONESIAN back to
    /// ENGLISH; the previous-language handler does the reverse. Stepping this way relies on the
    /// languages between those two having consecutive values.
    /// </summary>
    private void EvBtnNextLangPressed()
    {
        if(TSingleton<LocalizationManager>.singleton.SelectedLanguage == LocalizationManager.ELanguageID.INDONESIAN)
        {
            TSingleton<LocalizationManager>.singleton.LoadLanguage(LocalizationManager.ELanguageID.ENGLISH);
        }
        else
        {
            TSingleton<LocalizationManager>.singleton.LoadLanguage(TSingleton<LocalizationManager>.singleton.SelectedLanguage + 1);
        }
    }

    private void EvBtnPrevLangPressed()
    {
        if(TSingleton<LocalizationManager>.singleton.SelectedLanguage == LocalizationManager.ELanguageID.ENGLISH)
        {
            TSingleton<LocalizationManager>.singleton.LoadLanguage(LocalizationManager.ELanguageID.INDONESIAN);
        }
        else
        {
            TSingleton<LocalizationManager>.singleton.LoadLanguage(TSingleton<LocalizationManager>.singleton.SelectedLanguage - 1);
        }
    }

    /// <summary>
    /// Routes Escape through the Resume path and sets the last pressed button, so the fade-end
    /// handler takes the BtnResume branch.
    /// </summary>
    public override void EvKeyESCPressed()
    {
        m_COLastPressedButton = GetDialogComponent("BtnResume");
        EvBtnResumePressed();
    }

    /// <summary>
    /// Music changes take effect at once on the menu music and are also saved; sound effect changes
    /// are only saved.
    /// </summary>
    private void EvMusicVolumeChanged(float fVolume)
    {
        TSingleton<MainMenuMusicManager>.singleton.Volume = fVolume;
        GameSettings.MusicVolume = fVolume;
    }

    private void EvSfxVolumeChanged(float fVolume)
    {
        GameSettings.SfxVolume = fVolume;
    }

    /// <summary>
    /// Selects only the checkbox whose index equals the enum's integer value, sets the control
    /// switch to 0 for TOUCH and to 1 for any other type, and saves the choice. Setting PrevValue
    /// as well keeps the next release from being read as a drag.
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
}
