/*
 * An EMP missile driven by a state machine. Init puts it in LAUNCH moving upward. Launch steers
 * part of the way toward the target and speeds up until the missile comes close enough to height
 * zero, then snaps it to that plane, levels its facing and switches to TRACKING. Tracking homes
 * much as BulletMissile does. DETONATION does nothing, and IDLE drifts with the scroll. Scroll
 * speed is inherited, so Position is the raw transform position, and the off-screen allowance is
 * refilled every frame so the base class never removes it for being off-screen.
 */
using UnityEngine;

public class BulletMissileEMP : Bullet 
{

    protected enum EState
    {
        IDLE,
        LAUNCH,
        TRACKING,
        DETONATION
    }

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

    private EState m_eState;

    private float m_fSpeed = 1.0f;
	
	protected override void Start () 
	{
		base.Start();
        
        endSpeed *= Stage.singleton._BulletsSpeedMultipier;
		
		m_fAccel = accel;
        // With this set, the Position setter writes straight to the transform without camera
        // mapping.
        inheritScrollSpeed = true;

        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;
        Stage.EventQuitGame += EvQuitGame;
	}

    /// <summary>
    /// Unsubscribes the three handlers added in Start.
    /// </summary>
    protected override void OnDestroy()
    {
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
        Stage.EventQuitGame -= EvQuitGame;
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

        m_eState = EState.LAUNCH;
        // Launch moves by the previous frame's velocity before computing a new one, so this upward
        // vector drives the first launch frame.
        m_vSpeed = Vector3.up * 1f;
	}
	
	protected override void Update()
	{
		base.Update();

        // Keeps the base class's off-screen countdown from ever reaching zero.
        m_fOffscreenTtl = 1000f;

        switch (m_eState)
        {
            case EState.LAUNCH:
                Launch();
                break;
            case EState.TRACKING:
                Tracking();
                break;
            case EState.DETONATION:
                break;
            case EState.IDLE:
            default:
                Idle();
                break;
        }
	}

    private void Launch()
    {
        float dt = Time.deltaTime;

        Vector3 dir = m_COTransform.forward;

        // Below zero the value is 1 − 0.2·|y|, clamped: y = −5 gives 0, y = −1 gives 0.8, and y =
        // −0.04 gives 0.992. At or above zero it is 1. So the switch to TRACKING happens once |y|
        // falls below 0.05.
        float helpFactor = 1f;
        if (m_COTransform.position.y < 0f)
        {
            helpFactor = 1f - Mathf.Clamp01(Mathf.Abs(m_COTransform.position.y) * 0.2f);
        }

        if (helpFactor > 0.99f)
        {
            m_eState = EState.TRACKING;
            // snap position to zero plane
            Vector3 tmpPos = m_COTransform.position;
            tmpPos.y = 0f;
            m_COTransform.position = tmpPos;

            // snap rotation
            dir.y = 0;
            dir.Normalize();
            // LookAt takes a world point, so it aims at the point one step along the direction.
            m_COTransform.LookAt(m_COTransform.position + dir);
        }

        // Enemy missiles turn toward the target set in Init; a player missile has none yet and
        // keeps its heading.
        if (target != null)
            dir = (target.position - m_COTransform.position).normalized;
        // The new direction is 30% of the way from the current facing to the wanted one. It is not
        // normalized, so it also scales the speed applied below.
        dir = Vector3.Lerp(m_COTransform.forward, dir, 0.3f);
        // change speed
        if (accel > 1f) // speed up
        {
            if (m_fSpeed < endSpeed)
            {
                // Here accel is used as it stands, unlike BulletMissile, which raises it to the
                // power 30.
                m_fSpeed += m_fSpeed * m_fAccel * dt;
            }
        }
        else
        {
            if (m_fSpeed > endSpeed)
            {
                m_fSpeed -= m_fSpeed * m_fAccel * dt;
            }
        }


        Position += m_vSpeed * dt;


        // The launch speed is held between 1 and endSpeed, both multiplied by speedMultiplier.
        m_fSpeed = Mathf.Clamp(m_fSpeed, 1f * speedMultiplier, endSpeed * speedMultiplier);
        m_vSpeed = dir * m_fSpeed;
    }

