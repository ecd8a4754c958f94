/*
 * Shows and hides a dialog by scaling its transform between zero and the scale it had in Awake,
 * over _FadeInOutTime seconds. The Visible setter only chooses a state. Update advances the timer
 * in SCALE_IN or SCALE_OUT and raises the end-showing or end-hiding callback when the timer
 * reaches its limit. SetVisible skips the animation and jumps straight to the end state.
 */
using UnityEngine;

public class DialogScaleInOut : DialogInOut
{
    /// <summary>
    /// HIDE_SCALE and ACTIVE are resting states; SCALE_IN and SCALE_OUT move m_fTimer between 0 and
    /// _FadeInOutTime.
    /// </summary>
    protected enum EState
    {
        HIDE_SCALE,
        SCALE_IN,   
        ACTIVE,
        SCALE_OUT,
    };

    // ----------------------------------------
    // ATTRIBUTES
    // ----------------------------------------
    public float _FadeInOutTime = 0.5f;

    protected EState m_eState = EState.ACTIVE;
    protected float m_fTimer;
    protected Transform m_COTransform;
    protected Vector3 m_vInitScale;

    // ----------------------------------------
    // PROPERTIES
    // ----------------------------------------
    public override bool Visible
    {
        // A dialog that is still scaling in counts as visible, and one that is scaling out counts
        // as hidden.
        get { return (m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN); }
        set 
        {
            if(value)
            {
                gameObject.SetActive(true);

                if(m_eState == EState.HIDE_SCALE || m_eState == EState.SCALE_OUT)
                {
                    // Reversing direction keeps m_fTimer, so a dialog that is half scaled out
                    // scales back in from where it is.
                    m_eState = EState.SCALE_IN;
                }
            }
            else
            {
                if(m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN)
                {
                    m_eState = EState.SCALE_OUT;
                }
            }
        }
    }

    public override bool IsActive
    {
        get { return m_eState == EState.ACTIVE; }
    }

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    protected override void Awake()
    {
        // Save initial fade scale
        m_COTransform = transform;
        m_vInitScale = m_COTransform.localScale;
        // The dialog starts ACTIVE, so its timer starts fully scaled in.
        m_fTimer = _FadeInOutTime;

        base.Awake();
    }

    void Update()
    {
        switch(m_eState)
        {
            case EState.HIDE_SCALE: break;
            case EState.SCALE_IN:   UpdateScaleIn(); break;
            
            case EState.ACTIVE: break;
            case EState.SCALE_OUT:  UpdateScaleOut(); break;
        }
    }

    /// <summary>
    /// The scale is the remaining fraction of the time: with _FadeInOutTime 0.5 and 0.2 s left, the
    /// scale is 0.4 of the initial one. Reaching zero does not deactivate the GameObject.
    /// </summary>
    protected virtual void UpdateScaleOut()
    {
        m_fTimer -= Time.deltaTime;

        if(m_fTimer > 0)
        {
            SetScale(m_fTimer / _FadeInOutTime);
        }
        else
        {
            m_fTimer = 0;
            SetScale(0.0f);
            m_eState = EState.HIDE_SCALE;

            if(_EvEndHiding != null)
            {
                _EvEndHiding();
            }
        }
    }

    /// <summary>
    /// Grows m_fTimer toward _FadeInOutTime and clamps it there, so the final scale is exactly the
    /// initial one.
    /// </summary>
    protected virtual void UpdateScaleIn()
    {
        m_fTimer += Time.deltaTime;

        if(m_fTimer < _FadeInOutTime)
        {
            SetScale(m_fTimer / _FadeInOutTime);
        }
        else
        {
            m_fTimer = _FadeInOutTime;
            SetScale(1.0f);
            m_eState = EState.ACTIVE;

            if(_EvEndShowing != null)
            {
                _EvEndShowing();
            }
        }
    }

    protected virtual void SetScale(float fScale)
    {
        m_COTransform.localScale = m_vInitScale * fScale;
    }

    /// <summary>
    /// Jumps straight to the end state without the animation or any end callback, and sets m_fTimer
    /// to match so a later Visible change animates from there.
    /// </summary>
    public override void SetVisible(bool bVisible)
    {
        if(bVisible)
        {
            SetScale(1.0f);
            m_eState = EState.ACTIVE;
            gameObject.SetActive(true);

            m_fTimer = _FadeInOutTime;
        }
        else
        {
            SetScale(0.0f);
            m_eState = EState.HIDE_SCALE;
            gameObject.SetActive(false);

            m_fTimer = 0;
        }
    }

    /// <summary>
    /// Call this function AFTER changing object scale!
    /// </summary>
    public void UpdateInitScale()
    {
        m_vInitScale = transform.localScale;
        
        // Skips rescaling when Awake has not yet stored the transform; otherwise it reapplies the
        // current timer fraction to the new base scale.
        if(m_COTransform)
        {
            SetScale(m_fTimer / _FadeInOutTime);
        }
    }
}
