/*
 * Hostile gun firing one BulletMissileEMP with an incoming sound.
 */
using UnityEngine;

public class Weapon_HostileMissileEMP : WeaponHostile
{
    public AudioSource incomingAudio;
    public int _Ammo = -1;

    public override void Fire()
    {
        base.Fire();

        if (incomingAudio) { incomingAudio.Play(); }

        Quaternion qRotation = m_COTransform.rotation;

        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

        BulletMissileEMP coBullet = (BulletMissileEMP)CreateBullet(m_COTransform.position, qRotation * (Vector3.forward * _BulletSpeed));

        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }
        // Ammo of zero or less never runs out. A positive count drops by one per shot; with 3, the
        // component is disabled after the third shot, which stops its timer.
        if (_Ammo > 0)
        {
            _Ammo--;
            if (_Ammo <= 0) { enabled = false; }
        }
    }
}
