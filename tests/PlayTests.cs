using System.Linq;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// A stage as the game starts it once stage selection fires EventStartStage (a later run, with
    /// the intro played): the stage scene loaded, then the start.
    /// </summary>
    static Session StartStage(int stage)
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("GameSettings", "set_SelectedStage", null, stage);
        s.Call("UnityEngine.Engine", "LoadScene", null, "Stage_" + stage);
        s.Run("frames 2");
        ((System.Delegate)s.Get<object>("DialogSelectStage", "EventStartStage")).DynamicInvoke();
        return s;
    }

    static int Number(string screen, string word)
    {
        string line = screen.Split('\n').First(l => l.StartsWith("stage:")).Substring(6);
        string part = line.Split(',').First(p => p.Trim().StartsWith(word)).Trim();
        return int.Parse(part.Split(' ').Last().TrimEnd('%'));
    }

    static int ShipX(string screen)
    {
        return int.Parse(screen.Split('\n').First(l => l.Trim().StartsWith("ship at")).Trim().Substring(8).Split(',')[0]);
    }

    [Fact]
    public void AStageFliesTheShipInMovesByKeysAndTouchAndEndsWhenTheBossIsDestroyed()
    {
        Session s = StartStage(1);
        string flying = s.Run("wait 3", "show");
        int x = ShipX(flying);
        Assert.True(ShipX(s.Run("key RightArrow", "wait 0.5", "show")) > x);
        Assert.True(ShipX(s.Run("touch down 100 300", "wait 0.5", "touch up 100 300", "show")) < x);
        // A finger held down flies on; lifting it slows time down and shows the power-up buttons.
        string end = s.Run("touch down 365 300", "wait 40", "show");
        Assert.Contains("completed", end);
        Assert.True(Number(end, "points") > 5000 && Number(end, "stars") > 0);
    }

    [Fact]
    public void TheFirstRunPlaysTheIntroStageThenGoesOnToTheMainMenu()
    {
        Session s = new Session();
        Assert.Contains("[screen] Stage_0", s.Run("wait 3", "show"));
        Assert.Contains("ship at", s.Run("wait 6", "show"));
        Assert.Contains("dialog DialogStartMenu", s.Run("wait 30", "show"));
        Assert.True(s.Get<bool>("SaveGame", "IsIntroPlayed"));
    }
}
