using UnityEngine;

/// <summary>
/// Flashes the renderers under its object: their "_FlashColor" jumps to GlobalGameData's
/// _FlashTargetColor and fades back to _FlashFadeColor. FlashOnce flashes once; FlashPeriod keeps
/// flashing, one flash every two flash times, for a given period (the revive blink).
/// </summary>
public class FlashHit : MonoBehaviour
{
    private const string FLASH_COLOR = "_FlashColor";

    private Renderer[] m_tRenderers;
    private float m_fFlashTime;
    private float m_fTimer;
    private float m_fPeriodTimer;

    void Awake()
    {
        m_tRenderers = GetComponentsInChildren<Renderer>(true);
        enabled = false;
    }

    public void FlashOnce(float fFlashTime)
    {
        m_fFlashTime = fFlashTime;
        m_fTimer = 0.0f;
        enabled = true;
        SetColor(0.0f);
    }

    public void FlashPeriod(float fFlashTime, float fPeriod)
    {
        m_fPeriodTimer = fPeriod;
        FlashOnce(fFlashTime);
    }

    void Update()
    {
        float fDeltaTime = Time.deltaTime;
        m_fTimer += fDeltaTime;
        m_fPeriodTimer -= fDeltaTime;

        if (m_fPeriodTimer > 0.0f && m_fTimer >= 2.0f * m_fFlashTime)
        {
            m_fTimer = 0.0f;
        }

        float t = m_fFlashTime > 0.0f ? Mathf.Clamp01(m_fTimer / m_fFlashTime) : 1.0f;
        SetColor(t);

        if (t >= 1.0f && m_fPeriodTimer <= 0.0f)
        {
            enabled = false;
        }
    }

    /// <summary>
    /// t 0 is the full flash colour, t 1 the resting one.
    /// </summary>
    private void SetColor(float t)
    {
        GlobalGameData coData = TSingleton<GlobalGameData>.singleton;
        Color vColor = Color.Lerp(coData._FlashTargetColor, coData._FlashFadeColor, t);
        for (int i = 0; i < m_tRenderers.Length; i++)
        {
            if (m_tRenderers[i] && m_tRenderers[i].material)
            {
                m_tRenderers[i].material.SetColor(FLASH_COLOR, vColor);
            }
        }
    }
}
