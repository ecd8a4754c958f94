// Stand-in for Unity's Texture: the size and mipmap bias of an image (no pixels are kept).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_nWidth;
        internal int m_nHeight;

        protected Texture() { }

        public virtual int width { get { return m_nWidth; } }
        public virtual int height { get { return m_nHeight; } }
        public float mipMapBias { get; set; }
    }
}
