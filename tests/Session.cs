// Starts the program as a new process would (its own copy of the game's and the stand-ins'
// assemblies, so all static state is fresh), with its scenes, its loop and its typed commands,
// the saved data in a folder of its own; keeps what it prints.
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Session
{
    class Context : AssemblyLoadContext
    {
        public Context() : base("session", true) { }
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(System.AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "Stubs" or "Game" or "Example" ? LoadFromAssemblyPath(path) : null;
        }
    }

    static Session s_Current;
    public readonly StringWriter Output = new StringWriter();
    public readonly string Folder;
    readonly Context m_Context = new Context();
    readonly object m_Host;

    public Session(string folder = null)
    {
        s_Current?.Call("Host", "Stop", s_Current.m_Host);
        s_Current = this;
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Get<System.Collections.Generic.Dictionary<string, string>>("UnityEngine.Engine", "Settings")["PrefsFolder"] = Folder;
        Call("Settings", "Apply");
        m_Host = System.Activator.CreateInstance(Type("Host"), Output);
        Call("Host", "Start", m_Host);
    }

    /// <summary> Runs typed commands, one a line, and returns what they printed. </summary>
    public string Run(params string[] commands)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (string c in commands) Call("Host", "Run", m_Host, c);
        return Output.ToString().Substring(start);
    }

    /// <summary> From the title through the main menu's start button to stage selection, as a player goes. </summary>
    public Session ToStageSelection()
    {
        Run("wait 5", "tap BtnStartGame", "wait 4");
        return this;
    }

    /// <summary> The program started again on the same saved data, as a new process. </summary>
    public Session Restart()
    {
        Call("UnityEngine.PlayerPrefs", "Save");
        return new Session(Folder);
    }

    public System.Type Type(string name)
    {
        foreach (string assembly in new[] { "Example", "Game", "Stubs" })
            if (m_Context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name) is System.Type t) return t;
        throw new System.ArgumentException(name);
    }

    /// <summary> A static field or property of the program's own copy of a type (the game's state). </summary>
    public T Get<T>(string type, string member)
    {
        System.Type t = Type(type);
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        return (T)(t.GetProperty(member, all)?.GetValue(null) ?? t.GetField(member, all)?.GetValue(null));
    }

    /// <summary> Calls a method of the program's own copy of a type: static, or on target when given. </summary>
    public object Call(string type, string method, object target = null, params object[] args)
    {
        MethodInfo m = Type(type).GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return m.Invoke(m.IsStatic ? null : target, m.IsStatic && target != null ? Prepend(target, args) : args);
    }

    static object[] Prepend(object first, object[] rest)
    {
        object[] all = new object[rest.Length + 1];
        all[0] = first;
        rest.CopyTo(all, 1);
        return all;
    }
}
