/*
 * Base for the player's guns. It turns a flat upgrade level into a weapon tier, a step within that
 * tier, and lerp factors that subclasses read to build their stats. It also counts spawned
 * power-up bonuses that map to its weapon type, listening to the static Bonus events from Start
 * until OnDestroy. That count is combined with the fire-rate level and a growing spawn
 * probability. Setting FireRateUpgradeLevel calls an overridable hook.
 */
using UnityEngine;

public class WeaponPlayer : Weapon
{
    [System.Serializable]
    public class WeaponLevel
    {
        public Bullet       _Prefab;
        public Bullet       _PrefabLowQuality;
        public float        _Damage = 10;
    }

    public eWeaponType          type;

    protected WeaponLevel       m_CurrentWeaponLevel;
    protected int               m_nCurrentWeaponLevelIdx;
    protected int               m_nNextWeaponLevelIdx;
    protected int               m_nBaseWeaponLevelIdx;
    protected int               m_nCurrentWeaponUpgradeIdx;
    protected float             m_fCurrentWeaponUpgradeT;
    protected float             m_fCurrentWeaponUpgradeMinMaxT;
    protected float             m_fUpgradeProb = 0.5f;
    protected int               m_nSpawnedPowerups;
    float                       m_fUpgradeProbIncrement;

    /// <summary>
    /// Starts at -1, so the first UpgradeFireRate call yields level 0.
    /// </summary>
    int                         m_nFireRateUpgradeLevel = -1;
    public int                  FireRateUpgradeLevel
    {
        get
        {
            return(m_nFireRateUpgradeLevel);
        }
        set
        {
            m_nFireRateUpgradeLevel = value;
            UpdateFireRateLevel();
        }
    }

    protected override void Start()
    {
        base.Start();
        Bonus.EventCreated += EvBonusCreated;
        Bonus.EventDestroyed += EvBonusDestroyed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The events are static, so unsubscribing keeps a destroyed weapon from still being
        // called.
        Bonus.EventCreated -= EvBonusCreated;
        Bonus.EventDestroyed -= EvBonusDestroyed;
    }

