using UnityEngine;
using System;

/// <summary>
/// Plays its object's animation each time the object is enabled and raises EventEndAnimation once
/// the clip has run its _Length seconds of game time; FastForward plays the rest faster.
/// </summary>
public class AnimControl : MonoBehaviour
{
    /// <summary>
    /// Length of the clip in seconds at normal speed.
    /// </summary>
    public float _Length = 1.0f;

    public event Action EventEndAnimation;

    private bool m_bPlaying = false;
    private float m_fTimer = 0;
    private float m_fSpeed = 1.0f;

    private void OnEnable()
    {
        m_bPlaying = true;
        m_fTimer = 0;
        m_fSpeed = 1.0f;
        if (animation)
        {
            animation.Play();
        }
        SetClipSpeed();
    }

    /// <summary>
    /// Plays the rest of a running animation fSpeed times faster.
    /// </summary>
    public void FastForward(float fSpeed)
    {
        if (!m_bPlaying)
        {
            return;
        }
        m_fSpeed = fSpeed;
        SetClipSpeed();
    }

    private void SetClipSpeed()
    {
        Animation coAnimation = animation;
        if (coAnimation && coAnimation.clip)
        {
            coAnimation[coAnimation.clip.name].speed = m_fSpeed;
        }
    }

    private void Update()
    {
        if (!m_bPlaying)
        {
            return;
        }
        m_fTimer += Time.deltaTime * m_fSpeed;
        if (m_fTimer >= _Length)
        {
            m_bPlaying = false;
            if (EventEndAnimation != null)
            {
                EventEndAnimation();
            }
        }
    }
}
