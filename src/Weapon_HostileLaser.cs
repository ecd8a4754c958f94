/*
 * Hostile laser that stays on for _FireTime seconds and then cools down for the fire rate.
 * m_fFireTime works as a clock whose negative values are waiting time, set by SetDelay and
 * ResetRounds. Every frame the laser is moved onto the main plane under the first pivot and turned
 * to the weapon's flattened heading.
 */
using UnityEngine;

public class Weapon_HostileLaser : WeaponHostile
{
    public ParticleLaser    _ParticleLaser;
    public float            _FireTime = 2;

    private AudioSource     m_CoAudio;
    private Transform       m_LaserTransform;
    private bool            m_bLaserEnabled;

    protected override void Awake()
    {
        base.Awake();

        m_CoAudio = audio;
        m_LaserTransform = _ParticleLaser.transform;
    }

    protected override void Start()
    {
        base.Start();
        EnableLaser(false);
    }

    protected override void LateUpdate()
    {
        float fDeltaTime = Time.deltaTime;

        // While the flag is set but the laser is not yet on, as after an effect sequence restart,
        // the clock holds.
        if (_ParticleLaser.LaserEnabled || !m_bLaserEnabled)
        {
            m_fFireTime += fDeltaTime;
        }

        if (!m_bLaserEnabled)
        {
            if (m_fFireTime >= 0.0f)
            {
                if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position,0, true))
                {
                    m_bLaserEnabled = true;

                    if (_FireFxSequence)
                    {
                        _FireFxSequence.ResetSequence();
                    }
                    else
                    {
                        Fire();
                        OnFire();
                    }
                }
                else
                {
                    // Off-screen restarts the full cooldown: a fire rate of 3 sets the clock to
                    // -3.
                    m_fFireTime = -m_fFireRate;
                }
            }
        }
        else if (_ParticleLaser.LaserEnabled && m_fFireTime >= _FireTime)
        {
            // The clock was not reset when the laser came on, so it burns for about _FireTime (2
            // by default) after reaching zero.
            ResetRounds();
        }


        m_LaserTransform.position = GameCamera.singleton.GetMainPlanePosition(_FirePivots[0].position);
        Vector3 vLook = m_COTransform.forward;
        // Dropping the vertical part keeps the laser turning only around the vertical axis.
        vLook.y = 0f;
        m_LaserTransform.rotation = Quaternion.LookRotation(vLook.normalized);
    }

    public override void SetDelay(float delay)
    {
        m_fFireTime = -delay;
    }
    public override void SetFireRate(float rate)
    {
        m_fFireRate = rate;
    }
    public void ResetRounds()
    {
        EnableLaser(false);
        m_fFireTime = -m_fFireRate;
    }

    void EnableLaser(bool enable)
    {
        if (m_CoAudio && enable)
        {
            m_CoAudio.Play();
        }

        if (_ParticleLaser)
        {
            _ParticleLaser.LaserEnabled = enable;
        }

        m_bLaserEnabled = enable;
    }

    public override void Fire()
    {
        EnableLaser(true);
        base.Fire();
    }

    public override void Detonate()
    {
        base.Detonate();
        EnableLaser(false);
        // Disabling stops LateUpdate, and the transform moves under the pool manager's object.
        enabled = false;
        m_COTransform.parent = TSingleton<PoolManager>.singleton.transform;
    }

	protected override void EvGameOver()
    {
        EnableLaser(false);
        base.EvGameOver();
    }

    protected override void EvGameCompleted()
    {
        EnableLaser(false);
        base.EvGameOver();
    }
}
