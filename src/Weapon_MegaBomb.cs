using UnityEngine;

/// <summary>
/// The player's mega bomb: each press of the bomb button spends one collected bomb and sets off a
/// growing blast wave (the level's MegaBombWave prefab) at the ship, as large as the mega bomb
/// upgrade makes it; the wave deals its own entry damage. EventMegaBombActivated reports the bombs
/// left.
/// </summary>
public class Weapon_MegaBomb : WeaponPlayer
{
    [System.Serializable]
    public class WeaponLevel_MegaBomb : WeaponLevel
    {
        /// <summary>
        /// Size the wave grows to before it ends.
        /// </summary>
        public float _Range = 10.0f;
    }

    public static event System.Action<int> EventMegaBombActivated;

    public WeaponLevel_MegaBomb[] _WeaponLevels;

    WeaponLevel_MegaBomb CurrentWeaponLevel { get { return (WeaponLevel_MegaBomb)m_CurrentWeaponLevel; } }

    protected override void Awake()
    {
        base.Awake();
        m_CurrentWeaponLevel = new WeaponLevel_MegaBomb();

        DialogGamePanel.EventBtnMegaBombPressed += EvBtnMegaBombPressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;
    }

    /// <summary>
    /// Bombs go off only on the button, never on a fire rate.
    /// </summary>
    protected override void LateUpdate()
    {
    }

    public override void SetLevel(int level)
    {
        if (_WeaponLevels.Length > 0)
        {
            base.SetLevel(level);

            float fUpgradeT = m_fCurrentWeaponUpgradeT;

            WeaponLevel_MegaBomb coWeaponT1 = _WeaponLevels[m_nBaseWeaponLevelIdx];
            SetBulletPrefab(coWeaponT1._Prefab, coWeaponT1._PrefabLowQuality);

            coWeaponT1 = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            WeaponLevel_MegaBomb coWeaponT2 = _WeaponLevels[m_nNextWeaponLevelIdx];

            CurrentWeaponLevel._Range = Mathf.Lerp(coWeaponT1._Range, coWeaponT2._Range, fUpgradeT);
        }
    }

    protected override int GetMaxLevel()
    {
        return _WeaponLevels.Length;
    }

    private void EvBtnMegaBombPressed(int nTouchID)
    {
        // Only an equipped bomb (active object) with the ship's weapons on (enabled) goes off.
        if (!enabled || !gameObject.activeInHierarchy || SaveGame.CollectedNumMegaBomb <= 0)
        {
            return;
        }

        SaveGame.CollectedNumMegaBomb--;

        if (m_CoSfxStage)
        {
            m_CoSfxStage.Play(null, 1.0f, 1.0f);
        }

        MegaBombWave coWave = (MegaBombWave)Instantiate(m_coBulletPrefab, m_COTransform.position, Quaternion.identity);
        coWave.gameObject.SetActive(true);
        coWave.Range = CurrentWeaponLevel._Range;
        coWave.ActivateBullet();

        if (EventMegaBombActivated != null)
        {
            EventMegaBombActivated(SaveGame.CollectedNumMegaBomb);
        }
    }
}
