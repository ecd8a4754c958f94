using System.IO;
using System.Reflection;
using Xunit;

public class SocialTests
{
    const string Friends = "anna | Anna | 12500\nbob | Bob | 300\n";

    /// <summary> A player past the intro with two friends, whose scores the game's server keeps, in stage 1. </summary>
    static Session InStage(string online = "yes")
    {
        Session s = new Session();
        Directory.CreateDirectory(s.Folder);
        File.WriteAllText(Path.Combine(s.Folder, "friends.txt"), Friends);
        Report(s, "GlobalHS", "anna", 12500);
        Report(s, "GlobalHS", "bob", 300);
        s.Get<System.Collections.Generic.Dictionary<string, string>>("UnityEngine.Engine", "Settings")["Online"] = online;
        s.Call("Settings", "Apply");
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("UnityEngine.Application", "LoadLevel", null, "Stage_1");
        s.Run("wait 1");
        return s;
    }

    static object Server(Session s)
    {
        object host = typeof(Session).GetField("m_Host", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s);
        return host.GetType().GetProperty("Server").GetValue(host);
    }

    static void Report(Session s, string board, string player, long score)
    {
        object server = Server(s);
        server.GetType().GetMethod("ReportScore").Invoke(server, new object[] { board, player, score });
    }

    [Fact]
    public void LeaderboardsSignInToFacebookAndListThePlayerAndFriendsWithRanksAndScores()
    {
        Session s = InStage();
        s.Call("DialogManager", "ShowDialog", Singleton(s, "DialogManager"), "DialogGameCenter");
        string screen = s.Run("wait 1", "show");
        Assert.Contains("dialog DialogGameCenter", screen);
        Assert.Contains("RootSignInToFB/SignIn", screen);
        screen = s.Run("tap BtnAndroidLogInFb", "wait 2", "show");
        Assert.Contains("[facebook] signed in as Pilot", screen);
        Assert.Contains("Name: ANNA", screen);
        Assert.Contains("Score: 000 012 500", screen);
        Assert.Contains("Rank: 01", screen);
        Assert.Contains("Name: BOB", screen);
        Assert.Contains("Rank: 02", screen);
        Assert.Contains("[e-mail] to (to be chosen): ID_INVITE_EMAIL_TITLE\nID_INVITE_EMAIL_BODY", s.Run("tap 0", "wait 1").Replace("\r", ""));
    }

    [Fact]
    public void AFinishedStagesScoreIsReportedThenListedAfterTheNextLoadAndAmongTheFriendsToBeat()
    {
        Session s = InStage();
        s.Call("DialogManager", "ShowDialog", Singleton(s, "DialogManager"), "DialogGameCenter");
        s.Run("wait 1", "tap BtnAndroidLogInFb", "wait 2", "tap BtnBack", "wait 2");
        // The stage summary's report of the best score, then its Next button's dialog.
        s.Call("IDGameCenterWrapper", "ReportScore", Singleton(s, "IDGameCenterWrapper"), 5000L, "GlobalHS", true);
        s.Run("wait 1");
        s.Call("DialogManager", "ShowDialog", Singleton(s, "DialogManager"), "DialogFriendsToBeat");
        string screen = s.Run("wait 3", "show");
        Assert.Contains("dialog DialogFriendsToBeat", screen);
        Assert.Contains("Name: PILOT", screen);

        s.Call("UnityEngine.Application", "LoadLevel", null, "Stage_1");
        s.Run("wait 1");
        s.Call("DialogManager", "ShowDialog", Singleton(s, "DialogManager"), "DialogGameCenter");
        screen = s.Run("wait 2", "show");
        Assert.Contains("Rank: 02\n  AllItems/Friend(Clone)/Name: PILOT\n  AllItems/Friend(Clone)/Score: 000 005 000", screen.Replace("\r", ""));
    }

    [Fact]
    public void WithoutAConnectionTheDialogsSaySo()
    {
        Session s = InStage("no");
        s.Call("DialogManager", "ShowDialog", Singleton(s, "DialogManager"), "DialogGameCenter");
        Assert.Contains("Status: ID_M_083", s.Run("wait 1", "show"));
        s.Call("DialogManager", "ShowDialog", Singleton(s, "DialogManager"), "DialogFriendsToBeat");
        Assert.Contains("Info: ID_M_083", s.Run("wait 1", "show"));
    }

    static object Singleton(Session s, string type)
    {
        System.Type t = s.Type("TSingleton`1").MakeGenericType(s.Type(type));
        return t.GetProperty("singleton", BindingFlags.Static | BindingFlags.Public)?.GetValue(null)
            ?? t.GetField("singleton", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
    }
}
