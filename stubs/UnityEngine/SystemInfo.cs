// Stand-in for Unity's SystemInfo: the device the game runs on (a named stand-in device; the processor count and operating system are the host's).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceName { get { return "Stand-in device"; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static int processorCount { get { return System.Environment.ProcessorCount; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }
}
