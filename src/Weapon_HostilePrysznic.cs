/*
 * Hostile gun firing _Rounds bullets evenly round a full circle, each pushed _Offset out along its
 * own heading.
 */
using UnityEngine;

public class Weapon_HostilePrysznic : WeaponHostile
{
    public int                  _Rounds;
    public float                _Offset;

    public override void Fire()
    {
        base.Fire();

        Quaternion qRotation = m_COTransform.rotation;

        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

        float fStep = 360f / (float)_Rounds;
        Vector3 vOffset = Vector3.forward * _Offset;

        for (int i = 0; i < _Rounds; ++i)
        {
            // With 4 rounds the step is 90, adding 90, 180, 270 and 360 degrees to the base yaw; 0
            // rounds fires nothing.
            Quaternion qStep = Quaternion.Euler(0, 90f + (fStep * i), 0) * qRotation;

            CreateBullet(m_COTransform.position + qStep * vOffset, qStep * (Vector3.forward * _BulletSpeed));
        }
    }
}
