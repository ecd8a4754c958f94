// Stand-in for Unity's GUI (immediate mode): the tint; nothing is drawn and no button is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;

        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }
}
