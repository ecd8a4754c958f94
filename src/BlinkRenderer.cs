using UnityEngine;

/// <summary>
/// Blinks its renderers between an active and a not-active colour in real time: the active colour
/// holds for _TimeActive seconds, the other for _TimeNotActive. _Root, when set, is shown while it
/// blinks and hidden when it stops. A new blink can take over the phase of another (Timer,
/// IsActiveBlink, CurrentDelay) so that both stay in step.
/// </summary>
public class BlinkRenderer : MonoBehaviour
{
    public Renderer[] _Renderer = new Renderer[0];
    public GameObject _Root;
    public float _TimeActive = 0.3f;
    public float _TimeNotActive = 0.3f;

    private bool m_bBlinking = false;
    private bool m_bActiveBlink = true;
    private float m_fTimer = 0;
    private float m_fCurrentDelay = 0;
    private float m_fLastRealTime = 0;
    private Color m_ColorActive;
    private Color m_ColorNotActive;

    public bool IsBlinking
    {
        get { return m_bBlinking; }
    }

    /// <summary>
    /// True while the active colour is shown.
    /// </summary>
    public bool IsActiveBlink
    {
        get { return m_bActiveBlink; }
    }

    /// <summary>
    /// Seconds spent in the present colour.
    /// </summary>
    public float Timer
    {
        get { return m_fTimer; }
    }

    /// <summary>
    /// Seconds the present colour lasts before it switches.
    /// </summary>
    public float CurrentDelay
    {
        get { return m_fCurrentDelay; }
    }

    /// <summary>
    /// Starts blinking from the active colour.
    /// </summary>
    public void StartAnim(Color coActive, Color coNotActive)
    {
        StartAnim(0, true, coActive, coNotActive, _TimeActive);
    }

    /// <summary>
    /// Starts blinking at the given point of a phase, e.g. copied from another blinking renderer.
    /// </summary>
    public void StartAnim(float fTimer, bool bActiveBlink, Color coActive, Color coNotActive, float fCurrentDelay)
    {
        m_ColorActive = coActive;
        m_ColorNotActive = coNotActive;
        m_fTimer = fTimer;
        m_bActiveBlink = bActiveBlink;
        m_fCurrentDelay = fCurrentDelay;
        m_fLastRealTime = Time.realtimeSinceStartup;
        m_bBlinking = true;
        if (_Root)
        {
            _Root.SetActive(true);
        }
        ApplyColor(m_bActiveBlink ? m_ColorActive : m_ColorNotActive);
    }

    /// <summary>
    /// Stops blinking and leaves the renderers in the active colour.
    /// </summary>
    public void Stop()
    {
        if (!m_bBlinking)
        {
            return;
        }
        m_bBlinking = false;
        ApplyColor(m_ColorActive);
        if (_Root)
        {
            _Root.SetActive(false);
        }
    }

    private void Update()
    {
        float fNow = Time.realtimeSinceStartup;
        float fDelta = fNow - m_fLastRealTime;
        m_fLastRealTime = fNow;
        if (!m_bBlinking)
        {
            return;
        }

        m_fTimer += fDelta;
        if (m_fTimer >= m_fCurrentDelay)
        {
            m_fTimer -= m_fCurrentDelay;
            m_bActiveBlink = !m_bActiveBlink;
            m_fCurrentDelay = m_bActiveBlink ? _TimeActive : _TimeNotActive;
            ApplyColor(m_bActiveBlink ? m_ColorActive : m_ColorNotActive);
        }
    }

    private void ApplyColor(Color coColor)
    {
        for (int i = 0; i < _Renderer.Length; ++i)
        {
            if (_Renderer[i])
            {
                _Renderer[i].material.color = coColor;
            }
        }
    }
}
