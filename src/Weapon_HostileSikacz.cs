/*
 * Hostile gun firing bursts of _Rounds shots, _FireDeltaTime apart, with a random yaw spread.
 * m_fFireTime spaces the shots inside a burst, while m_fTimer counts down to the next burst, with
 * a period that SetFireRate sets. Until SetFireRate or SetDelay sets it, that timer is infinite
 * and no new burst starts after the one armed in Start.
 */
using UnityEngine;

public class Weapon_HostileSikacz : WeaponHostile
{
    public int                  _Rounds = 1;
    public float                _FireDeltaTime = 0.1f;
    public float                _Spread;

    float                       m_fRoundTime = float.PositiveInfinity;
    int                         m_nRound;

    private float m_fTimer = float.PositiveInfinity;
    private float m_fFireDelay;

    protected override void Start()
    {
        base.Start();

        m_nRound = _Rounds;
        m_fFireRate = _FireDeltaTime;
    }

    protected override void LateUpdate()
    {
        float fDeltaTime = Time.deltaTime;

        m_fFireTime += fDeltaTime;

        if (m_fFireTime >= m_fFireRate)
        {
            // Rounds of zero or less fire without end, with the counter simply going negative.
            if (m_nRound > 0 || _Rounds <= 0)
            {
                m_nRound--;
                m_fFireTime = 0.0f;

                if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
                {
                    Fire();
                }
                else
                {
                    // Leaving view ends the current burst.
                    m_nRound = 0;
                }
            }
        }

        m_fTimer -= fDeltaTime;

        if (m_fTimer <= 0)
        {
            m_fTimer = m_fRoundTime;

            if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
            {
                ResetRounds();

                if (animOnFire)
                {
                    OnFire();
                    SetDelay(m_fFireDelay);
                    // With a fire animation the burst waits m_fFireDelay: a period of 3 and a
                    // delay of 0.5 put the next check 3.5 seconds away.
                    m_fTimer = m_fRoundTime + m_fFireDelay;
                }
            }
        }
    }

    public override void SetDelay(float delay)
    {
        base.SetDelay(delay);
        m_fTimer = delay;
        m_fFireDelay = delay;
    }

    public override void SetFireRate(float rate)
    {
        m_fTimer = m_fRoundTime = rate;
    }

    public void ResetRounds()
    {
        m_fFireTime = 0;
        m_nRound = _Rounds;
    }

    public override void Fire()
    {
        base.Fire();

        // Get bullet direction
        Quaternion qRotation = m_COTransform.rotation;

        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

        if (_Spread > float.Epsilon)
        {
            // A spread of 30 turns each shot by a random yaw from -15 to 15 degrees.
            qRotation = Quaternion.Euler(0, Random.Range(-_Spread * 0.5f, _Spread * 0.5f), 0) * qRotation;
        }

        CreateBullet(m_COTransform.position, qRotation * (Vector3.forward * _BulletSpeed));
    }
}
