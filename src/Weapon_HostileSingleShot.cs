/*
 * Hostile gun firing one bullet along the weapon's heading, or a fixed 180-degree yaw, at
 * _BulletSpeed.
 */
using UnityEngine;

public class Weapon_HostileSingleShot : WeaponHostile
{
    public override void Fire()
    {
        base.Fire();

        Quaternion qRotation = m_COTransform.rotation;

        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

        CreateBullet(m_COTransform.position, qRotation * (Vector3.forward * _BulletSpeed));
    }
}
