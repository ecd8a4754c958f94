// Stand-in for Unity's UnityEngine.Object: name, null-equality of destroyed objects, Instantiate, Destroy, Find.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nNextID;
        [System.NonSerialized] internal int m_nInstanceID = NextID();
        internal static int NextID() { return ++s_nNextID; }
        [System.NonSerialized] internal bool m_bDestroyed;
        [System.NonSerialized] internal bool m_bDestroyPending;
        string m_sName = "";

        public virtual string name { get { return m_sName; } set { m_sName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_nInstanceID; }

        static bool IsNull(Object o) { return (object)o == null || o.m_bDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
        public override int GetHashCode() { return m_nInstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0) { Engine.DestroyLater(obj, t); return; }
            obj.m_bDestroyPending = true;
            Engine.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Here the root of the hierarchy is marked even when obj belongs to a child. Unity
            // instead warns that DontDestroyOnLoad only works for root GameObjects and does not
            // apply it.
            if (go) go.transform.root.gameObject.m_bKeepOnLoad = true;
        }

        public static Object FindObjectOfType(System.Type type)
        {
            foreach (Object o in FindObjectsOfType(type)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(System.Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c) && c) found.Add(c);
            }
            // An array of the asked type, as Unity's, so that a cast to Wave[] holds.
            Object[] result = (Object[])System.Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(result);
            return result;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return System.Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
    }
}
