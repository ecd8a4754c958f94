// Stand-in for Unity's AudioListener: the master volume and pause of all sound.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
