// Stand-in for Prime31's EtceteraAndroid: toasts, alerts, local notifications, the review prompt and the e-mail composer are written as
// lines to Engine.Out (no one answers them); the country code comes from the CountryCode setting, else from the
// current culture's region ("ZZ", unknown, when the culture names none).
using System.Globalization;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showToast(string text, bool shortDuration) { Engine.Out.WriteLine("[toast] " + text); }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton = null)
    {
        string buttons = string.IsNullOrEmpty(negativeButton) ? positiveButton : positiveButton + "] [" + negativeButton;
        Engine.Out.WriteLine("[alert] " + title + ": " + message + " [" + buttons + "]");
    }

    /// <summary> A local notification due that many seconds from now: reported on Engine.Out; returns its request code. </summary>
    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
    {
        Engine.Out.WriteLine("[notification in " + secondsFromNow + " s] " + title + ": " + subtitle);
        return 0;
    }

    public static void askForReviewNow(string title, string message) { Engine.Out.WriteLine("[review prompt] " + title + ": " + message); }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        Engine.Out.WriteLine("[e-mail] to " + (string.IsNullOrEmpty(toAddress) ? "(to be chosen)" : toAddress) + ": " + subject + "\n" + text);
    }

    public static string getCountryCode()
    {
        string region = "ZZ";
        try { if (CultureInfo.CurrentCulture.Name.Length > 0) region = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; }
        catch (System.ArgumentException) { }
        return Engine.Setting("CountryCode", region);
    }
}
