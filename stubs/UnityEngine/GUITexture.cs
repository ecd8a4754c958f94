// Stand-in for Unity's GUITexture: the texture and tint of a flat screen image (0.5 grey shows the texture unchanged).
namespace UnityEngine
{
    public class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
    }
}
