// Stand-in for Prime31's AdMobAndroidAd: the kind of a banner.
public enum AdMobAndroidAd { Banner }
