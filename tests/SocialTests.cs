using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

public class SocialTests
{
    const string Friends = "anna | Anna | 12500\nbob | Bob | 300\n";

    /// <summary>
    /// A player past the intro with two friends, whose scores the game's server keeps, at stage
    /// selection, reached as the main menu reaches it.
    /// </summary>
    static Session InStage(string online = "yes", string friends = Friends, double hoursTo = 2, bool threeStages = false)
    {
        Session s = new Session(Folder(1, hoursTo, friends));
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        for (int i = 1; threeStages && i <= 3; i++) s.Call("PlayerPrefsWrapper", "SetIntCloud", null, "Stage" + i + "Status", i < 3 ? 2 : 1);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        s = s.Restart();
        Dictionary<string, string> settings = s.Get<Dictionary<string, string>>("UnityEngine.Engine", "Settings");
        settings["CountryCode"] = "PL";
        settings["Online"] = online;
        s.Call("Settings", "Apply");
        Report(s, "GlobalHS", "anna", 12500);
        Report(s, "GlobalHS", "bob", 300);
        return ToSelection(s);
    }

    /// <summary>
    /// A player with three stages done and five friends, of whom those given (and the player,
    /// "local-player") have scores, signed in to Facebook from the leaderboards of stage selection,
    /// where the tournament's tile then shows; tournament 1 ends hoursTo hours from now.
    /// </summary>
    static Session InTournament(double hoursTo, params string[] playing)
    {
        Session s = InStage("yes", "anna | Anna\nbob | Bob\ncid | Cid\ndan | Dan\neve | Eve\n", hoursTo, true);
        foreach (string player in playing) Report(s, "GlobalHS", player, 100);
        s.Run("tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 2", "tap BtnBack", "wait 2");
        return s;
    }

    /// <summary> The tournament's tile, its GO, the news and the equipment dialog's start. </summary>
    static string StartTournament(Session s)
    {
        return s.Run("tap btnstage_tournament", "wait 2", "tap BtnGO", "wait 6", "tap BtnNext", "wait 1", "tap BtnClose");
    }

    /// <summary> From the title to stage selection, as the main menu's start button goes there. </summary>
    static Session ToSelection(Session s)
    {
        s.ToStageSelection();
        s.Run("wait 3");
        return s;
    }

