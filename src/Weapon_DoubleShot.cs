/*
 * Player gun that fires two bullets side by side, each given the current scale. SetLevel fills one
 * private level object by blending the configured tiers, and Fire reads speed and offset from it.
 */
using UnityEngine;

public class Weapon_DoubleShot : WeaponPlayer
{
    [System.Serializable]
    public class WeaponLevel_DobleShot : WeaponLevel
    {
        public float            _FireRate;

        public Vector2          _MinMaxScale;

        public float            _Speed;
        public float            _Offset = 0.1f;
    }

    public WeaponLevel_DobleShot[]  _WeaponLevels;

    private float               m_fScale = 1.0f;
    private Vector3             m_vSpeed = Vector3.forward;

    WeaponLevel_DobleShot CurrentWeaponLevel { get { return (WeaponLevel_DobleShot)m_CurrentWeaponLevel; } }

    protected override void Awake()
    {
        base.Awake();
        // SetLevel writes blended values here, so the configured _WeaponLevels entries are left
        // untouched.
        m_CurrentWeaponLevel = new WeaponLevel_DobleShot();
    }

    public override void Fire()
    {
        base.Fire();

        Quaternion qRotation = m_COTransform.rotation;

        // Without inherited rotation, shots use a fixed 180-degree yaw.
        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

        // Bullets spawn at plus and minus the offset along the local right axis, so 0.1 puts them
        // 0.2 apart.
        Vector3 vOffset = qRotation * (Vector3.right * CurrentWeaponLevel._Offset);
        Vector3 vSpeed = qRotation * m_vSpeed;

        Bullet coBullet = CreateBullet(m_COTransform.position + vOffset, vSpeed);

        if (coBullet != null)
        {
            BulletScaleAnimation scaleAnim = coBullet.GetComponent<BulletScaleAnimation>();

            if (scaleAnim != null)
            {
                scaleAnim.Scale = m_fScale;
            }

            // The second bullet is only tried when the first was created.
            coBullet = CreateBullet(m_COTransform.position - vOffset, vSpeed);

            if (coBullet != null)
            {
                scaleAnim = coBullet.GetComponent<BulletScaleAnimation>();

                if (scaleAnim != null)
                {
                    scaleAnim.Scale = m_fScale;
                }
            }
        }
    }

    public override void SetLevel(int level)
    {
        // With no tiers configured the call does nothing, not even the base level math.
        if (_WeaponLevels.Length > 0)
        {
            base.SetLevel(level);

            float fUpgradeT = m_fCurrentWeaponUpgradeT;

            WeaponLevel_DobleShot coWeaponT1 = _WeaponLevels[m_nBaseWeaponLevelIdx];
            
            SetBulletPrefab(coWeaponT1._Prefab, coWeaponT1._PrefabLowQuality);

            // Prefab and scale come from the base tier; at level 8 of the earlier example, that is
            // tier 1 at its maximum scale.
            m_fScale = Mathf.Lerp(coWeaponT1._MinMaxScale.x, coWeaponT1._MinMaxScale.y, m_fCurrentWeaponUpgradeMinMaxT); 

            coWeaponT1 = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            // Stats blend from this tier toward the next by the step fraction: damage of 10 and 20
            // at 0.5 gives 15; on the last tier both ends match.
            WeaponLevel_DobleShot coWeaponT2 = _WeaponLevels[m_nNextWeaponLevelIdx];

            // Set weapon attrs
            CurrentWeaponLevel._Damage = Mathf.Lerp(coWeaponT1._Damage, coWeaponT2._Damage, fUpgradeT);
            CurrentWeaponLevel._FireRate = Mathf.Lerp(coWeaponT1._FireRate, coWeaponT2._FireRate, fUpgradeT);
            CurrentWeaponLevel._Speed = Mathf.Lerp(coWeaponT1._Speed, coWeaponT2._Speed, fUpgradeT);
            CurrentWeaponLevel._Offset = Mathf.Lerp(coWeaponT1._Offset, coWeaponT2._Offset, fUpgradeT);
            m_vSpeed = Vector3.forward * CurrentWeaponLevel._Speed;
            m_fFireRate = CurrentWeaponLevel._FireRate;
        }
    }

    protected override int GetMaxLevel()
    {
        return _WeaponLevels.Length;
    }
}
