// Stand-in for Unity's Application: loads scenes through the Engine; OpenURL and Quit are reported on the output.
namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxPlayer }

    public static class Application
    {
        public static string loadedLevelName { get; private set; } = "";
        public static int loadedLevel { get; private set; }
        public static bool isLoadingLevel { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate = 30;
        public static bool runInBackground;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary> Set by the program (a setting) to say whether the device is online. </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath { get { return System.AppContext.BaseDirectory; } }
        public static string persistentDataPath { get { return PlayerPrefs.Folder; } }
        public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static void OpenURL(string url) { Engine.Out.WriteLine("[open url] " + url); }
        /// <summary> As in Unity, the scene's objects get OnApplicationQuit before the program ends. </summary>
        public static void Quit()
        {
            Engine.Out.WriteLine("[quit]");
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) if (go) go.SendMessage("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }

        static System.Collections.Generic.List<string> s_Levels = new System.Collections.Generic.List<string>();
        internal static void SetLoaded(string name)
        {
            if (!s_Levels.Contains(name)) s_Levels.Add(name);
            loadedLevelName = name;
            loadedLevel = s_Levels.IndexOf(name);
            Time.LevelLoaded();
        }
        internal static void Reset() { loadedLevelName = ""; loadedLevel = 0; }
    }
}
