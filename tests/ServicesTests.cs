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
}
