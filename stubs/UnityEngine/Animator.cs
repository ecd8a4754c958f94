// Stand-in for Unity's Animator: playback speed, the state last played and the parameter values set by the scripts (no state machine runs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [System.NonSerialized] Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        [System.NonSerialized] string m_sState;

        public float speed { get; set; } = 1f;

        public void Play(string stateName) { m_sState = stateName; }
        public void Play(string stateName, int layer) { m_sState = stateName; }
        /// <summary> The state last given to Play (layers are not told apart). </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_sState); }

        /// <summary> A trigger stays set: there is no transition here to consume it. </summary>
        public void SetTrigger(string name) { m_Parameters[name] = true; }
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return m_Parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_sName;
        internal AnimatorStateInfo(string name) { m_sName = name; }
        public bool IsName(string name) { return name != null && name == m_sName; }
    }
}
