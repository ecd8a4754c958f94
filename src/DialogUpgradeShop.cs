/*
 * Runs the upgrade shop screen. It keeps one ShopSlot per upgrade kind in _ShopSlots, indexed by
 * ESlotsType, spends the star count held in SaveGame when a plus button is pressed, and passes the
 * timed upgrade to UpgradeManager.singleton. Setting Visible to true fills every slot from the
 * saved levels and subscribes to the UpgradeManager completion events and the DialogWeaponDetails
 * button events. Each purchase deducts the price, adds it to StarsSpentInShop, then refreshes all
 * slots and the animated star counter through UpgradeVisibleAllPlusButtons. Leaving the screen
 * starts a FadeScreen fade, and the fade's end event hides this dialog and then raises a static
 * event or opens DialogIAP.
 */
using UnityEngine;
using System.Collections;

public class DialogUpgradeShop : TDialog
{
    /// <summary>
    /// The numeric values are used as indexes into _ShopSlots through an (int) cast, so the
    /// inspector array must list its slots in this order and hold at least eight entries.
    /// </summary>
    public enum ESlotsType
    {
        SHIELD = 0,
        SINGLE_SHOT = 1,
        DOUBLE_SHOT = 2,
        LASER = 3,
        MISSILE = 4,
        ENERGY_SHIELD = 5,
        MAGNET = 6,
        MEGA_BOMB = 7,
    }
 
    /// <summary>
    /// Scroller moved by Update for as long as a scroll button is held.
    /// </summary>
    public DialogCOScrollerOpt _Scroll;
    /// <summary>
    /// Distance per second handed to _Scroll.MoveItems after multiplying by Time.deltaTime;
    /// scrolling down passes it negated and scrolling up passes it as is.
    /// </summary>
    public float _ScrollSpeed = 10f;
    public TextMesh _TextPointsLeft;
    /// <summary>
    /// Star value currently shown in _TextPointsLeft, eased toward target_points_left a little
    /// every frame by Update.
    /// </summary>
    private float current_points_left;
    /// <summary>
    /// Star count the display is moving toward, set from SaveGame.CurrentNumCollectedStars by
    /// InitText and UpgradeVisibleAllPlusButtons.
    /// </summary>
    private float target_points_left;
    private float points_change_velocity;
	
    public Renderer _Star;
    public Color _ColorBtnPlusTextEquip;
    public Color _ColorBtnPlusTextUpgradeEquip;
    public Color _ColorBtnPlusTextCanUpgrade;
    public Color _ColorBtnPlusTextUpgradeCanUpgrade;
    public Color _ColorBtnPlusTextCanNotUpgrade;
    public Color _ColorBtnPlusTextFull;

    public Color _ColorBtnPlusSale = Color.white;

    public Material _MaterialBtnPlusSale;
    public Material _MaterialBtnPlusStarEquip;
    public Material _MaterialBtnPlusStarCanUpgrade;
    public Material _MaterialBtnPlusStarCanNotUpgrade;
    public Material _MaterialBtnPlusStarFull;
    public Material _MaterialSlotBkgCanUpgrade;
    public Material _MaterialSlotBkgCanNotUpgrade;
    public Material _MaterialSlotBkgFull;
    public Material _MaterialQuadEquip;
    public Material _MaterialQuadActive;
    public Material _MaterialQuadAdded;
    public Material _MaterialQuadUpgrading;
    public Material _MaterialQuadNotActive;
    public Material _MaterialQuadMax;
    /// <summary>
    /// One tint per upgrade level, read by GetMaterialQuadActive and filled from the game panel by
    /// the InitQuadsColor context menu.
    /// </summary>
    public Color[] _ColorQuadActive;
    public Color _ColorIconEquip;
    public Color _ColorNameEquip;
    public Color _ColorNameCanUpgrade;
    public Color _ColorNameCanNotUpgrade;
    public Color _ColorNameFull;
    public string _UpgradeTextID;
    public string _EquipTextID;
    public string _FullTextID;
    /// <summary>
    /// Seconds between flips of m_bUpgradeQuadActiveMaterial, so one full on/off blink cycle takes
    /// twice this value.
    /// </summary>
    public float _TimeBlinkUpgradingQuad = 0.4f;
    public TButton _BtnNext;
    public TButton _BtnInApp;
    public GameObject _BtnPlusShield;
    public GameObject _TutorialFxJustCompleted;
    public DialogUpgradeShopTutorial _Tutorial;
    public GameObject _FxInApp;
    /// <summary>
    /// Slots indexed by ESlotsType; UpgradeVisibleAllPlusButtons skips null entries, while the
    /// per-upgrade methods index them directly.
    /// </summary>
    public ShopSlot[] _ShopSlots;
	
	/// <summary>
	/// Static events, so every subscriber hears the events of any instance; each is raised only
	/// after a null check.
	/// </summary>
	public static event System.Action EventEndHidingToIAPShop;
	public static event System.Action EventEndHidingToStage;
	public static event System.Action EventBtnClosePressed;
	public static event System.Action EventBtnPlusShieldPressed;
    public static event System.Action EventBoughtUpgrade;
    public static event System.Action EventEndShowing;
    /// <summary>
    /// Raised with true when the weapon details dialog is opened through ShowWeaponDetails and with
    /// false when it is hidden through the same method.
    /// </summary>
    public static event System.Action<bool> EventShowWeaponDetails;
	
    /// <summary>
    /// Blink phase flipped by Update every _TimeBlinkUpgradingQuad seconds and exposed through
    /// UpgradeQuadActiveMaterial.
    /// </summary>
    private bool m_bUpgradeQuadActiveMaterial;
    private float m_fTimerUpgradeQuadSwitchMaterial;
	
    /// <summary>
    /// Set to Player.singleton when the shop is shown and cleared to null when the close button is
    /// pressed.
    /// </summary>
    protected Player m_COSelectedPlayer;
    /// <summary>
    /// Fetched from DialogManager in Start; ShowWeaponDetails uses it without a null check.
    /// </summary>
    protected DialogWeaponDetails m_COWeaponDetails;
	
	/// <summary>
	/// Touch ID holding the scroll-up button, or -1 when no touch holds it; EvMouseButtonUp resets
	/// it when that touch lifts.
	/// </summary>
	private int m_nTouchIDBtnScrollUp = -1;
    /// <summary>
    /// Touch ID holding the scroll-down button, or -1 when no touch holds it; EvMouseButtonUp
    /// resets it when that touch lifts.
    /// </summary>
    private int m_nTouchIDBtnScrollDown = -1;
	
