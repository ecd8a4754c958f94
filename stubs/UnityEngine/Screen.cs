// Stand-in for Unity's Screen: size and orientation of the screen, set by the program.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static float dpi = 320;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool fullScreen = true;
        public static int sleepTimeout;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;

        /// <summary>
        /// The new size takes effect at once here, while Unity applies a resolution change only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
}
