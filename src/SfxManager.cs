using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sound objects (prefabs holding an AudioSource) at the sound volume setting. Each prefab is
/// instantiated once under the manager and its copy is replayed on every later call.
/// </summary>
public class SfxManager : TSingleton<SfxManager>
{
    private Dictionary<GameObject, AudioSource> m_vSources = new Dictionary<GameObject, AudioSource>();

    public void Play(GameObject goSfxPrefab)
    {
        Play(goSfxPrefab, 1.0f, 1.0f);
    }

    /// <summary>
    /// Plays the prefab's sound from the start at its own volume times fVolume times the setting.
    /// </summary>
    public void Play(GameObject goSfxPrefab, float fVolume, float fPitch)
    {
        AudioSource coSource;
        if (!m_vSources.TryGetValue(goSfxPrefab, out coSource) || !coSource)
        {
            GameObject goSfx = Instantiate(goSfxPrefab) as GameObject;
            goSfx.transform.parent = transform;
            coSource = goSfx.GetComponent<AudioSource>();
            m_vSources[goSfxPrefab] = coSource;
        }

        coSource.volume = goSfxPrefab.GetComponent<AudioSource>().volume * fVolume * GameSettings.SfxVolume;
        coSource.pitch = fPitch;
        coSource.Play();
    }
}
