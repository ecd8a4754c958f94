// Stand-in for Unity's TextMesh: the text and colour that the screen shows, and how it is laid out.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }
}
