/*
 * Fades a dialog by scaling each collected renderer's and TextMesh's stored full alpha by a 0–1
 * factor taken from a timer counted in real time. Setting Visible starts a fade and reactivates
 * the object if needed. Update then advances or rewinds m_fTimer, applies the alpha every frame,
 * and at the end raises _EvEndShowing or _EvEndHiding. A finished fade-out also deactivates the
 * object. SetVisible jumps straight to either end without raising events, and Collect runs once
 * before the lists are first used.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fades the renderers and texts under its object in and out over FadeTime seconds of real time.
/// Each renderer keeps the alpha it had at start (or the one given by SetMaxAlpha) as its full
/// alpha; Alpha is the fade's current factor and Time its progress, both from 0 to 1.
/// </summary>
public class DialogFadeInOut : DialogInOut
{
    protected enum EState
    {
        HIDDEN,
        FADE_IN,
        ACTIVE,
        FADE_OUT,
    };

    /// <summary>
    /// Starting ACTIVE makes Awake set the timer to FadeTime, so the dialog appears fully shown
    /// until told otherwise.
    /// </summary>
    protected EState m_eState = EState.ACTIVE;
    protected float m_fTimer;
    /// <summary>
    /// Update stops while the object is inactive, so this goes stale; each fade start resets it so
    /// the first delta is measured from that moment.
    /// </summary>
    protected float m_fLastRealTime;
    protected List<Renderer> m_vRenderers = new List<Renderer>();
    protected List<float> m_vMaxAlpha = new List<float>();
    protected TextMesh[] m_tTexts = new TextMesh[0];
    protected float[] m_tTextsMaxAlpha = new float[0];
    private bool m_bCollected = false;

    /// <summary>
    /// Progress of the fade from hidden (0) to shown (1).
    /// </summary>
    public float Time
    {
        // With FadeTime 0.5 and a timer of 0.2 this gives 0.4. A zero FadeTime avoids the division
        // and reports 1 only when ACTIVE.
        get { return FadeTime > 0 ? Mathf.Clamp01(m_fTimer / FadeTime) : (m_eState == EState.ACTIVE ? 1 : 0); }
    }

    public float Alpha
    {
        get { return Time; }
    }

    public override bool Visible
    {
        get { return m_eState == EState.ACTIVE || m_eState == EState.FADE_IN; }
        set
        {
            if (value)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    // Alpha is applied as 0 right away, so the reactivated object does not flash
                    // at its previous alpha for a frame before the fade-in.
                    m_eState = EState.HIDDEN;
                    m_fTimer = 0;
                    ApplyAlpha();
                }
                // The timer is kept when reversing a fade-out, so the fade-in resumes from the
                // current alpha and takes only the remaining time.
                if (m_eState == EState.HIDDEN || m_eState == EState.FADE_OUT)
                {
                    m_eState = EState.FADE_IN;
                    m_fLastRealTime = UnityEngine.Time.realtimeSinceStartup;
                }
            }
            else if (m_eState == EState.ACTIVE || m_eState == EState.FADE_IN)
            {
                m_eState = EState.FADE_OUT;
                m_fLastRealTime = UnityEngine.Time.realtimeSinceStartup;
            }
        }
    }

    public override bool IsActive
    {
        get { return m_eState == EState.ACTIVE; }
    }

    protected override void Awake()
    {
        base.Awake();
        Collect();
        m_fTimer = m_eState == EState.ACTIVE ? FadeTime : 0;
    }

    /// <summary>
    /// Finds the renderers and texts to fade, and takes their present alpha as their full alpha.
    /// </summary>
    protected void Collect()
    {
        if (m_bCollected)
        {
            return;
        }
        m_bCollected = true;
        foreach (Renderer coRenderer in GetComponentsInChildren<Renderer>(true))
        {
            // Renderers that carry a TextMesh are skipped here because their alpha is faded
            // through TextMesh.color in the second list.
            if (coRenderer.GetComponent<TextMesh>() == null)
            {
                m_vRenderers.Add(coRenderer);
                // A renderer without a shared material gets a full alpha of 1.
                m_vMaxAlpha.Add(coRenderer.sharedMaterial != null ? coRenderer.sharedMaterial.color.a : 1.0f);
            }
        }
        m_tTexts = GetComponentsInChildren<TextMesh>(true);
        m_tTextsMaxAlpha = new float[m_tTexts.Length];
        for (int i = 0; i < m_tTexts.Length; ++i)
        {
            m_tTextsMaxAlpha[i] = m_tTexts[i].color.a;
        }
    }

    public void SetMaxAlpha(int nIndex, float fAlpha)
    {
        Collect();
        if (nIndex >= 0 && nIndex < m_vMaxAlpha.Count)
        {
            m_vMaxAlpha[nIndex] = fAlpha;
        }
    }

    public void SetMaxAlpha(Renderer coRenderer, float fAlpha)
    {
        Collect();
        // A renderer not found under this object is appended with the given alpha, so it is faded
        // from then on too.
        int nIndex = m_vRenderers.IndexOf(coRenderer);
        if (nIndex < 0)
        {
            m_vRenderers.Add(coRenderer);
            m_vMaxAlpha.Add(fAlpha);
        }
        else
        {
            m_vMaxAlpha[nIndex] = fAlpha;
        }
    }

    protected virtual void Update()
    {
        float fNow = UnityEngine.Time.realtimeSinceStartup;
        // Real time keeps the fade running when the time scale is zero.
        float fDelta = fNow - m_fLastRealTime;
        m_fLastRealTime = fNow;

        switch (m_eState)
        {
            case EState.FADE_IN:
                // With FadeTime 0.5, a delta of 0.2 from a timer of 0 gives 0.2, which is an alpha
                // factor of 0.4.
                m_fTimer += fDelta;
                if (m_fTimer >= FadeTime)
                {
                    m_fTimer = FadeTime;
                    m_eState = EState.ACTIVE;
                    ApplyAlpha();
                    if (_EvEndShowing != null)
                    {
                        _EvEndShowing();
                    }
                    // The return skips the ApplyAlpha below, which was already done after
                    // clamping.
                    return;
                }
                ApplyAlpha();
                break;
            case EState.FADE_OUT:
                m_fTimer -= fDelta;
                if (m_fTimer <= 0)
                {
                    m_fTimer = 0;
                    m_eState = EState.HIDDEN;
                    ApplyAlpha();
                    // Hidden at the end, as the plain DialogInOut hides at once.
                    gameObject.SetActive(false);
                    if (_EvEndHiding != null)
                    {
                        _EvEndHiding();
                    }
                    return;
                }
                ApplyAlpha();
                break;
        }
    }

    protected void ApplyAlpha()
    {
        float fAlpha = Alpha;
        for (int i = 0; i < m_vRenderers.Count; ++i)
        {
            if (m_vRenderers[i])
            {
                // Reading Renderer.material gives the renderer its own material instance, so the
                // shared material's alpha kept as full alpha is left unchanged.
                Color coColor = m_vRenderers[i].material.color;
                // A full alpha of 0.8 at factor 0.5 gives 0.4.
                coColor.a = m_vMaxAlpha[i] * fAlpha;
                m_vRenderers[i].material.color = coColor;
            }
        }
        for (int i = 0; i < m_tTexts.Length; ++i)
        {
            if (m_tTexts[i])
            {
                Color coColor = m_tTexts[i].color;
                coColor.a = m_tTextsMaxAlpha[i] * fAlpha;
                m_tTexts[i].color = coColor;
            }
        }
    }

    public override void SetVisible(bool bVisible)
    {
        Collect();
        // Unlike Visible, this sets the final state directly and raises no end event.
        m_eState = bVisible ? EState.ACTIVE : EState.HIDDEN;
        m_fTimer = bVisible ? FadeTime : 0;
        ApplyAlpha();
        gameObject.SetActive(bVisible);
    }

    public override void FastForward()
    {
        // Does nothing when no fade is running, that is in ACTIVE or HIDDEN.
        if (m_eState == EState.FADE_IN)
        {
            m_fTimer = FadeTime;
            m_eState = EState.ACTIVE;
            ApplyAlpha();
            if (_EvEndShowing != null)
            {
                _EvEndShowing();
            }
        }
        else if (m_eState == EState.FADE_OUT)
        {
            m_fTimer = 0;
            m_eState = EState.HIDDEN;
            ApplyAlpha();
            if (_EvEndHiding != null)
            {
                _EvEndHiding();
            }
        }
    }
}
