// Not a Unity type: the host side of the engine stand-in. It keeps the scene's objects, calls the
// MonoBehaviour messages by name as Unity does, runs the frame loop and builds scenes by name
// through builders that the program registers.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public string m_sMethod; public float m_fTime; public float m_fRepeat; }

        static List<GameObject> s_Objects = new List<GameObject>();
        static List<Object> s_DestroyQueue = new List<Object>();
        static List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, System.Action> s_Scenes = new Dictionary<string, System.Action>();
        static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static string s_sPendingLevel;
        static int s_nSuspend;
        static bool s_bLaunched;

        /// <summary> Where Debug.Log and the host's reports go. </summary>
        public static TextWriter Out = System.Console.Out;
        /// <summary> Exceptions thrown by scripts: logged as Unity does, and kept for the tests. </summary>
        public static List<System.Exception> Errors = new List<System.Exception>();
        /// <summary> Set by Application.Quit. </summary>
        public static bool QuitRequested;
        /// <summary> Whether Debug.Log and LogWarning reach the output. </summary>
        public static bool Verbose;

        /// <summary> The program's settings (key = value), read by the stand-ins: folders, addresses, the device. </summary>
        public static Dictionary<string, string> Settings = new Dictionary<string, string>();
        public static string Setting(string key, string defaultValue)
        {
            return Settings.TryGetValue(key, out string v) && !string.IsNullOrEmpty(v) ? v : defaultValue;
        }

        /// <summary> The project's script execution order: scripts named here run before (below 0) or after (above 0) the rest. </summary>
        public static Dictionary<string, int> ExecutionOrder = new Dictionary<string, int>();

        public static void RegisterScene(string name, System.Action build) { s_Scenes[name] = build; }
        public static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

        /// <summary> Makes a prefab: an object kept out of the scene that gets no messages until a clone is instantiated. </summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        /// <summary> Forgets every object and scene state (a fresh start of the program). </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear(); s_DestroyQueue.Clear(); s_DelayedDestroy.Clear();
            s_sPendingLevel = null; s_nSuspend = 0; s_bLaunched = false; QuitRequested = false; Errors.Clear(); s_Reported.Clear();
            Time.Reset(); Input.Reset(); Application.Reset(); Resources.Reset(); Physics.Reset();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_Objects.Where(go => !go.m_bDestroyed && !go.InPrefab).ToArray();
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            go.m_bWasActive = s_nSuspend == 0 && go.activeInHierarchy;
        }

        // ------------------------------------------------------------------ messages
        static MethodInfo Find(System.Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static bool HasMethod(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

        /// <summary> Calls a message; an IEnumerator it returns runs as a coroutine, an exception is logged. </summary>
        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
                return m.Invoke(m.IsStatic ? null : mb, args);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        static void Message(MonoBehaviour mb, string name, object arg = null)
        {
            object r = Call(mb, name, arg);
            if (r is IEnumerator e && mb) mb.StartCoroutine(e);
        }

        static HashSet<string> s_Reported = new HashSet<string>();

        /// <summary> Logs a script's exception as Unity does; one that repeats from the same place is printed once. </summary>
        internal static void LogException(System.Exception e)
        {
            Errors.Add(e);
            string where = e.GetType().Name + (e.StackTrace ?? "").Split('\n')[0];
            if (s_Reported.Add(where)) Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static string RoutineName(IEnumerator routine)
        {
            string n = routine.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            // Every live MonoBehaviour is called even on an inactive object, and nothing is
            // reported when none has the method. Unity sends no messages to inactive objects and
            // by default logs an error when no receiver is found.
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray()) if (mb) Message(mb, name, value);
        }

        // ------------------------------------------------------------------ activation
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_bAwoken) { mb.m_bAwoken = true; Message(mb, "Awake"); }
            if (mb && mb.enabled && !mb.m_bOnEnableCalled && mb.gameObject.activeInHierarchy) { mb.m_bOnEnableCalled = true; Message(mb, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.m_Coroutines) c.m_bDone = true;
            if (mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = false; Message(mb, "OnDisable"); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_nSuspend > 0 || !c.gameObject.activeInHierarchy) return;
            c.gameObject.m_bWasActive = true;
            if (c is MonoBehaviour mb) Wake(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_nSuspend > 0 || !(b is MonoBehaviour mb) || !mb.gameObject.m_bWasActive || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else if (mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = false; Message(mb, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (s_nSuspend > 0) return;
            Refresh(go);
        }

        static void Refresh(GameObject go)
        {
            if (go.m_bDestroyed) return;
            bool now = go.activeInHierarchy;
            if (now != go.m_bWasActive)
            {
                go.m_bWasActive = now;
                foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!mb || go.activeInHierarchy != now) continue;
                    if (now) Wake(mb); else Sleep(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
        }

        /// <summary> Holds back Awake and OnEnable while a scene or a clone is built. </summary>
        internal static void Suspend() { s_nSuspend++; }
        internal static void Resume(IEnumerable<GameObject> built)
        {
            if (--s_nSuspend > 0) return;
            foreach (GameObject go in built.ToArray()) if (go.transform.parent == null || !built.Contains(go.transform.parent.gameObject)) Refresh(go);
        }

        // ------------------------------------------------------------------ destruction
        internal static void QueueDestroy(Object obj) { if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj); }
        internal static void DestroyLater(Object obj, float t) { s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_bDestroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
                go.m_bDestroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_bDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_bDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                mb.m_Invokes.Clear();
                if (mb.m_bAwoken) Message(mb, "OnDestroy");
            }
            c.m_bDestroyed = true;
        }

        // ------------------------------------------------------------------ scenes
        internal static void RequestLoad(string name) { s_sPendingLevel = name; }

        /// <summary> Loads a scene at once: destroys what was not kept, builds the named scene, wakes it. </summary>
        public static void LoadScene(string name)
        {
            s_sPendingLevel = null;
            if (!s_Scenes.TryGetValue(name, out System.Action build))
            {
                Out.WriteLine("[scene] " + name + " is not joined to the build yet");
                return;
            }
            foreach (GameObject go in LiveObjects()) if (go.transform.parent == null && !go.m_bKeepOnLoad) DestroyNow(go);
            Application.SetLoaded(name);
            int before = s_Objects.Count;
            Suspend();
            try { build(); }
            finally { Resume(s_Objects.Skip(before)); }
            foreach (GameObject go in LiveObjects())
                foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb && go.activeInHierarchy && HasMethod(mb, "OnLevelWasLoaded")) Message(mb, "OnLevelWasLoaded", Application.loadedLevel);
        }

        // ------------------------------------------------------------------ the frame
        static IEnumerable<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_bDestroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components) if (c is MonoBehaviour mb && !mb.m_bDestroyed) list.Add(mb);
            return list.OrderBy(mb => ExecutionOrder.GetValueOrDefault(mb.GetType().Name));
        }

        static bool Live(MonoBehaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

        /// <summary> Runs one frame of dt seconds: physics, Start, Update, Invoke, coroutines, LateUpdate, end of frame. </summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            Physics.Simulate();
            MonoBehaviour[] running = Running().ToArray();
            foreach (MonoBehaviour mb in running)
                if (Live(mb) && !mb.m_bStarted) { mb.m_bStarted = true; Message(mb, "Start"); }
            // As on a device, the app's launch counts as a resume: the first scene's objects get OnApplicationPause(false).
            if (!s_bLaunched) { s_bLaunched = true; foreach (MonoBehaviour mb in running) if (Live(mb)) Message(mb, "OnApplicationPause", false); }
            foreach (MonoBehaviour mb in running)
                if (Live(mb) && mb.m_bStarted) Message(mb, "Update");
            foreach (MonoBehaviour mb in running) RunInvokes(mb);
            foreach (MonoBehaviour mb in running) RunCoroutines(mb, false);
            foreach (MonoBehaviour mb in running)
                if (Live(mb) && mb.m_bStarted) Message(mb, "LateUpdate");
            foreach (MonoBehaviour mb in Running().ToArray()) RunCoroutines(mb, true);
            EndOfFrame();
            Input.EndFrame();
            // Prefs are saved at the end of every frame here; Unity by default writes them when
            // the application quits or when Save is called.
            PlayerPrefs.Save();
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            foreach (Invocation inv in mb.m_Invokes.ToArray())
            {
                if (!mb || Time.time < inv.m_fTime || !mb.m_Invokes.Contains(inv)) continue;
                if (inv.m_fRepeat >= 0) inv.m_fTime += System.Math.Max(inv.m_fRepeat, 0.0001f); else mb.m_Invokes.Remove(inv);
                Call(mb, inv.m_sMethod, null);
            }
        }

        static void RunCoroutines(MonoBehaviour mb, bool bEndOfFrame)
        {
            if (!mb || !mb.gameObject.activeInHierarchy) return;
            foreach (Coroutine co in mb.m_Coroutines.ToArray())
            {
                if (!co.Ready(bEndOfFrame)) continue;
                try { co.Step(); }
                catch (System.Exception e) { co.m_bDone = true; LogException(e); }
            }
            mb.m_Coroutines.RemoveAll(c => c.m_bDone);
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> d in s_DelayedDestroy.ToArray())
                if (Time.time >= d.Value) { s_DelayedDestroy.Remove(d); QueueDestroy(d.Key); }
            DestroyQueued();
            if (s_sPendingLevel == null) return;
            LoadScene(s_sPendingLevel);
            // What the new scene's Awake destroyed (a singleton's duplicate) goes before its first frame.
            DestroyQueued();
        }

        static void DestroyQueued()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] queue = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
        }
    }
}
