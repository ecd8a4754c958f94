// Stand-in for Vungle's VungleAndroid: Android-only settings; no screen to rotate here.
public static class VungleAndroid
{
    public static void setAutoRotation(bool autoRotate) { }
}
