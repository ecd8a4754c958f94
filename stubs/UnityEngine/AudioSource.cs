// Stand-in for Unity's AudioSource: the clip and settings of a sound source and whether it is playing (no sound is made).
// Nothing is heard here, so time does not advance and a sound plays from Play until Stop or Pause.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [System.NonSerialized] bool m_bPlaying;
        [System.NonSerialized] float m_fStarted;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        [field: System.NonSerialized] public float time { get; set; }
        /// <summary> A source that does not loop stops at the end of its clip (a clip of no length plays on). </summary>
        public bool isPlaying { get { return m_bPlaying && (loop || clip == null || clip.length <= 0 || Time.realtimeSinceStartup - m_fStarted < clip.length); } }

        public void Play() { m_bPlaying = true; m_fStarted = Time.realtimeSinceStartup; }
        /// <summary> The delay is in samples, as in Unity. </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_bPlaying = false; time = 0; }
        public void Pause() { m_bPlaying = false; }
        /// <summary> Plays the clip over the source's own without changing clip; the source counts as playing until Stop. </summary>
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip) m_bPlaying = true; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        /// <summary> As in Unity: a "One shot audio" object at the position plays the clip and is destroyed after the clip's length. </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }
}
