// Stand-in for Unity's Handheld: phone-only services, which do nothing here.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void ClearShaderCache() { }
        public static void Vibrate() { }
    }
}