    private void Idle()
    {
        Position += (m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier) * Time.deltaTime;
    }

    private void Tracking()
    {
        float dt = Time.deltaTime;
        if (m_fTrackingTime > 0f)
        {
            m_fTrackingTime -= dt;
            // Once tracking time runs out, an enemy missile drops its target and the timer is
            // pinned at 0, so this happens only once. A player missile keeps its target.
            if (m_fTrackingTime <= float.Epsilon)
            {
                if (!projectedByPlayer)
                {
                    target = null;
                }
                m_fTrackingTime = 0f;
            }
        }
        TrackTarget();

        // The delay begins at 0, so a targetless player missile searches right away and then every
        // 0.25 s.
        if (target == null)
        {
            m_fTrackingDelay -= dt;
            if (m_fTrackingDelay <= float.Epsilon)
            {
                m_fTrackingDelay = 0.25f;
                FindTarget();
            }
        }

        Position += (m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier) * dt;
    }
	
	private void TrackTarget()
	{
		float speed = m_vSpeed.magnitude;
		Vector3 dir = m_vSpeed.normalized;
		

		// change speed
		if(accel > 1f) // speed up
		{
			if(speed < endSpeed)
			{
                speed += speed * m_fAccel * Time.deltaTime;
			}
		}
		else
		{
			if(speed > endSpeed)
			{
                speed -= speed * m_fAccel * Time.deltaTime;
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
			targetVector = targetVector - m_COTransform.position;
			targetVector.y = 0f;
			targetVector.Normalize();
			
			float cross = -Vector3.Dot(targetVector, m_COTransform.right);
			// The dead zone is only float.Epsilon wide and angularSpeed is never reset here, so
			// once built up the turn rate stays high.
			if(cross < -float.Epsilon)
			{
				dir = Quaternion.Euler(0, angularSpeed, 0) * dir;
			}
			else if(cross > float.Epsilon)
			{
				dir = Quaternion.Euler(0, -angularSpeed, 0) * dir;
			}

			if(angularSpeed < maxDRot * speedMultiplier)
			{
				angularSpeed += deltaDRot * speedMultiplier * Time.deltaTime;
			}
		}
		 
		// startSpeed is hidden in the inspector and must be set by whoever fires the missile,
		// because it bounds the speed together with endSpeed.
		speed = Mathf.Clamp(speed, Mathf.Min(startSpeed, endSpeed) * speedMultiplier, Mathf.Max(startSpeed, endSpeed) * speedMultiplier);
		m_vSpeed = dir * speed;
	}
	
	void OnTriggerEnter(Collider other)
	{
        // A player-fired EMP affects nothing and is destroyed as a hit on its first trigger
        // contact.
        if(projectedByPlayer)
	    {
            Debug.LogWarning("TODO - EMP support for Player");
            DestroyBullet(true);
        }
        else if(other.CompareTag("Player"))
		{
			if(onHitFxIdx > 0)
			{
				FXManager.singleton.HitFX(onHitFxIdx - 1, this);
			}
			
			Player player = other.gameObject.GetComponent<Player>();
			if(player != null)
			{
				// Instead of dealing damage, the hit calls EnableWeapons on the player with these
				// two arguments.
				player.EnableWeapons(false, true);
			}
		
			DestroyBullet(true);
						
		}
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
					// Unlike BulletMissile, this search only looks for the most durable visible
					// enemy, with no lock flag or weapon preference.
					if(enemy.GetDurabilityForMissiles() > bestDura && enemy.isVisible)
					{
						target = enemy.transform;
						targetEnemy = enemy;
						bestDura = enemy.GetDurabilityForMissiles();
					}
				}
			}
		}
	}
	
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

    private void EvGameOver()
    {

    }

    private void EvGameCompleted()
    {

    }

    private void EvQuitGame()
    {
    }
}
