/*
 * Drives the player's ship as a MonoBehaviour singleton. Update dispatches on m_eState to
 * per-state routines, which move the transform toward m_vMoveTarget (plus m_vMoveTargetOffset) and
 * roll ShipModel from the RK4 integrator's value; the input handlers only rewrite the target and
 * the steering touch. Awake builds one weapon per WeaponSlots entry into weapons_dictionary and
 * the static weapons_list, and subscribes to stage, bonus, laser, shield and UI events that
 * OnDestroy removes again. Start and EvStartGame read upgrade levels from SaveGame to switch
 * weapons on, set their power and fit the magnet, energy shield and shield. Two Invoke steps one
 * second apart then carry the state from FLYING_INTO through FLYING_START to FLYING. Damage goes
 * through TakeDamage into the clamped Shield property; at zero, EvShipDestroyed drops the
 * collected upgrades as bonuses and, while Stage lives remain, runs the ReviveShip coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Raised by the Shield setter with the current shield as a fraction of the maximum, e.g. 5.5
    /// of 11 gives 0.5.
    /// </summary>
    public static event Action<float> EventHealthChanged;
    public static event Action EventPlayerDestroyed;
    public static event Action EventShipTookDamage;
    /// <summary>
    /// Carries the star bonus and the total read from SaveGame.CurrentNumCollectedStars after the
    /// pickup has been added.
    /// </summary>
    public static event Action<BonusStar, int> EventStarCollected;
    public static event Action EventEndAnimFlyIntoStage;
    /// <summary>
    /// First flag is the enable request as passed to EnableWeapons, before
    /// Stage.singleton._EnableWeapons masks it; second is the emp flag.
    /// </summary>
    public static event Action<Boolean, Boolean> EventWeaponsActivated;
    public static event Action<ShipEquipment_EnergyShield, Vector3> EventEnergyShieldPreventedDamage;
    public static event Action<eWeaponType> EventFireRateChanged;
    /// <summary>
    /// One entry per weapon the ship carries; Awake instantiates the prefab under the pivot. Each
    /// prefab's type must differ, since Dictionary.Add throws on a repeated key.
    /// </summary>
    [Serializable]
    public class PlayerWeaponSlot
    {
        public WeaponPlayer _WeaponPrefab;
        public Transform _Pivot;
    }

    /// <summary>
    /// Update's switch picks the per-frame routine from this value; NOT_ACTIVE and PAUSE run
    /// nothing, and FLYING_START runs UpdateFlyingIntoExit.
    /// </summary>
    protected enum EState
    {
        NOT_ACTIVE,
        FLYING_INTO,
        FLYING_START,
        FLYING,
        REVIVING,
        DESTROYED,
        FLAYING_OUT,
        DEBUG_MODE,
        PAUSE,
        FLYING_INTO_EXIT,
    }

    /// <summary>
    /// Assigned in Awake, so with more than one Player the last one awakened wins; the static
    /// CleanupCollectedUpgrades reaches the weapons through it.
    /// </summary>
    public static Player singleton;
    public bool god_mode = false;
    /// <summary>
    /// Set only by EnableInvincibilty when the stage is completed; TakeDamage ignores damage while
    /// it is true.
    /// </summary>
    private bool invincibility = false;

    public Transform ShipModel;

    public Transform AnimHelper;

    public WeaponPlayer DefaultWeapon;
    public int DefaultWeaponLevel = 0;
    public PlayerWeaponSlot[] WeaponSlots;

    public GameObject KillPrefab;
    public GameObject MalfunctionFX;

    public ParticleSystem EngineFx;

    /// <summary>
    /// Read from GameSettings.EnemyLayer in Awake; OnTriggerStay reacts only to colliders on this
    /// layer.
    /// </summary>
    private int enemy_layer;

    /// <summary>
    /// Last value read from the integrator; the movement routines turn it into the roll of
    /// ShipModel, clamped to ±50 degrees.
    /// </summary>
    private float przechyl;
    private Vector3 debug;

    public float _BaseShield = 100;
    public float _BaseSpeed = 60;
    /// <summary>
    /// SmoothDamp's velocity, carried between frames; UpdateFlying also feeds its x into the roll
    /// target and its z into the engine particle speed.
    /// </summary>
    protected Vector3 current_velocity;

    public float AccelerationTime = 0.2f;
    protected Dictionary<eWeaponType, WeaponPlayer> weapons_dictionary;
    /// <summary>
    /// Static, so it is shared by every Player and replaced in each Awake; EnableWeapons walks it
    /// to toggle every weapon component.
    /// </summary>
    private static List<WeaponPlayer> weapons_list;

    public SphereCollider _ShipCollider;
    public GameObject _MagnetPrefab;
    public GameObject _EnergyShieldPrefab;
    public GameObject _ShieldPrefab;
    public GameObject _MegaBombPrefab;
    public Renderer _DamageRenderer;
    public Material[] _DamageMaterials;

    private Plane ground_plane;
    private FlashHit flash;
    private Weapon_Laser weapon_laser;
    /// <summary>
    /// Awake's screen-scaled copy of _SpaceshipTouchOffset; in TOUCH control it becomes the z
    /// offset that keeps the ship ahead of the finger.
    /// </summary>
    private float m_fSpaceshipTouchOffset = 0f;
    public float _JoystickSpeed = 1.0f;
    public float _SpaceshipTouchOffset = 0.4f;
    /// <summary>
    /// Fraction of the screen height at the top and bottom within which the touch offset fades out;
    /// Awake lowers it below 0.25 on physically small screens.
    /// </summary>
    private float m_fHideShipMargin = 0.25f;
    private bool slowmo_active = false;
    private bool m_bEnergyShieldEnabled = false;
    protected int m_nStartStageNumStars = 0;
    /// <summary>
    /// Point, relative to the camera pivot, that the state routines move the ship toward; input
    /// handlers and game events only rewrite this value.
    /// </summary>
    protected Vector3 m_vMoveTarget;
    protected Transform m_COTransform;
    protected Animation m_COAnimation;
    protected ShipEquipment_Magnet m_COMagnet = null;
    protected ShipEquipment_EnergyShield m_COEnergyShield = null;
    protected ShipEquipment_Shield m_COShield = null;
    protected Camera m_CameraMain;
    [HideInInspector]
    public float m_fReviveTimer;

    protected EState m_eState;
    /// <summary>
    /// Touch that steers the ship, or -1 when no touch does; the touch-down handlers take a new
    /// touch only while it is -1.
    /// </summary>
    protected int m_nSteerTouchID = -1;

    /// <summary>
    /// Gain from horizontal SmoothDamp velocity to the roll target, fixed once in Awake.
    /// </summary>
    private float ratio;
    private Vector3 bullet_hit_force;
    private Vector3 bullet_hit_force_target;
    private RK4 integrator = new RK4();

    public int StartStageNumStars
    {
        get
        {
            return m_nStartStageNumStars;
        }
    }

    /// <summary>
    /// Start values only: Awake overwrites the speed, and InitShipEquipment sets both shield values
    /// from the shield equipment when _ShieldPrefab is assigned.
    /// </summary>
    protected float m_fCurrentMaxShield = 11.0f;
    protected float m_fCurrentShield = 11.0f;
    protected float m_fCurrentSpeed = 6.0f;
    /// <summary>
    /// Collider radius to restore when the energy shield switches off; recorded each time an energy
    /// shield object is created.
    /// </summary>
    protected float m_fInitSphereColliderRadius = 0.32f;
    public float Shield
    {
        get
        {
            return m_fCurrentShield;
        }
        set
        {
            // Every write is clamped into [0, max] before observers and the damage material
            // follow. Example: max 11, current 4, Shield -= 6 stores 0 rather than -2.
            // m_fCurrentMaxShield must be above zero, because both the event value and the
            // material index divide by it.
            m_fCurrentShield = Mathf.Clamp(value, 0.0f, m_fCurrentMaxShield);
            if (EventHealthChanged != null)
            {
                EventHealthChanged(m_fCurrentShield / m_fCurrentMaxShield);
            }
            SetDamageMaterial(Shield01());
        }
    }

    public float Shield01()
    {
        return m_fCurrentShield / m_fCurrentMaxShield;
    }

    public Vector3 Position
    {
        get
        {
            return m_COTransform.position;
        }
    }

    public float FlyingIntoNormalizedTime
    {
        get
        {
            // 1 when the ship is on the y = 0 plane and 0 at a height of 5 or more; y = 2.5 gives
            // 0.5. UpdateFlyingInto keeps the target near y = 5, so during that state the value
            // stays near 0.
            return (1.0f - Mathf.Clamp01(Mathf.Abs(Position.y) / 5.0f));
        }
    }

    public bool IsFlying
    {
        get
        {
            return m_eState == EState.FLYING;
        }
    }

    public bool IsFlyingInto
    {
        get
        {
            return m_eState == EState.FLYING_INTO;
        }
    }

    public bool IsFlyingIntoExit
    {
        get
        {
            return m_eState == EState.FLYING_INTO_EXIT;
        }
    }

    /// <summary>
    /// Added to m_vMoveTarget by the SmoothDamp routines; the touch handlers set it so that the
    /// ship sits ahead of the finger (TOUCH) or keeps its distance from where the touch began
    /// (RELATIVE_TOUCH).
    /// </summary>
    protected Vector3 m_vMoveTargetOffset = new Vector3(0.0f, 0.0f, 0.0f);
    protected Vector3 m_vLastJoystickInput = Vector3.zero;
    /// <summary>
    /// z component of the fly-in target, which keeps the ship one unit back from the pivot while it
    /// hovers.
    /// </summary>
    protected float m_fFlyingIntoOffset = -1.0f;

    // Use this for initialization
    protected virtual void Awake()
    {
        singleton = this;
        m_COAnimation = animation;

        // Input stays off until BeginFlying switches it on at the end of the entry sequence.
        GameInput.IsActive = false;

        m_COTransform = transform;
        m_CameraMain = Camera.main;

        float fWidth = GameSettings.ScreenWidth;
        float fHeight = GameSettings.ScreenHeight;
        float fRatio = 0.75f / (fWidth / fHeight);          // 0.75 -> 3:4
        float fDPI = GameSettings.ScreenDPI;
        // A DPI of zero or less falls back to the constant below, so the diagonal is never divided
        // by it.
        if (fDPI <= 0.0f)
        {
            fDPI = 94.34f;          // 94.3 px = 1 cm
        }

        // Scales touch behaviour to the screen's physical size. Example: 1024x768 with no DPI
        // gives fRatio = 0.75 / 1.333 = 0.5625 and a diagonal of 1280 / 94.34 = 13.57, so fRatio =
        // 9.7 / 13.57 / 0.5625 ≈ 1.27. The hide margin then becomes 0.25 / 1.27 ≈ 0.197 and the
        // touch offset 0.4 × 1.27 ≈ 0.51. A factor below 1 leaves the margin at 0.25 because of
        // the Min.
        float fHypotenuse = Mathf.Sqrt(fWidth * fWidth + fHeight * fHeight);
        float fDiagonalSizeCM = fHypotenuse / fDPI;
        fRatio = 9.7f / fDiagonalSizeCM / fRatio;

        m_fHideShipMargin = Mathf.Min(0.25f, 0.25f / fRatio);
        m_fSpaceshipTouchOffset = _SpaceshipTouchOffset * fRatio;

        weapons_dictionary = new Dictionary<eWeaponType, WeaponPlayer>();
        weapons_list = new List<WeaponPlayer>();

        // Each weapon starts inactive with its component disabled; InitWeaponsAndShield in Start
        // activates the equipped ones, and EnableWeapons enables the components once flying
        // begins.
        for (int i = 0; i < WeaponSlots.Length; i++)
        {
            WeaponPlayer player_weapon = (WeaponPlayer)Instantiate(WeaponSlots[i]._WeaponPrefab, WeaponSlots[i]._Pivot.position, WeaponSlots[i]._Pivot.rotation);
            player_weapon.transform.parent = WeaponSlots[i]._Pivot;
            weapons_dictionary.Add(player_weapon.type, player_weapon);
            weapons_list.Add(player_weapon);
            player_weapon.gameObject.SetActive(false);
            player_weapon.enabled = false;
        }

        //these lines has to be corrected in case of change in wepaons hierarchy in player prefab!!!
        weapon_laser = (Weapon_Laser)weapons_dictionary[eWeaponType.Laser];
        // Unlike the other weapons, the laser object stays active from the start. The lookup
        // throws if no slot has the Laser type, and the cast throws if that entry is not a
        // Weapon_Laser.
        weapon_laser.gameObject.SetActive(true);

        m_fCurrentSpeed = _BaseSpeed;
        enemy_layer = GameSettings.EnemyLayer;

        flash = GetComponent<FlashHit>();
        // Debug.Break pauses the editor so that a missing FlashHit is noticed; TakeDamage,
        // ReviveShip and the energy-shield path call flash without checking it.
        if (!flash)
        {
            Debug.Log("pojazd " + this.name + " nie ma flasha!!");
            Debug.Break();
        }

        // Stars held when the stage starts, exposed through StartStageNumStars.
        m_nStartStageNumStars = SaveGame.CurrentNumCollectedStars;
        // Each subscription here has a matching removal in OnDestroy. The events are static, so a
        // handler left behind would keep calling into a destroyed Player.
        Stage.EventGameOver += new Action(EvGameOver);
        Stage.EventGameCompleted += new Action(EvGameCompleted);
        Stage.EventStartGame += new Action(EvStartGame);
        Stage.EventQuitGame += new Action(EvQuitGame);
        Weapon_Laser.EventLaserStarted += new Action<Weapon_Laser>(EvLaserStarted);
        Weapon_Laser.EventLaserStopped += new Action<Weapon_Laser>(EvLaserStopped);
        ShipEquipment_EnergyShield.EventActivated += new Action(EvEnergyShieldActivated);
        ShipEquipment_EnergyShield.EventDeactivated += new Action(EvEnergyShieldDeactivated);
        Bonus.EventCollected += new Action<Bonus>(EvCollectedBonus);
        BonusShield.EventShieldCollected += new Action<BonusShield>(EvCollectedShield);
        BonusEnergyShield.EventEnergyShieldCollected += new Action<BonusEnergyShield>(EvCollectedEnergyShield);
        BonusStar.EventStarCollected += new Action<BonusStar>(EvCollectedStar);
        BonusSingleShot.EventSingleShotCollected += new Action<BonusSingleShot>(EvSingleShotCollected);
        BonusMissile.EventMissileCollected += new Action<BonusMissile>(EvMissileCollected);
        DialogGamePanel.EventBtnEnergyShieldPressed += new Action<int>(EvBtnEnergyShieldPressed);
        DialogGamePanel.EventBtnLaserPressed += new Action<int>(EvBtnlaserPressed);
        GameSettings.EventControlTypeChanged += new Action<GameSettings.EControlType>(EvControlTypeChanged);

        ground_plane = new Plane(Vector3.up, Vector3.zero);
        // Speed equals _BaseSpeed at this point, so the input is 1: InverseLerp(0.1, 1.2, 1) ≈
        // 0.818, and Lerp(2, 28, 0.182) ≈ 6.7. Later speed changes in InitWeaponsAndShield do not
        // recompute it.
        ratio = Mathf.InverseLerp(0.1f, 1.2f, m_fCurrentSpeed / _BaseSpeed);
        ratio = Mathf.Lerp(2, 28, 1 - ratio);

        // Weapon components stay off through the entry sequence; BeginFlying turns them on.
        EnableWeapons(false);
        integrator.k = 50;
        // Outside the editor the inspector flag is ignored, but GameSettings.GodMode can still
        // switch god mode on in any build.
        if (!Application.isEditor)
        {
            god_mode = false;
        }
        if (GameSettings.GodMode)
        {
            god_mode = true;
        }
        m_eState = EState.FLYING_INTO;
    }

    /// <summary>
    /// Unity runs Awake before OnEnable on an active object, so weapons_dictionary already holds
    /// the weapons whose levels are loaded here.
    /// </summary>
    void OnEnable()
    {
        LoadCollectedUpgrades();
    }

    /// <summary>
    /// Also runs when EvGameOver or EvQuitGame deactivates the object, so the collected fire-rate
    /// levels are saved at those points.
    /// </summary>
    void OnDisable()
    {
        StoreCollectedUpgrades();
    }

    protected virtual void OnDestroy()
    {
        // A new delegate for the same instance method compares equal to the one added in Awake,
        // because delegate equality checks target and method, so these lines unsubscribe it.
        Stage.EventGameOver -= new Action(EvGameOver);
        Stage.EventGameCompleted -= new Action(EvGameCompleted);
        Stage.EventStartGame -= new Action(EvStartGame);
        Stage.EventQuitGame -= new Action(EvQuitGame);
        Weapon_Laser.EventLaserStarted -= new Action<Weapon_Laser>(EvLaserStarted);
        Weapon_Laser.EventLaserStopped -= new Action<Weapon_Laser>(EvLaserStopped);
        ShipEquipment_EnergyShield.EventActivated -= new Action(EvEnergyShieldActivated);
        ShipEquipment_EnergyShield.EventDeactivated -= new Action(EvEnergyShieldDeactivated);
        BonusStar.EventStarCollected -= new Action<BonusStar>(EvCollectedStar);
        BonusSingleShot.EventSingleShotCollected -= new Action<BonusSingleShot>(EvSingleShotCollected);
        BonusMissile.EventMissileCollected -= new Action<BonusMissile>(EvMissileCollected);
        Bonus.EventCollected -= new Action<Bonus>(EvCollectedBonus);
        BonusShield.EventShieldCollected -= new Action<BonusShield>(EvCollectedShield);
        BonusEnergyShield.EventEnergyShieldCollected -= new Action<BonusEnergyShield>(EvCollectedEnergyShield);
        DialogGamePanel.EventBtnEnergyShieldPressed -= new Action<int>(EvBtnEnergyShieldPressed);
        DialogGamePanel.EventBtnLaserPressed -= new Action<int>(EvBtnlaserPressed);
        GameSettings.EventControlTypeChanged -= new Action<GameSettings.EControlType>(EvControlTypeChanged);

        m_nSteerTouchID = -1;

        // Input handlers are static subscriptions too, so they are removed here as well as on game
        // over and quit.
        UnregisterInput();
    }

    void Start()
    {
        // Start follows OnEnable, so the loaded fire-rate levels are in place before weapons are
        // activated and powered from SaveGame.
        InitWeaponsAndShield();
    }
    void Update()
    {
        // Debug keys are read every frame, whatever the state.
        Debug_Update();

        switch (m_eState)
        {
            case EState.NOT_ACTIVE:
                break;
            case EState.FLYING_INTO:
                UpdateFlyingInto();
                break;
            case EState.FLYING_START:
                UpdateFlyingIntoExit();
                break;
            case EState.FLYING:
                UpdateFlying();
                break;
            case EState.PAUSE:
                break;
            case EState.REVIVING:
                UpdateReviving();
                break;
            case EState.DESTROYED:
                UpdateDestroyed();
                break;
            case EState.FLAYING_OUT:
                UpdateFlyingOut();
                break;
            case EState.DEBUG_MODE:
                UpdateFlyingDebug();
                break;
        }
    }

    void UpdateFlyingDebug()
    {
        // x ping-pongs between -3.5 and 3.5 and crosses the 7-unit span in 3.5 s; y and z stay
        // fixed.
        m_COTransform.localPosition = new Vector3(Mathf.PingPong(Time.time * 2.0f, 7.0f) - 3.5f, 0.0f, -1.0f);
    }

    void UpdateFlyingInto()
    {
        Vector3 pos;
        float time = Time.time * 0.9f;
        // Two sines scaled by a slowly varying envelope give an irregular side-to-side drift while
        // the ship waits for the stage to start.
        m_vMoveTarget.x = (
            Mathf.Sin(1f + time * 0.3f) * 0.6f +
            Mathf.Sin(5f + time * 1.4f) * 0.4f

            ) * (0.2f + Mathf.Sin(time * 0.1f)) * 0.3f;

        m_vMoveTarget.z = (
            Mathf.Sin(3f + time * 1.3f) * 0.3f +
            Mathf.Sin(2f + time * 0.7568f) * 0.3f

            ) * 0.1f + m_fFlyingIntoOffset;

        m_vMoveTarget.y = 5.0f + Mathf.Sin(1f + time * 0.3f) * 0.5f * 0.3f;

        // The value is read before Update, so this frame's rotation and current_velocity.x use the
        // previous step's result. Seeding current_velocity.x here gives the SmoothDamp of the next
        // state a matching sideways start.
        przechyl = integrator.getValue();
        current_velocity.x = -przechyl;
        // Each frame covers 2 × deltaTime of the remaining gap, about 3.3 % at 60 fps, so the
        // approach slows as the gap closes.
        pos = Vector3.Lerp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, 2.0f * Time.deltaTime);
        // The roll target grows with the side offset from the target: 0.05 units gives 20, and
        // beyond 0.125 units the ±50 clamp below limits the angle.
        integrator.setTarget((m_COTransform.localPosition.x - m_vMoveTarget.x) * 400);
        integrator.b = 5.0f;
        integrator.Update(Time.deltaTime);
        Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50, 50), Vector3.forward);

        m_COTransform.localPosition = pos;
        ShipModel.localRotation = rot;
    }

    /// <summary>
    /// Runs during FLYING_START: the roll is pulled toward zero while SmoothDamp carries the ship
    /// to the clamped target. The maximum speed is m_fCurrentSpeed × 60 × deltaTime, e.g. 60 × 60 /
    /// 60 = 60 at 60 fps, so it changes with frame time.
    /// </summary>
    void UpdateFlyingIntoExit()
    {
        integrator.b = 5.0f;
        integrator.setTarget(0);
        integrator.Update(Time.deltaTime);
        przechyl = integrator.getValue();
        Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50, 50), Vector3.forward);
        m_COTransform.localPosition = Vector3.SmoothDamp(
            m_COTransform.localPosition,
            ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset),
            ref current_velocity,
            AccelerationTime,
            m_fCurrentSpeed * 60.0f * Time.deltaTime);
        ShipModel.localRotation = rot;
    }

    /// <summary>
    /// Touch and relative touch glide to the target with SmoothDamp and roll with horizontal
    /// velocity; joystick control places the ship on the clamped target at once and rolls with
    /// stick deflection.
    /// </summary>
    void UpdateFlying()
    {
        if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
        {
            integrator.b = 5.0f;
            // Roll follows sideways speed: 3 units/s times a ratio of 6.7 gives about 20, before
            // the sign flip and clamp below.
            integrator.setTarget(current_velocity.x * ratio);
            integrator.Update(Time.deltaTime);
            przechyl = integrator.getValue();

            m_COTransform.localPosition = Vector3.SmoothDamp(
                m_COTransform.localPosition,
                ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset),
                ref current_velocity,
                AccelerationTime,
                m_fCurrentSpeed * 60.0f * Time.deltaTime);
        }
        else
        {
            integrator.b = 5.0f;
            // Stick x is scaled by the speed ratio, so full deflection at base speed gives 50, the
            // clamp limit.
            integrator.setTarget(m_vLastJoystickInput.x * (m_fCurrentSpeed / _BaseSpeed) * 50.0f + bullet_hit_force.x * 1);
            integrator.Update(Time.deltaTime);
            przechyl = integrator.getValue();
            // No SmoothDamp runs here, so current_velocity keeps its last value and the engine
            // effect below does not follow joystick movement.
            m_COTransform.localPosition = ClampScenePosition(m_vMoveTarget);
        }

        Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50, 50), Vector3.forward);
        // Engine particles follow forward velocity: z of -1 gives -0.5, 0 gives -1.0 and +1 gives
        // -1.5, with values beyond ±1 clamped by InverseLerp.
        EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, Mathf.InverseLerp(-1.0f, 1.0f, -current_velocity.z));
        ShipModel.localRotation = rot;
    }

    void UpdateReviving()
    {
        // The ship keeps flying and steering while the timer runs, but TakeDamage ignores hits
        // outside FLYING, which makes this span a grace period after revival.
        m_fReviveTimer -= Time.deltaTime;
        if (m_fReviveTimer <= 0.0f)
        {
            m_eState = EState.FLYING;
        }
        UpdateFlying();

    }

    void UpdateDestroyed()
    {
        // The wreck stays where the ship went down, with no glide left toward the old target.
        current_velocity = Vector3.zero;
        m_vMoveTarget = m_COTransform.localPosition - m_vMoveTargetOffset;
    }

    void UpdateFlyingOut()
    {
        // Mathf.Repeat keeps the noise input in [0, 10); the Perlin sample moves the integrator's
        // b by roughly ±1.5 around 5 each frame.
        float time = Mathf.Repeat(Time.time * 0.5f, 10);
        integrator.b = 5.0f + (Mathf.PerlinNoise(time, time) - 0.5f) * 3;
        integrator.setTarget(0);
        integrator.Update(Time.deltaTime);
        przechyl = integrator.getValue();
        // Heads for the target that EvGameCompleted pushed ten units forward.
        Vector3 pos = Vector3.SmoothDamp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60.0f * Time.deltaTime);
        Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50, 50), Vector3.forward);

        EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, Mathf.InverseLerp(-1.0f, 1.0f, -current_velocity.z));
        m_COTransform.localPosition = pos;
        ShipModel.localRotation = rot;
    }

    void Debug_Update()
    {
        // H switches to the ping-pong debug path and writes maximum levels to SaveGame without
        // reapplying them to the weapons. M and N write all-maximum or all-zero levels and reapply
        // them through InitWeaponsAndShield; C toggles the magnet; S fits and activates a full
        // energy shield.
        if (Input.GetKeyUp(KeyCode.H))
        {
            // H is ignored during the fly-in, so the debug path cannot replace the entry sequence.
            if (m_eState == EState.FLYING_INTO)
            {
                return;
            }
            god_mode = !god_mode;
            m_eState = EState.DEBUG_MODE;
            SaveGame.UpgradeLevelShield = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelSingleShotFrequency = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelDoubleShotFrequency = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelMissileShotFrequency = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelLaserEnergy = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelEnergyShield = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelMegaBomb = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;

            Time.timeScale = 1.0f;

        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            god_mode = !god_mode;
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            SaveGame.UpgradeLevelShield = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelSingleShotFrequency = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelDoubleShotFrequency = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelMissileShotFrequency = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelLaserEnergy = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelEnergyShield = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.CollectedNumEnergyShield = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
            SaveGame.UpgradeLevelMagnet = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.UpgradeLevelMegaBomb = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;
            InitWeaponsAndShield();
        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            // Zero still counts as equipped, since the Equipped checks test for >= 0; only a
            // negative level removes a weapon.
            SaveGame.UpgradeLevelShield = 0;
            SaveGame.UpgradeLevelSingleShotFrequency = 0;
            SaveGame.UpgradeLevelDoubleShotFrequency = 0;
            SaveGame.UpgradeLevelMissileShotFrequency = 0;
            SaveGame.UpgradeLevelLaserEnergy = 0;
            SaveGame.UpgradeLevelEnergyShield = 0;
            SaveGame.CollectedNumEnergyShield = 0;
            SaveGame.UpgradeLevelMagnet = 0;
            SaveGame.UpgradeLevelMegaBomb = 0;
            SaveGame.CollectedNumMegaBomb = 0;
            InitWeaponsAndShield();
        }

        if (Input.GetKeyDown(KeyCode.C) && m_COMagnet)
        {
            if (m_COMagnet.IsActive)
            {
                m_COMagnet.Deactivate();
            }
            else
            {
                m_COMagnet.Activate();
            }
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            if (!m_COEnergyShield)
            {
                m_COEnergyShield = (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
                m_COEnergyShield.transform.parent = m_COTransform;
                m_COEnergyShield.transform.localPosition = Vector3.zero;
                // The radius is read before Activate enlarges the collider, so
                // EvEnergyShieldDeactivated can restore it.
                m_fInitSphereColliderRadius = _ShipCollider.radius;
            }
            SaveGame.UpgradeLevelEnergyShield = TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl;
            SaveGame.CollectedNumEnergyShield = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
            m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
            m_COEnergyShield.Activate();
        }
    }

    public void DebugSingleShot(int level)
    {
        // Each Debug helper writes one level to SaveGame and reapplies the weapons;
        // DebugWeaponsInit also rebuilds the magnet, energy shield and shield, which refills the
        // shield.
        SaveGame.UpgradeLevelSingleShotFrequency = level;
        InitWeaponsAndShield();
    }

    public void DebugDoubleShot(int level)
    {
        SaveGame.UpgradeLevelDoubleShotFrequency = level;
        weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
        InitWeaponsAndShield();
    }

    public void DebugMissile(int level)
    {
        SaveGame.UpgradeLevelMissileShotFrequency = level;
        weapons_dictionary[eWeaponType.Missile].gameObject.SetActive(EquippedMissile());
        InitWeaponsAndShield();
    }

    public void DebugLaser(int level)
    {
        SaveGame.UpgradeLevelLaserEnergy = level;
        InitWeaponsAndShield();
    }

    public void DebugWeaponsInit()
    {
        InitShipEquipment();
        InitWeaponsAndShield();
    }

    void OnDrawGizmos()
    {
    }

    public void TakeDamage(float dmg, Vector3 vDamagePos)
    {
        // The flash plays for every hit, including hits that the energy shield, god mode or the
        // current state then discard.
        flash.FlashOnce(0.1f);

        // This check comes first, so absorbed hits are reported even in god mode or outside
        // FLYING.
        if (m_bEnergyShieldEnabled)
        {
            if (EventEnergyShieldPreventedDamage != null)
            {
                EventEnergyShieldPreventedDamage(m_COEnergyShield, vDamagePos);
            }
            return;
        }

        // Only FLYING takes damage; FLYING_INTO, FLYING_START, REVIVING and the remaining states
        // ignore it.
        if (god_mode || invincibility || m_eState != EState.FLYING)
            return;

        // The setter clamps at zero, so the test below sees exactly 0 on a lethal hit: 3 shield
        // minus 5 damage stores 0 and destroys the ship. A negative dmg raises the shield instead,
        // up to the maximum.
        Shield -= dmg;
        if (EventShipTookDamage != null)
        {
            EventShipTookDamage();
        }

        if (Shield <= 0.0f)
        {
            EvShipDestroyed();
        }
    }

    public void TakeBulletDamage(Bullet bullet)
    {
        // A null bullet is ignored; otherwise its damage and position go through TakeDamage.
        if (bullet != null)
        {
            TakeDamage(bullet.Damage, bullet.RealPosition);
        }
    }

    private void SetDamageMaterial(float phase)
    {
        if (_DamageRenderer)
        {
            // Picks a material by shield fraction: with 5 materials, phase 1 gives index 4, phase
            // 0.6 gives round(2.4) = 2 and phase 0 gives index 0. The array needs at least one
            // material whenever the renderer is set.
            _DamageRenderer.material = _DamageMaterials[Mathf.RoundToInt((_DamageMaterials.Length - 1) * phase)];
        }
    }

    public IEnumerator ReviveShip(float fDelayTime, float fReviveTime)
    {
        // Timer and state are set before the delay, so the delay counts against the revive time.
        // ReviveShip(1, 3) keeps the ship hidden for 1 s, then visible, flashing and immune for
        // about 2 s more.
        m_fReviveTimer = fReviveTime;
        m_eState = EState.REVIVING;

        if (fDelayTime > 0.0f)
        {
            yield return new WaitForSeconds(fDelayTime);
        }

        flash.FlashPeriod(0.1f, 2.0f);
        ShipModel.gameObject.SetActive(true);
        _ShipCollider.enabled = true;
        weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
        weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);
        // Refills through the setter so that observers and the damage material follow.
        Shield = m_fCurrentMaxShield; 
    }

    void EvShipDestroyed()
    {
        m_eState = EState.DESTROYED;
        // The hidden model and disabled collider stop further hits and trigger contacts until
        // ReviveShip restores them.
        ShipModel.gameObject.SetActive(false);
        _ShipCollider.enabled = false;
        CameraFX.Shake(CameraFX.ShakeType.Big, Position);
        if (weapon_laser.IsFiring)
        {
            weapon_laser.Stop();
        }
        Instantiate(KillPrefab, m_COTransform.position, Quaternion.identity);
        // Drops the collected upgrades as bonuses and resets their levels, so a revived ship
        // restarts at level -1.
        LooseWeapons();

        if (EventPlayerDestroyed != null)
        {
            EventPlayerDestroyed();
        }
        // With no lives left the state stays DESTROYED, and UpdateDestroyed holds the wreck in
        // place.
        if (Stage.singleton.Lifes > 0)
        {
            m_eState = EState.REVIVING;
            // StartCoroutine runs the coroutine up to its first yield, which the 1 s delay
            // provides here. With no delay the coroutine would reactivate the guns at once, and
            // the two lines below would switch them off again.
            StartCoroutine(ReviveShip(1.0f, 3.0f));
        }

        // The guns stay inactive through the revive delay; ReviveShip reactivates them.
        weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
        weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
    }

    void UpgradeWeaponPrimary()
    {
        // Both primary guns rise together, which LoadCollectedUpgrades and GetSingleShotFireRate
        // depend on when they store and read one shared level.
        weapons_dictionary[eWeaponType.DoubleShot].UpgradeFireRate();
        weapons_dictionary[eWeaponType.SingleShot].UpgradeFireRate();
    }

    void UpgradeWeaponMissile()
    {
        WeaponPlayer coMissileWeapon = weapons_dictionary[eWeaponType.Missile];
        // Missile pickups raise the level only while the missile object is active, which
        // InitWeaponsAndShield ties to EquippedMissile.
        if (coMissileWeapon.gameObject.activeSelf)
        {
            coMissileWeapon.UpgradeFireRate();
        }
    }

    public WeaponPlayer GetWeaponOfType(eWeaponType type)
    {
        // Throws KeyNotFoundException for a type that no slot provided; UpdateWeapon checks the
        // key first instead.
        return weapons_dictionary[type];
    }

    private void DisableInvincibilty()
    {
        invincibility = false;
    }

    private void EnableInvincibilty()
    {
        invincibility = true;
    }

    private void DisableWeapons()
    {
        EnableWeapons(false);
    }

    private void EnableWeapons()
    {
        EnableWeapons(true);
    }

    public void EnableWeapons(Boolean enable, Boolean emp = false)
    {
        // The event reports the request as passed in. The stage flag then masks it, so weapons
        // stay off in stages with _EnableWeapons cleared even when true is requested.
        if (EventWeaponsActivated != null)
        {
            EventWeaponsActivated(enable, emp);
        }

        enable &= Stage.singleton._EnableWeapons;

        if (!enable && weapon_laser.IsFiring)
        {
            weapon_laser.Stop();
        }

        // Only the components' enabled flags change here; which weapon objects are active is set
        // by the equipment and laser handlers.
        for (int i = 0; i < weapons_list.Count; i++)
        {
            Weapon weapon = weapons_list[i];
            weapon.enabled = enable;
        }

        if (MalfunctionFX)
        {
            // The malfunction effect is shown exactly when emp is true and hidden otherwise,
            // including on a plain enable.
            MalfunctionFX.SetActive(emp);
        }

        if (emp)
        {
            RadioAvatarManager.singleton.ShowAvatar(16);
        }
    }

    void LooseWeapons()
    {
        // Drops one weapon bonus per fire-rate level above -1. Single shot at level 2 and double
        // shot at 1 give max(2, 1) + 1 = 3 pickups, while level -1 drops none.
        int nLevel = weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel;
        int nDoubleLevel = weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel;
        int nMaxLevel = Mathf.Max(nLevel, nDoubleLevel);

        for (int i = 0; i < nMaxLevel + 1; i++)
        {
            BonusManager.singleton.putBonus(eBonusType.WeaponSingleShoot, Position, true, 0.1f, false);
        }

        nMaxLevel = weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel;
        for (int i = 0; i < nMaxLevel + 1; i++)
        {
            BonusManager.singleton.putBonus(eBonusType.WeaponMissile, Position, true, 0.1f, false);
        }

        // Energy shield, laser and mega bomb drop at most one pickup each, whatever count is held.
        if (SaveGame.CollectedNumEnergyShield > 0)
        {
            BonusManager.singleton.putBonus(eBonusType.EnergyShield, Position, true, 0.1f, false);
        }
        if (SaveGame.CollectedNumLaser > 0)
        {
            BonusManager.singleton.putBonus(eBonusType.WeaponLaser, Position, true, 0.1f, false);
        }
        if (SaveGame.CollectedNumMegaBomb > 0)
        {
            BonusManager.singleton.putBonus(eBonusType.MegaBomb, Position, true, 0.1f, false);
        }

        // The reset must come after the levels above have been read, or nothing would drop.
        CleanupCollectedUpgrades();
    }

    public void OnTriggerStay(Collider other)
    {
        // Runs each physics step for each overlapping collider, so both damages are scaled by
        // deltaTime into rates. An enemy with damage 2 costs 60 shield per second of contact, and
        // the enemy loses 90 per second.
        if (other.gameObject.layer == enemy_layer)
        {
            if (other.attachedRigidbody)
            {
                // The Enemy is looked up on the rigidbody's object, so colliders on child objects
                // still resolve to their enemy.
                Enemy e = other.attachedRigidbody.gameObject.GetComponent<Enemy>();
                if (e != null)
                {
                    TakeDamage(e.damage * 30.0f * Time.deltaTime, e.Position);
                    e.TakeDamage(90.0f * Time.deltaTime);
                    // Marks enemies that died while the energy shield was up.
                    if (e.IsDestroyed && m_bEnergyShieldEnabled)
                    {
                        e.IsDestroyedByEnergyShield = true;
                    }
                }
            }
        }
    }

    protected virtual void EvGameOver()
    {
        m_eState = EState.NOT_ACTIVE;
        EnableWeapons(false);
        // Deactivating the object also runs OnDisable, which stores the collected fire-rate
        // levels.
        gameObject.SetActive(false);
        UnregisterInput();
        m_nSteerTouchID = -1;
    }

    protected virtual void EvGameCompleted()
    {
        EnableInvincibilty();
        _ShipCollider.enabled = false;
        m_eState = EState.FLAYING_OUT;
        EnableWeapons(false);
        // Pushes the target ten units along +z so UpdateFlyingOut glides the ship away; input is
        // removed so that nothing resets the target.
        m_vMoveTarget = m_vMoveTarget + Vector3.forward * 10.0f;
        UnregisterInput();
        m_nSteerTouchID = -1;
    }

    protected virtual void EvStartGame()
    {
        // Integer levels are cast to float before dividing, so the power is a fraction: level 3 of
        // 5 gives 0.6, where integer division would give 0.
        weapons_dictionary[eWeaponType.Laser].setPower((float)(SaveGame.UpgradeLevelLaserEnergy) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        InitShipEquipment();
        // Relative touch is registered one second later, in _DelayedFlyingStart; other control
        // types take input at once.
        if (GameSettings.ControlType != GameSettings.EControlType.RELATIVE_TOUCH)
        {
            RegisterInput();
        }
        enabled = true;
        current_velocity = Vector3.zero;
        // Invoke finds methods by name, so renaming _DelayedFlyingStart or BeginFlying stops the
        // sequence without an error. The state becomes FLYING_START after 1 s and FLYING after 2
        // s.
        Invoke("_DelayedFlyingStart", 1.0f);
    }
    private void _DelayedFlyingStart()
    {
        if (GameSettings.ControlType == GameSettings.EControlType.RELATIVE_TOUCH)
        {
            RegisterInput();
        }
        m_eState = EState.FLYING_START;
        Invoke("BeginFlying", 1.0f);
    }

    private void BeginFlying()
    {
        m_eState = EState.FLYING;
        // The first stage flies without weapons, whether it is detected by the selected index or
        // by the loaded scene name.
        if (GameSettings.SelectedStage != 0 && Application.loadedLevelName != "Stage_0")
        {
            EnableWeapons(true);
        }
        GameInput.IsActive = true;
        if (EventEndAnimFlyIntoStage != null)
        {
            EventEndAnimFlyIntoStage();
        }
    }

    private void _BeginFlyingEnabelWeapons()
    {
        EnableWeapons(true);
    }

    protected virtual void EvQuitGame()
    {
        UnregisterInput();
        m_nSteerTouchID = -1;
        gameObject.SetActive(false);
    }

    private Vector3 ClampScenePosition(Vector3 vScenePosition)
    {
        // Maps a pivot-relative position into world space through the camera rotation, lets
        // GameCamera clamp it with zero margin, then maps it back with InverseRotation. The result
        // is limited to what ClampScreenPosition allows.
        Vector3 vCenterPosition = GameCamera.singleton.PivotPosition;
        Vector3 vScreenPosition = GameCamera.singleton.Rotation * vScenePosition + vCenterPosition;
        Vector3 vClampedScreenPosition = GameCamera.singleton.ClampScreenPosition(vScreenPosition, 0.0f);
        return (GameCamera.singleton.InverseRotation * (vClampedScreenPosition - vCenterPosition));
    }

    private Boolean GetMainPlanePosition(Vector2 vScreenPosition, out Vector3 vScenePosition)
    {
        // Casts the screen point onto the y = 0 plane: with the ray origin at height 10 and
        // direction y = -0.5, the hit lies 20 units along the ray. The method returns true for
        // every input, and a ray parallel to the plane divides by zero.
        Ray ray = m_CameraMain.ScreenPointToRay(vScreenPosition);

        float fOffsetRatio = 1.0f;
        float fScreenHeight = Screen.height;
        // Near the top and bottom edges the ratio falls linearly to 0. On an 800 px screen with
        // margin 0.25 the band is 200 px, so y = 50 gives 0.25 and y = 700 gives 0.5.
        if (vScreenPosition.y < fScreenHeight * m_fHideShipMargin)
        {
            fOffsetRatio = vScreenPosition.y / (fScreenHeight * m_fHideShipMargin);
        }
        else if (vScreenPosition.y > fScreenHeight * (1.0f - m_fHideShipMargin))
        {
            fOffsetRatio = (fScreenHeight - vScreenPosition.y) / (fScreenHeight * m_fHideShipMargin);
        }

        if (GameSettings.ControlType == GameSettings.EControlType.TOUCH)
        {
            // Only plain TOUCH control offsets the ship ahead of the finger; this runs on every
            // call, including calls from EvTouchPressed.
            m_vMoveTargetOffset.z = Mathf.Lerp(0.0f, m_fSpaceshipTouchOffset, fOffsetRatio);
        }

        // Raycast
        Vector3 vRayDir = ray.direction;
        Vector3 vRayStart = ray.origin;

        float fRayLength = -vRayStart.y / vRayDir.y;

        vScenePosition = vRayStart + vRayDir * fRayLength;
        return true;
    }

    private void EvTouchDown(int nTouchID)
    {
        // A second finger is ignored while a steering touch exists. This target is not rotated by
        // InverseRotation, unlike the one EvTouchPressed sets on the next drag.
        if (m_nSteerTouchID == -1)
        {
            Vector3 vMoveTarget;
            if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vMoveTarget))
            {
                m_vMoveTarget = vMoveTarget - GameCamera.singleton.PivotPosition;
            }
            m_nSteerTouchID = nTouchID;
        }
    }

    private void EvTouchDownRelative(int nTouchID)
    {
        if (m_nSteerTouchID == -1)
        {
            Vector3 vMoveTarget;
            if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vMoveTarget))
            {
                // The pivot cancels out, leaving the ship position minus the touch point with y
                // cleared. Ship at (1, 0, 2) and touch at (0, 0, 0) give an offset of (1, 0, 2),
                // so target plus offset starts at the ship and later drags move it by the finger's
                // motion.
                m_vMoveTargetOffset = Position - GameCamera.singleton.PivotPosition - (vMoveTarget - GameCamera.singleton.PivotPosition);
                m_vMoveTargetOffset.y = 0.0f;
                m_vMoveTarget = vMoveTarget - GameCamera.singleton.PivotPosition;
            }
            m_nSteerTouchID = nTouchID;
        }
    }

    private void EvTouchPressed(int nTouchID)
    {
        if (nTouchID == m_nSteerTouchID)
        {
            Vector3 vMoveTarget;
            if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vMoveTarget))
            {
                m_vMoveTarget = GameCamera.singleton.InverseRotation * (vMoveTarget - GameCamera.singleton.PivotPosition);
            }
        }
    }

    private void EvTouchUp(int nTouchID)
    {
        // Hands steering to another held touch, if any, without recomputing the offset. The target
        // is set to where the ship now is, so it stops instead of finishing the old glide.
        if (nTouchID == m_nSteerTouchID)
        {
            m_nSteerTouchID = -1;
            // try to find next touch to reregister
            if (GameInput.touchCount > 1)
            {
                m_nSteerTouchID = GameInput.GetTouchID(0);
            }
            m_vMoveTarget = ClampScenePosition(m_COTransform.localPosition - m_vMoveTargetOffset);
        }
    }

    private void EvInputVectorChanged(Vector3 vInputVector)
    {
        // Each event places the target one step ahead of the ship. Input (1, 0.5), speed 60,
        // _JoystickSpeed 1 and deltaTime 1/60 give a step of (1, 0, 0.5), with stick y mapped to
        // scene z.
        m_vMoveTarget = m_COTransform.localPosition + new Vector3(vInputVector.x * m_fCurrentSpeed * _JoystickSpeed * Time.deltaTime, 0, vInputVector.y * _JoystickSpeed * m_fCurrentSpeed * Time.deltaTime);
        m_vLastJoystickInput = vInputVector;
    }

    private void EvAxisUpdated(float fVertical, float fHorizontal)
    {
        // Parameters arrive vertical first. Normalizing keeps diagonal speed equal to straight
        // speed, and a zero input normalizes to zero, so the target stays on the ship.
        Vector3 vDirection = new Vector3(fHorizontal, 0.0f, fVertical);
        vDirection = vDirection.normalized * m_fCurrentSpeed;

        m_vMoveTarget = m_COTransform.localPosition + new Vector3(vDirection.x * Time.deltaTime, 0, vDirection.z * Time.deltaTime);
    }

    protected void RegisterInput()
    {
        // Unregistering first keeps handlers from being added twice, since a multicast delegate
        // holds duplicates. The axis handler is added for every control type, and a finger already
        // down is adopted at once as the steering touch.
        UnregisterInput();
        switch (GameSettings.ControlType)
        {
            case GameSettings.EControlType.TOUCH:
                GameInput.EventTouchDown += new Action<int>(EvTouchDown);
                GameInput.EventTouchPressed += new Action<int>(EvTouchPressed);
                GameInput.EventTouchUp += new Action<int>(EvTouchUp);
                break;
            case GameSettings.EControlType.RELATIVE_TOUCH:
                GameInput.EventTouchDown += new Action<int>(EvTouchDownRelative);
                GameInput.EventTouchPressed += new Action<int>(EvTouchPressed);
                GameInput.EventTouchUp += new Action<int>(EvTouchUp);
                break;
            case GameSettings.EControlType.JOYSTICK:
                EasyJoystick.EventInputChanged += new Action<Vector3>(EvInputVectorChanged);
                break;
        }
        GameInput.EventAxisUpdated += new Action<float, float>(EvAxisUpdated);
        if (GameInput.touchCount > 0)
        {
            switch (GameSettings.ControlType)
            {
                case GameSettings.EControlType.TOUCH:
                    EvTouchDown(GameInput.GetTouchID(0));
                    break;
                case GameSettings.EControlType.RELATIVE_TOUCH:
                    EvTouchDownRelative(GameInput.GetTouchID(0));
                    break;
            }
        }
    }

    private void UnregisterInput()
    {
        // Removes each handler RegisterInput can add, whichever control type was active.
        GameInput.EventTouchDown -= new Action<int>(EvTouchDown);
        GameInput.EventTouchDown -= new Action<int>(EvTouchDownRelative);
        GameInput.EventTouchPressed -= new Action<int>(EvTouchPressed);
        GameInput.EventTouchUp -= new Action<int>(EvTouchUp);
        EasyJoystick.EventInputChanged -= new Action<Vector3>(EvInputVectorChanged);
        GameInput.EventAxisUpdated -= new Action<float, float>(EvAxisUpdated);
    }

    private void EvControlTypeChanged(GameSettings.EControlType eControlType)
    {
        // An offset left from the previous scheme would shift the new one, so it is cleared before
        // input is rebuilt.
        m_vMoveTargetOffset = Vector3.zero;
        RegisterInput();
    }

    private void EvEnergyShieldActivated()
    {
        m_bEnergyShieldEnabled = true;
        // The collider grows to the shield sphere, so trigger contacts and their damage begin at
        // the shield's radius.
        _ShipCollider.radius = m_COEnergyShield.SphereRadius;
    }

    private void EvEnergyShieldDeactivated()
    {
        _ShipCollider.radius = m_fInitSphereColliderRadius;
        m_bEnergyShieldEnabled = false;
    }

    private void EvLaserStarted(Weapon_Laser coWeaponLaser)
    {
        // The primary guns are hidden while the laser fires and restored when it stops; double
        // shot returns only when equipped.
        weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
        weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
    }

    private void EvLaserStopped(Weapon_Laser coWeaponLaser)
    {
        weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
        weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);
    }

    private void EvCollectedStar(BonusStar coStar)
    {
        int nNumCollectedStars = 0;
        // Star adds 1 (2 with the multiplier) and Star2x adds 5 (10); any other type adds nothing,
        // but the event still fires.
        if (coStar.Type == eBonusType.Star)
        {
            nNumCollectedStars = BillingManager.IAPStarsMultiplier ? 2 : 1;
            SaveGame.CurrentNumCollectedStarsNotSafe += nNumCollectedStars;
            GameStatistics.StarsTotalCollected += nNumCollectedStars;
        }
        if (coStar.Type == eBonusType.Star2x)
        {
            nNumCollectedStars = BillingManager.IAPStarsMultiplier ? 10 : 5;
            SaveGame.CurrentNumCollectedStarsNotSafe += nNumCollectedStars;
            GameStatistics.StarsTotalCollected += nNumCollectedStars;
        }

        if (EventStarCollected != null)
        {
            EventStarCollected(coStar, SaveGame.CurrentNumCollectedStars);
        }
    }

    private void EvSingleShotCollected(BonusSingleShot coSingleShot)
    {
        UpgradeWeaponPrimary();
        if (EventFireRateChanged != null)
        {
            EventFireRateChanged(eWeaponType.SingleShot);
        }
    }

    private void EvMissileCollected(BonusMissile coMissile)
    {
        UpgradeWeaponMissile();
        if (EventFireRateChanged != null)
        {
            EventFireRateChanged(eWeaponType.Missile);
        }
    }

    private void EvCollectedShield(BonusShield coBonus)
    {
        // Goes through the clamped setter: 8 of 11 plus a 5-point bonus stores 11.
        Shield += coBonus.Shields;
    }

    private void EvCollectedBonus(Bonus coBonus)
    {
        // A laser pickup adds a charge, up to the maximum; an energy shield pickup fits the
        // shield when the ship has none yet.
        if (coBonus.Type == eBonusType.WeaponLaser || coBonus.Type == eBonusType.WeaponLaserForced)
        {
            // With a maximum of 3 and 3 already held, a pickup leaves the count at 3.
            SaveGame.CollectedNumLaser = Mathf.Min(SaveGame.CollectedNumLaser + 1, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser);
        }
        else if (coBonus.Type == eBonusType.EnergyShield)
        {
            // The as cast yields null for other classes; EvCollectedEnergyShield does not read its
            // argument.
            EvCollectedEnergyShield(coBonus as BonusEnergyShield);
        }
    }

    private void EvCollectedEnergyShield(BonusEnergyShield coBonus)
    {
        // SaveGame is not changed here. The first pickup creates the shield and records the
        // collider radius; later pickups refit it from the saved level and count.
        if (_EnergyShieldPrefab)
        {
            if (!m_COEnergyShield)
            {
                m_COEnergyShield = (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
                m_COEnergyShield.transform.parent = m_COTransform;
                m_COEnergyShield.transform.localPosition = Vector3.zero;
                m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
                m_fInitSphereColliderRadius = _ShipCollider.radius;
            }
            else
            {
                m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
            }
        }
    }

    private void EvBtnEnergyShieldPressed(int nTouchID)
    {
        // Button presses pass their touch to EvTouchDown, so a button touch becomes the steering
        // touch when none is held.
        EvTouchDown(nTouchID);
    }

    private void EvBtnlaserPressed(int nTouchID)
    {
        EvTouchDown(nTouchID);
    }

    protected void UpdateWeapon(eWeaponType weaponType, float fPower)
    {
        // Ignores weapon types that no slot provided.
        if (weapons_dictionary.ContainsKey(weaponType))
        {
            weapons_dictionary[weaponType].setPower(fPower);
        }
    }

    protected virtual void InitWeaponsAndShield()
    {
        // Speed is the base scaled by the y of _MinMaxSpeedMultipier, e.g. 60 × 1.2 = 72. Each
        // power is level / _MaxUpgradeVal, so level 2 of 4 gives 0.5.
        m_fCurrentSpeed = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier.y;
        weapons_dictionary[eWeaponType.Missile].gameObject.SetActive(EquippedMissile());
        weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(EquippedSingleShot());
        weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
        weapons_dictionary[eWeaponType.MegaBomb].gameObject.SetActive(EquippedMegaBomb());
        weapons_dictionary[eWeaponType.SingleShot].setPower((float)(SaveGame.UpgradeLevelSingleShotFrequency) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.DoubleShot].setPower((float)(SaveGame.UpgradeLevelDoubleShotFrequency) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.Missile].setPower((float)(SaveGame.UpgradeLevelMissileShotFrequency) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.Laser].setPower((float)(SaveGame.UpgradeLevelLaserEnergy) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.MegaBomb].setPower((float)(SaveGame.UpgradeLevelMegaBomb) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
    }

    protected virtual void InitShipEquipment()
    {
        // Magnet and energy shield objects are destroyed and recreated on each call; Unity's
        // Destroy takes effect at the end of the frame. Only the magnet is activated here.
        if (EquippedMagnet() && _MagnetPrefab)
        {
            if (m_COMagnet)
            {
                Destroy(m_COMagnet.gameObject);
            }
            m_COMagnet = (Instantiate(_MagnetPrefab) as GameObject).GetComponent<ShipEquipment_Magnet>();
            m_COMagnet.transform.parent = m_COTransform;
            m_COMagnet.transform.localPosition = Vector3.zero;
            m_COMagnet.SetUpgradeLvl(SaveGame.UpgradeLevelMagnet);
            m_COMagnet.Activate();
        }

        if (EquippedEnergyShield() && _EnergyShieldPrefab)
        {
            if (m_COEnergyShield)
            {
                Destroy(m_COEnergyShield.gameObject);
            }
            m_COEnergyShield = (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
            m_COEnergyShield.transform.parent = m_COTransform;
            m_COEnergyShield.transform.localPosition = Vector3.zero;
            m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
            m_fInitSphereColliderRadius = _ShipCollider.radius;
        }

        if (_ShieldPrefab)
        {
            if (!m_COShield)
            {
                m_COShield = (Instantiate(_ShieldPrefab) as GameObject).GetComponent<ShipEquipment_Shield>();
            }
            m_COShield.SetUpgradeLvl(SaveGame.UpgradeLevelShield);
            // Sets both current and maximum from the shield equipment, so each call refills the
            // shield without going through the setter or its event.
            m_fCurrentShield = m_fCurrentMaxShield = m_COShield.Energy;
        }
    }


    /////////////////////////////////////////////////////////
    /// COLLECTED UPGRADES
    /////////////////////////////////////////////////////////
    public static void CleanupCollectedUpgrades()
    {
        // Static so it can run without a live Player; -1 is the uncollected level, matching the
        // default that LoadCollectedUpgrades reads.
        PlayerPrefsWrapper.SetIntSecure("CollectedSSF", -1);
        PlayerPrefsWrapper.SetIntSecure("CollectedMSF", -1);

        // Unity's bool conversion treats a destroyed singleton as false, so only a live Player's
        // levels are reset.
        if (singleton && singleton.weapons_dictionary != null)
        {
            if (singleton.weapons_dictionary.ContainsKey(eWeaponType.SingleShot))
                singleton.weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = -1;

            if (singleton.weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
                singleton.weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = -1;

            if (singleton.weapons_dictionary.ContainsKey(eWeaponType.Missile))
                singleton.weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel = -1;
        }
    }

    private void StoreCollectedUpgrades()
    {
        // Double shot is not stored, because loading copies the single-shot level to it.
        PlayerPrefsWrapper.SetIntSecure("CollectedSSF", weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel);
        PlayerPrefsWrapper.SetIntSecure("CollectedMSF", weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel);
    }

    private void LoadCollectedUpgrades()
    {
        // The primary guns share one level, as UpgradeWeaponPrimary raises both.
        int nPrimaryLevel = PlayerPrefsWrapper.GetIntSecure("CollectedSSF", -1);
        weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = nPrimaryLevel;
        weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = nPrimaryLevel;
        // A missing key reads as -1, the uncollected level.
        weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel = PlayerPrefsWrapper.GetIntSecure("CollectedMSF", -1);
    }
    /////////////////////////////////////////////////////////
    /// COLLECTED UPGRADES
    /////////////////////////////////////////////////////////
    public int GetSingleShotFireRate()
    {
        // Reads the double-shot level, which tracks the single-shot one; level -1 reports 0 and
        // level 0 reports 1.
        return (weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel + 1);
    }

    public int GetMissilesFireRate()
    {
        return (weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel + 1);
    }

    #region Equipment checks
    private Boolean EquippedSingleShot()
    {
        // A negative level means not equipped; 0 is the lowest equipped level.
        return (SaveGame.UpgradeLevelSingleShotFrequency >= 0);
    }

    public Boolean EquippedDoubleShot()
    {
        return (SaveGame.UpgradeLevelDoubleShotFrequency >= 0);
    }

    public Boolean EquippedMissile()
    {
        return (SaveGame.UpgradeLevelMissileShotFrequency >= 0);
    }

    public Boolean EquippedLaser()
    {
        return (SaveGame.UpgradeLevelLaserEnergy >= 0);
    }

    public Boolean EquippedEnergyShield()
    {
        return (SaveGame.UpgradeLevelEnergyShield >= 0);
    }

    public Boolean EquippedMagnet()
    {
        return (SaveGame.UpgradeLevelMagnet >= 0);
    }

    public Boolean EquippedMegaBomb()
    {
        return (SaveGame.UpgradeLevelMegaBomb >= 0);
    }
    #endregion

    #region Enable / Disable slow motion
    public bool CanShowSlowMotion()
    {
        // Slow motion is offered only while the ship is in normal flight, not during the entry,
        // revival, destruction or exit.
        return (m_eState == EState.FLYING);
    }
    #endregion

    #region Debug methods

    public void SetTouchDown()
    {
        // The same adoption step as at the end of RegisterInput, without changing any
        // subscriptions.
        if (GameInput.touchCount > 0)
        {
            switch (GameSettings.ControlType)
            {
                case GameSettings.EControlType.TOUCH:
                    EvTouchDown(GameInput.GetTouchID(0));
                    break;
                case GameSettings.EControlType.RELATIVE_TOUCH:
                    EvTouchDownRelative(GameInput.GetTouchID(0));
                    break;
            }
        }
    }

    #endregion
}
