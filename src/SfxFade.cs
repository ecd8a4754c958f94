/*
 * Fade records the AudioSource's current volume and pitch as start points and enables the
 * component. Update then interpolates both toward the targets each frame and disables itself once
 * they are reached.
 */
using UnityEngine;

/// <summary>
/// Fades its object's AudioSource volume and pitch linearly to target values over a given time.
/// </summary>
public class SfxFade : MonoBehaviour
{
    private float m_fStartVolume;
    private float m_fStartPitch;
    private float m_fTargetVolume;
    private float m_fTargetPitch;
    private float m_fFadeTime;
    private float m_fTimer;

    void Awake()
    {
        // Starts disabled so Update runs only during a fade.
        enabled = false;
    }

    public void Fade(float fTargetVolume, float fTargetPitch, float fTime)
    {
        m_fStartVolume = audio.volume;
        m_fStartPitch = audio.pitch;
        m_fTargetVolume = fTargetVolume;
        m_fTargetPitch = fTargetPitch;
        m_fFadeTime = fTime;
        m_fTimer = 0.0f;
        enabled = true;
    }

    void Update()
    {
        m_fTimer += Time.deltaTime;
        // A zero or negative fade time snaps straight to the targets on the next frame.
        float t = m_fFadeTime > 0.0f ? Mathf.Clamp01(m_fTimer / m_fFadeTime) : 1.0f;
        audio.volume = Mathf.Lerp(m_fStartVolume, m_fTargetVolume, t);
        audio.pitch = Mathf.Lerp(m_fStartPitch, m_fTargetPitch, t);

        if (t >= 1.0f)
        {
            enabled = false;
        }
    }
}
