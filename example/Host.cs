// Does Unity's part for the game: registers the scenes it loads by name, starts on the title,
// runs the frames and turns typed commands into the player's touches and keys; `show` prints
// what the screen shows.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Host
{
    public const float FRAME = 1.0f / 30;
    readonly TextWriter m_Out;

    public Host(TextWriter output)
    {
        m_Out = output;
        Engine.Out = output;
    }

    /// <summary> The game's server stand-in, on 127.0.0.1. </summary>
    public GameServer.Server Server { get; private set; }

    /// <summary>
    /// A fresh start of the program: the server stand-in started and the game's addresses pointed
    /// at it, the engine emptied, the scenes registered, the title loaded.
    /// </summary>
    public void Start()
    {
        Server = new GameServer.Server(Path.Combine(PlayerPrefs.Folder, "server.json"));
        Server.Start(int.Parse(Engine.Setting("ServerPort", "0")));
        NetTransporter.ServerURL = Server.Address;
        Engine.Settings["Hosts"] = "push-service.example=" + Server.Address;
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("Title");
    }

    public void Stop()
    {
        Server?.Stop();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame(FRAME);
    }

    /// <summary> Runs one typed command; false once the program should end. </summary>
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "frames": Frames(words.Length > 1 ? int.Parse(words[1]) : 1); break;
            case "wait": Frames(Mathf.CeilToInt(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) / FRAME)); break;
            case "tap": Tap(string.Join(" ", words.Skip(1))); break;
            case "touch": Touch(words); break;
            case "key": Key(words[1]); break;
            case "show": m_Out.Write(ScreenPrinter.Print()); break;
            case "quit": Application.Quit(); return false;
            default: m_Out.WriteLine("commands: frames N, wait SECONDS, tap NAME, touch down|move|up X Y, key NAME, show, quit"); break;
        }
        return !Engine.QuitRequested;
    }

    void Tap(string name)
    {
        GameObject go = Find(name);
        if (go == null) { m_Out.WriteLine("nothing to tap named " + name); return; }
        Vector3 point = ScreenPoint(go);
        Input.FeedTouch(0, TouchPhase.Began, point);
        Frames(1);
        Input.FeedTouch(0, TouchPhase.Ended, point);
        Frames(1);
    }

    void Touch(string[] words)
    {
        TouchPhase phase = words[1] == "down" ? TouchPhase.Began : words[1] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
        Input.FeedTouch(0, phase, new Vector2(float.Parse(words[2]), float.Parse(words[3])));
        Frames(1);
    }

    void Key(string name)
    {
        KeyCode key = name.ToLower() == "back" ? KeyCode.Escape : (KeyCode)System.Enum.Parse(typeof(KeyCode), name, true);
        Input.FeedKey(key, true);
        Frames(1);
        Input.FeedKey(key, false);
        Frames(1);
    }

    /// <summary>
    /// The active object of that name (a path "A/B" asks for B under A) that a touch can reach:
    /// one with a collider first, in the dialog shown on top first.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        List<GameObject> found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(go => go.name == parts[^1] && Under(go.transform.parent, parts, parts.Length - 2)).ToList();
        DialogManager dm = TSingleton<DialogManager>.singleton;
        List<TDialog> top = dm ? dm._Dialogs.Where(d => d && d.gameObject.activeInHierarchy && d.Visible).Reverse().ToList() : new List<TDialog>();
        return found.OrderBy(go => go.GetComponent<Collider>() ? 0 : 1)
            .ThenBy(go => { int i = top.FindIndex(d => go.transform.IsChildOf(d.transform)); return i < 0 ? int.MaxValue : i; })
            .FirstOrDefault();
    }

    static bool Under(Transform t, string[] parts, int i)
    {
        if (i < 0) return true;
        for (; t != null; t = t.parent) if (t.gameObject.name == parts[i]) return Under(t.parent, parts, i - 1);
        return false;
    }

    /// <summary> Where the object is on the screen, through the camera that draws its layer. </summary>
    public static Vector3 ScreenPoint(GameObject go)
    {
        Camera cam = CameraOf(go);
        Collider c = go.GetComponent<Collider>();
        Vector3 world = c != null ? c.bounds.center : go.transform.position;
        return cam != null ? cam.WorldToScreenPoint(world) : Vector3.zero;
    }

    public static Camera CameraOf(GameObject go)
    {
        return Camera.allCameras.Where(c => (c.cullingMask & (1 << go.layer)) != 0).OrderByDescending(c => c.depth).FirstOrDefault();
    }
}