    #region Virtual methods
    /// <summary>
    /// Returns the shared inspector material whatever the upgrade name; the name lets an override
    /// pick a material per upgrade.
    /// </summary>
    public virtual Material GetMaterialQuadEquip(string strUpgradeName)
    {
        return _MaterialQuadEquip;
    }

    public virtual Material GetMaterialQuadActive(string strUpgradeName, int nUpgradeLvl)
    {
        // Keeps the level inside the color table: with five colors, level 7 maps to index 4 and
        // level -1 maps to index 0. The table needs at least one color.
        nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, _ColorQuadActive.Length - 1);
        // Allocates a new Material on every call, copying _MaterialQuadActive and giving it the
        // tint for that level, so callers receive separate instances rather than the shared asset.
        return new Material(_MaterialQuadActive) { color = _ColorQuadActive[nUpgradeLvl] };
    }

    public virtual Material GetMaterialQuadAdded(string strUpgradeName)
    {
        return _MaterialQuadAdded;
    }

    public virtual Material GetMaterialQuadUpgrading(string strUpgradeName)
    {
        return _MaterialQuadUpgrading;
    }

    public virtual Material GetMaterialQuadNotActive(string strUpgradeName)
    {
        return _MaterialQuadNotActive;
    }

    public virtual Material GetMaterialQuadMax(string strUpgradeName)
    {
        return _MaterialQuadMax;
    }

    /// <summary>
    /// Callers can swap between two materials on this flag to make an upgrading quad blink in time
    /// with the other quads.
    /// </summary>
    public bool UpgradeQuadActiveMaterial
    {
        get { return m_bUpgradeQuadActiveMaterial; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// The setter sets the base visibility first, and only a true value refreshes the slots and
    /// subscribes to events. Both true and false are passed to UpgradeManager.EnableCounter.
    /// </summary>
    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;
			
            if (value == true)
            {
                // InitAndShowDialog refreshes every slot from SaveGame before RegisterEvents hooks
                // up the completion events, so the slots are already current when the first
                // completion arrives.
                InitAndShowDialog();
                RegisterEvents();
            }

            // Runs for both showing and hiding, so hiding the shop also turns the counter off.
            UpgradeManager.singleton.EnableCounter = value;
        }
    }
	
	public override void Awake()
	{
		base.Awake();
		// Starts hidden, which through the setter also sets EnableCounter to false;
		// UpgradeManager.singleton therefore has to exist by the time this Awake runs.
		Visible = false;
	}
    #endregion

    #region Methods
	protected override void Start()
	{
		base.Start();
		// Looked up in Start rather than Awake, so the dialog lookup runs after the Awake pass.
		m_COWeaponDetails = TSingleton<DialogManager>.singleton.GetDialog("DialogWeaponDetails") as DialogWeaponDetails;
	}
	
    public override void OnDestroy()
    {
        base.OnDestroy();
        // Removes this instance from the static event lists so a destroyed dialog no longer
        // receives their calls.
        UnregisterEvents();
    }
	
    private void OnApplicationPause(bool bPause)
    {
        // Refreshes only when the application resumes while the shop is showing.
        if ((Visible == true) && (bPause == false))
        {
            StartCoroutine(DelayUpdateButtons());
        }
    }
	
    private IEnumerator DelayUpdateButtons()
    {
        // Waits one frame, so the slot refresh runs on the next frame rather than inside the pause
        // callback.
        yield return null;
        UpgradeVisibleAllPlusButtons();
    }
	
    protected virtual void RegisterEvents()
    {
        // Removing the handlers first keeps repeated showings from adding the same handler twice,
        // which would run each callback several times.
        UnregisterEvents();
        UpgradeManager.EventShieldCompleted += EvShieldCompleted;
        UpgradeManager.EventSingleShotCompleted += EvSingleShotCompleted;
        UpgradeManager.EventDoubleShotCompleted += EvDoubleShotCompleted;
        UpgradeManager.EventMagnetCompleted += EvMagnetCompleted;
        UpgradeManager.EventMissileCompleted += EvMissileCompleted;
        UpgradeManager.EventLaserCompleted += EvLaserUpgradeCompleted;
        UpgradeManager.EventEnergyShieldCompleted += EvEnergyShieldUpgradeCompleted;
        UpgradeManager.EventMegaBombCompleted += EvMegaBombUpgradeCompleted;
        DialogWeaponDetails.EventBtnResumePressed += EvDialogWeaponDetailsBtnResumePressed;
        DialogWeaponDetails.EventBtnYesPressed += EvBtnConfirmPressed;
        DialogWeaponDetails.EventBtnNoPressed += EvDialogWeaponDetailsBtnNoPressed;

        // Subscribes to the unlock only while fewer than 1000 stars have been spent; at 1000 or
        // more InitAndShowDialog already shows the IAP button.
        if (SaveGame.StarsSpentInShop < 1000)
        {
            SaveGame.EventInAppUnlocked += EvBtnInAppUnlocked;
        }
    }
	
    protected virtual void UnregisterEvents()
    {
		// Removing a handler that was never added leaves a C# event unchanged, so this line is
		// harmless when the conditional subscription above was skipped.
		SaveGame.EventInAppUnlocked   -= EvBtnInAppUnlocked;
		
        UpgradeManager.EventShieldCompleted -= EvShieldCompleted;
        UpgradeManager.EventSingleShotCompleted -= EvSingleShotCompleted;
        UpgradeManager.EventDoubleShotCompleted -= EvDoubleShotCompleted;
        UpgradeManager.EventMagnetCompleted -= EvMagnetCompleted;
        UpgradeManager.EventMissileCompleted -= EvMissileCompleted;
        UpgradeManager.EventLaserCompleted -= EvLaserUpgradeCompleted;
        UpgradeManager.EventEnergyShieldCompleted -= EvEnergyShieldUpgradeCompleted;
        UpgradeManager.EventMegaBombCompleted -= EvMegaBombUpgradeCompleted;
        DialogWeaponDetails.EventBtnResumePressed -= EvDialogWeaponDetailsBtnResumePressed;
        DialogWeaponDetails.EventBtnYesPressed -= EvBtnConfirmPressed;
        DialogWeaponDetails.EventBtnNoPressed -= EvDialogWeaponDetailsBtnNoPressed;
    }
	
    private void Update()
    {
        // Both buttons can be held at once, in which case their two moves cancel out.
        if (m_nTouchIDBtnScrollDown != -1)
        {
            _Scroll.MoveItems(-_ScrollSpeed * Time.deltaTime);
        }

        if (m_nTouchIDBtnScrollUp != -1)
        {
            _Scroll.MoveItems(_ScrollSpeed * Time.deltaTime);
        }

        // Switch quad material
        m_fTimerUpgradeQuadSwitchMaterial += Time.deltaTime;

        // Subtracting the period instead of resetting to zero keeps the leftover time: with a
        // period of 0.4 and a timer of 0.43, the timer becomes 0.03 and the blink does not drift.
        if (m_fTimerUpgradeQuadSwitchMaterial >= _TimeBlinkUpgradingQuad)
        {
            m_fTimerUpgradeQuadSwitchMaterial -= _TimeBlinkUpgradingQuad;
            m_bUpgradeQuadActiveMaterial = !m_bUpgradeQuadActiveMaterial;
        }
        // Moves 10% of the remaining gap each frame, so going from 100 toward 50 shows 95, then
        // 90, and so on. It stops once the gap is 0.2 or less, and the step is taken per frame,
        // not per second.
        if (Mathf.Abs(target_points_left - current_points_left) > 0.2f)
        {
            this.current_points_left = Mathf.Lerp(this.current_points_left, this.target_points_left, 0.1f);
            this._TextPointsLeft.text = Mathf.FloorToInt(this.current_points_left).ToString();
        }
    }

    /// <summary>
    /// Dispatches on the pressed component's GameObject name; unknown names do nothing. A plain
    /// plus name buys the next level, a "_now" name pays to speed up the running production, and a
    /// BtnInfo name opens the details for that slot.
    /// </summary>
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        switch(coDialogComponent.name) {
            case "plus_shield": EvBtnPlusShieldPressed(); break;
            case "plus_shield_now": EvBtnPlusShieldNowPressed(); break;

            case "plus_single_shot": EvBtnPlusSingleShootFrPressed(); break;
            case "plus_single_shot_now": EvBtnPlusSingleShootFrNowPressed(); break;

            case "plus_double_shot": EvBtnPlusDoubleShootFrPressed(); break;
            case "plus_double_shot_now": EvBtnPlusDoubleShootFrNowPressed(); break;

            // Info buttons exist only for the slots named in these cases; each passes its slot
            // straight to the details dialog with no purchase option.
            case "BtnInfoDShot": EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.DOUBLE_SHOT]); break;

            case "plus_magnet": EvBtnPlusMagnetPressed(); break;
            case "plus_magnet_now": EvBtnPlusMagnetNowPressed(); break;

            case "BtnInfoMagnet": EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.MAGNET]); break;
				
            case "plus_missile": EvBtnPlusMissileShootFrPressed(); break;
            case "plus_missile_now": EvBtnPlusMissileShootFrNowPressed(); break;

            case "BtnInfoMissile": EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.MISSILE]); break;

            case "plus_laser": EvBtnPlusLaserEnergyPressed(); break;
            case "plus_laser_now": EvBtnPlusLaserEnergyNowPressed(); break;

            case "BtnInfoLaser": EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.LASER]); break;
				
            case "plus_energy_shield": EvBtnPlusEnergyShieldPressed(); break;
            case "plus_energy_shield_now": EvBtnPlusEnergyShieldNowPressed(); break;

            case "BtnInfoEnergyShield": EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.ENERGY_SHIELD]); break;

            case "plus_mega_bomb": EvBtnPlusMegaBombPressed(); break;
            case "plus_mega_bomb_now": EvBtnPlusMegaBombNowPressed(); break;

            case "BtnInfoMegaBomb": EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.MEGA_BOMB]); break;

            case "BtnClose":        EvBtnClosePressed(); break;
            

            // Scroll buttons remember which touch pressed them so that only the same touch lifting
            // stops the scrolling.
            case "BtnScrollUp":			EvBtnScrollUpPressed(nTouchID);					break;
            case "BtnScrollDown":		EvBtnScrollDownPressed(nTouchID);					break;
            
            case "STARSLeft": EvBtnStarsPressed(); break;
            case "BtnIAP":      EvBtnIAPPressed(); break;

            case "Btn_Not_Active": EvBtnNotActivePressed(); break;    
        }
    }

    #region Can buy
    /// <summary>
    /// Returns true as soon as one upgrade is below UpgradeManager's max level and its slot reports
    /// it affordable with nNumStars; returns false when all are maxed or too expensive. The order
    /// of the checks does not change the result.
    /// </summary>
    public virtual bool CanBuyUpgrade(int nNumStars)
    {
        if (SaveGame.UpgradeLevelShield < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelShield) == true)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelSingleShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.SINGLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelSingleShotFrequency) == true)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelDoubleShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelDoubleShotFrequency) == true)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelMissileShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MISSILE].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMissileShotFrequency) == true)
        {
            return true;
        }
        
        if (SaveGame.UpgradeLevelMagnet < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MAGNET].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMagnet) == true)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelLaserEnergy < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.LASER].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelLaserEnergy) == true)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelEnergyShield < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelEnergyShield) == true)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelMegaBomb < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MEGA_BOMB].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMegaBomb) == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same test as CanBuyUpgrade, except an upgrade counts only if its saved "could buy" flag is
    /// 0. InitCouldBuy writes those flags on close, and GetInt defaults to 0, so an upgrade never
    /// recorded also counts as new.
    /// </summary>
    public bool IsNewThingToBuy(int nNumStars)
    {
        if (SaveGame.UpgradeLevelShield < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelShield) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_Shield", 0) == 0)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelSingleShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.SINGLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelSingleShotFrequency) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_SShot", 0) == 0)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelDoubleShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelDoubleShotFrequency) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_DShot", 0) == 0)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelMissileShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MISSILE].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMissileShotFrequency) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_Missile", 0) == 0)
        {
            return true;
        }
        
        if (SaveGame.UpgradeLevelMagnet < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MAGNET].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMagnet) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_Magnet", 0) == 0)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelLaserEnergy < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.LASER].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelLaserEnergy) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_Laser", 0) == 0)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelEnergyShield < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelEnergyShield) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_EShield", 0) == 0)
        {
            return true;
        }

        if (SaveGame.UpgradeLevelMegaBomb < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MEGA_BOMB].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMegaBomb) == true &&
            PlayerPrefsWrapper.GetInt("Upgrade_CB_MBomb", 0) == 0)
        {
            return true;
        }

        return false;
    }
    #endregion
    #region InitText
    /// <summary>
    /// Initializes every slot from its saved level, the max level and the current stars. The last
    /// argument is true only for LASER, ENERGY_SHIELD and MEGA_BOMB.
    /// </summary>
    public virtual void InitText(Player coPlayer)
    {
        _ShopSlots[(int)ESlotsType.SHIELD].Init(SaveGame.UpgradeLevelShield, UpgradeManager.singleton._MaxUpgradeLvl,
            this, SaveGame.CurrentNumCollectedStars, false);
        _ShopSlots[(int)ESlotsType.SINGLE_SHOT].Init(SaveGame.UpgradeLevelSingleShotFrequency,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, false);
        _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].Init(SaveGame.UpgradeLevelDoubleShotFrequency,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, false);
        _ShopSlots[(int)ESlotsType.MISSILE].Init(SaveGame.UpgradeLevelMissileShotFrequency,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, false);
        _ShopSlots[(int)ESlotsType.MAGNET].Init(SaveGame.UpgradeLevelMagnet,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, false);

        _ShopSlots[(int)ESlotsType.LASER].Init(SaveGame.UpgradeLevelLaserEnergy,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, true);
        _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].Init(SaveGame.UpgradeLevelEnergyShield,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, true);
        _ShopSlots[(int)ESlotsType.MEGA_BOMB].Init(SaveGame.UpgradeLevelMegaBomb,
            UpgradeManager.singleton._MaxUpgradeLvl, this, SaveGame.CurrentNumCollectedStars, true);

       // Writes the text directly and sets current equal to target, so the counter starts at the
       // right value instead of animating up from an old one.
       _TextPointsLeft.text = SaveGame.CurrentNumCollectedStars.ToString();
       current_points_left = SaveGame.CurrentNumCollectedStars;
       target_points_left = current_points_left;
    }

    /// <summary>
    /// Records, for each upgrade, whether it is affordable and below max right now (1) or not (0).
    /// IsNewThingToBuy later compares against these flags to find upgrades that became affordable
    /// after the shop was closed.
    /// </summary>
    protected void InitCouldBuy()
    {
        if (SaveGame.UpgradeLevelShield < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.SHIELD].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelShield) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Shield", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Shield", 0);
        }

        if (SaveGame.UpgradeLevelSingleShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.SINGLE_SHOT].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelSingleShotFrequency) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_SShot", 1);
        }
        else
        {
           PlayerPrefsWrapper.SetInt("Upgrade_CB_SShot", 0);
        }

        if (SaveGame.UpgradeLevelDoubleShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelDoubleShotFrequency) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_DShot", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_DShot", 0);
        }

        if (SaveGame.UpgradeLevelMissileShotFrequency < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MISSILE].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelMissileShotFrequency) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Missile", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Missile", 0);
        }
        
        if (SaveGame.UpgradeLevelMagnet < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MAGNET].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelMagnet) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Magnet", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Magnet", 0);
        }

        if (SaveGame.UpgradeLevelLaserEnergy < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.LASER].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelLaserEnergy) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Laser", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_Laser", 0);
        }

        if (SaveGame.UpgradeLevelEnergyShield < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelEnergyShield) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_EShield", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_EShield", 0);
        }

        if (SaveGame.UpgradeLevelMegaBomb < UpgradeManager.singleton._MaxUpgradeLvl &&
            _ShopSlots[(int)ESlotsType.MEGA_BOMB].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelMegaBomb) == true)
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_MBomb", 1);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("Upgrade_CB_MBomb", 0);
        }
    }
    #endregion

    #region Button pressed
    /// <summary>
    /// Order matters: the affordability snapshot is taken before leaving, the close event and ad
    /// calls follow, then a fade starts whose end event runs EvEndFadingOutToSelectorStage to hide
    /// the dialog.
    /// </summary>
    protected virtual void EvBtnClosePressed()
    {
        m_COSelectedPlayer = null;

        InitCouldBuy();

        FireEventBtnClosePressed();

        // Disable all fx just completed
        _ShopSlots[(int)ESlotsType.SHIELD].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.SINGLE_SHOT].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.MAGNET].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.MISSILE].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.LASER].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].DisableFxJustCompleted();
        _ShopSlots[(int)ESlotsType.MEGA_BOMB].DisableFxJustCompleted();

        TSingleton<FadeScreen>.singleton.Visible = true;
        // The handler removes itself when it runs, so each close press produces one hide.
        FadeScreen.EventEndShowing += EvEndFadingOutToSelectorStage;
    }

    /// <summary>
    /// Hides the shop ad and requests it again with a 0.5 argument before notifying listeners that
    /// the shop is closing.
    /// </summary>
    protected void FireEventBtnClosePressed()
    {
        IDAdsManager.HideAd("UpgradeShop");
        IDAdsManager.RequestAd("UpgradeShop", 0.5f);
        if (EventBtnClosePressed != null) EventBtnClosePressed();
    }

    private void EvBtnIAPPressed()
    {
        IDAdsManager.HideAd("UpgradeShop");
        IDAdsManager.RequestAd("UpgradeShop", 0.5f);
        // Removing before adding keeps a second press during the fade from subscribing the handler
        // twice.
        FadeScreen.EventEndShowing   -= EvEndFadingToIAPDialog;
        FadeScreen.EventEndShowing   += EvEndFadingToIAPDialog;
        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    private void EvEndFadingToIAPDialog()
    {
        // Unsubscribes first so later fades from elsewhere do not reopen the IAP dialog.
        FadeScreen.EventEndShowing   -= EvEndFadingToIAPDialog;
        // Hiding through Visible also sets UpgradeManager.EnableCounter to false.
        Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogIAP");
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
    
    /// <summary>
    /// Opens the details view only for reading: no purchase option and a price of 0.
    /// </summary>
    private void EvBtnInfoPressed(ShopSlot coShopSlot)
    {
        ShowWeaponDetails(true, coShopSlot, false, 0);
    }

	/// <summary>
	/// Buys the next shield level when the stars cover its price. The price is read at the current
	/// saved level, and all three reads come before StartUpgrade, so they agree: with 120 stars and
	/// a price of 100, the stars drop to 20 and StarsSpentInShop rises by 100.
	/// </summary>
	private void EvBtnPlusShieldPressed()
	{
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelShield))
        {
            SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelShield);
            SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelShield);

            if (Promocje.singleton != null)
            {
                // Passes the slot's upgrade name so Promocje can consume any promotion tied to it;
                // skipped when no Promocje singleton exists.
                Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.SHIELD]._UpgradeName);
            }

            UpgradeManager.singleton.StartUpgrade("Shield", SaveGame.UpgradeLevelShield);

            // The shield is the only upgrade with its own static purchase event, raised before the
            // general EventBoughtUpgrade.
            if (EventBtnPlusShieldPressed != null) EventBtnPlusShieldPressed();

            EvBoughtUpgrade();
            UpgradeVisibleAllPlusButtons();
        }
	}

    /// <summary>
    /// Pays the speed-up price reported by UpgradeManager for the shield. Both cost reads happen
    /// before SpeedUpProduction, so they see the same running upgrade. This method does not compare
    /// the cost with the stars held.
    /// </summary>
    private void EvBtnPlusShieldNowPressed()
	{
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("Shield");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("Shield");
        UpgradeManager.singleton.SpeedUpProduction("Shield");
        UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Single shot follows the shield flow without a details dialog; here StartUpgrade runs before
	/// the promotion is consumed.
	/// </summary>
	private void EvBtnPlusSingleShootFrPressed()
	{
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.SINGLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelSingleShotFrequency))
        {
            SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.SINGLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelSingleShotFrequency);
            SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.SINGLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelSingleShotFrequency);
            UpgradeManager.singleton.StartUpgrade("SingleShot", SaveGame.UpgradeLevelSingleShotFrequency);
            
            if (Promocje.singleton != null)
            {
                Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.SINGLE_SHOT]._UpgradeName);
            }
            
            EvBoughtUpgrade();
            UpgradeVisibleAllPlusButtons();
        }
	}

    /// <summary>
    /// Speed-up for single shot, same flow as the shield version.
    /// </summary>
    private void EvBtnPlusSingleShootFrNowPressed()
	{
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("SingleShot");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("SingleShot");
        UpgradeManager.singleton.SpeedUpProduction("SingleShot");
        UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// When the double shot is not owned yet (level -1), this opens the details dialog with a buy
	/// option and the price instead of buying; the dialog's yes event reaches EvBtnConfirmPressed,
	/// which calls UpgradeDoubleShot. Owned levels upgrade immediately.
	/// </summary>
	private void EvBtnPlusDoubleShootFrPressed()
	{
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShotFrequency))
        {
            if (SaveGame.UpgradeLevelDoubleShotFrequency == -1)
            {
                ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.DOUBLE_SHOT], true, _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShotFrequency));
            }
            else
            {
                UpgradeDoubleShot();
            }
        }
	}

    /// <summary>
    /// Speed-up for double shot, same flow as the shield version.
    /// </summary>
    private void EvBtnPlusDoubleShootFrNowPressed()
	{
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("DoubleShot");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("DoubleShot");
        UpgradeManager.singleton.SpeedUpProduction("DoubleShot");
        UpgradeVisibleAllPlusButtons();
	}

    /// <summary>
    /// Performs the double shot purchase without checking stars again; the check happens in
    /// EvBtnPlusDoubleShootFrPressed before either this call or the details dialog.
    /// </summary>
    private void UpgradeDoubleShot()
    {
        SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShotFrequency);
        SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShotFrequency);
        
        if (Promocje.singleton != null)
        {
            Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.DOUBLE_SHOT]._UpgradeName);
        }
        
        UpgradeManager.singleton.StartUpgrade("DoubleShot", SaveGame.UpgradeLevelDoubleShotFrequency);
        EvBoughtUpgrade();
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Same two-step flow as double shot: level -1 opens the details dialog, and other levels buy
    /// at once.
    /// </summary>
    protected void EvBtnPlusMagnetPressed()
    {
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet))
        {
            if (SaveGame.UpgradeLevelMagnet == -1)
            {
                ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.MAGNET], true, _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet));
            }
            else
            {
                UpgradeMagnet();
            }
        }
    }

    /// <summary>
    /// Speed-up for magnet, same flow as the shield version.
    /// </summary>
    protected void EvBtnPlusMagnetNowPressed()
    {
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("Magnet");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("Magnet");
        UpgradeManager.singleton.SpeedUpProduction("Magnet");
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Performs the magnet purchase; the stars were checked by the caller.
    /// </summary>
    private void UpgradeMagnet()
    {
        SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet);
        SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet);
        UpgradeManager.singleton.StartUpgrade("Magnet", SaveGame.UpgradeLevelMagnet);
        
        if (Promocje.singleton != null)
        {
            Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.MAGNET]._UpgradeName);
        }
        
        EvBoughtUpgrade();
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Same two-step flow as double shot for missiles.
    /// </summary>
    private void EvBtnPlusMissileShootFrPressed()
	{
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissileShotFrequency))
        {
            if (SaveGame.UpgradeLevelMissileShotFrequency == -1)
            {
                ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.MISSILE], true, _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissileShotFrequency));
            }
            else
            {
                UpgradeMissile();
            }
        }
	}

    /// <summary>
    /// Speed-up for missile, same flow as the shield version.
    /// </summary>
    private void EvBtnPlusMissileShootFrNowPressed()
	{
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("Missile");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("Missile");
        UpgradeManager.singleton.SpeedUpProduction("Missile");
        UpgradeVisibleAllPlusButtons();
	}

    /// <summary>
    /// Performs the missile purchase; the stars were checked by the caller.
    /// </summary>
    private void UpgradeMissile()
    {
        SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissileShotFrequency);
        SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissileShotFrequency);
        UpgradeManager.singleton.StartUpgrade("Missile", SaveGame.UpgradeLevelMissileShotFrequency);
        
        if (Promocje.singleton != null)
        {
            Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.MISSILE]._UpgradeName);
        }
        
        // Here the slots refresh before EventBoughtUpgrade is raised, the reverse of the other
        // purchase methods.
        UpgradeVisibleAllPlusButtons();
        EvBoughtUpgrade();
    }

    /// <summary>
    /// Same two-step flow as double shot for the laser; virtual so a subclass can replace it.
    /// </summary>
    protected virtual void EvBtnPlusLaserEnergyPressed()
    {
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.LASER].
            GetUpgradePrice(SaveGame.UpgradeLevelLaserEnergy))
        {
            if (SaveGame.UpgradeLevelLaserEnergy == -1)
            {
                ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.LASER], true, _ShopSlots[(int)ESlotsType.LASER].
                    GetUpgradePrice(SaveGame.UpgradeLevelLaserEnergy));
            }
            else
            {
                UpgradeLaser();
            }
        }
    }

    /// <summary>
    /// Speed-up for laser, same flow as the shield version.
    /// </summary>
    private void EvBtnPlusLaserEnergyNowPressed()
    {
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("Laser");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("Laser");
        UpgradeManager.singleton.SpeedUpProduction("Laser");
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Performs the laser purchase; the stars were checked by the caller.
    /// </summary>
    private void UpgradeLaser()
    {
        SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.LASER].GetUpgradePrice(SaveGame.UpgradeLevelLaserEnergy);
        SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.LASER].GetUpgradePrice(SaveGame.UpgradeLevelLaserEnergy);
        UpgradeManager.singleton.StartUpgrade("Laser", SaveGame.UpgradeLevelLaserEnergy);
        
        if (Promocje.singleton != null)
        {
            Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.LASER]._UpgradeName);
        }
        
        EvBoughtUpgrade();
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Same two-step flow as double shot for the energy shield; virtual so a subclass can replace
    /// it.
    /// </summary>
    protected virtual void EvBtnPlusEnergyShieldPressed()
    {
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].
            GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield))
        {
            if (SaveGame.UpgradeLevelEnergyShield == -1)
            {
                ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.ENERGY_SHIELD], true, _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].
                    GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield));
            }
            else
            {
                UpgradeEnergyShield();
            }
        }
    }

    /// <summary>
    /// Speed-up for energy shield, same flow as the shield version.
    /// </summary>
    private void EvBtnPlusEnergyShieldNowPressed()
    {
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("EnergyShield");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("EnergyShield");
        UpgradeManager.singleton.SpeedUpProduction("EnergyShield");
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Performs the energy shield purchase; the stars were checked by the caller.
    /// </summary>
    private void UpgradeEnergyShield()
    {
        SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield);
        SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield);

        if (Promocje.singleton != null)
        {
            Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.ENERGY_SHIELD]._UpgradeName);
        }

        UpgradeManager.singleton.StartUpgrade("EnergyShield", SaveGame.UpgradeLevelEnergyShield);
        EvBoughtUpgrade();
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Same two-step flow as double shot for the mega bomb; virtual so a subclass can replace it.
    /// </summary>
    protected virtual void EvBtnPlusMegaBombPressed()
    {
        if (SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.MEGA_BOMB].
            GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb))
        {
            if (SaveGame.UpgradeLevelMegaBomb == -1)
            {
                ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.MEGA_BOMB], true, _ShopSlots[(int)ESlotsType.MEGA_BOMB].
                    GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb));
            }
            else
            {
                UpgradeMegabomb();
            }
        }
    }

    /// <summary>
    /// Speed-up for mega bomb, same flow as the shield version.
    /// </summary>
    private void EvBtnPlusMegaBombNowPressed()
    {
        SaveGame.CurrentNumCollectedStars -= UpgradeManager.singleton.GetCostUpgradeNow("MegaBomb");
        SaveGame.StarsSpentInShop += UpgradeManager.singleton.GetCostUpgradeNow("MegaBomb");
        UpgradeManager.singleton.SpeedUpProduction("MegaBomb");
        UpgradeVisibleAllPlusButtons();
    }

    /// <summary>
    /// Performs the mega bomb purchase; the stars were checked by the caller.
    /// </summary>
    private void UpgradeMegabomb()
    {
        SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.MEGA_BOMB].GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb);
        SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.MEGA_BOMB].GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb);
        UpgradeManager.singleton.StartUpgrade("MegaBomb", SaveGame.UpgradeLevelMegaBomb);

        if (Promocje.singleton != null)
        {
            Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.MEGA_BOMB]._UpgradeName);
        }
        
        EvBoughtUpgrade();
        UpgradeVisibleAllPlusButtons();
    }

	/// <summary>
	/// Also sets enabled, which makes Unity call Update again if the component had been disabled.
	/// </summary>
	private void EvBtnScrollUpPressed(int nTouchID)
	{
		m_nTouchIDBtnScrollUp = nTouchID;
        this.enabled = true;
	}

	private void EvBtnScrollDownPressed(int nTouchID)
	{
		m_nTouchIDBtnScrollDown = nTouchID;
	}
	
	/// <summary>
	/// Refreshes every non-null slot against the current stars and moves the counter target there,
	/// so Update animates the displayed number down after a purchase.
	/// </summary>
	protected void UpgradeVisibleAllPlusButtons()
	{
        for (int i = 0; i < _ShopSlots.Length; i++)
        {
            if (_ShopSlots[i] != null)
            {
                _ShopSlots[i].UpdateSlot(SaveGame.CurrentNumCollectedStars);
            }
        }
        target_points_left = SaveGame.CurrentNumCollectedStars;
	}
	#endregion
	
	#region Input events
	/// <summary>
	/// A touch while the dialog's in/out animation is not active fast-forwards that animation
	/// before normal button handling runs.
	/// </summary>
	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		if (_DialogInOut != null && _DialogInOut.IsActive == false)
		{
			_DialogInOut.FastForward();
		}
		
		return base.EvMouseButtonDown(nID, vPos, coCamera);
	}
	
	/// <summary>
	/// The else-if clears at most one ID per release, so a touch recorded on both buttons only
	/// clears the scroll-up ID.
	/// </summary>
	public override void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
	{
        if (nID == m_nTouchIDBtnScrollUp)
        {
            m_nTouchIDBtnScrollUp = -1;
        }
        else if (nID == m_nTouchIDBtnScrollDown)
        {
            m_nTouchIDBtnScrollDown = -1; 
        }
        base.EvMouseButtonUp(nID, vPos, coCamera);
    }
	#endregion
	
	#region Virtual input events
    /// <summary>
    /// Virtual so a subclass can add work when the shop has hidden itself to return to the stage.
    /// </summary>
    protected virtual void FireEventEndHidingToStage()
    {
        if (EventEndHidingToStage != null)
            EventEndHidingToStage();
    }
	
	
	/// <summary>
	/// Virtual so a subclass can add work when the shop has hidden itself to open the IAP shop.
	/// </summary>
	protected virtual void FireEventEndHidingToIAPStage()
    {
        if (EventEndHidingToIAPShop != null)
            EventEndHidingToIAPShop();
    }

	/// <summary>
	/// The Escape key takes the same path as the close button, including the fade and the
	/// affordability snapshot.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		
        EvBtnClosePressed();
	}

	/// <summary>
	/// Refreshes the whole shop from the saved state.
	/// </summary>
	private void EvGameOver()
	{
		InitAndShowDialog();
	}

	private void EvGameWon()
	{
		InitAndShowDialog();
	}

    /// <summary>
    /// Notifies static listeners after a purchase has been charged and started.
    /// </summary>
    private void EvBoughtUpgrade()
    {
        if (EventBoughtUpgrade != null)
            EventBoughtUpgrade();
    }

	/// <summary>
	/// Sums the upgrade levels to decide whether the IAP button shows. Shield and single shot are
	/// added as stored, while the others are clamped at 0 so a not-owned level of -1 does not
	/// subtract: shield 5, single shot 6, double shot -1 and the rest 0 give 11.
	/// </summary>
	private void InitAndShowDialog()
	{
       int nSumUpgradeLevels = 0;
        
        nSumUpgradeLevels += SaveGame.UpgradeLevelShield;
        nSumUpgradeLevels += SaveGame.UpgradeLevelSingleShotFrequency;
        nSumUpgradeLevels += Mathf.Max(0, SaveGame.UpgradeLevelDoubleShotFrequency);
        nSumUpgradeLevels += Mathf.Max(0, SaveGame.UpgradeLevelMissileShotFrequency);
        nSumUpgradeLevels += Mathf.Max(0, SaveGame.UpgradeLevelMagnet);
        nSumUpgradeLevels += Mathf.Max(0, SaveGame.UpgradeLevelMegaBomb);
        nSumUpgradeLevels += Mathf.Max(0, SaveGame.UpgradeLevelEnergyShield);
        nSumUpgradeLevels += Mathf.Max(0, SaveGame.UpgradeLevelLaserEnergy);

        // The button shows once 1000 stars have been spent or the level sum exceeds 40;
        // EvBtnInAppUnlocked can also show it later.
        _BtnInApp.Visible = (SaveGame.StarsSpentInShop >= 1000) || (nSumUpgradeLevels > 40);
		_Tutorial.Init();
		
		m_COSelectedPlayer = Player.singleton;
       _TextPointsLeft.gameObject.SetActive(true);
       // InitText runs before UpgradeVisibleAllPlusButtons, so the slots are initialized before
       // they are updated against the current stars.
       InitText(m_COSelectedPlayer);
       UpgradeVisibleAllPlusButtons();
		
		_Tutorial.Visible = true;
		
		// Removing before adding keeps one EvFadeEndHiding subscription however often the dialog
		// is shown; the handler unsubscribes itself after raising EventEndShowing.
		FadeScreen.EventEndHiding -= EvFadeEndHiding;
		FadeScreen.EventEndHiding += EvFadeEndHiding;
	}
	
    #region Event completed piulsiarzu
    /// <summary>
    /// Completion handlers redraw their slot at the new saved level, with 0 as the second argument,
    /// against the current stars.
    /// </summary>
    public void EvShieldCompleted()
    {
        _ShopSlots[(int)ESlotsType.SHIELD].SetUpgradePoints(SaveGame.UpgradeLevelShield, 0, SaveGame.CurrentNumCollectedStars);
    }

    public void EvSingleShotCompleted()
    {
        _ShopSlots[(int)ESlotsType.SINGLE_SHOT].SetUpgradePoints(SaveGame.UpgradeLevelSingleShotFrequency, 0, SaveGame.CurrentNumCollectedStars);
    }

    public void EvDoubleShotCompleted()
    {
        _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].SetUpgradePoints(SaveGame.UpgradeLevelDoubleShotFrequency, 0, SaveGame.CurrentNumCollectedStars);
    }
    
    public void EvMagnetCompleted()
    {
        _ShopSlots[(int)ESlotsType.MAGNET].SetUpgradePoints(SaveGame.UpgradeLevelMagnet, 0, SaveGame.CurrentNumCollectedStars);
    }

    public void EvMissileCompleted()
    {
        _ShopSlots[(int)ESlotsType.MISSILE].SetUpgradePoints(SaveGame.UpgradeLevelMissileShotFrequency, 0, SaveGame.CurrentNumCollectedStars);
    }

    public void EvLaserUpgradeCompleted()
    {
        _ShopSlots[(int)ESlotsType.LASER].SetUpgradePoints(SaveGame.UpgradeLevelLaserEnergy, 0, SaveGame.CurrentNumCollectedStars);

        // When the completed level is 0, the collected laser count is filled to the global maximum
        // and a secure pref flag is set.
        if (SaveGame.UpgradeLevelLaserEnergy == 0)
        {
            SaveGame.CollectedNumLaser = GlobalGameData.singleton._MaxNumCollectedLaser;
            PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 1);
        }
    }

    public void EvEnergyShieldUpgradeCompleted()
    {
        _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].SetUpgradePoints(SaveGame.UpgradeLevelEnergyShield, 0, SaveGame.CurrentNumCollectedStars);

        // When the completed level is 0, the collected energy shield count is filled to the global
        // maximum and a secure pref flag is set.
        if (SaveGame.UpgradeLevelEnergyShield == 0)
        {
            SaveGame.CollectedNumEnergyShield = GlobalGameData.singleton._MaxNumCollectedEnergyShield;
            PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 1);
        }
    }

	/// <summary>
	/// Fades out and, at the fade's end, opens the IAP dialog through EvEndFadingOutToIAPShop,
	/// which removes its own subscription.
	/// </summary>
	private void EvBtnStarsPressed()
	{
        FadeScreen.EventEndShowing   += EvEndFadingOutToIAPShop;
        TSingleton<FadeScreen>.singleton.Visible = true;
	}

    public void EvMegaBombUpgradeCompleted()
    {
        _ShopSlots[(int)ESlotsType.MEGA_BOMB].SetUpgradePoints(SaveGame.UpgradeLevelMegaBomb, 0, SaveGame.CurrentNumCollectedStars);

        // When the completed level is 0, the collected mega bomb count is filled to the global
        // maximum and a secure pref flag is set.
        if (SaveGame.UpgradeLevelMegaBomb == 0)
        {
            SaveGame.CollectedNumMegaBomb = GlobalGameData.singleton._MaxNumCollectedMegaBomb;
            PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 1);
        }
    }
    #endregion
	
	/// <summary>
	/// Linear search by GameObject name; returns the first match, or null when no slot has that
	/// name.
	/// </summary>
	private ShopSlot GetShopSlot(string strName)
	{
		for(int i=0; i<_ShopSlots.Length; ++i)
		{
			if(_ShopSlots[i].gameObject.name == strName)
			{
				return _ShopSlots[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Runs when the close fade finishes. It unsubscribes first, hides the shop, tells listeners,
	/// then clears the fade.
	/// </summary>
	private void EvEndFadingOutToSelectorStage()
	{
		FadeScreen.EventEndShowing   -= EvEndFadingOutToSelectorStage;
		
		Visible = false;
		
        FireEventEndHidingToStage();
		
        TSingleton<FadeScreen>.singleton.Visible = false;
	}
    
    /// <summary>
    /// Choosing No in the details dialog brings back the next button that ShowWeaponDetails hid.
    /// </summary>
    private void EvDialogWeaponDetailsBtnNoPressed()
    {
        _BtnNext.Visible = true;
    }

    /// <summary>
    /// Resuming shows the next button only when the tutorial is not enabled.
    /// </summary>
    private void EvDialogWeaponDetailsBtnResumePressed()
    {
        if (_Tutorial.IsEnabled == false)
        {
            _BtnNext.Visible = true;
        }
    }

	/// <summary>
	/// Same pattern as the stage exit, but it raises the IAP event and opens DialogIAP before the
	/// fade is cleared.
	/// </summary>
	private void EvEndFadingOutToIAPShop()
	{
		FadeScreen.EventEndShowing   -= EvEndFadingOutToIAPShop;
		
		Visible = false;
		
        FireEventEndHidingToIAPStage();
		TSingleton<DialogManager>.singleton.ShowDialog("DialogIAP");

		
        TSingleton<FadeScreen>.singleton.Visible = false;
	}

	/// <summary>
	/// Completes a purchase confirmed in the details dialog, matched by upgrade name. Shield and
	/// SingleShot do nothing here, because their plus buttons never open the dialog with a buy
	/// option. The next button is shown again for every name.
	/// </summary>
	private void EvBtnConfirmPressed(string strUpgradeName)
	{
        switch (strUpgradeName)
        {
            case "Shield":
                break;

            case "SingleShot":
                break;

            case "DoubleShot":
                UpgradeDoubleShot();
                break;

            case "Magnet":
                UpgradeMagnet();

                break;

            case "Missile":
                UpgradeMissile();

                break;

            case "Laser":
                UpgradeLaser();
                break;

            case "EnergyShield":
                UpgradeEnergyShield();
                break;

            case "MegaBomb":
                UpgradeMegabomb();
                break;
        }

        _BtnNext.Visible = true;
	}

    /// <summary>
    /// When bVisible is true, this opens the details dialog for the slot and hides the next button.
    /// When it is false, this hides the dialog and shows the next button. Either way, listeners
    /// receive the new state.
    /// </summary>
    private void ShowWeaponDetails(bool bVisible, ShopSlot coShopSlot, bool bCanBuy, int nPrice)
    {
        if (bVisible == true)
        {
            m_COWeaponDetails.ShowDialog(coShopSlot._WeaponDetails, coShopSlot, bCanBuy, nPrice);
            _BtnNext.Visible = false;
        }
        else
        {
            m_COWeaponDetails.HideDialog();
            _BtnNext.Visible = true;
        }

        if (EventShowWeaponDetails != null)
        {
            EventShowWeaponDetails(bVisible);
        }
    }

    /// <summary>
    /// Pressing an inactive button plays every particle system under _FxInApp, but only while the
    /// IAP button is visible; the bare _FxInApp test uses Unity's object null check.
    /// </summary>
    private void EvBtnNotActivePressed()
    {
        if (_BtnInApp.Visible && _FxInApp)
        {
            ParticleSystem[] ps = _FxInApp.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < ps.Length; i++)
            {
                ps[i].Play();
            }
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself and then shows the IAP button.
    /// </summary>
    private void EvBtnInAppUnlocked()
    {
        SaveGame.EventInAppUnlocked -= EvBtnInAppUnlocked;
        _BtnInApp.Visible = true;
    }
	
	/// <summary>
	/// Runs when the fade that covered the shop finishes hiding. It removes itself and raises
	/// EventEndShowing once for this showing.
	/// </summary>
	private void EvFadeEndHiding()
	{
		FadeScreen.EventEndHiding -= EvFadeEndHiding;		
		if (EventEndShowing != null)
			EventEndShowing();
	}

    #endregion
    #endregion

    #region RevertMethod

    /// <summary>
    /// Editor context action that reverses the order of the first three dialog components: removing
    /// index 0 three times and inserting each saved item at the front turns [A, B, C, D] into [C,
    /// B, A, D]. It needs at least three components.
    /// </summary>
    [ContextMenu("Rever")]
    public void Revert()
    {
        var array_list = new System.Collections.Generic.List<TDialogComponent>(this._Components);
        var c1 = array_list[0];
        var c2 = array_list[1];
        var c3 = array_list[2];

        array_list.RemoveAt(0);
        array_list.RemoveAt(0);
        array_list.RemoveAt(0);

        array_list.Insert(0, c1);
        array_list.Insert(0, c2);
        array_list.Insert(0, c3);

        this._Components = array_list.ToArray();
    }

    /// <summary>
    /// Editor context action that copies each fire-rate slot's _ColorActive from the scene's
    /// DialogGamePanel into _ColorQuadActive, sizing the array to match; it does nothing if the
    /// panel or its component is not found.
    /// </summary>
    [ContextMenu("Init Quads Color")]
    public void InitQuadsColor()
    {
        var goGamePanel = GameObject.Find("DialogGamePanel");

        if (goGamePanel)
        {
            var coGamePanel = goGamePanel.GetComponent<DialogGamePanel>();

            if (coGamePanel)
            {
                this._ColorQuadActive = new Color[coGamePanel._FireRateSlots.Length];

                for (int i = 0; i < coGamePanel._FireRateSlots.Length; i++)
                {
                    this._ColorQuadActive[i] = coGamePanel._FireRateSlots[i]._ColorActive;
                }
            }
        }
    }

    /// <summary>
    /// Editor context action that links each slot's BlinkRenderer to the renderers under its
    /// "equip" child, inactive ones included. The blink root is set to the parent of the first
    /// renderer found.
    /// </summary>
    [ContextMenu("Init Blink")]
    public void InitBlink()
    {
        for(int i = 0; i < this._ShopSlots.Length; i++)
        {
            this._ShopSlots[i]._AnimEquip = this._ShopSlots[i].GetComponent<BlinkRenderer>();

            if (this._ShopSlots[i]._AnimEquip)
            {
                this._ShopSlots[i]._AnimEquip._Renderer = this._ShopSlots[i].transform.FindChild("equip").gameObject.GetComponentsInChildren<Renderer>(true);
                this._ShopSlots[i]._AnimEquip._Root = this._ShopSlots[i]._AnimEquip._Renderer[0].transform.parent.gameObject;
            }
        }
    }

    #endregion
}
