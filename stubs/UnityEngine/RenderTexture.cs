// Stand-in for Unity's RenderTexture: size, depth and format of a render target, whether it is created, and the active one.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        [System.NonSerialized] bool m_bCreated;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_nWidth = width; m_nHeight = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        /// <summary> The format asked for (Default stays Default: there is no device to resolve it). </summary>
        public RenderTextureFormat format { get; set; }

        public bool Create() { m_bCreated = true; return true; }
        public void Release() { m_bCreated = false; }
        public bool IsCreated() { return m_bCreated; }
    }
}
