using UnityEngine;

/// <summary>
/// A stage sound on its object's AudioSource, played at the given volume times the sound volume
/// setting.
/// </summary>
public class SfxStage : MonoBehaviour
{
    private AudioSource m_CoAudio;

    void Awake()
    {
        m_CoAudio = audio;
    }

    /// <summary>
    /// Plays coClip, or the source's own clip when coClip is null, from the start.
    /// </summary>
    public void Play(AudioClip coClip, float fVolume, float fPitch)
    {
        if (coClip != null)
        {
            m_CoAudio.clip = coClip;
        }
        m_CoAudio.pitch = fPitch;
        SetVolume(fVolume);
        m_CoAudio.Play();
    }

    public void SetVolume(float fVolume)
    {
        m_CoAudio.volume = fVolume * GameSettings.SfxVolume;
    }

    public void Stop()
    {
        m_CoAudio.Stop();
    }
}
