using System.Linq;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

/// <summary> The server's features (switches, news, promotions, VIP, push, counters). </summary>
public class ServicesTests
{
    static object Host(Session s) { return typeof(Session).GetField("m_Host", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s); }
    static dynamic Server(Session s) { return Host(s).GetType().GetProperty("Server").GetValue(Host(s)); }
    static JsonNode Stored(Session s) { return JsonNode.Parse(File.ReadAllText(Path.Combine(s.Folder, "server.json"))); }
    static object Singleton(Session s, string type)
    {
        return s.Type("TSingleton`1").MakeGenericType(s.Type(type)).GetProperty("singleton").GetValue(null);
    }

    /// <summary> The program's first run up to the intro stage, where the stage scene's objects are. </summary>
    static Session InStage(Session s = null)
    {
        s = s ?? new Session();
        s.Run("wait 3");
        return s;
    }

    /// <summary> A save past the intro and the tutorial with stages 1 to n done, all their medals won. </summary>
    static Session Saved(int stagesDone, Session s = null)
    {
        s = s ?? new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        for (int n = 1; n <= stagesDone; n++)
        {
            s.Call("PlayerPrefsWrapper", "SetIntCloud", null, "Stage" + n + "Status", 2);
            for (int m = 0; m < 9; m++) s.Call("PlayerPrefsWrapper", "SetIntCloud", null, $"MIS_{n}_{m / 3}_{m % 3}", 1);
        }
        return s;
    }

    static JsonNode Counter(Session s, int stage) { return Stored(s)["Counters"]?["counter:poll_level" + stage]; }

    [Fact]
    public void StartAsksTheServerForItsSwitchesAndPollVotesCountOnItOnlyWhenCountersAreOn()
    {
        // Stages 1 to 6 done: stage 7 opens by a poll of the players. Counters are off.
        Session s = Saved(6);
        Server(s).SetConfig(new[] { "news" });
        s = s.Restart().ToStageSelection();
        Assert.True(s.Get<bool>("NetConfig", "News"));
        Assert.False(s.Get<bool>("NetConfig", "Counters"));
        Assert.Contains("Poll/Sector: SECTOR 7: VOTE TO OPEN IT", s.Run("wait 1", "tap btnstage_7", "wait 1", "show"));
        s.Run("tap BtnPollVoteYES", "wait 1");
        Assert.Null(Counter(s, 7));

        // Counters on, stage 7 done since: the vote for stage 8 reaches the server.
        Server(s).SetConfig(new[] { "news", "counters" });
        s = Saved(7, s.Restart()).Restart().ToStageSelection();
        Assert.True(s.Get<bool>("NetConfig", "Counters"));
        s.Run("wait 1", "tap btnstage_8", "wait 1", "tap BtnPollVoteYES", "wait 1");
        Assert.Equal(1, (int)Counter(s, 8));
        Assert.Null(Counter(s, 7));

        // The server down (stopped, the scenes started afresh): the game keeps the switches it last had.
        Server(s).SetConfig(new string[0]);
        s.Call("Host", "Stop", Host(s));
        s.Call("UnityEngine.Engine", "LoadScene", null, "Title");
        s.Run("frames 2");
        Assert.True(s.Get<bool>("NetConfig", "Counters"));
    }

