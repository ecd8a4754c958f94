// Stand-in for Unity's Graphics: there is no GPU, so Blit draws nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
