// Stand-in for Unity's Material: a shader and a dictionary of named properties ("_Color" is color, "_MainTex" is mainTexture).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [System.NonSerialized] internal Renderer m_Owner;
        Shader m_Shader;
        int m_nRenderQueue = -1;
        // Colors, floats and textures by property name; a texture's scale and offset under name + "_ST" (scale xy, offset zw) as Unity keeps them.
        Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_nRenderQueue = source.m_nRenderQueue;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        /// <summary> Set value, or 2000 (Geometry, the queue of Unity's default shaders) while unset. </summary>
        public int renderQueue { get { return m_nRenderQueue >= 0 ? m_nRenderQueue : 2000; } set { m_nRenderQueue = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale
        {
            get { Vector4 st = ST("_MainTex"); return new Vector2(st.x, st.y); }
            set { Vector4 st = ST("_MainTex"); m_Properties["_MainTex_ST"] = new Vector4(value.x, value.y, st.z, st.w); }
        }

        public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex" || m_Properties.ContainsKey(propertyName); }

        /// <summary> "_Color" is white until set, as in Unity's default shaders; other unset colors are clear. </summary>
        public Color GetColor(string propertyName)
        {
            return m_Properties.TryGetValue(propertyName, out object v) && v is Color c ? c : propertyName == "_Color" ? Color.white : new Color(0, 0, 0, 0);
        }
        public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
        public float GetFloat(string propertyName) { return m_Properties.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
        public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return m_Properties.TryGetValue(propertyName, out object v) ? v as Texture : null; }
        public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }

        Vector4 ST(string propertyName) { return m_Properties.TryGetValue(propertyName + "_ST", out object v) && v is Vector4 st ? st : new Vector4(1, 1, 0, 0); }
        public Vector2 GetTextureOffset(string propertyName) { Vector4 st = ST(propertyName); return new Vector2(st.z, st.w); }
        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            Vector4 st = ST(propertyName);
            m_Properties[propertyName + "_ST"] = new Vector4(st.x, st.y, offset.x, offset.y);
        }
    }
}