    [Fact]
    public void BeatingAStageFailedBeforeSendsNewsToFriendsAndAFriendsNewsShowsAfterGo()
    {
        // A friend who plays (her score on the server) with her news waiting there; the news
        // switch on; news downloaded once before (the first download only marks it).
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "friends.txt"), "anna | Anna | 12500\n");
        File.WriteAllText(Path.Combine(folder, "server.json"), "{\"Config\": [\"news\"], \"News\": {\"local-player\": {\"anna\": \"{\\\"uid\\\":\\\"anna\\\",\\\"typ\\\":0,\\\"s\\\":2,\\\"d\\\":1,\\\"n\\\":4}\"}}}");
        Session s = Saved(0, new Session(folder));
        Server(s).ReportScore("GlobalHS", "anna", 12500L);
        s.Call("PlayerPrefsWrapper", "SetInt", null, "NewsFirstTime", 1);
        // Signed in through the friends dialog; GO shows her news.
        s = s.Restart().ToStageSelection();
        s.Run("wait 1", "tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 2", "tap BtnBack", "wait 2");
        Assert.Contains("News: Anna beat stage 2 on NORMAL after 4 tries!", s.Run("tap BtnGO", "wait 6", "show"));

        // Stage 1 lost twice (held under the enemies' fire; then the summary and the friends to
        // beat lead back to stage selection), then beaten.
        for (int i = 0; i < 2; i++)
        {
            Assert.Contains(", over", s.Run("tap BtnNext", "wait 1", "tap BtnClose", "wait 1", "touch down 440 300", "wait 12", "touch up 440 300", "show"));
            s.Run("tap BtnCollect", "wait 10", "tap BtnNextStage", "wait 10", "tap BtnNext", "wait 5", "tap BtnGO", "wait 6");
        }
        s.Run("tap BtnNext", "wait 1", "tap BtnClose", "wait 1");
        Assert.Null(Stored(s)["News"]["anna"]);
        Assert.Contains(", completed", s.Run("touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 365 300", "wait 25", "show"));
        s.Run("wait 5");
        JsonNode sent = JsonNode.Parse((string)Stored(s)["News"]["anna"]["local-player"]);
        Assert.Equal(1, (int)sent["s"]);
        Assert.Equal(2, (int)sent["n"]);
    }

    [Fact]
    public void AcceptingPushInTheFriendsDialogPostsTheHashedToken()
    {
        Session s = Saved(0).Restart().ToStageSelection();
        s.Run("wait 1", "tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 2", "tap BtnActivatePush", "wait 1", "tap BtnNotificationYes", "wait 2");
        JsonObject tokens = Stored(s)["PushTokens"].AsObject();
        Assert.Single(tokens);
        JsonNode token = tokens.First().Value;
        Assert.Equal("registertokenandroid", (string)token["path"]);
        Assert.Equal(s.Call("SHA1", "Hash", null, (string)token["token"]), (string)token["hash"]);
        Assert.Equal(1, s.Call("PlayerPrefsWrapper", "GetInt", null, "PushTokenSent", 0));
    }

    [Fact]
    public void ADuePromotionHalvesItsPriceInTheShopAndTheVipComesOnlyOnThePromotedStage()
    {
        // Promotions are the device's own: going to the background the game plans some for the
        // coming days in the save (Promocja0..4); one that is due when the app opens is taken.
        string now(int minutes) => System.DateTime.Now.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm");
        void Due(Session p, int type, int stage) => p.Call("PlayerPrefsWrapper+SecurePrefs", "SetString", null, "Promocja0",
            "{\"typ\":" + type + ",\"start_time\":\"" + now(-5) + "\",\"end_time\":\"" + now(60) + "\",\"stage\":" + stage + "}");
        Session s = Saved(1);
        s.Call("SaveGame", "set_CurrentNumCollectedStars", null, 500);
        Due(s, 8, 2);
        s = s.Restart().ToStageSelection();
        string shown = s.Run("wait 1", "show");
        Assert.Contains("Stages/Stage2/Vip: VIP", shown);
        Assert.DoesNotContain("Stage1/Vip", shown);
        Assert.Contains("Shield/plus_shield/Price: 19", s.Run("tap BtnSHOP", "wait 2", "show"));
        Assert.DoesNotContain("Vip(Clone)", s.Run("tap BtnClose", "wait 2", "tap btnstage_1", "tap BtnGO", "wait 6", "show"));
        s.Run("tap BtnNext", "wait 1", "tap BtnClose", "wait 4", "key back", "wait 1", "tap BtnMainMenu", "wait 1", "tap BtnYes", "wait 3");
        Assert.Contains("Vip(Clone)/Label: VIP", s.Run("tap btnstage_2", "wait 1", "tap BtnGO", "wait 6", "show"));

        // Half the shield's price, in the shop.
        Due(s, 0, 0);
        s = s.Restart().ToStageSelection();
        Assert.Contains("Shield/plus_shield/Price: 9", s.Run("tap BtnSHOP", "wait 2", "show"));
    }
}
