using UnityEngine;

/// <summary>
/// Shows and hides a popup by playing its clip (_AnimationName of _Animation) forward over
/// FadeTime seconds of real time, and back to hide; the clip is sampled at a normalized time from
/// 0 (hidden) to 1 (shown). The object is active while shown or animating; one that is inactive
/// counts as hidden.
/// </summary>
public class DialogAnimInOutNormalized : DialogInOut
{
    protected enum EState
    {
        HIDDEN,
        ANIM_IN,
        ACTIVE,
        ANIM_OUT,
    };

    public Animation _Animation;
    public string _AnimationName;

    protected EState m_eState = EState.ACTIVE;
    protected float m_fTime01 = 1.0f;

    public override bool Visible
    {
        get { return gameObject.activeSelf && (m_eState == EState.ACTIVE || m_eState == EState.ANIM_IN); }
        set
        {
            if (value)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    m_eState = EState.HIDDEN;
                    m_fTime01 = 0.0f;
                    Sample();
                }
                if (m_eState == EState.HIDDEN || m_eState == EState.ANIM_OUT)
                {
                    m_eState = EState.ANIM_IN;
                }
            }
            else if (gameObject.activeSelf && (m_eState == EState.ACTIVE || m_eState == EState.ANIM_IN))
            {
                // Hiding mid-way plays back from where it is, so there is no jump.
                m_eState = EState.ANIM_OUT;
            }
        }
    }

    public override bool IsActive
    {
        get { return gameObject.activeSelf && m_eState == EState.ACTIVE; }
    }

    void Update()
    {
        float fStep = FadeTime > 0 ? Time.unscaledDeltaTime / FadeTime : 1.0f;

        switch (m_eState)
        {
            case EState.ANIM_IN:
                m_fTime01 += fStep;
                if (m_fTime01 >= 1.0f)
                {
                    EndShowing();
                }
                else
                {
                    Sample();
                }
                break;
            case EState.ANIM_OUT:
                m_fTime01 -= fStep;
                if (m_fTime01 <= 0.0f)
                {
                    EndHiding();
                }
                else
                {
                    Sample();
                }
                break;
        }
    }

    private void EndShowing()
    {
        m_fTime01 = 1.0f;
        m_eState = EState.ACTIVE;
        Sample();

        if (_EvEndShowing != null)
        {
            _EvEndShowing();
        }
    }

    private void EndHiding()
    {
        m_fTime01 = 0.0f;
        m_eState = EState.HIDDEN;
        Sample();
        gameObject.SetActive(false);

        if (_EvEndHiding != null)
        {
            _EvEndHiding();
        }
    }

    /// <summary>
    /// Holds the clip still at the present normalized time.
    /// </summary>
    protected void Sample()
    {
        _Animation.Play(_AnimationName);
        AnimationState coState = _Animation[_AnimationName];
        coState.speed = 0.0f;
        coState.normalizedTime = m_fTime01;
    }

    public override void SetVisible(bool bVisible)
    {
        m_eState = bVisible ? EState.ACTIVE : EState.HIDDEN;
        m_fTime01 = bVisible ? 1.0f : 0.0f;
        Sample();
        gameObject.SetActive(bVisible);
    }

    public override void FastForward()
    {
        if (m_eState == EState.ANIM_IN)
        {
            EndShowing();
        }
        else if (m_eState == EState.ANIM_OUT)
        {
            EndHiding();
        }
    }
}
