// Starts the program as README's command does (its scenes, its loop, its typed commands) with
// the saved data in a fresh folder, and keeps what it prints.
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Session
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Host Host;
    public readonly string Folder;

    public Session(string folder = null)
    {
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        PlayerPrefs.Save();
        Engine.Reset();
        ResetStatics(typeof(GameSettings).Assembly);
        Engine.Settings.Clear();
        Engine.Settings["PrefsFolder"] = Folder;
        Engine.Settings["ServerAddress"] = "http://127.0.0.1:9";
        Settings.Apply();
        Host = new Host(Output);
        Host.Start();
    }

    /// <summary> Runs typed commands, one a line, and returns what they printed. </summary>
    public string Run(params string[] commands)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (string c in commands) Host.Run(c);
        return Output.ToString().Substring(start);
    }

    /// <summary> The program started again on the same saved data, as a new process. </summary>
    public Session Restart()
    {
        return new Session(Folder);
    }

    /// <summary> The game's static state as a new process has it: fields cleared, static constructors run again. </summary>
    static void ResetStatics(System.Reflection.Assembly assembly)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        foreach (System.Type t in assembly.GetTypes())
        {
            if (t.ContainsGenericParameters) continue;
            foreach (System.Reflection.FieldInfo f in t.GetFields(flags))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? System.Activator.CreateInstance(f.FieldType) : null);
            t.TypeInitializer?.Invoke(null, null);
        }
    }
}
