// Stand-in for Unity's AudioClip: a named sound and its length in seconds (no samples are kept).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }

        public float length { get; set; }
    }
}
