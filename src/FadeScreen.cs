/*
 * Keeps one full-screen fade overlay alive across scene loads and relays its fade-end callbacks as
 * static events. With a DialogInOut assigned, showing the overlay blocks game input at once, and
 * the end of hiding turns input back on. Without one, the GameObject is toggled and the matching
 * event fires immediately.
 */
using UnityEngine;
using System;

public class FadeScreen : TSingleton<FadeScreen>
{
    public DialogInOut _DialogInOut;

    /// <summary>
    /// This stays 1 unless Awake reads the dialog's fade time.
    /// </summary>
    private float m_fDefaultFadeTime = 1;

    public static event Action EventEndHiding;
    public static event Action EventEndShowing;

    public float DefaultFadeTime
    {
        get
        {
            return m_fDefaultFadeTime;
        }
    }

    public bool Visible
    {
        get
        {
            if (_DialogInOut)
            {
                return _DialogInOut.Visible;
            }
            else
            {
                return gameObject.activeSelf;
            }
        }
        set
        {
            if (_DialogInOut)
            {
                _DialogInOut.Visible = value;

                // Input is only cut off here; it comes back through EvEndHiding when the fade-out
                // completes.
                if (value)
                {
                    GameInput.IsActive = false;
                }
            }
            else
            {
                // No fade runs on this path, so the events are raised at once and game input is
                // left as it is.
                gameObject.SetActive(value);

                if (value)
                {
                    if (EventEndShowing != null)
                    {
                        EventEndShowing();
                    }
                }
                else
                {
                    if (EventEndHiding != null)
                    {
                        EventEndHiding();
                    }
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            if (_DialogInOut)
            {
                _DialogInOut.gameObject.SetActive(true);
                // Plain assignment replaces any callback already stored in these dialog fields.
                _DialogInOut._EvEndHiding = EvEndHiding;
                _DialogInOut._EvEndShowing = EvEndShowing;
                m_fDefaultFadeTime = _DialogInOut.FadeTime;
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    void EvEndHiding()
    {
        GameInput.IsActive = true;

        if (EventEndHiding != null)
        {
            EventEndHiding();
        }
    }

    void EvEndShowing()
    {
        if (EventEndShowing != null)
        {
            EventEndShowing();
        }
    }

    public void SetVisble(bool bVisible)
    {
        _DialogInOut.SetVisible(bVisible);
        // Unlike Visible, this sets input at once: off while shown, on when hidden.
        GameInput.IsActive = !bVisible;
    }

    public void SetFadeTime(float fFadeTime)
    {
        // DefaultFadeTime keeps the value read in Awake and does not follow this change.
        _DialogInOut.FadeTime = fFadeTime;
    }
}
