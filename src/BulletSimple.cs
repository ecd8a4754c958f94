/*
 * A bullet flying in a straight line, moved each frame by its speed plus the scaled camera scroll.
 * On trigger contact, a player shot damages an Enemy at the bullet's position and an enemy shot
 * damages the Player. The bullet is then destroyed as a hit.
 */
using UnityEngine;

public class BulletSimple : Bullet 
{

	protected override void Update ()
	{
		base.Update();

        Position += (m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier) * Time.deltaTime;
	}
	
	void OnTriggerEnter(Collider other)
	{
        float targetHealth = 0f;
        if (projectedByPlayer)
		{
			Rigidbody target = other.attachedRigidbody;
			if(target)
			{
				Enemy enemy = target.GetComponent<Enemy>();
				if(enemy != null)
				{
					enemy.TakeDamage(this.Damage, m_COTransform.position);
                    targetHealth = enemy.health;
				}
			}
		}
		else
		{
			Player player = other.gameObject.GetComponent<Player>();
			if(player != null)
			{
                player.TakeBulletDamage(this);
                targetHealth = player.Shield;
			}
		}

        // The hit effect plays only when the target still has health or shield left. A contact
        // with neither an Enemy nor the Player leaves the value at 0, so no effect plays.
        if (onHitFxIdx > 0 && targetHealth > 0)
		{
			FXManager.singleton.HitFX(onHitFxIdx - 1, this);
		}
		
		DestroyBullet(true);
		
	}
}
