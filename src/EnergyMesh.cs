using UnityEngine;
using System;

/// <summary>
/// The energy shield's bubble: Visible fades its renderers in or out over _FadeTime seconds; at
/// the end of hiding the renderers switch off and EventEndHiding is raised. _FxActive is the effect
/// played while the shield is up and _EnergyLeftRenderer the bar that shows the energy left.
/// </summary>
public class EnergyMesh : MonoBehaviour
{
    public Renderer _EnergyLeftRenderer;
    public ParticleSystem _FxActive;
    public float _FadeTime = 0.25f;

    public event Action EventEndHiding;

    private Renderer[] m_tRenderers;
    private float[] m_tMaxAlpha;
    private bool m_bVisible;
    private float m_fAlpha;

    public bool Visible
    {
        get { return m_bVisible; }
        set
        {
            m_bVisible = value;
            if (value)
            {
                SetRenderersEnabled(true);
            }
            enabled = true;
        }
    }

    void Awake()
    {
        m_tRenderers = GetComponentsInChildren<Renderer>(true);
        m_tMaxAlpha = new float[m_tRenderers.Length];
        for (int i = 0; i < m_tRenderers.Length; i++)
        {
            m_tMaxAlpha[i] = m_tRenderers[i].sharedMaterial ? m_tRenderers[i].sharedMaterial.color.a : 1.0f;
        }
        m_fAlpha = 0.0f;
        ApplyAlpha();
        SetRenderersEnabled(false);
        enabled = false;
    }

    void Update()
    {
        float fStep = _FadeTime > 0.0f ? Time.deltaTime / _FadeTime : 1.0f;
        m_fAlpha = Mathf.Clamp01(m_fAlpha + (m_bVisible ? fStep : -fStep));
        ApplyAlpha();

        if (m_bVisible && m_fAlpha >= 1.0f)
        {
            enabled = false;
        }
        else if (!m_bVisible && m_fAlpha <= 0.0f)
        {
            enabled = false;
            SetRenderersEnabled(false);
            if (EventEndHiding != null)
            {
                EventEndHiding();
            }
        }
    }

    private void ApplyAlpha()
    {
        for (int i = 0; i < m_tRenderers.Length; i++)
        {
            if (m_tRenderers[i].material)
            {
                Color vColor = m_tRenderers[i].material.color;
                vColor.a = m_tMaxAlpha[i] * m_fAlpha;
                m_tRenderers[i].material.color = vColor;
            }
        }
    }

    private void SetRenderersEnabled(bool bEnabled)
    {
        for (int i = 0; i < m_tRenderers.Length; i++)
        {
            m_tRenderers[i].enabled = bEnabled;
        }
    }
}
