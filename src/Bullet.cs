/*
 * Base class for projectiles. It handles lifetime, removal once off-screen, mapping positions
 * through the camera, an optional trail, and the shared destroy path. Subclasses move the bullet
 * by adding to Position and end it through DestroyBullet. This either destroys a trailed bullet or
 * hands a trail-less one to PoolManager, where Init must be called again on reuse to reset the
 * timers, the game-over subscription, the child objects and the collider.
 */
using UnityEngine;

public class Bullet : MonoBehaviour 
{
	public GameObject trailFx;
	public int onHitFxIdx;
    public int onFireFxIdx;
    public int onTimeUpFxIdx;
    /// <summary>
    /// Decides how long the bullet may stay off-screen (0.15 s instead of 1 s) and whether its
    /// collider is switched off while outside the view.
    /// </summary>
    [HideInInspector] public bool projectedByPlayer = false;
	
	[HideInInspector] public float scrollSpeedModifier = 0.0f;
	[HideInInspector] public bool inheritScrollSpeed;
	
	public event System.Action<Bullet, bool> EventDestroyed;
	
	
	/// <summary>
	/// A positive value makes the bullet timed, and it then also subscribes to game over. With zero
	/// or less, the bullet ends only after running out of off-screen time.
	/// </summary>
	public float ttl = 1.0f;	
	protected Vector3 m_vSpeed;
	protected float m_fOffscreenTtl;
	private float m_fDamage;

	public float Damage
	{
		get { return m_fDamage; }
		set { m_fDamage = value; }
	}

    protected float m_fTtl;
	protected Transform m_COTransform;
	
	private Vector3 m_vPosition = Vector3.zero;
	/// <summary>
	/// Unless scroll speed is inherited, the setter stores a logical position and places the
	/// transform at the camera's main-plane mapping of it. The getter returns that logical value,
	/// so "Position +=" works in the unmapped coordinates.
	/// </summary>
	public Vector3 Position 
	{
		set
		{
			if(inheritScrollSpeed)
			{
				m_COTransform.position = value;
			}
			else
			{
				m_vPosition = value;
				m_COTransform.position = GameCamera.singleton.GetMainPlanePosition(m_vPosition);
			}
		}
		
		get
		{
			return inheritScrollSpeed ? m_COTransform.position : m_vPosition;
		}
	}
	public Vector3 RealPosition
	{
		get
		{
			return m_COTransform.position;
		}
	}
	public Quaternion Rotation
	{
		get
		{
			return m_COTransform.rotation;
		}
		set
		{
			m_COTransform.rotation = value;
		}
	}

    private Transform m_Trail;

	protected virtual void Awake()
	{
		m_COTransform = transform;
        if (ttl > 0)
            Stage.EventGameOver += EvGameOver;

        
	}
	
	protected virtual void Start () 
	{
		// Passes the spawn position through the setter so the logical position and the mapped
		// transform position begin in agreement.
		Position = m_COTransform.position;
		if(trailFx)
		{
			// The trail is parented to the bullet so it follows it, and DestroyBullet detaches it
			// again.
			GameObject goTrail = (GameObject)GameObject.Instantiate( trailFx, m_COTransform.position, m_COTransform.rotation );
			m_Trail = goTrail.transform;
			m_Trail.parent = transform;
		}
	}

    protected virtual void OnDestroy()
    {
        if (ttl > 0)
            Stage.EventGameOver -= EvGameOver;
    }
	
	public virtual void Init()
	{
        m_fTtl = ttl;
        m_fOffscreenTtl = projectedByPlayer ? 0.15f : 1.0f;
        // A pooled bullet stopped listening when its time ran out; reused, it listens again.
        if (ttl > 0)
        {
            Stage.EventGameOver -= EvGameOver;
            Stage.EventGameOver += EvGameOver;
        }
        
        // restore trail and bullet objects from poool
		if(m_Trail)
		{
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }
		}
		// Player shots leaving the view had their collider turned off before they were pooled.
		collider.enabled = true;
	}
	
	protected virtual void Update () 
	{
        // Timed branch: when the remaining time reaches zero, the optional time-up effect plays
        // (indices are stored plus one, so 0 means none), the bullet unsubscribes from game over
        // and is destroyed as a miss.
        if (m_fTtl > 0)
        {
            m_fTtl -= Time.deltaTime;
            if (m_fTtl <= 0)
            {
                if (onTimeUpFxIdx > 0)
                {
                    FXManager.singleton.HitFX(onTimeUpFxIdx - 1, this);
                }
                Stage.EventGameOver -= EvGameOver;
                DestroyBullet(false);
            }
        }
        else if (!GameCamera.singleton.IsInsideBox(m_COTransform.position, 0f))
        {
            if (m_fOffscreenTtl <= 0)
            {
                DestroyBullet(false);
            }
            if (projectedByPlayer)
            {
                collider.enabled = false;
            } 
            m_fOffscreenTtl -= Time.deltaTime;
                
        }
	}

    /// <summary>
    /// Shared by all bullets. SetSpeed multiplies it into m_vSpeed at the moment of the call.
    /// </summary>
    public static float speedMultiplier = 1f;
	public void SetSpeed( Vector3 spd ) 
	{
        m_vSpeed = spd * speedMultiplier;
	}

	/// <summary>
	/// Listeners hear about the destruction first, and a miss also adds to the stage's missed-shot
	/// count. A trailed bullet is destroyed outright, and its detached trail object is destroyed
	/// three seconds later.
	/// </summary>
	public void DestroyBullet( bool hit ) 
	{
		if(EventDestroyed != null)
		{
			EventDestroyed(this, hit);
		}

        if (!hit)
        {
            Stage.singleton._Stats_ShotsMissed++;
        }

		if(m_Trail)
		{
			m_Trail.transform.parent = transform.parent;
			Destroy( gameObject );
			Destroy( m_Trail.gameObject, 3.0f );
		}
		else
		{
			PoolManager.Remove(this);
		}
	}

    private void EvGameOver()
    {
        // Shortens the remaining life to at most 0.1 s, so that 2.5 s left becomes 0.1, while 0.05
        // stays 0.05.
        m_fTtl = Mathf.Min(m_fTtl, 0.1f);
    }
}
