using UnityEngine;

/// <summary>
/// An enemy's particle beam along its forward axis. Switched on, its particle systems play and the
/// beam grows to _Length over _GrowTime seconds; LaserEnabled reads true only once it is fully out.
/// While on, it hurts the player inside it by _Damage per second.
/// </summary>
public class ParticleLaser : MonoBehaviour
{
    public float _Length = 10.0f;
    public float _Width = 0.5f;
    public float _Damage = 30.0f;
    public float _GrowTime = 0.3f;

    private bool m_bEnabled;
    private float m_fGrow;
    private Transform m_COTransform;

    public bool LaserEnabled
    {
        get { return m_bEnabled && m_fGrow >= 1.0f; }
        set
        {
            if (m_bEnabled != value)
            {
                m_bEnabled = value;
                m_fGrow = 0.0f;
                PlayParticles(value);
            }
        }
    }

    void Awake()
    {
        m_COTransform = transform;
        PlayParticles(false);
    }

    void Update()
    {
        if (!m_bEnabled)
        {
            return;
        }

        float fDeltaTime = Time.deltaTime;
        m_fGrow = _GrowTime > 0.0f ? Mathf.Clamp01(m_fGrow + fDeltaTime / _GrowTime) : 1.0f;

        Player coPlayer = Player.singleton;
        if (coPlayer && coPlayer.gameObject.activeInHierarchy)
        {
            // Distance of the player along the beam and off its axis, on the flat play plane.
            Vector3 vOffset = coPlayer.Position - m_COTransform.position;
            vOffset.y = 0.0f;
            float fAlong = Vector3.Dot(vOffset, m_COTransform.forward);
            float fSide = Mathf.Abs(Vector3.Dot(vOffset, m_COTransform.right));

            if (fAlong >= 0.0f && fAlong <= _Length * m_fGrow && fSide <= _Width * 0.5f)
            {
                coPlayer.TakeDamage(_Damage * fDeltaTime, coPlayer.Position);
            }
        }
    }

    private void PlayParticles(bool bPlay)
    {
        foreach (ParticleSystem coParticles in GetComponentsInChildren<ParticleSystem>(true))
        {
            if (bPlay)
            {
                coParticles.Play();
            }
            else
            {
                coParticles.Stop();
            }
        }
    }
}
