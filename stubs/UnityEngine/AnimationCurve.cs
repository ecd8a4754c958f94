// Stand-in for Unity's AnimationCurve: keys joined by cubic Hermite segments, held at the end values outside them.
namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>Copy of the keys, sorted by time; setting replaces them all.</summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>
        /// Unlike Unity, this stub has no indexer, MoveKey or RemoveKey. Change one key by editing
        /// a copy from keys and setting it back.
        /// </summary>
        public int length => m_Keys.Length;

        /// <summary>Inserts the key in time order and returns its index, or -1 if a key already has that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Length && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Length && m_Keys[i].time == key.time) return -1;
            var list = new List<Keyframe>(m_Keys);
            list.Insert(i, key);
            m_Keys = list.ToArray();
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            // Unity's preWrapMode and postWrapMode, which can loop or ping-pong the curve beyond
            // its end keys, have no counterpart in this stub.
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;

            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent means a stepped (constant) segment.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
