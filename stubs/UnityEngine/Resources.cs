// Stand-in for Unity's Resources: Load returns the prefabs and assets that the program registers by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary> Registers an asset under its path, as a Resources folder of Unity's would hold it. </summary>
        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        public static Object Load(string path) { return s_Assets.TryGetValue(path, out Object o) ? o : null; }
        public static Object Load(string path, System.Type type) { Object o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static void UnloadUnusedAssets() { }
        internal static void Reset() { }
    }
}
