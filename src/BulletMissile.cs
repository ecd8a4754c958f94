/*
 * A homing missile. Init gives an enemy-fired missile the player as its target and a player-fired
 * one no target. While the tracking time lasts, an enemy missile keeps its target and drops it
 * afterwards. A player missile without a target searches every 0.25 s for the most durable visible
 * enemy that can be locked. Each frame, TrackTarget moves the speed toward endSpeed and turns the
 * heading by an angular speed that grows up to maxDRot, and then the missile moves through
 * Position.
 */
using UnityEngine;

public class BulletMissile : Bullet 
{
	/// <summary>
	/// Hidden in the inspector and filled in by whoever fires the missile. Together with endSpeed
	/// it bounds the speed clamp in TrackTarget.
	/// </summary>
	[HideInInspector] public float startSpeed;
	public float endSpeed;
	public float accel;
	
	public float startDRot; // angular speed reached after the first delta
	public float deltaDRot; // additional angular speed
	public float returnDRot; // angular speed used to return to starting direction
	public float maxDRot; // max angular speed
	
	public float trackingTime = 1.0f;
	private Transform target;
	private Enemy targetEnemy = null;
	private float angularSpeed;
	
	private float m_fAccel;
	private float m_fTrackingTime;
	private float m_fTrackingDelay;
	
	protected override void Start () 
	{
		base.Start();
        
        // Start runs once per component, so a pooled missile is not scaled again when it is
        // reused.
        endSpeed *= Stage.singleton._BulletsSpeedMultipier;
		
		// For example, accel 1.02 gives about 1.81, so the speed changes by speed × 1.81 × dt each
		// frame. Whether that change adds or subtracts depends on whether accel is above 1.
		m_fAccel = Mathf.Pow(accel, 30f);
	}
	
	public override void Init()
	{
		base.Init();
		if(!projectedByPlayer)
		{
			target = Player.singleton.transform;
		}
		else
		{
			target = null;
		}
		
		angularSpeed = startDRot;
		m_fTrackingTime = trackingTime;
	}
	
	protected override void Update()
	{
		base.Update();
		
		float dt = Time.deltaTime;
		if(m_fTrackingTime > 0f)
		{
			m_fTrackingTime -= dt;
		}
		else
		{
			if(!projectedByPlayer)
			{
				target = null;
			}
		}
		TrackTarget();
		
		if(target == null)
		{
			// m_fTrackingDelay starts at 0, so a targetless missile searches on its first frame
			// and then every 0.25 s.
			m_fTrackingDelay -= dt;
			if(m_fTrackingDelay <= float.Epsilon)
			{
				m_fTrackingDelay = 0.25f;
				FindTarget();
			}
		}
		
		// Moves in the logical plane coordinates of Position, adding the camera scroll scaled by
		// scrollSpeedModifier.
		Position += (m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier) * Time.deltaTime;
	}
	
	private void TrackTarget()
	{	
		float speed = m_vSpeed.magnitude;
		Vector3 dir = m_vSpeed.normalized;

		float dt = Time.deltaTime;

		// change speed
		if(accel > 1f) // speed up
		{
			if(speed < endSpeed)
			{
				speed += speed * m_fAccel * dt;
			}
		}
		else
		{
			if(speed > endSpeed)
			{
				speed -= speed * m_fAccel * dt;
			}
		}

		// change direction
		if(target != null)
		{
			Vector3 targetVector;
			targetVector = target.position;
			if(targetEnemy != null)
			{
				if(targetEnemy.colliderTransform)
				{
					targetVector = targetEnemy.colliderTransform.position;
				}
			}
			// The height is removed so that steering happens only in the horizontal plane.
			targetVector = targetVector - m_COTransform.position;
			targetVector.y = 0f;
			targetVector.Normalize();
			
			// This is negative when the target lies to the missile's right, which rotates by
			// +angularSpeed about y, a right turn. Within ±0.1 it goes straight and resets
			// angularSpeed, so the next turn builds up from zero again. The turn is in degrees per
			// frame, not scaled by dt.
			float cross = -Vector3.Dot(targetVector, m_COTransform.right);
			if(cross < -0.1f)
			{
				dir = Quaternion.Euler(0, angularSpeed, 0) * dir;
			}
			else if(cross > 0.1f)
			{
				dir = Quaternion.Euler(0, -angularSpeed, 0) * dir;
			}
			else
			{
				angularSpeed = 0f;
			}
			
			if(angularSpeed < maxDRot * speedMultiplier)
			{
				angularSpeed += deltaDRot * speedMultiplier * dt;
			}
		}
		 
		// The clamp keeps speed between start and end even if the acceleration overshoots, for
		// missiles that slow down as well as those that speed up.
		speed = Mathf.Clamp(speed, Mathf.Min(startSpeed, endSpeed) * speedMultiplier, Mathf.Max(startSpeed, endSpeed) * speedMultiplier);
		m_vSpeed = dir * speed;
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Effect indices are stored plus one, so 0 means no effect.
		if(onHitFxIdx > 0)
		{
			FXManager.singleton.HitFX(onHitFxIdx - 1, this);
		}
		
		if(projectedByPlayer)
		{
			Rigidbody target = other.attachedRigidbody;
			if(target)
			{
				Enemy enemy = target.GetComponent<Enemy>();
				if(enemy != null)
				{
					enemy.TakeDamage(this.Damage);
				}
			}
		}
		else
		{
			Player player = other.gameObject.GetComponent<Player>();
			if(player != null)
			{
                player.TakeBulletDamage(this);
			}
		}
		
		DestroyBullet(true);
	}
	
	private void FindTarget()
	{
		if(projectedByPlayer)
		{
			// find enemy with weapons
			float bestDura = 0.0f;
            foreach (Enemy enemy in Stage.singleton.GetEnemyUnitsList())
			{
				if(enemy != null)
				{
                    if ((enemy.GetDurabilityForMissiles() > bestDura) && enemy.isVisible && enemy.lockByMissiles)
					{
						// A more durable candidate is accepted when nothing is targeted yet, when
						// it carries weapons, or when neither it nor the current target has any.
						// This means an unarmed enemy never replaces an armed target. bestDura
						// restarts at 0 on every search.
						if((target == null) || (enemy.weaponSlots.Length > 0) ||
							((targetEnemy.weaponSlots.Length == 0) && (enemy.weaponSlots.Length == 0)))
						{
                            target = enemy.transform;
							targetEnemy = enemy;
                            bestDura = enemy.GetDurabilityForMissiles();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The editor draws a red line to the target, or its collider transform when it has one, and a
	/// green marker when the missile has no target.
	/// </summary>
	void OnDrawGizmos()
	{
		if(target)
		{
			Gizmos.color = Color.red;
			Vector3 vPos = target.position;
			if(targetEnemy != null)
			{
				if(targetEnemy.colliderTransform)
				{
					vPos = targetEnemy.colliderTransform.position;
				}
			}
			Gizmos.DrawWireSphere(transform.position, 0.2f);
			Gizmos.DrawWireCube(vPos, Vector3.one * 0.5f);
			Gizmos.DrawLine(transform.position, vPos);
		}
		else
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, 0.2f);
		}
	}
}
