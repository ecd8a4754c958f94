using UnityEngine;

/// <summary>
/// Stage music: plays its AudioSource's clip in a loop from the start of the game until the stage is
/// quit, at the music volume setting. Volume is the level the music plays at now (0 while silent).
/// </summary>
public class MusicManager : TSingleton<MusicManager>
{
    private AudioSource m_CoAudio;

    public float Volume
    {
        get { return m_CoAudio.isPlaying ? m_CoAudio.volume : 0.0f; }
    }

    protected override void Awake()
    {
        base.Awake();

        m_CoAudio = audio;
        m_CoAudio.loop = true;
        m_CoAudio.volume = GameSettings.MusicVolume;

        Stage.EventStartGame += EvStartGame;
        Stage.EventQuitGame += EvQuitGame;
        GameSettings.EventMusicMaxVolumeChanged += EvMusicMaxVolumeChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Stage.EventStartGame -= EvStartGame;
        Stage.EventQuitGame -= EvQuitGame;
        GameSettings.EventMusicMaxVolumeChanged -= EvMusicMaxVolumeChanged;
    }

    private void EvStartGame()
    {
        if (!m_CoAudio.isPlaying)
        {
            m_CoAudio.Play();
        }
    }

    private void EvQuitGame()
    {
        m_CoAudio.Stop();
    }

    private void EvMusicMaxVolumeChanged(float fVolume)
    {
        m_CoAudio.volume = fVolume;
    }
}
