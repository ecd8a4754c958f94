using UnityEngine;

/// <summary>
/// A fade that hides itself once it has been fully shown for CurrentActiveTime seconds (real
/// time), then starts the next showing from _ActiveTime again. Showing it again does not restart
/// the countdown; a caller keeps it up by setting CurrentActiveTime to float.MaxValue.
/// </summary>
public class DialogFadeInOutActiveTime : DialogFadeInOut
{
    public float _ActiveTime = 2.0f;

    private float m_fCurrentActiveTime;

    /// <summary>
    /// Seconds left before it hides itself, counted while fully shown.
    /// </summary>
    public float CurrentActiveTime
    {
        get { return m_fCurrentActiveTime; }
        set { m_fCurrentActiveTime = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_fCurrentActiveTime = _ActiveTime;
    }

    protected override void Update()
    {
        base.Update();

        if (m_eState == EState.ACTIVE)
        {
            m_fCurrentActiveTime -= UnityEngine.Time.unscaledDeltaTime;
            if (m_fCurrentActiveTime <= 0)
            {
                m_fCurrentActiveTime = _ActiveTime;
                Visible = false;
            }
        }
    }
}
