/*
 * Base for weapons. It plays the shot sound, creates pooled bullets with direction and speed
 * adjusted for camera depth, and switches itself off when the game ends or is completed.
 * Subclasses supply the firing logic, the damage, and whether the weapon belongs to the player.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	[System.NonSerialized]
	public bool inheritScrollSpeed;
	[System.NonSerialized]
	public bool inheritRotation = true;
	
	protected Bullet m_coBulletPrefab;
	
	protected float m_fFireRate;
	protected float m_fFireTime = 1;

	protected float m_fDamageMultipier = 1;
	public float DamageMultiplier { set { m_fDamageMultipier = value; } }
	
	protected Transform m_COTransform;
	
	protected SfxStage m_CoSfxStage;
	
	protected Vector2 m_vSfxPitchMinMax = new Vector2(1f,1);
	protected Vector2 m_vSfxVolumeMinMax = new Vector2(1f,1);
	
	protected virtual void Awake()
	{
		m_COTransform = transform;
		m_CoSfxStage = gameObject.GetComponent<SfxStage>();
		
		// Subclasses that override Awake and OnDestroy must call the base versions so these
		// handlers are added and removed.
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventGameOver += EvGameOver;
	}
	
	
	protected virtual void OnDestroy()
	{
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventGameOver -= EvGameOver;
	}
	
	
	protected virtual void Start()
	{
	}
	
	
	protected virtual void LateUpdate()
	{
		

	}
	
	public virtual void SetDelay( float delay)
	{
		// Stored as a negative fire time, overwriting any current fire time.
		m_fFireTime = -delay;
	}
	
	public virtual void SetFireRate( float rate )
	{
		m_fFireRate = rate;
	}
	
	
	public virtual void Fire()
	{
		if ( m_CoSfxStage )
		{
			// Pitch and volume stay at exactly 1 unless a subclass widens these ranges.
			float pitch = Random.Range(m_vSfxPitchMinMax.x, m_vSfxPitchMinMax.y);
			float volume = Random.Range(m_vSfxVolumeMinMax.x, m_vSfxVolumeMinMax.y);
			m_CoSfxStage.Play(null, volume, pitch);
		}
	}


	protected virtual void OnFire()
	{
	}
	
	
	public virtual void Detonate()
	{
	}
	
	
	protected Bullet CreateBullet(Vector3 position, Vector3 direction)
	{
		Vector3 firePosition = position;
		Quaternion rotation = Quaternion.identity;
		
		if ( !inheritScrollSpeed )
		{
			firePosition = GameCamera.singleton.GetMainPlanePosition(position);
		}
		
		float magnitude = direction.magnitude;
		
		// Rotation uses the direction flattened onto the horizontal plane, but the speed keeps the
		// full length: (3,4,0) faces along x and becomes (5,0,0).
		direction.y = 0.0f;
		direction = direction.normalized;
				
		rotation.SetLookRotation(direction);

		direction *= magnitude;
		
		// Spawns where the muzzle effect plays: on the main plane unless the weapon inherits the
		// scroll speed.
		Bullet bullet = PoolManager.Create(m_coBulletPrefab, firePosition, rotation);
		
		if ( bullet ) 
		{
			bullet.projectedByPlayer = IsPlayerWeapon();
			bullet.gameObject.SetActive(true);
			bullet.Damage = GetBulletDamage();
			
			float depth = (GameCamera.CameraPosition - position).magnitude;
			Vector3 scaledDirection = direction; 
			
			if ( IsPlayerWeapon() ) // player bullets don't scroll
			{
				bullet.scrollSpeedModifier = 0;
			}
			else if ( inheritScrollSpeed)
			{
				bullet.scrollSpeedModifier = 1;

				// Speed is scaled by depth over camera height: with the camera at y 20 and the
				// muzzle 30 away, the factor is 1.5.
				scaledDirection = direction * (1/(GameCamera.CameraPosition.y / depth));
			}
			else
			{
				scaledDirection = direction * (1 / (GameCamera.CameraPosition.y / depth));
			}
			
			bullet.SetSpeed( scaledDirection );
			bullet.Init();
			
			// Index 0 means no effect; other values are shifted down by one.
			if ( m_coBulletPrefab.onFireFxIdx > 0 )
			{
				TSingleton<FXManager>.singleton.FireFX( m_coBulletPrefab.onFireFxIdx-1, firePosition, bullet.Rotation );
			}
		}
		
		// Null when the pool returns no bullet.
		return bullet;
	}
	
	
	public virtual bool IsPlayerWeapon()
	{
		return false;
	}
	
	
	public virtual float GetBulletDamage()
	{
		return 0;
	}
	
	
	protected virtual void EvGameOver()
	{
		enabled = false;
	}
	
	
	protected virtual void EvGameCompleted()
	{
		enabled = false;
	}

 
}