    /// <summary>
    /// A saved game's folder with the friends file, and the server's data: the tournaments switch
    /// on, tournament 1 running from hoursFrom to hoursTo hours from now, the next hoursToNext after it.
    /// </summary>
    static string Folder(double hoursFrom, double hoursTo, string friends = Friends, double hoursToNext = 24)
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "friends.txt"), friends);
        System.Func<double, string> at = h => System.DateTime.Now.AddHours(h).ToString("s");
        File.WriteAllText(Path.Combine(folder, "server.json"), "{\"Config\": [\"tournaments\"], \"Tournament\": {\"Start\": \"" + at(-hoursFrom)
            + "\", \"End\": \"" + at(hoursTo) + "\", \"EndPrev\": \"" + at(-hoursFrom - 24) + "\", \"StartNext\": \"" + at(hoursTo + hoursToNext) + "\", \"Config\": \"1\"}}");
        return folder;
    }

    static object Server(Session s)
    {
        object host = typeof(Session).GetField("m_Host", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s);
        return host.GetType().GetProperty("Server").GetValue(host);
    }

    static void Report(Session s, string board, string player, long score)
    {
        Call(s, "ReportScore", board, player, score);
    }

    static void Call(Session s, string method, params object[] args)
    {
        object server = Server(s);
        server.GetType().GetMethod(method).Invoke(server, args);
    }

    [Fact]
    public void LeaderboardsSignInToFacebookAndListThePlayerAndFriendsWithRanksAndScores()
    {
        Session s = InStage();
        string screen = s.Run("tap BtnGameCenter", "wait 2", "show");
        Assert.Contains("dialog DialogGameCenter", screen);
        Assert.Contains("RootSignInToFB/SignIn", screen);
        screen = s.Run("tap BtnAndroidLogInFb", "wait 2", "show");
        Assert.Contains("[facebook] signed in as Pilot", screen);
        Assert.Contains("Name: ANNA", screen);
        Assert.Contains("Score: 000 012 500", screen);
        Assert.Contains("Rank: 01", screen);
        Assert.Contains("Name: BOB", screen);
        Assert.Contains("Rank: 02", screen);
        Assert.Contains("[e-mail] to (to be chosen): Fly with me!\nI am playing this shoot-'em-up. Get it and try to beat my score!", s.Run("tap 0", "wait 1").Replace("\r", ""));
    }

    [Fact]
    public void AFinishedStagesScoreIsReportedThenListedAfterTheNextLoadAndAmongTheFriendsToBeat()
    {
        Session s = InStage();
        s.Run("tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 2", "tap BtnBack", "wait 2");
        // Stage 1 started from GO and flown to its end.
        s.Run("tap BtnGO", "wait 5", "tap BtnNext", "wait 1", "tap BtnClose");
        Assert.Contains(", completed", s.Run("touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 365 300", "wait 25", "touch up 365 300", "show"));
        // The game panel's collect button, then the summary's own report.
        Assert.Contains("dialog DialogSummaryStage [BtnNextStage]", s.Run("tap BtnCollect", "wait 10", "show"));
        string total = ((int)s.Call("PlayerPrefsWrapper", "GetIntSecureCloud", null, "St_1_HiS", 0)).ToString("000 000 000");
        string screen = s.Run("tap BtnNextStage", "wait 10", "show").Replace("\r", "");
        Assert.Contains("dialog DialogFriendsToBeat", screen);
        // The player climbs past Bob, not past Anna.
        Assert.Contains("Rank: 02\n  AllItems/Friend(Clone)/Name: PILOT\n  AllItems/Friend(Clone)/Score: " + total, screen);
        Assert.Contains("Rank: 03\n  AllItems/Friend(Clone)/Name: BOB", screen);

        s = ToSelection(s.Restart());
        screen = s.Run("tap BtnGameCenter", "wait 3", "show");
        Assert.Contains("Name: PILOT\n  AllItems/Friend(Clone)/Score: " + total, screen.Replace("\r", ""));
    }

    [Fact]
    public void SignedInToPlayGamesTooTheLeaderboardsListEachFriendOnce()
    {
        // Facebook first, then Play Games through the tournament ranking's button: both list the same friends.
        Session s = InStage("yes", "anna | Anna | 900\nbob | Bob | 800\ncid | Cid | 700\ndan | Dan | 600\neve | Eve | 500\n", 2, true);
        foreach (string player in new[] { "cid", "dan", "eve", "local-player" }) Report(s, "GlobalHS", player, 100);
        s.Run("tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 2", "tap BtnBack", "wait 2", "tap btnstage_tournament", "wait 2");
        Assert.Contains("[play games] leaderboard", s.Run("tap BtnGCTournaments", "wait 3", "tap BtnGameCenter", "wait 3"));
        string screen = s.Run("tap BtnBack", "wait 3", "tap btnstage_1", "wait 1", "tap BtnGameCenter", "wait 3", "show");
        Assert.Single(Regex.Matches(screen, "Name: ANNA"));
        Assert.Single(Regex.Matches(screen, "Name: BOB"));
        Assert.Contains("InviteFriend(Clone)/0/Label: INVITE FRIENDS", screen);
        Assert.Empty(s.Get<System.Collections.IList>("UnityEngine.Engine", "Errors"));
    }

    [Fact]
    public void ALongListShortenedToTheRowsAroundThePlayerKeepsItsInviteRow()
    {
        // Eleven friends, all listed; then the player's first score, eleventh of twelve: ten rows around it.
        string friends = string.Concat(Enumerable.Range(1, 11).Select(n => "f" + n + " | F" + n + "\n"));
        Session s = InStage("yes", friends);
        for (int n = 1; n <= 11; n++) Report(s, "GlobalHS", "f" + n, 1200 - n * 100);
        Assert.Contains("Name: F10", s.Run("tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 3", "show"));
        Report(s, "GlobalHS", "local-player", 150);
        string screen = s.Run("tap BtnBack", "wait 2", "tap BtnGameCenter", "wait 3", "show");
        Assert.Contains("Name: PILOT", screen);
        // The invite row's button, "0", is still among the dialog's.
        Assert.Contains("BtnNotificationNo, 0, BtnBack]", screen);
    }

    [Fact]
    public void WithoutAConnectionTheDialogsSaySo()
    {
        Session s = InStage("no");
        Assert.Contains("Status: No internet connection.", s.Run("tap BtnGameCenter", "wait 2", "show"));
        // Back to the main menu, whose leaderboards button opens the friends to beat.
        s.Run("tap BtnBack", "wait 2", "tap BtnOptions", "wait 6");
        Assert.Contains("Info: No internet connection.", s.Run("tap BtnGameCenter", "wait 3", "show"));
    }

    [Fact]
    public void ATournamentStagesScoreIsReportedAtItsEndThenRankedWorldRegionalAndAmongFriends()
    {
        Session s = InTournament(2, "cid", "dan", "eve", "local-player");
        Report(s, "tournamentA:1:GLOB", "anna", 12000);
        Report(s, "tournamentA:1:PL", "anna", 12000);
        Report(s, "tournamentA:1:GLOB", "bob", 300);
        Report(s, "tournamentA:1:DE", "bob", 300);
        // The tournament stage flown until the still ship is shot down, its score collected.
        StartTournament(s);
        string over = s.Run("wait 35", "show");
        Assert.Contains(", over", over);
        string points = long.Parse(Regex.Match(over, @"stage: points (\d+)").Groups[1].Value).ToString("000 000 000");
        string screen = s.Run("tap BtnCollect", "wait 10", "show").Replace("\r", "");
        Assert.Contains("dialog DialogTurnamentFriendsToBeat", screen);
        Assert.Contains("Rank: 02\n  AllItems/Friend(Clone)/Name: PILOT\n  AllItems/Friend(Clone)/Score: " + points, screen);
        // Back at stage selection, the tournament's ranking button.
        string world = s.Run("tap BtnNext", "wait 10", "tap BtnGCTournaments", "wait 3", "show").Replace("\r", "");
        Assert.Contains("Page1/AllItems/Ranked(Clone)/Rank: 01\n  Rankings/Page1/AllItems/Ranked(Clone)/Name: ANNA", world);
        Assert.Contains("Name: PILOT\n  Rankings/Page1/AllItems/Ranked(Clone)/Score: " + points, world);
        Assert.Contains("Page1/AllItems/Ranked(Clone)/Name: BOB", world);
        string regional = s.Run("tap Dot_2", "wait 1", "show");
        Assert.Contains("Page2/AllItems/Ranked(Clone)/Name: PILOT", regional);
        Assert.DoesNotContain("Page2/AllItems/Ranked(Clone)/Name: BOB", regional);
        string friends = s.Run("tap Dot_3", "wait 1", "show");
        Assert.Contains("Page3/AllItems/Ranked(Clone)/Name: BOB", friends);
    }

    [Fact]
    public void TheTournamentStageLoopsItsWavesWithTougherEnemiesAndNeverEnds()
    {
        Session s = InTournament(2, "cid", "dan", "eve", "local-player");
        // No tournament score yet, the player's neither: the details say so.
        Assert.Contains("PopUpTournamentsDetails/Status: None of your friends plays yet. Invite them!", s.Run("tap btnstage_tournament", "wait 2", "show"));
        StartTournament(s);
        // A ship that follows the waves past the end of the first lap: the waves come again, their
        // enemies twice as tough (30 in the scene), and the stage goes on.
        string screen = s.Run("touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 230 300", "wait 6",
            "touch move 500 300", "wait 7", "show");
        Assert.Contains("[screen] Stage_Tournament1", screen);
        Assert.Contains("enemy EnemyRight 60", screen);
        Assert.DoesNotContain("completed", screen);
        // Each lap scrolls a little faster.
        dynamic camera = s.Get<object>("GameCamera", "singleton");
        Assert.True(camera.m_fTargetSpeed > camera.Speed);
    }

    [Fact]
    public void TheTournamentStageOpensWithEnoughFriendsShowsItsTimeAndFriendsAndClosesWhenTimeRunsOut()
    {
        System.DateTime end = System.DateTime.Now.AddSeconds(40);
        Session s = InTournament(40.0 / 3600, "cid", "dan", "local-player");
        // The tournament's scores on the server, the player's among them.
        Report(s, "tournamentA:1:GLOB", "anna", 9000);
        Report(s, "tournamentA:1:GLOB", "bob", 3000);
        Report(s, "tournamentA:1:GLOB", "cid", 1000);
        Report(s, "tournamentA:1:GLOB", "local-player", 5000);
        // Four friends play the game: the tournament is shown but locked.
        string screen = s.Run("tap btnstage_tournament", "wait 2", "show");
        Assert.Contains("PopUpTournamentsDetails/Locked/Friends: 4 / 5", screen);

        // A fifth friend's score, seen when the leaderboards load again: open, with its time and the nearest friends.
        Report(s, "GlobalHS", "eve", 100);
        s.Run("tap btnstage_1", "wait 1", "tap BtnGameCenter", "wait 3", "tap BtnBack", "wait 2");
        screen = s.Run("tap btnstage_tournament", "wait 2", "show");
        Assert.Contains("Unlocked/TimeDescription: TOURNAMENT ENDS IN", screen);
        Assert.Matches("Unlocked/Timer: 0:00:[0-4][0-9]", screen);
        Assert.Contains("Friend1/Alias: ANNA", screen);
        Assert.Contains("Friend3/Alias: BOB", screen);
        Assert.Contains("Friend2/Rank: 2\n  PopUpStageDetails/PopUpTournamentsDetails/Friend2/Alias: PILOT\n  PopUpStageDetails/PopUpTournamentsDetails/Friend2/Score: 5000", screen.Replace("\r", ""));
        Assert.Contains("BtnGO/State: GO", screen);

        // Its time runs out: the stage closes and the ring counts to the next one.
        System.Threading.Thread.Sleep(end - System.DateTime.Now + System.TimeSpan.FromSeconds(1));
        screen = s.Run("wait 2", "show");
        Assert.Contains("Unlocked/TimeDescription: NEXT TOURNAMENT STARTS IN", screen);
        Assert.Contains("BtnGO/State: NOT ACTIVE", screen);
    }

    [Fact]
    public void TournamentTimesComeFromTheServerAndCountToTheEndOrToTheNextStart()
    {
        // Running for an hour, two more to go: active, the time left counts to the end, its board is its own.
        Session s = new Session(Folder(1, 2));
        s.Run("wait 1");
        object t = s.Get<object>("Tournament", "singleton");
        Assert.True((bool)s.Call("Tournament", "getTournamentisActive", t));
        Assert.InRange(((System.TimeSpan)s.Call("Tournament", "getTimeSpan", t)).TotalMinutes, 119, 120);
        Assert.Equal(3, ((System.TimeSpan)s.Call("Tournament", "getTotalTimeSpan", t)).TotalHours, 2);
        Assert.Equal(1, (int)s.Call("Tournament", "LeaderboardID", t));

        // Starting in an hour: not active, counting to the start over the gap since the previous one ended.
        s = new Session(Folder(-1, 2));
        s.Run("wait 1");
        t = s.Get<object>("Tournament", "singleton");
        Assert.False((bool)s.Call("Tournament", "getTournamentisActive", t));
        Assert.InRange(((System.TimeSpan)s.Call("Tournament", "getTimeSpan", t)).TotalMinutes, 59, 60);
        Assert.Equal(24, ((System.TimeSpan)s.Call("Tournament", "getTotalTimeSpan", t)).TotalHours, 2);
        // The board of the last one that ended, the first board when there is none before it.
        Assert.Equal(1, (int)s.Call("Tournament", "LeaderboardID", t));

        // Ended an hour ago, the next one twelve hours after it: not active, counting to the next start over that gap.
        s = new Session(Folder(3, -1, Friends, 12));
        s.Run("wait 1");
        t = s.Get<object>("Tournament", "singleton");
        Assert.False((bool)s.Call("Tournament", "getTournamentisActive", t));
        Assert.InRange(((System.TimeSpan)s.Call("Tournament", "getTimeSpan", t)).TotalHours, 10.9, 11);
        Assert.Equal(12, ((System.TimeSpan)s.Call("Tournament", "getTotalTimeSpan", t)).TotalHours, 2);
    }

}
