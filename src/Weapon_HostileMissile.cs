/*
 * Hostile gun firing one BulletMissile, which the prefab must be, from the position cached in
 * LateUpdate, with an incoming sound and a start speed.
 */
using UnityEngine;

public class Weapon_HostileMissile : WeaponHostile
{
    public AudioSource          incomingAudio;

    public override void Fire()
    {
        base.Fire();

        if (incomingAudio) { incomingAudio.Play(); }

        Quaternion qRotation = m_COTransform.rotation;

        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

        BulletMissile coBullet = (BulletMissile)CreateBullet(m_vPosition, qRotation * (Vector3.forward * _BulletSpeed));

        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }
    }
}
