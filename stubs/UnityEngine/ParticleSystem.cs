// Stand-in for Unity's ParticleSystem: whether it plays and emits, and its emission settings (no particles are simulated).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // null until Play or Stop is called: till then it plays if playOnAwake, as Unity starts it on activation.
        [System.NonSerialized] bool? m_bPlaying;

        public bool playOnAwake { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float startSpeed { get; set; } = 5f;

        public bool isPlaying { get { return m_bPlaying ?? (playOnAwake && gameObject.activeInHierarchy); } }
        public bool isStopped { get { return !isPlaying; } }

        /// <summary> Play and Stop act on the child systems too unless withChildren is false, as in Unity. </summary>
        public void Play() { Play(true); }
        public void Play(bool withChildren) { Set(true, withChildren); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Set(false, withChildren); }

        void Set(bool playing, bool withChildren)
        {
            if (!withChildren) { m_bPlaying = playing; return; }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_bPlaying = playing;
        }
    }
}
