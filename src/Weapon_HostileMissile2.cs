/*
 * Hostile gun firing two BulletMissiles, mirrored by _Offset along the rotated right axis, each
 * given the bullet speed as its start speed.
 */
using UnityEngine;

public class Weapon_HostileMissile2 : WeaponHostile
{
    public float                _Offset;

    protected override void Start()
    {
        base.Start();

		// When _BulletPrefab is set, DefaultSpeed becomes the template missile's end speed,
		// replacing the speed set in Awake; the cast needs a BulletMissile prefab.
		BulletMissile coBulletMissile = ((BulletMissile)_BulletPrefab);

		if( coBulletMissile )
		{
        	m_fDefaultSpeed = coBulletMissile.endSpeed;
		}
    }

    public override void Fire()
    {
        base.Fire();

        Quaternion qRotation = m_COTransform.rotation;

        if (!inheritRotation) { qRotation = Quaternion.Euler(0, 180, 0); }

		Vector3 vOffset = Vector3.right * _Offset;
        BulletMissile coBullet = (BulletMissile)CreateBullet(m_COTransform.position - qRotation * vOffset, qRotation * (Vector3.forward * _BulletSpeed));

        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }

		coBullet = (BulletMissile)CreateBullet(m_COTransform.position + qRotation * vOffset, qRotation * (Vector3.forward * _BulletSpeed));

        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }

	}

}
