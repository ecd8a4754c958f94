using System;
using UnityEngine;

/// <summary>
/// A pickup the ship collects by touching it (its trigger collider meets the ship's). It bursts out
/// in a random direction on the play plane, carried about Spread units, slows down (scaled by
/// WygaszaniePredkosci), bounces off the screen's sides and bottom, and is removed once the camera
/// has left it behind. Subclasses give the effect of collecting it in EvCollected.
/// </summary>
public abstract class Bonus : MonoBehaviour
{
    public static event Action<Bonus> EventCreated;
    public static event Action<Bonus> EventCollected;
    public static event Action<Bonus> EventDestroyed;

    public eBonusType Type;
    /// <summary>
    /// Weight against the magnet's pull.
    /// </summary>
    public float _Mass = 1.0f;
    /// <summary>
    /// How far the burst it starts with carries it at most.
    /// </summary>
    public float Spread = 1.0f;
    /// <summary>
    /// Share of the slowing down: 1 normally, less for a longer drift (0.1 for what a destroyed
    /// ship scatters).
    /// </summary>
    public float WygaszaniePredkosci = 1.0f;
    /// <summary>
    /// Rate per second at which the burst dies away.
    /// </summary>
    public float _Damping = 2.0f;
    public GameObject _PrefabSfxOnCollected;

    private Vector3 m_vVelocity;
    private bool m_bCreated;
    private bool m_bCollected;
    private Transform m_COTransform;

    public Vector3 Position
    {
        get { return m_COTransform.position; }
        set { m_COTransform.position = value; }
    }

    void Awake()
    {
        m_COTransform = transform;
    }

    protected virtual void Start()
    {
        Vector2 vBurst = Random.insideUnitCircle * (Spread * _Damping);
        m_vVelocity = new Vector3(vBurst.x, 0.0f, vBurst.y);

        m_bCreated = true;
        if (EventCreated != null)
        {
            EventCreated(this);
        }
    }

    void Update()
    {
        float fDeltaTime = Time.deltaTime;
        Vector3 vPosition = Position + m_vVelocity * fDeltaTime;
        m_vVelocity *= Mathf.Clamp01(1.0f - _Damping * WygaszaniePredkosci * fDeltaTime);
        m_vVelocity = GameCamera.singleton.FixPopupVelocity(vPosition, m_vVelocity, 0.05f);
        Position = vPosition;

        if (GameCamera.singleton.IsBehindPlayer(vPosition, 1.0f))
        {
            DestroyBonus();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!m_bCollected && other.gameObject.GetComponent<Player>() != null)
        {
            m_bCollected = true;
            EvCollected();
        }
    }

    /// <summary>
    /// Announces the collection, plays the collect sound and removes the pickup.
    /// </summary>
    protected virtual void EvCollected()
    {
        FireEventonCollectedEvent();

        if (_PrefabSfxOnCollected)
        {
            SfxManager.singleton.Play(_PrefabSfxOnCollected);
        }

        DestroyBonus();
    }

    protected void FireEventonCollectedEvent()
    {
        if (EventCollected != null)
        {
            EventCollected(this);
        }
    }

    protected void DestroyBonus()
    {
        PoolManager.Remove(gameObject, PoolManager.ePoolObjectType.Bonus);
    }

    protected virtual void OnDestroy()
    {
        // Only a bonus that announced itself reports its end, so counts kept from both stay paired.
        if (m_bCreated && EventDestroyed != null)
        {
            EventDestroyed(this);
        }
    }

    /// <summary>
    /// Whether the pickup upgrades the primary gun.
    /// </summary>
    public abstract bool isPrimaryWeapon();
}
