// Stand-in for Prime31's FacebookAndroid: signs in one local player at once. The session is kept in
// facebook-session.txt in PlayerPrefs.Folder, so it lasts between runs as a real session does; logout clears it.
// Answers through FacebookManager's events.
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Prime31;
using UnityEngine;

public static class FacebookAndroid
{
    static bool s_bInitialized, s_bReport;

    static string SessionFile { get { return Path.Combine(PlayerPrefs.Folder, "facebook-session.txt"); } }

    /// <summary> Starts the service; with report on, signing in and out is written to Engine.Out. </summary>
    public static void init(bool report)
    {
        s_bInitialized = true;
        s_bReport = report;
    }

    public static bool isSessionValid() { return File.Exists(SessionFile); }

    public static string getAccessToken() { return isSessionValid() ? File.ReadAllText(SessionFile).Trim() : string.Empty; }

    public static void loginWithReadPermissions(string[] permissions)
    {
        if (!s_bInitialized)
        {
            FacebookManager.OnLoginFailed(new P31Error("Facebook is not initialised"));
            return;
        }
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(LocalFriends.PlayerName + "|" + System.Environment.MachineName));
        Directory.CreateDirectory(PlayerPrefs.Folder);
        File.WriteAllText(SessionFile, "local-" + System.Convert.ToHexString(hash).Substring(0, 16).ToLowerInvariant());
        if (s_bReport) Engine.Out.WriteLine("[facebook] signed in as " + LocalFriends.PlayerName);
        FacebookManager.OnSessionOpened();
    }

    public static void reauthorizeWithReadPermissions(string[] permissions)
    {
        if (isSessionValid()) FacebookManager.OnReauthorizationSucceeded();
        else FacebookManager.OnReauthorizationFailed(new P31Error("No Facebook session to reauthorise"));
    }

    public static void logout()
    {
        if (!isSessionValid()) return;
        File.Delete(SessionFile);
        if (s_bReport) Engine.Out.WriteLine("[facebook] signed out");
    }
}
