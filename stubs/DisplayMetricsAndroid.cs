// Stand-in for the DisplayMetricsAndroid plug-in: the screen's density in dots per inch, from the DensityDPI
// setting (320 when unset or not a positive whole number).
using System.Globalization;
using UnityEngine;

public static class DisplayMetricsAndroid
{
    public static int DensityDPI
    {
        get
        {
            return int.TryParse(Engine.Setting("DensityDPI", "320"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int dpi) && dpi > 0 ? dpi : 320;
        }
    }
}