    protected override void LateUpdate()
    {
        m_fFireTime += Time.deltaTime;

        if (m_fFireTime >= m_fFireRate)
        {
            m_fFireTime = 0.0f;

            if (IsPlayerWeapon() || GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
            {
                Fire();
                OnFire();
            }
        }
    }

    public override void Fire()
    {
        base.Fire();

        Stage.singleton._Stats_ShotsFired++;
    }

    public virtual void SetLevel(int level)
    {
        int nMaxUpgradeVal = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
        int nMaxLevel = GetMaxLevel() - 1;
        // Levels run from -1 to the upgrade manager's maximum; every _MaxUpgradeVal steps make one
        // tier, so that value must be positive.
        level = Mathf.Clamp(level, -1, TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl);

        if (level >= 0)
        {
            // With _MaxUpgradeVal 4 and three tiers, level 6 gives tier 1, next tier 2, step 2 and
            // step fraction 0.5; the next tier is clamped to the last one.
            m_nCurrentWeaponLevelIdx = level / nMaxUpgradeVal;
            m_nNextWeaponLevelIdx = Mathf.Clamp(m_nCurrentWeaponLevelIdx+1, 0, nMaxLevel);

            m_nCurrentWeaponUpgradeIdx = level % nMaxUpgradeVal;
            m_fCurrentWeaponUpgradeT = (float)m_nCurrentWeaponUpgradeIdx / (float)nMaxUpgradeVal;

            // In the first tier the scale factor is level over _MaxUpgradeVal, so level 2 gives
            // 0.5. Above it, the step minus one is spread over _MaxUpgradeVal - 1, so level 6
            // gives 1/3; a step of 0 wraps to full, so level 8 gives 1.
            if (level < TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
            {
                m_fCurrentWeaponUpgradeMinMaxT = (float)level / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
            }
            else
            {
                int nLowLevel = (level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) - 1;

                if (nLowLevel < 0)
                {
                    nLowLevel = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1;
                }

                m_fCurrentWeaponUpgradeMinMaxT = (float)nLowLevel / (float)(TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1);
            }

            m_nBaseWeaponLevelIdx = m_nCurrentWeaponLevelIdx;

            // At an exact tier boundary such as level 8 the base tier stays one behind (tier 1),
            // so subclasses pair that tier with a scale factor of 1.
            if (level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal == 0 && level >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
            {
                m_nBaseWeaponLevelIdx--;
            }
        }
        else
        {
            // Inital state weapons always with index 0
            m_nCurrentWeaponUpgradeIdx = 0;
            // For -1, only the step and the next tier are zeroed; the tier, base tier and
            // fractions keep their earlier values.
            m_nNextWeaponLevelIdx = 0;
        }
    }
    void UpgradeWeapon()
    {
        // Rebuilds the flat level and adds one: tier 1, step 3 with _MaxUpgradeVal 4 gives 7, then
        // SetLevel(8).
        int nWeaponLevel = m_nCurrentWeaponLevelIdx * TSingleton<GlobalGameData>.singleton._MaxUpgradeVal + m_nCurrentWeaponUpgradeIdx;
        SetLevel(++nWeaponLevel);
    }

    protected virtual int GetMaxLevel()
    {
        return 0;
    }

    protected virtual void UpdateFireRateLevel()
    {
        // Virtual function to override in specific classes
    }

    protected virtual void UpgradeFireRateProb()
    {
        // Virtual function to override in specific classes
    }

    public void UpgradeFireRate()
    {
        // Capped at _MaxUpgradeVal - 1; going through the property runs UpdateFireRateLevel.
        FireRateUpgradeLevel = Mathf.Min(FireRateUpgradeLevel + 1, TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1);
    }

    // Consecutive power-ups obtained increases the probability to spawn new ones
    public void incrementUpgradeProbability()
    {
        m_fUpgradeProbIncrement += TSingleton<GlobalGameData>.singleton._FireRateUpgradeProbabilityIncrement;
    }
    public void resetUpgradeProbability()
    {
        m_fUpgradeProbIncrement = 0;
    }

    public virtual float getUpgradeProbability()
    {
        // For example, a base of 0.5 plus two increments of 0.1 gives 0.7, until
        // resetUpgradeProbability zeroes the extra.
        return m_fUpgradeProb + m_fUpgradeProbIncrement;
    }

    public bool isMaxUpgrade()
    {
        // Spawned power-ups count as pending upgrades: with _MaxUpgradeVal 4 the cap is 3, so
        // level 1 plus 2 spawned reports true.
        return FireRateUpgradeLevel + m_nSpawnedPowerups >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal-1;
    }

    /// <summary>
    /// Sets the weapon level base on power
    /// </summary>
    /// <param name="new_power"></param>
    public void setPower(float new_power)
    {
        if (new_power >= 0.0f)
        {
            // Power is scaled by _MaxUpgradeVal and rounded, so 1.25 with 4 gives level 5;
            // negative power changes nothing.
            int upgradeLevel = Mathf.RoundToInt(new_power * (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);

            SetLevel(upgradeLevel);
        }
    }

    public override bool IsPlayerWeapon()
    {
        return true;
    }

    public override float GetBulletDamage()
    {
        return(m_CurrentWeaponLevel._Damage);
    }

    protected void SetBulletPrefab(Bullet coBullet, Bullet coBulletLowQuality)
    {
        m_coBulletPrefab = coBullet;

        if (coBulletLowQuality != null && QualityManager._Selected != null && QualityManager._Selected._LowQualityBullets)
        {
            m_coBulletPrefab = coBulletLowQuality;
        }
    }

    private void EvBonusCreated(Bonus bonus)
    {
        // ContainsKey guards the indexer; only bonuses mapped to this weapon's type change the
        // count and rerun the probability hook.
        if ((BonusManager.singleton.bonus2weapon.ContainsKey(bonus.Type)) && (type == BonusManager.singleton.bonus2weapon[bonus.Type]))
        {
            m_nSpawnedPowerups++;
            UpgradeFireRateProb();
        }
    }

    private void EvBonusDestroyed(Bonus bonus)
    {
        if ((BonusManager.singleton.bonus2weapon.ContainsKey(bonus.Type)) && (type == BonusManager.singleton.bonus2weapon[bonus.Type]))
        {
            m_nSpawnedPowerups--;
            UpgradeFireRateProb();
        }
    }
}
