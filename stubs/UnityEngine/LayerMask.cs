// Stand-in for Unity's LayerMask: layer names and the bit masks built from them.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// This stub fixes the names. Unity takes them from the project's tag and layer settings.
        /// </summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Enemy", "DynamicShadows", "GUI" };

        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(s_Names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
