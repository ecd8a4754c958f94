// Stand-in for Unity's Texture2D: size, format and mipmap count; LoadImage reads the size from a PNG or JPEG header.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        bool m_bMipmap;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_nWidth = width; m_nHeight = height;
            this.format = format;
            m_bMipmap = mipmap;
        }

        public TextureFormat format { get; private set; }
        /// <summary> Levels down to 1x1 with mipmaps, else 1. </summary>
        public int mipmapCount
        {
            get
            {
                if (!m_bMipmap) return 1;
                int n = 1;
                for (int size = System.Math.Max(m_nWidth, m_nHeight); size > 1; size >>= 1) n++;
                return n;
            }
        }

        /// <summary> Takes the width and height of a PNG or JPEG (PNG loads as ARGB32, JPEG as RGB24); false, unchanged, for other data. </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G' && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                m_nWidth = BigEndian(data, 16, 4); m_nHeight = BigEndian(data, 20, 4);
                format = TextureFormat.ARGB32;
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < data.Length)
                {
                    if (data[i] != 0xFF) return false;
                    byte marker = data[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { i += 2; continue; }
                    if (marker == 0xD9 || marker == 0xDA) return false;
                    int length = BigEndian(data, i + 2, 2);
                    bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof && i + 8 < data.Length)
                    {
                        m_nHeight = BigEndian(data, i + 5, 2); m_nWidth = BigEndian(data, i + 7, 2);
                        format = TextureFormat.RGB24;
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        static int BigEndian(byte[] data, int at, int count)
        {
            int v = 0;
            for (int k = 0; k < count; k++) v = (v << 8) | data[at + k];
            return v;
        }
    }
}
