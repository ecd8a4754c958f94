using UnityEngine;

/// <summary>
/// The player's laser power-up. Pressing the laser button spends one collected charge and turns
/// the beam on for the charge's time (the laser energy upgrade); while the button is held, a spent
/// charge is followed by the next one (EventLaserReused). Released, the running charge burns out
/// and the beam stops (EventLaserStopped).
/// </summary>
public class Weapon_Laser : WeaponPlayer
{
    [System.Serializable]
    public class WeaponLevel_Laser : WeaponLevel
    {
        /// <summary>
        /// Seconds one charge keeps the beam on.
        /// </summary>
        public float _ChargeTime = 3.0f;
    }

    public static event System.Action<Weapon_Laser> EventLaserStarted;
    public static event System.Action<Weapon_Laser> EventLaserStopped;
    public static event System.Action<Weapon_Laser> EventLaserReused;

    public WeaponLevel_Laser[] _WeaponLevels;

    private BulletLaser m_CoBeam;
    private Bullet m_CoBeamPrefab;
    private bool m_bFiring;
    private bool m_bHeld;
    private float m_fChargeTimeLeft;

    WeaponLevel_Laser CurrentWeaponLevel { get { return (WeaponLevel_Laser)m_CurrentWeaponLevel; } }

    public bool IsFiring
    {
        get { return m_bFiring; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_CurrentWeaponLevel = new WeaponLevel_Laser();

        DialogGamePanel.EventBtnLaserPressed += EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp += EvBtnLaserUp;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;
    }

    /// <summary>
    /// Counts down the running charge instead of firing on a fire rate.
    /// </summary>
    protected override void LateUpdate()
    {
        if (!m_bFiring)
        {
            return;
        }

        m_fChargeTimeLeft -= Time.deltaTime;
        if (m_fChargeTimeLeft <= 0.0f)
        {
            if (m_bHeld && SaveGame.CollectedNumLaser > 0)
            {
                // The overshoot of this frame is carried into the new charge.
                m_fChargeTimeLeft += CurrentWeaponLevel._ChargeTime;
                SaveGame.CollectedNumLaser--;
                if (EventLaserReused != null)
                {
                    EventLaserReused(this);
                }
            }
            else
            {
                Stop();
            }
        }
    }

    public override void SetLevel(int level)
    {
        if (_WeaponLevels.Length > 0)
        {
            base.SetLevel(level);

            float fUpgradeT = m_fCurrentWeaponUpgradeT;

            WeaponLevel_Laser coWeaponT1 = _WeaponLevels[m_nBaseWeaponLevelIdx];
            SetBulletPrefab(coWeaponT1._Prefab, coWeaponT1._PrefabLowQuality);

            coWeaponT1 = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            WeaponLevel_Laser coWeaponT2 = _WeaponLevels[m_nNextWeaponLevelIdx];

            CurrentWeaponLevel._Damage = Mathf.Lerp(coWeaponT1._Damage, coWeaponT2._Damage, fUpgradeT);
            CurrentWeaponLevel._ChargeTime = Mathf.Lerp(coWeaponT1._ChargeTime, coWeaponT2._ChargeTime, fUpgradeT);
        }
    }

    protected override int GetMaxLevel()
    {
        return _WeaponLevels.Length;
    }

    /// <summary>
    /// Turns the beam off at once and reports it.
    /// </summary>
    public void Stop()
    {
        m_bFiring = false;
        m_bHeld = false;
        m_fChargeTimeLeft = 0.0f;

        if (m_CoBeam)
        {
            m_CoBeam.TurnOff();
        }

        if (EventLaserStopped != null)
        {
            EventLaserStopped(this);
        }
    }

    private void StartLaser()
    {
        // The beam is made from the level's prefab the first time and again when the level
        // changes it; it hangs under the weapon so it follows the ship.
        if (!m_CoBeam || m_CoBeamPrefab != m_coBulletPrefab)
        {
            if (m_CoBeam)
            {
                Destroy(m_CoBeam.gameObject);
            }
            m_CoBeamPrefab = m_coBulletPrefab;
            m_CoBeam = (BulletLaser)Instantiate(m_coBulletPrefab, m_COTransform.position, m_COTransform.rotation);
            m_CoBeam.transform.parent = m_COTransform;
            m_CoBeam.gameObject.SetActive(false);
        }

        m_CoBeam.projectedByPlayer = true;
        m_CoBeam.Damage = GetBulletDamage();

        SaveGame.CollectedNumLaser--;
        m_fChargeTimeLeft = CurrentWeaponLevel._ChargeTime;
        m_bFiring = true;
        m_CoBeam.TurnOn();

        if (EventLaserStarted != null)
        {
            EventLaserStarted(this);
        }
    }

    private void EvBtnLaserPressed(int nTouchID)
    {
        m_bHeld = true;

        // The weapon fires only while the ship's weapons are on (component enabled) and the laser
        // is equipped; a press during a running charge only holds it for the next one.
        if (!m_bFiring && enabled && Player.singleton.EquippedLaser() && SaveGame.CollectedNumLaser > 0)
        {
            StartLaser();
        }
    }

    private void EvBtnLaserUp()
    {
        m_bHeld = false;
    }
}
