// Stand-in for Unity's AnimationState: the playback settings of one clip of an Animation.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        float m_fNormalizedTime;

        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        /// <summary> Clips have no length here (0), so normalizedTime is kept apart from time unless a length is known. </summary>
        public float length { get; internal set; }
        public float normalizedTime
        {
            get { return length > 0 ? time / length : m_fNormalizedTime; }
            set { m_fNormalizedTime = value; if (length > 0) time = value * length; }
        }
    }
}
