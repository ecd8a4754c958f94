/*
 * A wave that grows in scale at GrowthSpeed per second while ttl counts down. When ttl runs out
 * the object is destroyed, and OnDestroy raises EventBulletWaveDestroyed. Update does not call the
 * base class, so there is no off-screen removal or pooling. ActivateBullet marks the wave as the
 * player's, sets its damage, enables it and raises EventBulletWaveCreated. Every visible Enemy it
 * touches takes that damage.
 */
using UnityEngine;

public class BulletWave : Bullet 
{   
    public static event System.Action<BulletWave> EventBulletWaveCreated;
    public static event System.Action<BulletWave> EventBulletWaveDestroyed;
	
	public float GrowthSpeed;
	
	public SphereCollider _BulletKillCollider;
	public float _DamageOnEnter = 30f; 

	public float Range
	{
		// This is the growth still to come, because ttl itself counts down. Setting Range to 6
		// with GrowthSpeed 3 gives a ttl of 2.
		get{ return ttl * GrowthSpeed; }
		set{ ttl = value / GrowthSpeed; }
	}
	
	public float BulletKillRadius
	{
		// The collider radius in world size, assuming a uniform scale. For example, a scale of 4
		// and a radius of 0.5 give 2.
		get{ return m_COTransform.localScale.x * _BulletKillCollider.radius; }
	}
	
	protected override void Update() 
	{
		m_COTransform.localScale = m_COTransform.localScale + Vector3.one * GrowthSpeed * Time.deltaTime;
		
		ttl -= Time.deltaTime;
		
		if(ttl <= 0.0f)
		{
			EvWaveFinished();
		}
	}
	
	protected virtual void EvWaveFinished()
	{	
		Destroy( gameObject );
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (EventBulletWaveDestroyed != null)
        {
            EventBulletWaveDestroyed(this);
        }
    }

	protected virtual void OnTriggerEnter(Collider other)
	{
		Rigidbody target = other.attachedRigidbody;
		if(target)
		{
			Enemy enemy = target.GetComponent<Enemy>();
			if(enemy != null && enemy.isVisible)
			{
				enemy.TakeDamage(this.Damage);
			}
		}
	}
	
	public void ActivateBullet()
	{
		projectedByPlayer = true;
		Damage = _DamageOnEnter;
        enabled = true;
        if (EventBulletWaveCreated != null)
        {
            EventBulletWaveCreated(this);
        }
	}
}
