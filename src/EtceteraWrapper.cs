using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// The game's calls into the Etcetera plug-in: alerts, the e-mail composer, the country code and
/// the review prompt, which this wrapper paces by the number of asks and the hours passed.
/// </summary>
public static class EtceteraWrapper
{
    private const string TIME_FORMAT = "yyyy/MM/dd/HH/mm";

    /// <summary>
    /// Shows the prompt once more than nLaunchCount asks were made, fHoursUntilFirstPrompt hours after
    /// the first ask, and fHoursBetweenPrompts hours after the last prompt. The store ID and the
    /// Amazon flag belong to the other stores' prompts.
    /// </summary>
    public static void AskForReview(int nLaunchCount, float fHoursUntilFirstPrompt, float fHoursBetweenPrompts, string strTitle, string strMessage, string strAppStoreID, bool bIsAmazon)
    {
        DateTime dateNow = DateTime.Now;
        int nAsks = PlayerPrefsWrapper.GetInt("ReviewAsks", 0) + 1;
        PlayerPrefsWrapper.SetInt("ReviewAsks", nAsks);
        if (!PlayerPrefsWrapper.HasKey("ReviewFirstAsk"))
        {
            PlayerPrefsWrapper.SetString("ReviewFirstAsk", dateNow.ToString(TIME_FORMAT, CultureInfo.InvariantCulture));
        }

        bool bDue = nAsks > nLaunchCount
            && HoursSince("ReviewFirstAsk", dateNow) >= fHoursUntilFirstPrompt
            && (!PlayerPrefsWrapper.HasKey("ReviewLastPrompt") || HoursSince("ReviewLastPrompt", dateNow) >= fHoursBetweenPrompts);
        if (bDue)
        {
            PlayerPrefsWrapper.SetString("ReviewLastPrompt", dateNow.ToString(TIME_FORMAT, CultureInfo.InvariantCulture));
            EtceteraAndroid.askForReviewNow(strTitle, strMessage);
        }
    }

    static double HoursSince(string strKey, DateTime dateNow)
    {
        DateTime date;
        if (!DateTime.TryParseExact(PlayerPrefsWrapper.GetString(strKey, string.Empty), TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            return double.MaxValue;
        }
        return (dateNow - date).TotalHours;
    }

    /// <summary>
    /// The device's two-letter country code.
    /// </summary>
    public static string GetCountryCode()
    {
        return EtceteraAndroid.getCountryCode();
    }

    /// <summary>
    /// An alert with the first button as the positive one and the second, if any, as the negative.
    /// </summary>
    public static void ShowAlertWithTitleMessageAndButtons(string strTitle, string strMessage, string[] tButtons)
    {
        EtceteraAndroid.showAlert(strTitle, strMessage, tButtons[0], tButtons.Length > 1 ? tButtons[1] : null);
    }

    public static void ShowEmailComposer(string strToAddress, string strSubject, string strBody, bool bIsHTML)
    {
        EtceteraAndroid.showEmailComposer(strToAddress, strSubject, strBody, bIsHTML);
    }
}
