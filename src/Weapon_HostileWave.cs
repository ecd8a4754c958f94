/*
 * Hostile gun that never fires on its own: LateUpdate and Fire do nothing, and Detonate spawns one
 * bullet with projectedByPlayer set and _BulletDamage as its damage.
 */
using UnityEngine;

public class Weapon_HostileWave : WeaponHostile
{
    protected override void LateUpdate()
    {
    }

    public override void Fire()
    {
    
    }

    public override void Detonate()
    {
        if (audio)
        {
            audio.Play();
        }
        Bullet coBullet = (Bullet)Instantiate(_BulletPrefab, m_COTransform.position, Quaternion.identity);
        if (coBullet != null)
        {
            // Hidden from the hierarchy and not saved with the scene.
            coBullet.gameObject.hideFlags = HideFlags.HideAndDontSave;
            coBullet.projectedByPlayer = true;
            coBullet.Damage = _BulletDamage;
        }
    }
}
