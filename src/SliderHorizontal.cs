using UnityEngine;
using System;

/// <summary>
/// A horizontal slider from 0 to 1: a touch that goes down on it drags its knob (_Knob, moved
/// along its local x from _MinX to _MaxX) by as much as the finger moves along the track. Used
/// for volumes and for two-way switches, whose handlers read Value against PrevValue on release.
/// </summary>
public class SliderHorizontal : TDialogComponent
{
    public Transform _Knob;
    public float _MinX = -1.0f;
    public float _MaxX = 1.0f;

    /// <summary>
    /// Value changed by a drag (not by setting Value).
    /// </summary>
    public event Action<float> EventValueChanged;
    /// <summary>
    /// Touch released; comes after EventBtnClick, so a switch flipped by a click is read here.
    /// </summary>
    public event Action EventBtnUp;
    /// <summary>
    /// Touch released with Value as it was when the touch went down.
    /// </summary>
    public event Action EventBtnClick;

    private float m_fValue;
    private float m_fPrevValue;
    private float m_fTouchDownTrack;

    public float Value
    {
        get { return m_fValue; }
        set
        {
            m_fValue = Mathf.Clamp01(value);

            Vector3 vPos = _Knob.localPosition;
            vPos.x = Mathf.Lerp(_MinX, _MaxX, m_fValue);
            _Knob.localPosition = vPos;
        }
    }

    /// <summary>
    /// The value when the touch went down; callers set it too, so that the next release reads as
    /// no move.
    /// </summary>
    public float PrevValue
    {
        get { return m_fPrevValue; }
        set { m_fPrevValue = value; }
    }

    public override void TouchDown(int nID, Vector3 vPos, Camera coCamera)
    {
        m_fPrevValue = m_fValue;
        m_fTouchDownTrack = TrackPosition(vPos, coCamera);
    }

    public override void TouchMove(int nID, Vector3 vPos, Camera coCamera)
    {
        float fValue = Mathf.Clamp01(m_fPrevValue + TrackPosition(vPos, coCamera) - m_fTouchDownTrack);
        if (fValue != m_fValue)
        {
            Value = fValue;
            if (EventValueChanged != null)
            {
                EventValueChanged(m_fValue);
            }
        }
    }

    public override void TouchUp(int nID, Vector3 vPos, Camera coCamera)
    {
        TouchMove(nID, vPos, coCamera);

        if (m_fValue == m_fPrevValue && EventBtnClick != null)
        {
            EventBtnClick();
        }
        if (EventBtnUp != null)
        {
            EventBtnUp();
        }
    }

    /// <summary>
    /// Where the touch lies along the track, 0 at _MinX and 1 at _MaxX (not clamped): the touch's
    /// ray meets the plane through the knob that faces the camera.
    /// </summary>
    private float TrackPosition(Vector3 vPos, Camera coCamera)
    {
        Ray ray = coCamera.ScreenPointToRay(vPos);
        Plane plane = new Plane(coCamera.transform.forward, _Knob.position);
        float fEnter;
        plane.Raycast(ray, out fEnter);

        Vector3 vLocal = _Knob.parent.InverseTransformPoint(ray.GetPoint(fEnter));
        return (vLocal.x - _MinX) / (_MaxX - _MinX);
    }
}
