// Stand-in for Unity's Debug: messages go to the Engine's output when Engine.Verbose is on; errors always.
namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed at false; Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { if (Engine.Verbose) Engine.Out.WriteLine("[log] " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { if (Engine.Verbose) Engine.Out.WriteLine("[warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Out.WriteLine("[error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(System.Exception e) { Engine.LogException(e); }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
