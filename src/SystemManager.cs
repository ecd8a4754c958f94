using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Facts about the device: the connection, the system version, and the screen orientation
/// changes that GameInput reports, passed on to whoever lays out the screen.
/// </summary>
public static class SystemManager
{
    public static event Action<ScreenOrientation> EventScreenOrientationChanged;

    static SystemManager()
    {
        GameInput.EventScreenRotated += EvScreenRotated;
    }

    static void EvScreenRotated(ScreenOrientation eOrientation)
    {
        if (EventScreenOrientationChanged != null)
        {
            EventScreenOrientationChanged(eOrientation);
        }
    }

    public static bool IsInternetConnection
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    /// <summary>
    /// Whether the system's version (the first number in SystemInfo.operatingSystem) is at least fVersion.
    /// </summary>
    public static bool IsMinOSVersion(float fVersion)
    {
        Match version = Regex.Match(SystemInfo.operatingSystem, @"\d+(\.\d+)?");
        float fOSVersion;
        return version.Success && float.TryParse(version.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fOSVersion) && fOSVersion >= fVersion;
    }
}
