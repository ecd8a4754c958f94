/*
 * Runs the in-game HUD. A touch that hits no button hides the slow-motion overlay and may start
 * the joystick, and lifting every finger brings the overlay back. While `_FadePause` is visible,
 * `Update` eases `Time.timeScale` and `AudioListener.volume` toward pause values. The overlay
 * shows one power-up cluster from `_PowerUpBtnsSet`, picked and placed from the ship's screen
 * position, with slot bars that mirror the `SaveGame` counts. Static game events, added in `Awake`
 * and removed in `OnDestroy`, refresh counts, the points bar and the end-of-stage buttons, and
 * button presses go out through this class's own static events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// `ButtonPressed` dispatches on component names, so those strings must match the child object
/// names in the scene. "BtnMagaBomb" is spelled the same way in `InitPowerUpBtnsSet`.
/// </summary>
public class DialogGamePanel : TDialog
{
    /// <summary>
    /// One full copy of the power-up button cluster. Several exist, but most handlers touch only
    /// the entry at `m_nSelectedSetBtnsPowerUp`. `InitPowerUpBtnsSet` can fill these references
    /// from the children of `_PowerUpBtnsRoot`.
    /// </summary>
    [System.Serializable]
    public class PowerUpBtnsSet
    {
        /// <summary>
        /// `UpdateBtnsPowerUpPosition` moves this transform to the ship, and
        /// `UpdateBtnsPowerUpOrientation` activates it only for the selected set.
        /// </summary>
        public Transform    _PowerUpBtnsRoot;
        
        /// <summary>
        /// `SetPowerUpLaserColor` changes the RGB of the circle and icon but leaves their alpha
        /// alone, so an ongoing fade is not overwritten.
        /// </summary>
        public Renderer     _RendererBtnLaserCircle;
        public Renderer     _RendererBtnLaser;
        public TButton      _BtnLaser;
        /// <summary>
        /// Its current `Alpha` scales the slot colours in `InitLaserSlots`, and `InitLaserSlots`
        /// records a per-slot maximum alpha on it.
        /// </summary>
        public DialogFadeInOut _FadeLaser;
        
        public Renderer     _RendererBtnMegaBombCircle;
        public Renderer     _RendererBtnMegaBomb;
        public TButton      _BtnMegaBomb;
        public DialogFadeInOut _FadeMegaBomb;

        public Renderer     _RendererBtnEnergyShieldCircle;
        public Renderer     _RendererBtnEnergyShield;
        public TButton      _BtnEnergyShield;
        public DialogFadeInOut _FadeEnergyShield;
        
        /// <summary>
        /// Shown only while the overlay is up (`EnableSlowMotion`), hidden by `DisableSlowMotion`
        /// and `EvQuitStage`. `EvPlayerHealthChanged` writes its health text.
        /// </summary>
        public DialogFadeInOut _ShipInfo;
        public TextMesh     _ShipInfoHealthPercent;
        
        /// <summary>
        /// Slot bars: `Init*Slots` lights index i with the active material when i is below the
        /// clamped count, and gives the rest the not-active material.
        /// </summary>
        public Renderer[]   _LaserSlots;
        public Renderer[]   _EnergyShieldSlots;
        public Renderer[]   _MegaBombSlots;
    }
    /// <summary>
    /// Colour pair for one fire-rate pip. `InitFireRateSlots` uses `_ColorActive` for the first N
    /// pips and `_ColorNotActive` for the rest.
    /// </summary>
    [System.Serializable]
    public class FirerateData
    {
        public Renderer _Renderer;
        public Color _ColorActive;
        public Color _ColorNotActive;
        /// <summary>
        /// `InitFireRateSlots` starts blinking only on the highest active pip, and
        /// `DisableSlowMotion` stops every pip.
        /// </summary>
        public BlinkRenderer _BlinkRenderer;
    };
    public TButton                  _BtnNext;
    public TButton                  _BtnPause;    
    public GameObject               _RootCollectedStars;
    /// <summary>
    /// Receives a touch ID from `EvMouseButtonDown` or `EvEndAnimFlyIntoStage`, and only while
    /// `m_bCanShowJoystick` is set.
    /// </summary>
    public EasyJoystick             _Joystick;
    
    public TextMesh                 _PornoLevel;
    public TextMesh                 _TextNumStarsCollected;
    
    /// <summary>
    /// Only the RGB of these colours reaches the renderers, because `SetPowerUpLaserColor` and
    /// `SetPowerUpShieldColor` keep each renderer's existing alpha.
    /// </summary>
    public Color                    _ColorLaserNotActive;
    public Color                    _ColorLaserActive;
    public Color                    _ColorMegabombNotActive;    
    public Color                    _ColorEnergyShieldNotActive;
    public Color                    _ColorEnergyShieldActive;
    public Color                    _ColorCircleNotActive;
    public Color                    _ColorCircleActive;
    public Color                    _ColorLineNotActive;
    public Color                    _ColorLineActive;

    /// <summary>
    /// Its quad width is `m_fBarInitSizeX` scaled by the clamped fill fraction, and it is rebuilt
    /// on every `SetPornoPointsBar` call.
    /// </summary>
    public IDT_MeshQuad             _PornoPointsProgressBar;
    /// <summary>
    /// While this animation plays, `Update` stops easing the bar toward its target.
    /// </summary>
    public Animation                _PornoPointsCompleted;
    public GameObject               _PornoBar;

    public TextMesh                 _CollectedStars;
    public Transform                _StarCollectedPivot;

    /// <summary>
    /// The alpha of these materials' colours becomes the per-slot maximum alpha given to the fade
    /// components.
    /// </summary>
    public Material                 _LaserSlotNotActive;
    public Material                 _LaserSlotActive;
    public Material                 _EnergyShieldSlotNotActive;
    public Material                 _EnergyShieldSlotActive;
    public Material                 _MegaBombSlotNotActive;
    public Material                 _MegaBombSlotActive;

    /// <summary>
    /// Margin, in GUI-camera world units, kept between the cluster and the screen edge. The full
    /// width applies when the mega bomb or shield button is on that side, half of it when only the
    /// laser is.
    /// </summary>
    public float                    _BtnPowerUpWidth = 5.0f;
    public float                    _PornoPointsProgressBarSpeed = 10.0f;
    public float                    _PointsSpeed = 10.0f;
    /// <summary>
    /// Seconds that `EnableCanShowSlowMotion` blocks the overlay after each power-up is used.
    /// `WaitForSeconds` counts scaled time, so a slowed time scale stretches the wait.
    /// </summary>
    public float                    _DisableSlowMotionAfterLaserPressed = 5.5f;
    public float                    _DisableSlowMotionAfterMegaBombPressed = 5.5f;
    public float                    _DisableSlowMotionAfterEnergyShieldPressed = 5.5f;
    /// <summary>
    /// `AudioListener` volume reached when the pause fade is complete. `Update` lerps from 1 toward
    /// it, and `EvEndShowingPause` sets it directly.
    /// </summary>
    public float                    _SlowMotionVolume = 0.5f;
    /// <summary>
    /// x and y are the left and right thresholds, z and w the bottom and top thresholds, all as
    /// fractions of screen width or height. `UpdateBtnsPowerUpOrientation` uses them.
    /// </summary>
    public Vector4                  _MinMaxWidthHeightBtnsSet = new Vector4(0.1f, 0.9f, 0.1f, 0.9f);
    
    public DialogFadeInOut          _FadePause;
    /// <summary>
    /// Its `CurrentActiveTime` is set to `float.MaxValue` while the overlay is up and reset to
    /// `_ActiveTime` when it hides.
    /// </summary>
    public DialogFadeInOutActiveTime _FadeFirerate;

    public FirerateData[]           _FireRateSlots;
    public PowerUpBtnsSet[]         _PowerUpBtnsSet;
    
    public GameObject               SfxCollectStars;

    public GameObject               _CoinsMultiplierX2;
    
    public AnimControl              _AnimBtnCollect;
    
    /// <summary>
    /// Set only after the fly-in animation and only for joystick control. Cleared at game over or
    /// completion so later taps no longer start the joystick.
    /// </summary>
    private bool                    m_bCanShowJoystick;
    /// <summary>
    /// Copied from `Player.EventWeaponsActivated`. `EnableSlowMotion` reads it to decide whether
    /// any power-up buttons may appear.
    /// </summary>
    private bool                    m_bWeaponActivated;
    /// <summary>
    /// When weapons are off because of EMP, the shield button's visibility is left as it was
    /// instead of being hidden.
    /// </summary>
    private bool                    m_bHitByEMP;
    private bool                    m_bEnergyShieldActivated;
    private bool                    m_bLaserActivated;
    /// <summary>
    /// Touch ID holding the laser button, or -1 when none. It blocks a second press and matches the
    /// release from `GameInput.EventTouchUp`.
    /// </summary>
    private int                     m_nLaserTouchID = -1;
    /// <summary>
    /// Same scheme as `m_nLaserTouchID`, for the energy shield button.
    /// </summary>
    private int                     m_nEnergyShieldTouchID = -1;
    /// <summary>
    /// Index of the active cluster. The slot, colour and visibility helpers write only into this
    /// set, and at least two sets must exist because `UpdateBtnsPowerUpOrientation` can select
    /// index 1.
    /// </summary>
    private int                     m_nSelectedSetBtnsPowerUp;
    
    /// <summary>
    /// Bar fill currently drawn, which `Update` lerps toward `m_fPPDestPercent`.
    /// </summary>
    private float                   m_fPPCurentPercent;
    private float                   m_fPPDestPercent;
    /// <summary>
    /// Last min (x), current (y) and max (z) points, kept so `EvAnimPornoPointsCompletedEnded` can
    /// recompute the target.
    /// </summary>
    private Vector3                 m_fPPValues;
    /// <summary>
    /// Full bar width, read in `Awake` before `Start` shrinks the bar to zero.
    /// </summary>
    private float                   m_fBarInitSizeX = 1.0f;

    /// <summary>
    /// Gate checked first in `EnableSlowMotion`. Write it through the `CanShowSlowMotion` property
    /// so a completed game keeps it false.
    /// </summary>
    private bool                    m_bCanShowSlowMotion = true;
    
    /// <summary>
    /// Time scale reached at full pause fade. It is 0.1 normally, 0 while the quit dialog is open,
    /// and restored to 0.1 by `EvDialogPauseBtnResumePressed`.
    /// </summary>
    private float                   m_fPauseTimeScale = 0.1f;

    /// <summary>
    /// GUI camera, fetched in `Start` and used to turn screen positions into HUD world positions.
    /// </summary>
    private Camera                  m_COGUICamera;
    
    /// <summary>
    /// These events are static, so subscribers hear every instance. Each one is null-checked before
    /// it is raised.
    /// </summary>
    public static event             System.Action<int> EventBtnLaserPressed;
    public static event             System.Action EventBtnLaserUp;
    public static event             System.Action EventBtnPausePressed;
    public static event             System.Action<int> EventBtnMegaBombPressed;
    public static event             System.Action<int> EventBtnEnergyShieldPressed;
    public static event             System.Action EventBtnEnergyShieldUp;
    public static event             System.Action EventBtnNextPressed;
    public static event             System.Action<bool> EventPauseFadeVisible;
    
    /// <summary>
    /// The setter stores false whenever `Stage.singleton.isGameCompleted()` is true. For example,
    /// assigning true after completion still leaves the flag false, so no later path can reopen the
    /// overlay.
    /// </summary>
    private bool CanShowSlowMotion
    {
        get
        {
            return m_bCanShowSlowMotion;
        }
        set
        {
            m_bCanShowSlowMotion = value && !Stage.singleton.isGameCompleted();
        }
    }
    /// <summary>
    /// Caches base sizes, sets every cluster to its inactive colours, and subscribes to the static
    /// events. Each subscription needs a matching removal in `OnDestroy`, because a static event
    /// keeps this instance referenced.
    /// </summary>
    public override void Awake ()
    {
        base.Awake ();

        // Must run before `Start`, because `Start` calls `SetPornoPointsBar(0)`, which sets
        // `_QuadSize.x` to zero. Reading it afterwards would store zero as the full width.
        m_fBarInitSizeX = _PornoPointsProgressBar._QuadSize.x;

        star_org_scale = _StarCollectedPivot.localScale;

        for(int i=0; i < _PowerUpBtnsSet.Length; i++)
        {
            // Mega bomb colours are set directly because there is no colour helper for that
            // button.
            _PowerUpBtnsSet[i]._RendererBtnMegaBomb.material.color = _ColorMegabombNotActive;
            _PowerUpBtnsSet[i]._RendererBtnMegaBombCircle.material.color = _ColorCircleNotActive;

            // `_ColorLine*` arguments are passed along, but the helpers use only the icon and
            // circle colours.
            SetPowerUpLaserColor(i, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
            SetPowerUpShieldColor(i, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
        }
        
        Stage.EventPornoPointsChanged       += EvPornoPointsChanged;
        Stage.EventGameOver                 += EvGameOver;
        Stage.EventGameCompleted            += EvGameCompleted;
        Stage.EventDelayedGameCompletedStarted += EvDelayedGameCompletedStarted;
        SaveGame.EventNumLaserChanged       += EvLaserNumSlotsChanaged;
        Weapon_Laser.EventLaserStopped      += EvLaserStopped;   
        Weapon_MegaBomb.EventMegaBombActivated += EvMegaBombActivated;
        Player.EventEndAnimFlyIntoStage     += EvEndAnimFlyIntoStage;
        Player.EventStarCollected           += EvCollectedStar;
        Player.EventWeaponsActivated        += EvWeaponsActivated;
        Player.EventFireRateChanged         += EvFireRateChanged;
        BonusMegaBomb.EventMegaBombCollected += EvCollectedMegaBomb;      
        BonusEnergyShield.EventEnergyShieldCollected += EvCollectedEnergyShield;
        BonusLaser.EventLaserCollected      += EvCollectedLaser;
        ShipEquipment_EnergyShield.EventDeactivated += EvEnergyShieldDeactivated;
        ShipEquipment_EnergyShield.EventActivated += EvEnergyShieldActivated;
        SaveGame.EventNumEnergyShieldChanged += EvEnergyShieldNumSlotsChanged;
        DialogSelectStage.EventStartStage     += EvBtnStartStagePressed;
        DialogEquipShip.EventStartStagePressed += EvBtnStartStagePressed;
        DialogQuitStage.EventBtnResumePressed += EvDialogPauseBtnResumePressed;
        DialogQuitStage.EventQuitStage        += EvQuitStage;
        Weapon_Laser.EventLaserReused += EvLaserReused;
        ShipEquipment_EnergyShield.EventShieldReused += EvEnergyShieldReused;
        // Event on an instance member, so this handler fires after the collect-button animation
        // ends.
        _AnimBtnCollect.EventEndAnimation     += EvEndAnimBtnCollect;
        
        // These set fixed time scale and volume values when the pause fade finishes showing or
        // hiding.
        _FadePause._EvEndHiding += EvEndHidingPause;
        _FadePause._EvEndShowing += EvEndShowingPause;
    }
    
    /// <summary>
    /// Mirrors `Awake`'s subscriptions. `Player.EventHealthChanged` is removed here too because
    /// `EnableSlowMotion` subscribes it later, and removing a handler that was never added does
    /// nothing.
    /// </summary>
    public override void OnDestroy ()
    {
        base.OnDestroy ();

        Stage.EventPornoPointsChanged       -= EvPornoPointsChanged;
        Stage.EventGameOver                 -= EvGameOver;
        Stage.EventGameCompleted            -= EvGameCompleted;
        Stage.EventDelayedGameCompletedStarted -= EvDelayedGameCompletedStarted;
        SaveGame.EventNumLaserChanged       -= EvLaserNumSlotsChanaged;
        Weapon_Laser.EventLaserStopped      -= EvLaserStopped; 
        Weapon_MegaBomb.EventMegaBombActivated -= EvMegaBombActivated;
        Player.EventEndAnimFlyIntoStage     -= EvEndAnimFlyIntoStage;
        Player.EventStarCollected           -= EvCollectedStar;
        Player.EventWeaponsActivated        -= EvWeaponsActivated;
        Player.EventFireRateChanged         -= EvFireRateChanged;
        // Covers the handler added in `EnableSlowMotion` rather than in `Awake`.
        Player.EventHealthChanged           -= EvPlayerHealthChanged;
        BonusMegaBomb.EventMegaBombCollected-= EvCollectedMegaBomb;
        BonusEnergyShield.EventEnergyShieldCollected -= EvCollectedEnergyShield;
        BonusLaser.EventLaserCollected      -= EvCollectedLaser;
        ShipEquipment_EnergyShield.EventDeactivated -= EvEnergyShieldDeactivated;
        SaveGame.EventNumEnergyShieldChanged -= EvEnergyShieldNumSlotsChanged;
        ShipEquipment_EnergyShield.EventActivated -= EvEnergyShieldActivated;
        DialogSelectStage.EventStartStage     -= EvBtnStartStagePressed;
        DialogEquipShip.EventStartStagePressed-= EvBtnStartStagePressed;
        DialogQuitStage.EventBtnResumePressed -= EvDialogPauseBtnResumePressed;
        DialogQuitStage.EventQuitStage        -= EvQuitStage;
        Weapon_Laser.EventLaserReused -= EvLaserReused;
        ShipEquipment_EnergyShield.EventShieldReused -= EvEnergyShieldReused;
    }
    
    /// <summary>
    /// Runs after every `Awake`, so the GUI camera singleton can be read here. HUD pieces stay
    /// hidden until `EvEndAnimFlyIntoStage` shows them.
    /// </summary>
    protected override void Start ()
    {        
        base.Start ();

        m_COGUICamera = TSingleton<GUICamera>.singleton._GUICamera;
        
        // Empty bar at start. `m_fBarInitSizeX` was already taken in `Awake`, so the full width
        // survives this.
        SetPornoPointsBar (0.0f);

        _PornoBar.SetActive (false);

        // The star counter is hidden when `GameSettings.SelectedStage` is 0.
        _RootCollectedStars.SetActive(GameSettings.SelectedStage != 0);
        _FadeFirerate.SetVisible(false);        
        _BtnPause.SetVisible(false);
    }
    
    /// <summary>
    /// Touches that land on a named component arrive here. Unlisted names, and "Joystick", cause no
    /// action; the joystick is started from `EvMouseButtonDown` and `EvEndAnimFlyIntoStage`.
    /// </summary>
    protected override void ButtonPressed (TDialogComponent coDialogComponent, int nTouchID,  Camera coCamera)
    {
        switch(coDialogComponent.name)
        {
            case "BtnQuit":
                EvBtnPausePressed ();
                break;
            case "BtnLaser":
                EvBtnLaserPressed (nTouchID);
                break;
            case "BtnMagaBomb":
                EvBtnMegaBombPressed(nTouchID);
                break;
            case "BtnEnergyShield":
                EvBtnEnergyShieldPressed(nTouchID);
                break;
            // Nothing happens for this name here.
            case "Joystick":
                break;
            case "BtnCollect":
                EvBtnCollectPressed();
                break;
        }
    }
    
    /// <summary>
    /// When no dialog component takes the touch, the touch counts as a tap on the play field. The
    /// overlay closes with every power-up button hidden, and in joystick mode the joystick takes
    /// this touch ID and the call reports it as handled.
    /// </summary>
    public override bool EvMouseButtonDown (int nID, Vector3 vPos, Camera coCamera)
    {
        bool bRetVal;

        // The assignment keeps `CheckMouseBtnDown`'s result so the fallback path can return false
        // when the joystick is off.
        if(bRetVal = CheckMouseBtnDown (nID, vPos, coCamera))
        {
            return true;
        }
        else
        {
            if(m_bCanShowJoystick)
            {
                _Joystick.Enable(nID);
                bRetVal = true;
            }
            
            // Passing (false, false) hides the laser and shield buttons as well, since gameplay
            // resumes.
            DisableSlowMotion(false, false);
        }
        
        return bRetVal;
    }

    /// <summary>
    /// Releasing the last finger (`NumTouchPressed` reaching 0) re-opens the overlay, provided
    /// `Player` allows it. `EnableSlowMotion` still checks this class's own `CanShowSlowMotion`
    /// gate.
    /// </summary>
    protected override bool CheckMouseBtnUp (int nID, Vector3 vPos, Camera coCamera)
    {
        bool bRetVal = base.CheckMouseBtnUp (nID, vPos, coCamera);
        
        if(GameInput.NumTouchPressed == 0 && Player.singleton.CanShowSlowMotion())
        {
            EnableSlowMotion ();
        }
        
        return bRetVal;
    }
    
    /// <summary>
    /// When the app is suspended while this is the only open dialog and `Player` allows it, the
    /// pause path runs, so the game comes back showing the quit dialog.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        // `NumOpenedDialogs == 1` keeps the quit dialog from opening when another dialog is
        // already on top.
        if(bPause && TSingleton<DialogManager>.singleton.NumOpenedDialogs == 1 && Player.singleton.CanShowSlowMotion())
        {
            EvBtnPausePressed();
        }
    }
    
    /// <summary>
    /// Eases the points bar and, while the overlay or a power-up button is up, moves the cluster
    /// and drives time scale and volume from the pause fade.
    /// </summary>
    void Update()
    {
        // The bar is left alone while the completed animation plays, so it does not refill
        // underneath it.
        if(m_fPPCurentPercent != m_fPPDestPercent && !_PornoPointsCompleted.isPlaying)
        {
            // A lerp factor of speed×deltaTime closes a fixed share of the gap each frame. With
            // speed 10 and deltaTime 0.016, about 16% of the remaining distance is covered per
            // frame.
            m_fPPCurentPercent = Mathf.Lerp (m_fPPCurentPercent, m_fPPDestPercent, _PornoPointsProgressBarSpeed * Time.deltaTime);
            SetPornoPointsBar (m_fPPCurentPercent);
        }
        
        // Only the laser and shield buttons are checked here, so a visible laser button keeps the
        // cluster following the ship after the overlay hides.
        if(_FadePause.Visible || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
        {
            UpdateBtnsPowerUpPosition();
            
            
            // Both values follow `_FadePause.Time` every frame this block runs, which overrides
            // the fixed values from `EvEndShowingPause`. With Time 0.5 and a target of 0.1, the
            // time scale is 0.55, and with `_SlowMotionVolume` 0.5 the volume is 0.75.
            Time.timeScale = Mathf.Lerp(1.0f, m_fPauseTimeScale, _FadePause.Time);
            AudioListener.volume = Mathf.Lerp(1.0f, _SlowMotionVolume, _FadePause.Time);
        }
    }
    
    /// <summary>
    /// Lights the first N laser slots of the selected set and dims the rest. Each colour's alpha is
    /// multiplied by the fade's current `Alpha`, so a refresh in mid-fade matches the other
    /// elements.
    /// </summary>
    private void InitLaserSlots (int nActiveSlots)
    {
        // The count is clamped to the slot count. For example, 5 charges with 3 slots lights all
        // 3, and a negative count lights none.
        nActiveSlots = Mathf.Clamp (nActiveSlots, 0, _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._LaserSlots.Length);
        Color vTmpColor = _LaserSlotActive.color;
        // Active alpha × fade alpha; for example, 0.8 × 0.5 gives 0.4.
        vTmpColor.a *= _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
        
        for(int i = 0; i < nActiveSlots; i++)
        {
            // Reading `Renderer.material` after the assignment gives this renderer its own
            // material instance, so the colour write does not change the shared `_LaserSlotActive`
            // asset.
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._LaserSlots [i].material = _LaserSlotActive;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._LaserSlots [i].material.color = vTmpColor;
            // Records the material's own alpha as slot i's ceiling, so the fade returns it to that
            // value and not to 1.
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(i, _LaserSlotActive.color.a);
        }
        
        // Same alpha scaling for the unlit slots, using the not-active material.
        vTmpColor = _LaserSlotNotActive.color;
        vTmpColor.a *= _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
        
        for(int i = nActiveSlots; i < _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._LaserSlots.Length; i++)
        {
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._LaserSlots [i].material = _LaserSlotNotActive;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._LaserSlots [i].material.color = vTmpColor;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(i, _LaserSlotNotActive.color.a);
        }
    }

    /// <summary>
    /// Same scheme as `InitLaserSlots`, applied to the mega bomb slots of the selected set.
    /// </summary>
    private void InitMegaBombSlots (int nActiveSlots)
    {
        nActiveSlots = Mathf.Clamp (nActiveSlots, 0, _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length);
        Color vTmpColor = _MegaBombSlotActive.color;
        vTmpColor.a *= _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
        
        for(int i = 0; i < nActiveSlots; i++)
        {
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._MegaBombSlots [i].material = _MegaBombSlotActive;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._MegaBombSlots [i].material.color = vTmpColor;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(i, _MegaBombSlotActive.color.a);
        }
        
        vTmpColor = _MegaBombSlotNotActive.color;
        vTmpColor.a *= _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
        
        for(int i = nActiveSlots; i < _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length; i++)
        {
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._MegaBombSlots [i].material = _MegaBombSlotNotActive;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._MegaBombSlots [i].material.color = vTmpColor;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(i, _MegaBombSlotNotActive.color.a);
        }
    }
    
    /// <summary>
    /// Same scheme as `InitLaserSlots`, applied to the energy shield slots of the selected set.
    /// </summary>
    private void InitEnergyShieldSlots (int nActiveSlots)
    {
        nActiveSlots = Mathf.Clamp (nActiveSlots, 0, _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length);
        Color vTmpColor = _EnergyShieldSlotActive.color;
        vTmpColor.a *= _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
        
        for(int i = 0; i < nActiveSlots; i++)
        {
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots [i].material = _EnergyShieldSlotActive;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots [i].material.color = vTmpColor;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(i, _EnergyShieldSlotActive.color.a);
        }
        
        vTmpColor = _EnergyShieldSlotNotActive.color;
        vTmpColor.a *= _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
        
        for(int i = nActiveSlots; i < _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length; i++)
        {
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots [i].material = _EnergyShieldSlotNotActive;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots [i].material.color = vTmpColor;
            _PowerUpBtnsSet [m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(i, _EnergyShieldSlotNotActive.color.a);
        }
    }
    
    /// <summary>
    /// Colours the first N fire-rate pips active and the rest not active, with alpha scaled by the
    /// fade, then makes the highest active pip blink. The pips are shared by all clusters, so the
    /// selected set does not matter here.
    /// </summary>
    private void InitFireRateSlots(int nActiveSlots)
    {
        // Clamped to the pip count. `EvGameOver` passes 0, which dims every pip and starts no
        // blink.
        nActiveSlots = Mathf.Clamp (nActiveSlots, 0, _FireRateSlots.Length);

        for(int i = 0; i < nActiveSlots; i++)
        {
            // The ceiling is the colour's own alpha, so fading in does not push a pip past its
            // configured transparency.
            _FadeFirerate.SetMaxAlpha(i, _FireRateSlots[i]._ColorActive.a);
            _FireRateSlots[i]._Renderer.material.color = 
                new Color(_FireRateSlots[i]._ColorActive.r,
                          _FireRateSlots[i]._ColorActive.g, 
                          _FireRateSlots[i]._ColorActive.b, 
                          _FadeFirerate.Alpha * _FireRateSlots[i]._ColorActive.a);

            
        }

        for(int i = nActiveSlots; i < _FireRateSlots.Length; i++)
        {
            _FadeFirerate.SetMaxAlpha(i, _FireRateSlots[i]._ColorNotActive.a);
            _FireRateSlots[i]._Renderer.material.color = 
                new Color(_FireRateSlots[i]._ColorNotActive.r,
                          _FireRateSlots[i]._ColorNotActive.g, 
                          _FireRateSlots[i]._ColorNotActive.b, 
                          _FadeFirerate.Alpha * _FireRateSlots[i]._ColorNotActive.a);
        }

        // For example, with 3 active pips, pip 2 blinks. If pip 1 is already blinking, pip 2
        // copies its timer, phase and delay so both flash together.
        if(nActiveSlots > 0)
        {
            if(nActiveSlots > 1)
            {
                // With no running blink on the previous pip there is nothing to match, so the new
                // blink starts from its defaults.
                if(!_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsBlinking)
                {
                    _FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(
                        _FireRateSlots[nActiveSlots - 1]._ColorActive, 
                        _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
                }
                else
                {
                    // Passes the previous pip's `Timer`, `IsActiveBlink` and `CurrentDelay` so the
                    // new pip continues the same blink cycle.
                    _FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(
                        _FireRateSlots[nActiveSlots - 2]._BlinkRenderer.Timer,
                        _FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsActiveBlink,
                        _FireRateSlots[nActiveSlots - 1]._ColorActive, 
                        _FireRateSlots[nActiveSlots - 1]._ColorNotActive,
                        _FireRateSlots[nActiveSlots - 2]._BlinkRenderer.CurrentDelay);
                }
            }
            else
            {
                _FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(
                    _FireRateSlots[nActiveSlots - 1]._ColorActive, 
                    _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
            }
        }
    }

    /// <summary>
    /// The Escape key acts like the pause button, but only when `Player.CanShowSlowMotion()` is
    /// true.
    /// </summary>
    public override void EvKeyESCPressed ()
    {
        if(Player.singleton.CanShowSlowMotion())
        {
            EvBtnPausePressed ();
        }
    }

    /// <summary>
    /// Opens the quit dialog. The overlay is shown first, and only then is further showing blocked,
    /// because `EnableSlowMotion` returns early once `CanShowSlowMotion` is false.
    /// </summary>
    private void EvBtnPausePressed()
    {
        if(Player.singleton.CanShowSlowMotion())
        {
            // Shows the overlay first so `Update` can drive the slow-down toward
            // `m_fPauseTimeScale`.
            EnableSlowMotion ();
            System.GC.Collect();
        }
        
        // The pause button and the `CanShowSlowMotion` block apply whether or not the overlay
        // could be shown.
        _BtnPause.Visible = false;
        
        CanShowSlowMotion = false;

        if(EventBtnPausePressed != null)
        {
            EventBtnPausePressed();
        }                

        // Zero makes `Update`'s lerp reach a full stop at complete fade.
        // `EvDialogPauseBtnResumePressed` restores 0.1.
        m_fPauseTimeScale = 0.0f;
        
        TSingleton<DialogManager>.singleton.ShowDialog("DialogQuitGame");
    }
    
    /// <summary>
    /// Only the first touch to press the laser button is tracked. Later presses are ignored until
    /// `EvBtnLaserUp` clears `m_nLaserTouchID`.
    /// </summary>
    private void EvBtnLaserPressed(int nTouchID)
    {
        // Guarding on -1 keeps the touch-up handler from being added twice for the same hold.
        if(m_nLaserTouchID == -1)
        {
            m_nLaserTouchID = nTouchID;
            
            if(EventBtnLaserPressed != null)
            {
                EventBtnLaserPressed(nTouchID);            
            }
            
            m_bLaserActivated = true;

            SetPowerUpLaserColor (m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive); 
            // The release is watched on `GameInput.EventTouchUp` so lifting the finger anywhere on
            // screen, not only over the button, ends the laser.
            GameInput.EventTouchUp += EvBtnLaserUp;
            // The overlay closes, but the laser button stays visible while charges remain, so the
            // held finger still has its button.
            DisableSlowMotion(SaveGame.CollectedNumLaser > 0, false);

            // Keeps the overlay from reopening for `_DisableSlowMotionAfterLaserPressed` seconds,
            // even when all fingers lift.
            StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterLaserPressed));
        }
    }
    
    /// <summary>
    /// Called for every touch-up, and also directly by `EvLaserStopped` and
    /// `EvLaserNumSlotsChanaged`. It acts only on the touch that holds the laser.
    /// </summary>
    private void EvBtnLaserUp(int nTouchID)
    {
        // Other fingers lifting do not end the laser.
        if(nTouchID == m_nLaserTouchID)
        {
            GameInput.EventTouchUp -= EvBtnLaserUp;

            if(EventBtnLaserUp != null)
            {
                EventBtnLaserUp();
            }
            
            m_nLaserTouchID = -1;

            // While the overlay is shown, the button stays so the player can fire again.
            if(!_FadePause.Visible)
            {
                _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
            }
        }
    }
    
    /// <summary>
    /// Restores inactive colours and, if a finger is still holding the button, runs the release
    /// path so the touch-up subscription is removed.
    /// </summary>
    private void EvLaserStopped (Weapon_Laser coLaser)
    {        
        SetPowerUpLaserColor (m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive); 
        m_bLaserActivated = false;

        // With no holding touch, the release path would find no matching ID, so it is skipped.
        if(m_nLaserTouchID != -1)
        {
            EvBtnLaserUp(m_nLaserTouchID);
        }
    }
    
    /// <summary>
    /// Applies only the RGB of the icon and circle colours to the given set. Each renderer keeps
    /// its current alpha, which belongs to the fade.
    /// </summary>
    private void SetPowerUpLaserColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
    {
        // The alpha is copied from the renderer so a half-faded button does not jump to the
        // colour's own alpha.
        vColorPowerUp.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color.a;
        _PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color = vColorPowerUp;

        vColorCircle.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color.a;
        _PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color = vColorCircle;
    }

    /// <summary>
    /// Reacts to a changed laser count. The count is read again from `SaveGame.CollectedNumLaser`,
    /// and the slot bars are refreshed last in both branches.
    /// </summary>
    private void EvLaserNumSlotsChanaged (int nNumLaser)
    {
        // Running out while the button is held releases it, which raises `EventBtnLaserUp`.
        if(SaveGame.CollectedNumLaser == 0)
        {
            if(m_nLaserTouchID != -1)
            {
                EvBtnLaserUp(m_nLaserTouchID);
            }
        }
        else
        {
            // While no finger holds the button, the icon goes back to its inactive colours.
            if(m_nLaserTouchID == -1)
            {
                SetPowerUpLaserColor (m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
            }
            
            // A charge gained while the overlay is up makes the button appear at once.
            if(_FadePause.Visible && !_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible)
            {
                _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = true;
            }
        }

        // Slot bars are refreshed whatever the branch.
        InitLaserSlots (SaveGame.CollectedNumLaser);
    }
    
    private void EvBtnJoystickPressed(int nTouchID)
    {
        _Joystick.Enable(nTouchID);
    }
    
    /// <summary>
    /// End of the pause fade-in. `Update` overrides these values on every frame its condition
    /// holds.
    /// </summary>
    private void EvEndShowingPause()
    {
        Time.timeScale = 0.3f;
        AudioListener.volume = _SlowMotionVolume;
    }
    
    /// <summary>
    /// End of the fade-out: normal speed and full volume.
    /// </summary>
    private void EvEndHidingPause()
    {
        Time.timeScale = 1.0f;
        AudioListener.volume = 1.0f;
    }
    
    /// <summary>
    /// Stores the range and sets the target fill. Once the target reaches 1 it stays there until
    /// `EvAnimPornoPointsCompletedEnded` resets it. The bar is also drawn at the raw fraction
    /// straight away.
    /// </summary>
    private void EvPornoPointsChanged (int nMinVal, int nCurrVal, int nMaxVal, int level)
    {
        m_fPPValues.x = nMinVal;
        m_fPPValues.y = nCurrVal;
        m_fPPValues.z = nMaxVal;
      
        // A target of exactly 1.0 means a level was just filled, so further changes are not
        // applied until the reset.
        if(m_fPPDestPercent != 1.0f)
        {
          // For example, min 0, current 5 and max 11 give 5 / (11−0−1) = 0.5. Current equal to max
          // gives exactly 1.
          if (nCurrVal != nMaxVal)
            m_fPPDestPercent = (nCurrVal - nMinVal) / (float)(nMaxVal - nMinVal - 1);
          else 
            m_fPPDestPercent = 1.0f;
        }

        // Draws the fraction immediately as well, so the bar does not wait for `Update`'s lerp.
        SetPornoPointsBar ((nCurrVal - nMinVal) / (float)(nMaxVal - nMinVal - 1));
        _PornoLevel.text = Stage.singleton.getPornoName(level);        
    }
    
    /// <summary>
    /// Sets the bar's width and UV width from a fill fraction and rebuilds its mesh.
    /// </summary>
    private void SetPornoPointsBar(float fPercent)
    {
        // The width is clamped to 0..1 of the full width; with a full width of 4 and a fraction of
        // 0.5, the quad is 2 wide.
        _PornoPointsProgressBar._QuadSize.x = m_fBarInitSizeX * Mathf.Clamp01 (fPercent);
        // The UV width receives the unclamped fraction.
        _PornoPointsProgressBar._UVs.width = fPercent;                
        _PornoPointsProgressBar.GenerateQuad ();
    }
    
    /// <summary>
    /// Restarts the bar from empty and recomputes the target from the last stored min, current and
    /// max, so points gained during the animation are not lost.
    /// </summary>
    private void EvAnimPornoPointsCompletedEnded()
    {
        m_fPPCurentPercent = 0.0f;
        // Same formula as in `EvPornoPointsChanged`; x=0, y=3, z=7 gives 3/6 = 0.5.
        m_fPPDestPercent = (m_fPPValues.y - m_fPPValues.x) / (m_fPPValues.z - m_fPPValues.x - 1.0f);
        SetPornoPointsBar (m_fPPCurentPercent);
    }
    
    /// <summary>
    /// Gameplay starts once the fly-in ends: the pause button and points bar appear, and the
    /// joystick mode is decided.
    /// </summary>
    private void EvEndAnimFlyIntoStage()
    {        
        _BtnPause.Visible = true;
        _PornoBar.SetActive (true);
        
        // Only joystick control lets `EvMouseButtonDown` hand touches to `_Joystick`.
        m_bCanShowJoystick = GameSettings.ControlType == GameSettings.EControlType.JOYSTICK;        
        
        // A finger already down during the fly-in is given to the joystick at once, so the player
        // does not have to lift it and touch again.
        if(m_bCanShowJoystick && GameInput.touchCount > 0)
        {
            _Joystick.Enable(GameInput.GetTouchID(0));
        }
    }
    
    /// <summary>
    /// Pivot scale at start, read in `Awake`.
    /// </summary>
    Vector3 star_org_scale;
    
    /// <summary>
    /// Collection streak level, clamped to 0..10 in `EvCollectedStar`.
    /// </summary>
    int star_anim_level;
    
    /// <summary>
    /// Set to 0.3 seconds on each collection.
    /// </summary>
    float star_anim_timeout;
    
    /// <summary>
    /// Its target is `star_anim_level` × 0.5, set by `EvCollectedStar`.
    /// </summary>
    RK4 star_integrator = new RK4();
    
    /// <summary>
    /// Updates the counter text and raises the star animation target. `EvBtnStartStagePressed`
    /// calls it with a null bonus to show the saved count.
    /// </summary>
    private void EvCollectedStar (Bonus coBonus, int nCollectedStars)
    {
        _CollectedStars.text = nCollectedStars.ToString();
        
        // For example, the third collection in a row gives level 3 and a target of 1.5; from the
        // 10th on, the level stays at 10 and the target at 5.
        star_anim_level = Mathf.Clamp(star_anim_level + 1, 0, 10);
        star_anim_timeout = 0.300f;
        
        star_integrator.setTarget(star_anim_level * 0.5f);
        star_integrator.b = 9;
    }
    
    /// <summary>
    /// Only single-shot fire-rate changes update the pips, which are then shown.
    /// </summary>
    private void EvFireRateChanged(eWeaponType weapon)
    {
        if(weapon == eWeaponType.SingleShot)
        {
            InitFireRateSlots(Player.singleton.GetSingleShotFireRate());
            _FadeFirerate.Visible = true;
        }
    }
    
    /// <summary>
    /// The mega bomb is fire-once: it is forwarded without touch tracking or colour changes. Slot
    /// and visibility updates come from `EvMegaBombActivated`.
    /// </summary>
    private void EvBtnMegaBombPressed(int nTouchID)
    {        
        if(EventBtnMegaBombPressed != null)
        {
            EventBtnMegaBombPressed(nTouchID);
        }
    }

    /// <summary>
    /// The shield is hold-to-use like the laser. Its colour changes only when the equipment raises
    /// `EventActivated`, not when the button is pressed.
    /// </summary>
    private void EvBtnEnergyShieldPressed(int nTouchID)
    {    
        if(m_nEnergyShieldTouchID == -1)
        {
            m_nEnergyShieldTouchID = nTouchID;
            
            if(EventBtnEnergyShieldPressed != null)
            {
                EventBtnEnergyShieldPressed(nTouchID);
            }

            // Watches every touch-up so the shield can end wherever the finger lifts.
            GameInput.EventTouchUp += EvBtnEnergyShieldUp;
        }
    }
    
    /// <summary>
    /// Acts only on the touch holding the shield. It is also called directly when the shield count
    /// drops to zero.
    /// </summary>
    private void EvBtnEnergyShieldUp(int nTouchID)
    {
        if(m_nEnergyShieldTouchID == nTouchID)
        {
            if(EventBtnEnergyShieldUp != null)
            {
                EventBtnEnergyShieldUp();
            }
            
            GameInput.EventTouchUp -= EvBtnEnergyShieldUp;
            m_nEnergyShieldTouchID = -1;
        }
    }
    
    /// <summary>
    /// The shield turned on: active colours, overlay closed with the shield button kept only while
    /// charges remain, and reopening delayed.
    /// </summary>
    private void EvEnergyShieldActivated()
    {
        SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);
        
        // The laser button is hidden, while the shield button stays only if
        // `SaveGame.CollectedNumEnergyShield` is above 0.
        DisableSlowMotion(false, SaveGame.CollectedNumEnergyShield > 0);

        StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterEnergyShieldPressed));

        m_bEnergyShieldActivated = true;
    }

    /// <summary>
    /// Clears the active flag, so `EnableSlowMotion` later draws the shield button inactive.
    /// </summary>
    private void EvEnergyShieldDeactivated()
    {
        m_bEnergyShieldActivated = false;
        SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
    }

    /// <summary>
    /// Same alpha-preserving scheme as `SetPowerUpLaserColor`, for the shield icon and circle.
    /// </summary>
    private void SetPowerUpShieldColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
    {
        vColorPowerUp.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color.a;
        _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color = vColorPowerUp;

        vColorCircle.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color.a;
        _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color = vColorCircle;
    }
    
    /// <summary>
    /// Reacts to a changed shield count, re-read from `SaveGame`, and refreshes the slot bars last.
    /// </summary>
    private void EvEnergyShieldNumSlotsChanged (int nNumEnergyShield)
    {
        if(SaveGame.CollectedNumEnergyShield == 0)
        {
            // With no charges, the button hides at once and a held touch is released.
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
            
            if(m_nEnergyShieldTouchID != -1)
            {
                EvBtnEnergyShieldUp(m_nEnergyShieldTouchID);
            }
        }
        else
        {
            // With no holding touch, this resets both the colours and `m_bEnergyShieldActivated`.
            if(m_nEnergyShieldTouchID == -1)
            {
                EvEnergyShieldDeactivated();
            }

            // A charge gained while the overlay is up shows the button right away.
            if(_FadePause.Visible && !_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
            {
                _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = true;
            }
        }

        InitEnergyShieldSlots (SaveGame.CollectedNumEnergyShield);
    }
    
    /// <summary>
    /// A mega bomb was used. The slots show the remaining count, the overlay closes and stays
    /// closed for `_DisableSlowMotionAfterMegaBombPressed` seconds.
    /// </summary>
    private void EvMegaBombActivated(int nNumBombsLeft)
    {                
        // Zero or fewer bombs left hides the button.
        if(nNumBombsLeft <= 0)
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
        }
        
        // Uses the count from the event, not `SaveGame`.
        InitMegaBombSlots(nNumBombsLeft);
        DisableSlowMotion(false, false);

        StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterMegaBombPressed));
    }
    
    /// <summary>
    /// Stores the weapon and EMP state. When weapons turn off, the selected set's buttons are
    /// hidden at once; `EnableSlowMotion` reads the same flags the next time it runs.
    /// </summary>
    private void EvWeaponsActivated(bool activated, bool emp)
    {
        m_bWeaponActivated = activated;
        m_bHitByEMP = emp;
        
        if(!m_bWeaponActivated)
        {            
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;

            // After an EMP hit, the shield button keeps its current visibility; any other weapon
            // shutdown hides it.
            if(!m_bHitByEMP)
            {
                _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
            }

            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
        }
    }
    
    /// <summary>
    /// A pickup refreshes the slots, which matters when it happens while the overlay is showing.
    /// </summary>
    private void EvCollectedMegaBomb (BonusMegaBomb coBonus)
    {
        InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
    }
    
    private void EvCollectedEnergyShield (BonusEnergyShield coBonus)
    {
        InitEnergyShieldSlots (SaveGame.CollectedNumEnergyShield);
    }
    
    /// <summary>
    /// Laser slots refresh only when `Player.EquippedLaser()` is true.
    /// </summary>
    private void EvCollectedLaser (BonusLaser coBonus)
    {
        if(Player.singleton.EquippedLaser())
        {
            InitLaserSlots (SaveGame.CollectedNumLaser);
        }
    }
    
    /// <summary>
    /// End-of-stage collect button: notifies listeners, disables the next button so it cannot fire
    /// twice, and plays the collect sound.
    /// </summary>
    private void EvBtnCollectPressed()
    {
        if(EventBtnNextPressed != null)
        {
            EventBtnNextPressed ();
        }
        
        // `Enabled` is turned off while `Visible` is left unchanged.
        _BtnNext.Enabled = false;

        TSingleton<SfxManager>.singleton.Play(SfxCollectStars);

        // Tournament stages report `Stage.singleton.Points` to the wrapper.
        if(GameSettings.IsSelectedTournamentStage)
            TSingleton<IDGameCenterWrapper>.singleton.ReportTournamentScore(Stage.singleton.Points);
    }

    /// <summary>
    /// `StopAllCoroutines` cancels pending `EnableCanShowSlowMotion` timers so none reopens the
    /// overlay after completion. The overlay then closes, the next button and star total show, and
    /// the joystick stops.
    /// </summary>
    private void EvGameCompleted ()
    {
        // Must come first: a timer finishing later would otherwise call `EnableSlowMotion`.
        StopAllCoroutines();
        
        DisableSlowMotion(false, false);
        
        _BtnNext.Visible = true;

        // Shows the raw star total. `UpdateTxtCollectedStars` shows the doubled value instead when
        // the multiplier is active.
        _TextNumStarsCollected.text = Stage.singleton._Stats_StarsCollected.ToString();

        if(m_bCanShowJoystick)
        {
            _Joystick.Disable();
            m_bCanShowJoystick = false;
        }

        TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
    }
    
    /// <summary>
    /// Same teardown as `EvGameCompleted`, plus the fire-rate pips are dimmed.
    /// </summary>
    private void EvGameOver ()
    {
        StopAllCoroutines();
        
        DisableSlowMotion(false, false);
        
        _BtnNext.Visible = true;

        _TextNumStarsCollected.text = Stage.singleton._Stats_StarsCollected.ToString();

        if(m_bCanShowJoystick)
        {
            _Joystick.Disable();
            m_bCanShowJoystick = false;
        }

        // A count of 0 dims every pip and starts no blink.
        InitFireRateSlots(0);

        TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
    }

    /// <summary>
    /// When `BillingManager.IAPStarsMultiplier` is set, shows twice the collected total; for
    /// example, 40 stars reads 80.
    /// </summary>
    private void UpdateTxtCollectedStars()
    {
        if (BillingManager.IAPStarsMultiplier)
            _TextNumStarsCollected.text = (Stage.singleton._Stats_StarsCollected * 2).ToString();
    }
    
    /// <summary>
    /// The x2 badge appears after the collect-button animation only when the multiplier is active.
    /// </summary>
    private void EvEndAnimBtnCollect()
    {
        _CoinsMultiplierX2.SetActive(BillingManager.IAPStarsMultiplier);
    }
    
    /// <summary>
    /// The quit dialog closed: normal pause target, overlay allowed again (still blocked if the
    /// game is completed), and the pause button shown.
    /// </summary>
    private void EvDialogPauseBtnResumePressed ()
    {
        // The quit path sets this to 0; here it goes back to the default slow-motion target.
        m_fPauseTimeScale = 0.1f;
        CanShowSlowMotion = true;                
        _BtnPause.Visible = true;        
    }
    
    /// <summary>
    /// Completion has started but the result is delayed: the overlay closes and stays blocked. The
    /// property keeps it false once `isGameCompleted` holds.
    /// </summary>
    private void EvDelayedGameCompletedStarted()
    {
        DisableSlowMotion(false, false);
        CanShowSlowMotion = false;
    }    
    
    /// <summary>
    /// Stage start: shows the saved star count, then fills the slot bars of every cluster so
    /// whichever one is selected later is already current.
    /// </summary>
    private void EvBtnStartStagePressed()
    {
        EvCollectedStar(null, SaveGame.CurrentNumCollectedStars);
        // The `Init*Slots` helpers write only into the set at `m_nSelectedSetBtnsPowerUp`, so the
        // index is stepped through every set. `InitFireRateSlots` does not depend on the set and
        // simply runs once per pass.
        for(int i=0; i < _PowerUpBtnsSet.Length; i++)
        {
            m_nSelectedSetBtnsPowerUp = i;
            
            InitLaserSlots (SaveGame.CollectedNumLaser);
            InitEnergyShieldSlots (SaveGame.CollectedNumEnergyShield);
            InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
            InitFireRateSlots(Player.singleton.GetSingleShotFireRate());
        }
        
        // Set 0 is the default until `UpdateBtnsPowerUpOrientation` picks another.
        m_nSelectedSetBtnsPowerUp = 0;
    }

    /// <summary>
    /// Puts the cluster on the ship's position as seen through the GUI camera, keeping a margin
    /// from the screen edge on the side where its buttons stick out.
    /// </summary>
    void UpdateBtnsPowerUpPosition()
    {
        // The ship's world position goes through the main camera to screen pixels, then through
        // the GUI camera to HUD world space.
        Vector3 vPos = Camera.main.WorldToScreenPoint(Player.singleton.Position);
        Vector3 vPosMin = m_COGUICamera.ScreenToWorldPoint(vPos);

        // A ship on the right half is clamped against the right edge, otherwise against the left
        // edge.
        if(vPos.x >= GameSettings.Width / 2)
        {
            // For example, with the right edge at x=10 and a width of 5, the cluster is capped at
            // x=5 when mega bombs are held; a ship at 7 is drawn at 5. With only lasers held, the
            // cap is 7.5.
            if(SaveGame.CollectedNumMegaBomb > 0)
            {
                float fRightEdge = m_COGUICamera.ScreenToWorldPoint(new Vector3(GameSettings.Width, 0.0f, m_COGUICamera.nearClipPlane)).x;
                fRightEdge -= _BtnPowerUpWidth;
                
                if(vPosMin.x > fRightEdge)
                {
                    vPosMin.x = fRightEdge;
                }
            }
            else if(SaveGame.CollectedNumLaser > 0)
            {
                float fRightEdge = m_COGUICamera.ScreenToWorldPoint(new Vector3(GameSettings.Width, 0.0f, m_COGUICamera.nearClipPlane)).x;
                fRightEdge -= _BtnPowerUpWidth / 2.0f;
                
                if(vPosMin.x > fRightEdge)
                {
                    vPosMin.x = fRightEdge;
                }
            }
        }
        else
        {
            // On the left half the shield decides the full margin, and a laser alone gives half
            // the margin.
            if(SaveGame.CollectedNumEnergyShield > 0)
            {
                float fLeftEdge = m_COGUICamera.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, m_COGUICamera.nearClipPlane)).x;
                fLeftEdge += _BtnPowerUpWidth;
                
                if(vPosMin.x < fLeftEdge)
                {
                    vPosMin.x = fLeftEdge;
                }
            }
            else if(SaveGame.CollectedNumLaser > 0)
            {
                float fLeftEdge = m_COGUICamera.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, m_COGUICamera.nearClipPlane)).x;
                fLeftEdge += _BtnPowerUpWidth / 2.0f;

                if(vPosMin.x < fLeftEdge)
                {
                    vPosMin.x = fLeftEdge;
                }
            }
        }
        
        // Only x and y follow the ship; the root keeps its own z.
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position = new Vector3(vPosMin.x, vPosMin.y, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position.z);
    }
    
    /// <summary>
    /// Picks the cluster from the ship's normalised screen position and activates only that root.
    /// Set 1 is used at the left edge (x ≤ `.x`) at any height, or near the top (y ≥ `.w`)
    /// anywhere; every other position uses set 0.
    /// </summary>
    void UpdateBtnsPowerUpOrientation()
    {
        Vector3 vPos = Camera.main.WorldToScreenPoint(Player.singleton.Position);
        // Normalised to 0..1. With defaults, (0.05, 0.5) gives set 1, (0.5, 0.95) gives set 1, and
        // (0.95, 0.05) gives set 0.
        float fPlayerPosX = vPos.x / GameSettings.Width;
        float fPlayerPosY = vPos.y / GameSettings.Height;
        
        // Left column: every row in this branch picks set 1.
        if(fPlayerPosX <= _MinMaxWidthHeightBtnsSet.x)
        {
            if(fPlayerPosY <= _MinMaxWidthHeightBtnsSet.z)
            {
                m_nSelectedSetBtnsPowerUp = 1;
            }
            else if(fPlayerPosY >= _MinMaxWidthHeightBtnsSet.w)
            {
                m_nSelectedSetBtnsPowerUp = 1;
            }
            else
            {
                m_nSelectedSetBtnsPowerUp = 1;
            }
        }
        else if(fPlayerPosX >= _MinMaxWidthHeightBtnsSet.y)
        {
            if(fPlayerPosY <= _MinMaxWidthHeightBtnsSet.z)
            {
                m_nSelectedSetBtnsPowerUp = 0;
            }
            else if(fPlayerPosY >= _MinMaxWidthHeightBtnsSet.w)
            {
                m_nSelectedSetBtnsPowerUp = 1;
            }
            else
            {
                m_nSelectedSetBtnsPowerUp = 0;
            }
        }
        else
        {
            if(fPlayerPosY <= _MinMaxWidthHeightBtnsSet.z)
            {
                m_nSelectedSetBtnsPowerUp = 0;
            }
            else if(fPlayerPosY >= _MinMaxWidthHeightBtnsSet.w)
            {
                m_nSelectedSetBtnsPowerUp = 1;
            }
            else
            {
                m_nSelectedSetBtnsPowerUp = 0;
            }
        }

        // Exactly one root stays active, so only the selected cluster is drawn.
        for(int i=0; i < _PowerUpBtnsSet.Length; i++)
        {
            _PowerUpBtnsSet[i]._PowerUpBtnsRoot.gameObject.SetActive(i == m_nSelectedSetBtnsPowerUp);
        }
    }
    
    /// <summary>
    /// The `Conditional` attribute drops calls to this method unless `UNITY_EDITOR` is defined.
    /// Pressing 4 shows the laser button.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void DebugUpdate ()
    {
        if(Input.GetKeyDown(KeyCode.Alpha4))
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = true;
        }
    }
    
    /// <summary>
    /// Closes the overlay. It plays the overlay sound backwards, notifies listeners, hides the
    /// pause button, mega bomb and ship info, and sets the laser and shield buttons from the
    /// arguments. The fire-rate pips stop blinking and go back to timing out.
    /// </summary>
    void DisableSlowMotion(bool bBtnLaserVisible, bool bBtnEnergyShieldVisible)
    {
        // `audio` is this object's `AudioSource`; it is used only if one exists.
        if(_FadePause.Visible && audio)
        {
            // A negative pitch plays the clip backwards.
            audio.pitch = -Mathf.Abs(audio.pitch);

            // The clip restarts at 1 s only when it is past that point or stopped. A forward play
            // that has not yet reached 1 s simply reverses from where it is.
            if(audio.time >= 1.0f || !audio.isPlaying)
            {
                audio.Play();
                audio.time = 1.0f;
            }
        }

        // `Update` then stops driving time scale and volume unless a laser or shield button is
        // still visible. `EvEndHidingPause` restores normal values when the fade-out ends.
        _FadePause.Visible = false;

        if(EventPauseFadeVisible != null) EventPauseFadeVisible(false);

        _BtnPause.Visible = false;
        
        // The mega bomb is fire-once and never stays visible outside the overlay.
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = bBtnLaserVisible;
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = bBtnEnergyShieldVisible;
        
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = false;
        
        // Restarting the active time lets the fire-rate display hide by itself after
        // `_ActiveTime`.
        _FadeFirerate.CurrentActiveTime = _FadeFirerate._ActiveTime;
        
        // Every pip stops blinking, whatever cluster is selected.
        for(int i=0; i < _FireRateSlots.Length; i++)
        {
            _FireRateSlots[i]._BlinkRenderer.Stop();
        }
        
        _FadeFirerate.Visible = false;
    }
    
    /// <summary>
    /// Shows the overlay if the `CanShowSlowMotion` gate allows it. Selection and placement run
    /// before the slot and health refresh because those helpers write into the selected set.
    /// </summary>
    void EnableSlowMotion()
    {
        // Returns before any audio or visibility change, so a blocked call has no effect at all.
        if(!CanShowSlowMotion)
        {
            return;
        }

        // The sound starts from the beginning, forward, only when the overlay was hidden, so
        // repeated calls do not restart it.
        if(!_FadePause.Visible && audio)
        {
            audio.pitch = Mathf.Abs(audio.pitch);
            audio.Play ();
            audio.time = 0.0f;
        }
        
        // Orientation must come first: position and every later write go to the newly selected
        // set.
        UpdateBtnsPowerUpOrientation();
        UpdateBtnsPowerUpPosition();
                
        // The slot bars are filled from the saved counts before they fade in.
        InitLaserSlots (SaveGame.CollectedNumLaser);
        InitEnergyShieldSlots (SaveGame.CollectedNumEnergyShield);
        InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
        // The health text is set now; later changes arrive through the subscription below.
        EvPlayerHealthChanged(Player.singleton.Shield01());
        
        // Removing before adding keeps a single subscription even though this method runs many
        // times.
        Player.EventHealthChanged -= EvPlayerHealthChanged;
        Player.EventHealthChanged += EvPlayerHealthChanged;
        
        _FadePause.Visible = true;

        if(EventPauseFadeVisible != null) EventPauseFadeVisible(true);
        
        _BtnPause.Visible = true;
        
        // `float.MaxValue` keeps the fire-rate pips from timing out while the overlay is up.
        _FadeFirerate.CurrentActiveTime = float.MaxValue;
        _FadeFirerate.Visible = true;
        
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = true;
        
        // With weapons active, each button shows only when its count is above 0, and shield and
        // laser colours follow the activation flags. Otherwise the buttons hide, with the shield
        // kept after an EMP hit.
        if(m_bWeaponActivated)
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = SaveGame.CollectedNumMegaBomb > 0;
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = SaveGame.CollectedNumEnergyShield > 0;
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = SaveGame.CollectedNumLaser > 0;

            if(SaveGame.CollectedNumEnergyShield > 0)
            {
                if(!m_bEnergyShieldActivated)
                {
                    SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
                }
                else
                {
                    SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);
                }
            }
            
            if (SaveGame.CollectedNumLaser > 0) 
            {
                if (m_bLaserActivated)
                {
                    SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);
                }
                else
                {
                    SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
                }
            }
        }
        else
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;

            // After an EMP hit, the shield button keeps whatever visibility it had.
            if(!m_bHitByEMP)
            {
                _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
            }

            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
        }
    }
    
    /// <summary>
    /// Writes the selected set's health percentage, rounded up: 0.251 shows "26%" and 0.25 shows
    /// "25%". The text turns red at 0.25 or below and is white above, keeping its current alpha.
    /// </summary>
    void EvPlayerHealthChanged (float fPercent)
    {
        // `Mathf.CeilToInt` means any health above zero shows at least 1%.
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.text = Mathf.CeilToInt(fPercent * 100.0f).ToString() + "%";        
        
        // The threshold includes 0.25, so exactly 25% shows red.
        if(fPercent <= 0.25)
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color = new Color(255, 0, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
        }
        else
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color = new Color(255, 255, 255, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);            
        }
    }

    /// <summary>
    /// Quitting the stage hides the ship info and disables this component, so `Update` no longer
    /// changes time scale or volume.
    /// </summary>
    private void EvQuitStage()
    {
        _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = false;
        // A disabled component gets no further `Update` calls, though its event handlers still
        // run.
        enabled = false;
    }
    
    /// <summary>
    /// After a reuse, the laser button hides once no charges remain.
    /// </summary>
    private void EvLaserReused(Weapon_Laser coLaser)
    {
        if(SaveGame.CollectedNumLaser == 0)
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
        }
    }
    
    /// <summary>
    /// After a reuse, the shield button hides once no charges remain.
    /// </summary>
    private void EvEnergyShieldReused()
    {
        if(SaveGame.CollectedNumEnergyShield == 0)
        {
            _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
        }
    }
    
    /// <summary>
    /// Blocks the overlay for `fDelay` seconds, then allows it again and opens it if no finger is
    /// down. `StopAllCoroutines` in the game-end handlers cancels timers still waiting.
    /// </summary>
    private IEnumerator EnableCanShowSlowMotion(float fDelay)
    {
        CanShowSlowMotion = false;
        
        // `WaitForSeconds` counts scaled time, so at a time scale of 0.5 a 5.5 s delay takes 11
        // real seconds.
        yield return new WaitForSeconds(fDelay);

        CanShowSlowMotion = true;

        // Mirrors `CheckMouseBtnUp`: the overlay returns on its own only if every finger has
        // already lifted.
        if(GameInput.NumTouchPressed == 0 && Player.singleton.CanShowSlowMotion())
        {
            EnableSlowMotion();
        }
    }
    
    /// <summary>
    /// Inspector context-menu action that fills every set's references by looking up fixed child
    /// names under `_PowerUpBtnsRoot`.
    /// </summary>
    [ContextMenu("Init PowerUps Btns")]
    public void InitPowerUpBtnsSet()
    {
        for(int i=0; i < _PowerUpBtnsSet.Length; i++)
        {
            _PowerUpBtnsSet[i]._BtnLaser = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnLaser").GetComponent<TButton>();
            _PowerUpBtnsSet[i]._RendererBtnLaserCircle = _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("Circle").renderer;
            _PowerUpBtnsSet[i]._RendererBtnLaser = _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("Icon").renderer;
            
            _PowerUpBtnsSet[i]._BtnMegaBomb = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnMagaBomb").GetComponent<TButton>();
            _PowerUpBtnsSet[i]._RendererBtnMegaBombCircle = _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("Circle").renderer;
            _PowerUpBtnsSet[i]._RendererBtnMegaBomb = _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("Icon").renderer;

            _PowerUpBtnsSet[i]._BtnEnergyShield = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnEnergyShield").GetComponent<TButton>();
            _PowerUpBtnsSet[i]._RendererBtnEnergyShieldCircle = _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("Circle").renderer;
            _PowerUpBtnsSet[i]._RendererBtnEnergyShield = _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("Icon").renderer;
                        
            _PowerUpBtnsSet[i]._ShipInfo = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("ShipInfo").GetComponent<DialogFadeInOut>();
            _PowerUpBtnsSet[i]._ShipInfoHealthPercent = _PowerUpBtnsSet[i]._ShipInfo.transform.FindChild("HealthPercent").GetComponent<TextMesh>();
            
            // The slot arrays are sized from the "bar" child's child count, and each child must be
            // named with the prefix plus its index. For example, 3 children under a laser bar must
            // be `lbar_0` to `lbar_2`.
            Transform tsTmp = _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild ("bar");
            _PowerUpBtnsSet[i]._LaserSlots = new Renderer[tsTmp.childCount];
            
            for(int j = 0; j < tsTmp.childCount; j++)
            {
                // A child with a different name makes `FindChild` return nothing for that index.
                _PowerUpBtnsSet[i]._LaserSlots[j] = tsTmp.FindChild ("lbar_" + j).renderer;
            }
            
            tsTmp = _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild ("bar");
            _PowerUpBtnsSet[i]._EnergyShieldSlots = new Renderer[tsTmp.childCount];
            
            for(int j = 0; j < tsTmp.childCount; j++)
            {
                _PowerUpBtnsSet[i]._EnergyShieldSlots[j] = tsTmp.FindChild ("sbar_" + j).renderer;
            }
            
            tsTmp = _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild ("bar");
            _PowerUpBtnsSet[i]._MegaBombSlots = new Renderer[tsTmp.childCount];
            
            for(int j = 0; j < tsTmp.childCount; j++)
            {
                _PowerUpBtnsSet[i]._MegaBombSlots[j] = tsTmp.FindChild ("bbar_" + j).renderer;
            }
        }
    }
}
