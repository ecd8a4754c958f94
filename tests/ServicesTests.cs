using System.Linq;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

/// <summary> The server's features (switches, news, promotions, VIP, push, counters), purchases and ads. </summary>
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

    [Fact]
    public void StartAsksTheServerForItsSwitchesAndKeepsTheLastOnesWhenItIsDown()
    {
        Session s = new Session();
        Server(s).SetConfig(new[] { "news", "counters" });
        s = s.Restart();
        s.Run("frames 2");
        Assert.True(s.Get<bool>("NetConfig", "News"));
        Assert.False(s.Get<bool>("NetConfig", "Tournaments"));
        s.Call("HerokuStatistics", "CounterInc", null, "counter:poll_level2");
        s.Run("frames 2");
        Assert.Equal(1, (int)Stored(s)["Counters"]["counter:poll_level2"]);

        // Counters switched off: the server hears no more; then the server goes down and the
        // game, loaded again, keeps the switches it last had.
        Server(s).SetConfig(new string[0]);
        s = s.Restart();
        s.Run("frames 2");
        Assert.False(s.Get<bool>("NetConfig", "Counters"));
        s.Call("HerokuStatistics", "CounterInc", null, "counter:poll_level2");
        s.Run("frames 2");
        Assert.Equal(1, (int)Stored(s)["Counters"]["counter:poll_level2"]);
        Server(s).SetConfig(new[] { "news" });
        s = s.Restart();
        s.Run("frames 2");
        Server(s).SetConfig(new string[0]);
        s.Call("Host", "Stop", Host(s));
        s.Call("UnityEngine.Engine", "LoadScene", null, "Title");
        s.Run("frames 2");
        Assert.True(s.Get<bool>("NetConfig", "News"));
    }

    [Fact]
    public void BeatingAStageFailedBeforeSendsNewsToFriendsAndAFriendsNewsShowsAfterGo()
    {
        // A friend who plays (her score on the server) with her news waiting there, and three failed
        // tries of stage 1 in the save (GameNews's own count; a typed fail needs the game panel's quit).
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "friends.txt"), "anna | Anna | 12500\n");
        File.WriteAllText(Path.Combine(folder, "server.json"), "{\"Config\": [\"news\"], \"News\": {\"local-player\": {\"anna\": \"{\\\"uid\\\":\\\"anna\\\",\\\"typ\\\":0,\\\"s\\\":2,\\\"d\\\":1,\\\"n\\\":4}\"}}}");
        Session s = new Session(folder);
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        s.Call("PlayerPrefsWrapper", "SetString", null, "News", "{\"S1D1D\":3}");
        s.Call("PlayerPrefsWrapper", "SetInt", null, "NewsFirstTime", 1);
        s = s.Restart();
        Server(s).ReportScore("GlobalHS", "anna", 12500L);
        // Signed in through the leaderboards; GO shows her news, then stage 1 is flown to its end.
        s.ToStageSelection().Run("wait 3", "tap BtnGameCenter", "wait 2", "tap BtnAndroidLogInFb", "wait 2", "tap BtnBack", "wait 2");
        string news = s.Run("tap BtnGO", "wait 5", "show");
        Assert.Contains("News: Anna beat stage 2 on NORMAL after 4 tries!", news);
        s.Run("tap BtnNext", "wait 1", "tap BtnClose", "wait 3", "touch down 365 300", "wait 0.5", "touch up 365 300", "wait 45");
        JsonNode sent = JsonNode.Parse((string)Stored(s)["News"]["anna"]["local-player"]);
        Assert.Equal(1, (int)sent["s"]);
        Assert.Equal(3, (int)sent["n"]);
    }

    [Fact]
    public void PushRegistrationPostsTheHashedToken()
    {
        Session s = InStage();
        s.Call("IDGameCenterWrapper", "LoginToGameCenter", Singleton(s, "IDGameCenterWrapper"));
        s.Call("PushNotifications", "Register", s.Get<object>("PushNotifications", "singleton"));
        s.Run("wait 2");
        JsonObject tokens = Stored(s)["PushTokens"].AsObject();
        Assert.Single(tokens);
        JsonNode token = tokens.First().Value;
        Assert.Equal("registertokenandroid", (string)token["path"]);
        Assert.Equal(s.Call("SHA1", "Hash", null, (string)token["token"]), (string)token["hash"]);
        Assert.Equal(1, s.Call("PlayerPrefsWrapper", "GetInt", null, "PushTokenSent", 0));
    }

    [Fact]
    public void PromotionHalvesItsPriceAndTheVipComesOnlyOnThePromotedStage()
    {
        Session s = InStage();
        object promo = s.Get<object>("Promocje", "singleton");
        string now(int minutes) => System.DateTime.Now.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm");
        s.Call("PlayerPrefsWrapper+SecurePrefs", "SetString", null, "Promocja0", "{\"typ\":0,\"start_time\":\"" + now(-5) + "\",\"end_time\":\"" + now(60) + "\",\"stage\":0}");
        s.Call("Promocje", "OnApplicationPause", promo, false);
        Assert.True((bool)s.Call("Promocje", "IsDiscountAvailable", promo, "ShipEqipmentPrice_Shield"));
        Assert.False((bool)s.Call("Promocje", "IsDiscountAvailable", promo, "ShipEqipmentPrice_Laser"));

        s.Call("PlayerPrefsWrapper+SecurePrefs", "SetString", null, "Promocja1", "{\"typ\":8,\"start_time\":\"" + now(-5) + "\",\"end_time\":\"" + now(60) + "\",\"stage\":2}");
        s.Call("Promocje", "OnApplicationPause", promo, false);
        s.Call("GameSettings", "set_SelectedStage", null, 1);
        s.Call("UnityEngine.Engine", "LoadScene", null, "Stage_1");
        Assert.DoesNotContain("Label: VIP", s.Run("frames 2", "show"));
        s.Call("GameSettings", "set_SelectedStage", null, 2);
        s.Call("UnityEngine.Engine", "LoadScene", null, "Stage_2");
        Assert.Contains("Vip(Clone)/Label: VIP", s.Run("frames 2", "show"));
    }

    [Fact]
    public void PurchasesEndUnpaidUnlessTheBillingServicePays()
    {
        // A thousand stars spent in the shop show its in-app button.
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_StarsSpentInShop", null, 1000);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        s = s.Restart().ToStageSelection();
        string shown = s.Run("tap BtnSHOP", "wait 2", "tap BtnIAP", "wait 2", "show");
        Assert.Contains("[ad] AdMob banner shows", s.Output.ToString());
        Assert.Contains("dialog DialogIAP [BtnRemoveAds, BtnStarsMultiplier, BtnHangarUpgrade, BtnBack]", shown);
        shown = s.Run("tap BtnRemoveAds", "tap BtnStarsMultiplier", "tap BtnHangarUpgrade", "frames 2", "show");
        Assert.Contains("RemoveAds: $1.99", shown);
        Assert.Contains("HangarUpgrade: $0.99", shown);
        Assert.False(s.Get<bool>("BillingManager", "IAPRemoveAds"));
        Assert.False(s.Get<bool>("BillingManager", "IAPHangarUpgrade"));

        s.Call("GoogleIAB", "SetPurchaseAnswerForTest", null, true);
        Assert.Contains("RemoveAds: OWNED", s.Run("tap BtnRemoveAds", "frames 2", "show"));
        s = s.Restart().ToStageSelection();
        shown = s.Run("tap BtnSHOP", "wait 2", "tap BtnIAP", "wait 2", "show");
        Assert.Contains("RemoveAds: OWNED", shown);
        Assert.Contains("StarsMultiplier: $2.99", shown);
        Assert.DoesNotContain("[ad]", s.Output.ToString());
    }

    [Fact]
    public void TheAdButtonOfAnEmptyHangarGivesAPlaneThroughVungleUpToItsLimit()
    {
        // An empty hangar with four of the five ads already watched in the last hours.
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "HangarNumPlanes", 0);
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "VG_AdsDisplayed", 4);
        s.Call("PlayerPrefsWrapper", "SetStringSecure", null, "VG_AdsDisplayTime", System.DateTime.Now.ToString("yyyy/MM/dd/HH/mm"));
        s = s.Restart().ToStageSelection();
        string shown = s.Run("wait 1", "show");
        Assert.Contains("BtnGO/State: NO PLANES", shown);
        Assert.Contains("FullScreenAds/Watch: WATCH AN AD FOR A PLANE?", s.Run("tap BtnAdsForShip", "wait 1", "show"));
        shown = s.Run("tap BtnAdsShow", "wait 3", "show");
        Assert.Contains("[ad] Vungle rewarded video ad plays", s.Output.ToString());
        Assert.Contains("Hangar/Planes: 01/5", shown);
        Assert.Contains("BtnGO/State: GO", shown);

        // The fifth ad was the last one for now: the button of an empty hangar is off.
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "HangarNumPlanes", 0);
        s = s.Restart().ToStageSelection();
        shown = s.Run("wait 1", "show");
        Assert.Contains("Hangar/Planes: 00/5", shown);
        Assert.DoesNotContain("BtnAdsForShip,", shown);
        Assert.DoesNotContain("FullScreenAds/Watch", s.Run("tap BtnAdsForShip", "wait 1", "show"));
    }

    [Fact]
    public void AdsShowThroughTheAdaptersUntilAdsAreRemoved()
    {
        Session s = InStage();
        object ads = Singleton(s, "IDAdsManager");
        s.Call("IDAdsManager", "InitAds", ads);
        s.Call("IDAdsManager", "RequestAd", null, "UpgradeShop", 0f);
        s.Run("frames 3");
        int start = s.Output.ToString().Length;
        s.Call("IDAdsManager", "ShowAd", null, "UpgradeShop");
        s.Call("IDAdsManager", "ShowAd", null, "StageSelector");
        s.Run("frames 4");
        string played = s.Output.ToString().Substring(start);
        Assert.Contains("[ad] AdMob banner shows", played);
        Assert.Contains("[ad] Chartboost interstitial plays at StageSelector", played);

        s.Call("GoogleIAB", "SetPurchaseAnswerForTest", null, true);
        s.Call("IDInAppManager", "PurchaseProduct", Singleton(s, "IDInAppManager"), "remove_ads");
        start = s.Output.ToString().Length;
        s.Call("IDAdsManager", "ShowAd", null, "StageSelector");
        s.Run("frames 4");
        Assert.DoesNotContain("[ad]", s.Output.ToString().Substring(start));
    }
}
