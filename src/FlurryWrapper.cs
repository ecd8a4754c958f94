using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics: the session and the logged events. No analytics service is linked into this build,
/// so the events go to the debug log.
/// </summary>
public static class FlurryWrapper
{
    private static bool m_bSessionStarted = false;
    private static string m_strUserID = string.Empty;

    public static void startSession(string strAppID, string strApiKey)
    {
        m_bSessionStarted = true;
        Debug.Log("Flurry: session started");
    }

    public static void SetUserID(string strUserID)
    {
        m_strUserID = strUserID;
    }

    public static void logEvent(string strEvent, bool bTimed)
    {
        logEvent(strEvent, null, bTimed);
    }

    public static void logEvent(string strEvent, Dictionary<string, string> vParameters, bool bTimed)
    {
        if (!m_bSessionStarted)
        {
            return;
        }

        string strParameters = string.Empty;
        if (vParameters != null)
        {
            foreach (KeyValuePair<string, string> pair in vParameters)
            {
                strParameters += " " + pair.Key + "=" + pair.Value;
            }
        }
        Debug.Log("Flurry: " + m_strUserID + " " + strEvent + strParameters);
    }
}
