// Stand-in for Unity's Time: the clock of the frame loop that the Engine advances.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity reads the real clock; here it only sums the dt given to Advance.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - s_fLevelLoadTime; } }
        public static float timeScale = 1.0f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Unity smooths this over frames; here it is deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        static float s_fLevelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            // Physics steps once a frame here (Engine.Frame), so its step is the frame's.
            fixedDeltaTime = deltaTime;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
        internal static void LevelLoaded() { s_fLevelLoadTime = time; }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = s_fLevelLoadTime = 0;
            timeScale = 1.0f; frameCount = 0;
        }
    }
}
