// Stand-in for Unity's AnimationClip: a named clip (no keys are kept).
namespace UnityEngine
{
    public sealed class AnimationClip : Object { }
}
