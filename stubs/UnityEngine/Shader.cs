// Stand-in for Unity's Shader: a named shader found by name, and the LOD limits (nothing is compiled).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static int globalMaximumLOD = int.MaxValue;
        public int maximumLOD = int.MaxValue;

        Shader() { }

        /// <summary> The shader of that name; there are no shader assets here, so each name stands for one shader made on first use. </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s) || !s) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary> Nothing to compile here. </summary>
        public static void WarmupAllShaders() { }
    }
}
