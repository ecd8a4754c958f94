// Stand-in for Unity's Animation (legacy): which clip is playing and the state of each clip.
// Animations have no length here: a clip plays from Play until Stop (or another Play), it never finishes by itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        [System.NonSerialized] Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        [System.NonSerialized] string m_sPlaying;

        /// <summary> The default clip, played by Play(). </summary>
        public AnimationClip clip { get; set; }

        /// <summary> The state of the named clip; the clips are not known here, so a state is made for any name asked for. </summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool isPlaying { get { return m_sPlaying != null; } }
        public bool IsPlaying(string name) { return m_sPlaying == name; }

        /// <summary> Plays the default clip (named by clip, "" without one). </summary>
        public bool Play() { return Play(clip ? clip.name : ""); }
        /// <summary> Plays the named clip, stopping the one playing before, as Unity's default PlayMode.StopSameLayer does. </summary>
        public bool Play(string animation)
        {
            if (m_sPlaying != null && m_sPlaying != animation) Stop(m_sPlaying);
            m_sPlaying = animation;
            return true;
        }

        /// <summary> Stops and rewinds every clip. </summary>
        public void Stop() { m_sPlaying = null; Rewind(); }
        public void Stop(string name) { if (m_sPlaying == name) m_sPlaying = null; Rewind(name); }
        public void Rewind() { foreach (AnimationState s in m_States.Values) { s.time = 0; s.normalizedTime = 0; } }
        public void Rewind(string name) { AnimationState s = this[name]; s.time = 0; s.normalizedTime = 0; }
    }
}
