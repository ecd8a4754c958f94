// Not a plug-in type: how the stand-ins' native side answers the game a frame later, as a plug-in's callbacks
// reach Unity after the call that asked, and how a full-screen ad covers the app (the app gets
// OnApplicationPause(true) while the ad plays and OnApplicationPause(false) when it closes).
using System.Collections.Generic;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
    static PluginCallbacks s_Runner;
    static List<System.Action> s_Due = new List<System.Action>();

    /// <summary> Runs answer on a later frame; answers still due when the engine starts afresh are dropped. </summary>
    public static void NextFrame(System.Action answer)
    {
        if (!s_Runner)
        {
            s_Due.Clear();
            GameObject go = new GameObject("[plug-in callbacks]");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<PluginCallbacks>();
        }
        s_Due.Add(answer);
    }

    /// <summary> A full-screen ad: reported on Engine.Out and shown now, the app paused the next frame, closed and resumed the frame after. </summary>
    public static void PlayFullScreenAd(string report, System.Action shown, System.Action closed)
    {
        Engine.Out.WriteLine(report);
        shown?.Invoke();
        NextFrame(() =>
        {
            SendPause(true);
            NextFrame(() => { closed?.Invoke(); SendPause(false); });
        });
    }

    static void SendPause(bool paused)
    {
        foreach (GameObject go in FindObjectsOfType<GameObject>()) if (go) go.SendMessage("OnApplicationPause", paused);
    }

    void Update()
    {
        if (s_Runner != this) return;
        System.Action[] due = s_Due.ToArray();
        s_Due.Clear();
        foreach (System.Action answer in due)
        {
            try { answer(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }
    }
}
