// The program's settings: example/settings.txt (key = value a line) beside the program, then
// environment variables GAME_<KEY> over them. They set the stand-ins: where the saved data
// lives, the server's address, the screen and the device.
using UnityEngine;

public static class Settings
{
    public static void Load(string path)
    {
        if (System.IO.File.Exists(path))
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith("#")) Engine.Settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        foreach (System.Collections.DictionaryEntry e in System.Environment.GetEnvironmentVariables())
        {
            string key = (string)e.Key;
            if (key.StartsWith("GAME_")) Engine.Settings[key.Substring(5)] = (string)e.Value;
        }
        Apply();
    }

    /// <summary> Hands the settings to the engine stand-in and the game. </summary>
    public static void Apply()
    {
        PlayerPrefs.Folder = System.IO.Path.GetFullPath(Engine.Setting("PrefsFolder", "prefs"));
        Screen.width = int.Parse(Engine.Setting("ScreenWidth", "720"));
        Screen.height = int.Parse(Engine.Setting("ScreenHeight", "1280"));
        Application.internetReachability = Engine.Setting("Online", "yes") == "yes"
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }
}
