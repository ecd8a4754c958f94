// Not a Unity type: Instantiate's copy of a GameObject tree with its components, as Unity's
// serialization does it: serialized fields copied, references inside the tree remapped,
// [Serializable] field classes copied deep.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CopyPlain(original, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<GameObject> built = new List<GameObject>();
            Engine.Suspend();
            GameObject root;
            try
            {
                root = CloneTree(source, map, built);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                root.transform.localPosition = position ?? source.transform.position;
                root.transform.localRotation = rotation ?? source.transform.rotation;
                root.transform.localScale = source.transform.localScale;
            }
            finally { Engine.Resume(built); }
            return original is Component comp ? (Object)map[comp] : root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<GameObject> built)
        {
            GameObject go = new GameObject(source.name);
            built.Add(go);
            go.layer = source.layer;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || !c) continue;
                Component copy = (Component)System.Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, built);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(System.NonSerializedAttribute))) return false;
            return f.DeclaringType.Assembly == s_EngineAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static IEnumerable<FieldInfo> Fields(System.Type type)
        {
            for (System.Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        static readonly object SKIP = new object();

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object v = CopyValue(f.GetValue(from), map);
                if (v != SKIP) f.SetValue(to, v);
            }
        }

        /// <summary> The value a clone gets; SKIP where Unity does not serialize it (the clone keeps its own default). </summary>
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null field stays null in the clone. Unity's serialization fills null serialized
            // arrays, lists and [Serializable] class fields with new empty ones.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            System.Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && t.Assembly == s_EngineAssembly) return value;
            if (value is System.Delegate) return SKIP;
            if (value is System.Array arr)
            {
                System.Array copy = System.Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { object v = CopyValue(arr.GetValue(i), map); copy.SetValue(v == SKIP ? null : v, i); }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)System.Activator.CreateInstance(t);
                foreach (object item in (IList)value) { object v = CopyValue(item, map); copy.Add(v == SKIP ? null : v); }
                return copy;
            }
            // Unity does not serialize Dictionary fields, so a Unity clone keeps the field's own
            // initial value. Here the dictionary is copied into a new one with the same keys, and
            // each value goes through CopyValue.
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)System.Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map);
                return copy;
            }
            if (!t.IsDefined(typeof(System.SerializableAttribute), false) && t.Assembly != s_EngineAssembly) return SKIP;
            // Two fields that hold one [Serializable] object share a single copy here through the
            // map; Unity's plain field serialization gives each field a copy of its own.
            if (!t.IsValueType && map.TryGetValue(value, out object done)) return done;
            object made = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) == null
                ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t)
                : System.Activator.CreateInstance(t, true);
            if (!t.IsValueType) map[value] = made;
            CopyFields(value, made, map);
            return made;
        }

        static object CopyPlain(Object value, Dictionary<object, object> map)
        {
            Object copy = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            copy.m_nInstanceID = Object.NextID();
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
