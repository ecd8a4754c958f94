// Stand-in for Unity's TextAsset: the text of a text file asset.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        string m_sText = "";

        public TextAsset(string text) { m_sText = text ?? ""; }

        public string text { get { return m_sText; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_sText); } }
    }
}
