// Stand-in for Prime31's AdMobAdPlacement: where a banner sits on the screen.
public enum AdMobAdPlacement { BANNER_BOTTOM }
