/*
 * Drives an enemy gun on a fixed timer. Awake picks the bullet prefab, using the low-quality one
 * when the selected quality setting asks for it, and scales bullet speed by the stage multiplier.
 * Start copies the fire effect onto each pivot when there are several. Each Fire then moves the
 * weapon to the next pivot, so shots rotate round them. LateUpdate counts the timer and either
 * restarts an effect sequence or calls Fire and OnFire itself.
 */
using UnityEngine;

public class WeaponHostile : Weapon
{
    public Bullet _BulletPrefab;
    public Bullet _BulletPrefabLowQuality;
    public float _BulletSpeed;
    public float _BulletDamage;
    public GameObject _SfxFire;
    [System.NonSerialized] public GameObject animOnFire;
    [System.NonSerialized] public ZALNORIA_FxSequencer _FireFxSequence;
    [HideInInspector]
    public Transform[]          _FirePivots;
    int                         m_nActivePivot;
    ZALNORIA_FxSequencer[]           m_FireSequencers;

    protected Vector3           m_vPosition;

    protected float             m_fDefaultSpeed = 1.0f;

    public float                DefaultSpeed { get { return(m_fDefaultSpeed); } }

    protected override void Awake()
    {
        base.Awake();

        // Both prefabs are set inactive, and m_coBulletPrefab keeps the one to fire; the
        // low-quality prefab wins only if it exists and the selected quality asks for low-quality
        // bullets.
        if (_BulletPrefab)
        {
            _BulletPrefab.gameObject.SetActive(false);
            m_coBulletPrefab = _BulletPrefab;

            if (_BulletPrefabLowQuality != null)
            {
                _BulletPrefabLowQuality.gameObject.SetActive(false);

                if (QualityManager._Selected != null && QualityManager._Selected._LowQualityBullets)
                {
                    m_coBulletPrefab = _BulletPrefabLowQuality;
                }
            }
        }

        // Applied once per instance in Awake: a speed of 10 with a multiplier of 1.5 becomes 15,
        // which DefaultSpeed also reports.
        _BulletSpeed *= Stage.singleton._BulletsSpeedMultipier;

        m_fDefaultSpeed = _BulletSpeed;
    }

    protected override void Start()
    {
        base.Start();

        // Per-pivot copies are made only for two or more pivots; with a single pivot, LateUpdate
        // restarts _FireFxSequence itself.
        if (_FirePivots.Length > 1 && _FireFxSequence != null)
        {
            m_FireSequencers = new ZALNORIA_FxSequencer[_FirePivots.Length];

            // Add fire fx to each pivot
            for (int idx = 0; idx < m_FireSequencers.Length; ++idx)
            {
                m_FireSequencers[idx] = (ZALNORIA_FxSequencer)Instantiate(_FireFxSequence);
                m_FireSequencers[idx].transform.parent = _FirePivots[idx];
                m_FireSequencers[idx].transform.localPosition = Vector3.zero;
                m_FireSequencers[idx].transform.localRotation = Quaternion.identity;
                m_FireSequencers[idx].gameObject.SetActive(true);
            }

            // Remove reference sequencer
            _FireFxSequence.gameObject.SetActive(false);

            SetFirePivot(0);
        }
    }

    protected override void LateUpdate()
    {
        // Cached each frame; Weapon_HostileMissile spawns its missile from this stored position.
        m_vPosition = m_COTransform.position;

        m_fFireTime += Time.deltaTime;

        if (m_fFireTime >= m_fFireRate)
        {
            // The timer restarts even when an off-screen shot is skipped, so a weapon coming into
            // view may wait up to one full period.
            m_fFireTime = 0.0f;

            if (IsPlayerWeapon() || GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
            {
                // With an effect sequence, only the sequence is restarted; Fire and OnFire are not
                // called from here.
                if (_FireFxSequence)
                {
                    if (_FirePivots.Length > 1)
                    {
                        m_FireSequencers[m_nActivePivot].ResetSequence();
                    }
                    else
                    {
                        _FireFxSequence.ResetSequence();
                    }
                }
                else
                {
                    Fire();
                    OnFire();
                }
            }
        }
    }

    public override void Fire()
    {
        base.Fire();

        if (_SfxFire)
        {
            float fPitch = Random.Range(m_vSfxPitchMinMax.x, m_vSfxPitchMinMax.y);
            float fVolume = Random.Range(m_vSfxVolumeMinMax.x, m_vSfxVolumeMinMax.y);
            TSingleton<SfxManager>.singleton.Play(_SfxFire, fVolume, fPitch);
        }

        // Select next pivot
        SetFirePivot(m_nActivePivot + 1);
    }

    void SetFirePivot(int nIdx)
    {
        if (_FirePivots.Length > 1)
        {
            if (nIdx >= _FirePivots.Length)
            {
                nIdx = 0;
            }

            m_nActivePivot = nIdx;
            Transform coPivot = _FirePivots[nIdx];
            // The weapon is reparented onto the pivot at zero local offset, so later shots leave
            // from there.
            m_COTransform.parent = coPivot;
            m_COTransform.localPosition = Vector3.zero;
        }
    }

    public override float GetBulletDamage()
    {
        return _BulletDamage * m_fDamageMultipier;
    }

    protected override void OnFire()
    {
        if (animOnFire)
        {
            // A legacy Animation component takes precedence; otherwise an Animator plays its
            // "Fire" state.
            if (animOnFire.animation)
            {
                animOnFire.animation.Play();
            }
            else if (animOnFire.GetComponent<Animator>())
            {
                animOnFire.GetComponent<Animator>().Play("Fire");
            }
        }
    }
}
