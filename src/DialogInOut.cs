using UnityEngine;
using System;

/// <summary>
/// Shows and hides a dialog's object. This base switches at once and reports the end of showing
/// or hiding straight away; the variants animate the change over FadeTime seconds.
/// </summary>
public class DialogInOut : MonoBehaviour
{
    public float _FadeTime = 0.5f;

    public Action _EvEndShowing;
    public Action _EvEndHiding;

    public virtual float FadeTime
    {
        get { return _FadeTime; }
        set { _FadeTime = value; }
    }

    public virtual bool Visible
    {
        get { return gameObject.activeSelf; }
        set
        {
            SetVisible(value);

            Action evEnd = value ? _EvEndShowing : _EvEndHiding;
            if (evEnd != null)
            {
                evEnd();
            }
        }
    }

    /// <summary>
    /// True once fully shown.
    /// </summary>
    public virtual bool IsActive
    {
        get { return Visible; }
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Jumps straight to the end state without animating or raising end events.
    /// </summary>
    public virtual void SetVisible(bool bVisible)
    {
        gameObject.SetActive(bVisible);
    }

    /// <summary>
    /// Ends a running animation at once, raising its end event.
    /// </summary>
    public virtual void FastForward()
    {
    }
}
