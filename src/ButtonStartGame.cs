using UnityEngine;
using System;

/// <summary>
/// The start-stage button of stage selection. Its State picks its look (one root in _StateRoots a
/// state, in EState order) and whether it takes touches: only ACTIVE does. It tells the dialog
/// when a touch goes down and up on it, and on release whether the start goes ahead (released
/// over it), so a plane taken on touch down can be given back.
/// </summary>
public class ButtonStartGame : TButton
{
    public enum EState
    {
        ACTIVE,
        DISABLED,
        DISABLED_ACTIVE,
        NOT_AVAILABLE,
    };

    public GameObject[] _StateRoots = new GameObject[0];

    /// <summary>
    /// Touch down; the flag is whether the button is active.
    /// </summary>
    public event Action<bool> EventTouchDown;
    /// <summary>
    /// Touch up; the flag is whether the start goes ahead.
    /// </summary>
    public event Action<bool> EventTouchUp;

    private EState m_eState = EState.ACTIVE;
    private bool m_bPressed;

    public bool IsPressed
    {
        get { return m_bPressed; }
    }

    public EState State
    {
        get { return m_eState; }
        set
        {
            m_eState = value;
            Enabled = value == EState.ACTIVE;

            for (int i = 0; i < _StateRoots.Length; ++i)
            {
                if (_StateRoots[i])
                {
                    _StateRoots[i].SetActive(i == (int)value);
                }
            }
        }
    }

    public override void TouchDown(int nID, Vector3 vPos, Camera coCamera)
    {
        base.TouchDown(nID, vPos, coCamera);
        m_bPressed = true;

        if (EventTouchDown != null)
        {
            EventTouchDown(m_eState == EState.ACTIVE);
        }
    }

    public override void TouchUp(int nID, Vector3 vPos, Camera coCamera)
    {
        base.TouchUp(nID, vPos, coCamera);
        m_bPressed = false;

        // The same test as the dialog's before it presses the button.
        bool bPerformAction = m_eState == EState.ACTIVE && IsActive && Enabled && HitTest(coCamera.ScreenPointToRay(vPos));
        if (EventTouchUp != null)
        {
            EventTouchUp(bPerformAction);
        }
    }
}
