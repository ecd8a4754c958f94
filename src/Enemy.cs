using System;
using UnityEngine;

/// <summary>
/// A hostile unit: it fires the weapons of its slots, follows the path its wave hands it, and takes
/// damage until destroyed; then it plays its effect, leaves its wreck, drops its bonuses and, when
/// the player destroyed it, is credited through onKilledEvent (points, stars, statistics).
/// Health, points, stars, weapon damage and fire rate follow the selected difficulty.
/// </summary>
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// One weapon of the enemy (a WeaponHostile in the enemy's own hierarchy) with the settings the
    /// enemy hands it; the fields mirror the weapon's own.
    /// </summary>
    [Serializable]
    public class WeaponSlot
    {
        public WeaponHostile weapon;
        /// <summary>
        /// Points the weapon fires from in turn; none means its own place.
        /// </summary>
        public Transform[] pivots = new Transform[0];
        /// <summary>
        /// Seconds between shots at an aggressivity of 1.
        /// </summary>
        public float fireRate = 1.0f;
        /// <summary>
        /// Seconds before the first shot.
        /// </summary>
        public float delay;
        public bool inheritScrollSpeed;
        public bool inheritRotation = true;
        public GameObject animOnFire;
        public ZALNORIA_FxSequencer fireFxSequence;
    }

    public static event Action<Enemy> onSpawnedEvent;
    public static event Action<Enemy> onKilledEvent;

    /// <summary>
    /// Current and maximum health after each hit.
    /// </summary>
    public event Action<float, float> EventEnemyHealthChanged;
    public event Action EventEnemyDestroyed;

    /// <summary>
    /// Set on the prefab at difficulty 1; multiplied by the stage's durability when the enemy starts.
    /// </summary>
    public float health = 100.0f;
    /// <summary>
    /// Contact damage to the ship, per 1/30 s of touching.
    /// </summary>
    public float damage = 1.0f;
    public int points = 100;
    public float bonusStarsSpread = 1.0f;
    public bool ignoreStats;
    public bool lockByMissiles = true;
    /// <summary>
    /// The part that carries the hit collider, where missiles aim; none means the enemy itself.
    /// </summary>
    public Transform colliderTransform;
    public WeaponSlot[] weaponSlots = new WeaponSlot[0];
    public GameObject onDestroyFx;
    public GameObject wreckObject;
    /// <summary>
    /// Effect attached to the wreck.
    /// </summary>
    public GameObject onWreckedFx;

    /// <summary>
    /// Stars given on destruction at a stars multiplier of 1.
    /// </summary>
    public int _BonusStars;
    /// <summary>
    /// Bonuses offered to BonusManager where the enemy is destroyed (it rolls their chances).
    /// </summary>
    public eBonusType[] _BonusDrops = new eBonusType[0];
    /// <summary>
    /// Units a second along the wave's path.
    /// </summary>
    public float _Speed = 2.0f;

    /// <summary>
    /// The wave that spawned this enemy; its spawn position is the origin of the path.
    /// </summary>
    [NonSerialized]
    public Wave parent_wave;
    protected Trajectory trajektoria = new Trajectory();

    private float m_fMaxHealth;
    private bool m_bActive = true;
    private bool m_bDestroyed;
    private bool m_bDestroyedByEnergyShield;
    private bool m_bWeaponsReady;
    private Transform m_COTransform;

    public float Health
    {
        get { return health; }
    }

    public float MaxHealth
    {
        get { return m_fMaxHealth; }
    }

    public bool IsDestroyed
    {
        get { return m_bDestroyed; }
    }

    public bool IsDestroyedByEnergyShield
    {
        get { return m_bDestroyedByEnergyShield; }
        set { m_bDestroyedByEnergyShield = value; }
    }

    public Vector3 Position
    {
        get { return m_COTransform.position; }
    }

    public bool isVisible
    {
        get { return GameCamera.singleton.IsInsideFrustrum(getRealPos(), 0.0f); }
    }

    void Awake()
    {
        m_COTransform = transform;

        // Weapons wait for the settings Start hands them: an unset fire rate would fire every frame.
        foreach (WeaponSlot slot in weaponSlots)
        {
            if (slot.weapon)
            {
                slot.weapon.enabled = false;
            }
        }
    }

    public virtual void Start()
    {
        DifficultyLevel level = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);

        health *= Stage.singleton.DurabitiltyMultiplier;
        m_fMaxHealth = health;
        points = Mathf.RoundToInt(points * level.scoreMultiplier);

        foreach (WeaponSlot slot in weaponSlots)
        {
            WeaponHostile weapon = slot.weapon;
            if (weapon)
            {
                weapon._FirePivots = slot.pivots.Length > 0 ? slot.pivots : new Transform[] { weapon.transform };
                weapon.animOnFire = slot.animOnFire;
                weapon._FireFxSequence = slot.fireFxSequence;
                weapon.DamageMultiplier = level.damageMultiplier;
                weapon.SetFireRate(slot.fireRate / level.aggressivityMultiplier);
                weapon.SetDelay(slot.delay);
            }
        }
        m_bWeaponsReady = true;
        UpdateWeapons();
    }

    /// <summary>
    /// Hook for subclasses.
    /// </summary>
    public virtual void OnEnable()
    {
    }

    public virtual void Update()
    {
        if (m_bDestroyed || parent_wave == null || !trajektoria.HasPath)
        {
            return;
        }

        trajektoria.Advance(_Speed * Time.deltaTime);
        m_COTransform.position = getCurrentTrajectoryPoint(0.0f);

        if (trajektoria.IsComplete)
        {
            onWaveTrajectoryComplete();
        }
    }

    /// <summary>
    /// Called by the wave right after it made this enemy: the enemy takes the wave's path, stands at
    /// its start, and it and the enemies it carries (a boss's towers) join the stage's targets.
    /// </summary>
    public void Spawn(Wave wave, string strTrajectoryData)
    {
        parent_wave = wave;
        if (strTrajectoryData != null)
        {
            trajektoria.SwapTrajectoryData(strTrajectoryData);
            transform.position = getCurrentTrajectoryPoint(0.0f);
        }

        if (onSpawnedEvent != null)
        {
            foreach (Enemy enemy in GetComponentsInChildren<Enemy>(true))
            {
                onSpawnedEvent(enemy);
            }
        }
    }

    /// <summary>
    /// A point on the path in world space, fAhead of the whole path ahead of the current one; the
    /// enemy's own position when it has no path.
    /// </summary>
    protected Vector3 getCurrentTrajectoryPoint(float fAhead)
    {
        if (parent_wave == null || !trajektoria.HasPath)
        {
            return m_COTransform.position;
        }
        return parent_wave.SpawnPosition + trajektoria.GetPointAhead(fAhead);
    }

    /// <summary>
    /// The path has taken the enemy off the screen: it leaves without being credited.
    /// </summary>
    public virtual void onWaveTrajectoryComplete()
    {
        PoolManager.Remove(this);
    }

    /// <summary>
    /// An inactive enemy (a boss tower waiting for its stage) holds its fire and takes no damage.
    /// </summary>
    public void Activate(bool bActive)
    {
        m_bActive = bActive;
        if (m_bWeaponsReady)
        {
            UpdateWeapons();
        }
    }

    public Vector3 getRealPos()
    {
        return colliderTransform ? colliderTransform.position : m_COTransform.position;
    }

    /// <summary>
    /// What missiles weigh targets by: the health left; 0 for a unit they cannot harm.
    /// </summary>
    public float GetDurabilityForMissiles()
    {
        return (m_bActive && !m_bDestroyed) ? health : 0.0f;
    }

    /// <summary>
    /// Stars given on destruction at the selected difficulty, rounded down.
    /// </summary>
    public virtual int GetStarsNo()
    {
        return DebugGetStarsNo(TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).starsMultiplier);
    }

    public int DebugGetStarsNo(float fStarsMultiplier)
    {
        return Mathf.FloorToInt(_BonusStars * fStarsMultiplier);
    }

    public virtual void TakeDamage(float dmg)
    {
        ApplyDamage(dmg, getRealPos());
    }

    /// <summary>
    /// pos is where the hit landed; the destruction effect plays there.
    /// </summary>
    public virtual void TakeDamage(float dmg, Vector3 pos)
    {
        ApplyDamage(dmg, pos);
    }

    /// <summary>
    /// Runs once, when health runs out. playerHit credits the kill to the player: the bonuses drop
    /// and onKilledEvent fires.
    /// </summary>
    public virtual void onDestroyed(Vector3 fxPos, bool playerHit)
    {
        // Detonate releases what a weapon leaves behind, such as a bomb's blast wave.
        foreach (WeaponSlot slot in weaponSlots)
        {
            if (slot.weapon)
            {
                slot.weapon.enabled = false;
                slot.weapon.Detonate();
            }
        }

        if (onDestroyFx)
        {
            Instantiate(onDestroyFx, fxPos, Quaternion.identity);
        }

        if (wreckObject)
        {
            GameObject goWreck = (GameObject)Instantiate(wreckObject, m_COTransform.position, m_COTransform.rotation);
            if (onWreckedFx)
            {
                GameObject goFx = (GameObject)Instantiate(onWreckedFx, goWreck.transform.position, goWreck.transform.rotation);
                goFx.transform.parent = goWreck.transform;
            }
            if (WrecksManager.singleton)
            {
                WrecksManager.singleton.AddWreck(goWreck);
            }
        }

        if (playerHit)
        {
            foreach (eBonusType eBonus in _BonusDrops)
            {
                BonusManager.singleton.putBonus(eBonus, getRealPos());
            }

            if (onKilledEvent != null)
            {
                onKilledEvent(this);
            }
        }

        if (EventEnemyDestroyed != null)
        {
            EventEnemyDestroyed();
        }

        PoolManager.Remove(this);
    }

    private void ApplyDamage(float fDamage, Vector3 vPos)
    {
        if (m_bDestroyed || !m_bActive)
        {
            return;
        }

        health = Mathf.Max(0.0f, health - fDamage);

        if (EventEnemyHealthChanged != null)
        {
            EventEnemyHealthChanged(health, m_fMaxHealth);
        }

        if (health <= 0.0f)
        {
            m_bDestroyed = true;
            onDestroyed(vPos, true);
        }
    }

    private void UpdateWeapons()
    {
        foreach (WeaponSlot slot in weaponSlots)
        {
            if (slot.weapon)
            {
                slot.weapon.inheritScrollSpeed = slot.inheritScrollSpeed;
                slot.weapon.inheritRotation = slot.inheritRotation;
                slot.weapon.enabled = m_bActive && !m_bDestroyed;
            }
        }
    }
}
