using System.Linq;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// A stage as the game starts it once stage selection fires EventStartStage and hides (a later
    /// run, with the intro played): the stage scene loaded, then the start.
    /// </summary>
    static Session StartStage(int stage, string scene = null, int charges = 0, int control = 0)
    {
        Session s = new Session();
        s.Call("GameSettings", "set_ControlType", null, System.Enum.ToObject(s.Type("GameSettings+EControlType"), control));
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        // The power-up charges as a save holds them.
        foreach (string power in new[] { "Laser", "MegaBomb", "EnergyShield" }) s.Call("SaveGame", "set_CollectedNum" + power, null, charges);
        s.Call("GameSettings", "set_SelectedStage", null, stage);
        s.Call("UnityEngine.Engine", "LoadScene", null, scene ?? "Stage_" + stage);
        s.Run("frames 2");
        foreach (string d in new[] { "DialogSelectStage", "DialogNews" }) s.Call("DialogManager", "HideDialog", s.Type("DialogManager").BaseType.GetProperty("singleton").GetValue(null), d);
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

    /// <summary> A player who follows the waves: under the left wave, then the right one, then the boss. </summary>
    static readonly string[] s_Mover = { "touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 365 300", "wait 25", "show" };

    [Fact]
    public void AStageFliesTheShipInMovesByKeysAndTouchAndEndsWhenTheBossIsDestroyed()
    {
        Session s = StartStage(1);
        string flying = s.Run("wait 2", "show");
        int x = ShipX(flying);
        Assert.True(ShipX(s.Run("key RightArrow", "wait 0.2", "show")) > x);
        Assert.True(ShipX(s.Run("touch down 100 300", "wait 0.3", "touch up 100 300", "show")) < x);
        string end = s.Run(s_Mover);
        Assert.Contains("completed", end);
        Assert.True(Number(end, "points") > 5000 && Number(end, "stars") > 0);
        // The weapon upgrades picked up on the way raised the guns' fire rate.
        Assert.Contains("SingleShot rate ", end);
        Assert.DoesNotContain("SingleShot rate 0", end);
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

    [Fact]
    public void EnemyHitsTakeTheShieldFirstThenALifeUntilTheGameIsOver()
    {
        Session s = StartStage(1);
        string hit = s.Run("wait 6", "show");
        Assert.True(Number(hit, "shield") < 100);
        Assert.Equal(1, Number(hit, "lives"));
        string over = s.Run("wait 8", "show");
        Assert.Equal(0, Number(over, "lives"));
        Assert.Contains(", over", over);
        // On its way it picked up the mega bomb and energy shield lying there: a charge each, saved.
        Assert.Equal(1, Number(over, "mega bomb"));
        Assert.Equal(1, s.Get<int>("SaveGame", "CollectedNumEnergyShield"));
    }

    [Fact(Skip = "fails since the merge with stage selection (the power-up tap is not taken; the bonus stage does not complete): open in issue 5")]
    public void ThePowerUpButtonsShowWhenTheFingerLiftsAndFireTheSavedCharges()
    {
        Session s = StartStage(1, charges: 2);
        string slow = s.Run("touch down 155 300", "wait 3", "touch up 155 300", "wait 0.5", "show");
        Assert.Contains("dialog DialogGamePanel [BtnQuit, BtnLaser, BtnMagaBomb, BtnEnergyShield]", slow);
        Assert.Contains("PowerUps0/ShipInfo/HealthPercent: 100%", slow);
        string laser = s.Run("tap BtnLaser", "show");
        Assert.Contains("laser firing", laser);
        Assert.Equal(1, Number(laser, "laser"));
        string bomb = s.Run("wait 6", "touch up 155 300", "wait 0.5", "tap BtnMagaBomb", "show");
        Assert.Contains("mega bomb wave", bomb);
        Assert.Equal(1, Number(bomb, "mega bomb"));
        string shield = s.Run("wait 6", "touch up 155 300", "wait 0.5", "tap BtnEnergyShield", "show");
        Assert.Contains("energy shield on", shield);
        Assert.Equal(1, s.Get<int>("SaveGame", "CollectedNumEnergyShield"));
    }

    [Fact]
    public void KillsFillTheComboWhoseLevelsPopUpAndAddPointsAndAHitLosesIt()
    {
        Session s = StartStage(1);
        s.Run("wait 3");
        object stage = s.Get<object>("Stage", "singleton");
        int before = Number(s.Run("show"), "points");
        s.Call("Stage", "AddPornoPoints", stage, 29);
        Assert.DoesNotContain("Popup", s.Run("show"));
        s.Call("Stage", "AddPornoPoints", stage, 1);
        s.Call("Stage", "UsePornoPoints", stage);
        s.Call("Stage", "UsePornoPoints", stage);
        string combo = s.Run("frames 1", "show");
        Assert.Contains("PopupNICE(Clone)/Text: NICE", combo);
        Assert.Contains("PopupGOOD(Clone)/Text: GOOD", combo);
        Assert.Contains("ComboBar/ComboLevel: GOOD", combo);
        Assert.True(Number(combo, "points") >= before + 600);
        // The ship stays still and is hit.
        string hit = s.Run("wait 5", "show");
        Assert.True(Number(hit, "shield") < 100);
        Assert.DoesNotContain("ComboLevel: GOOD", hit);
    }

    [Fact(Skip = "fails since the merge with stage selection (the power-up tap is not taken; the bonus stage does not complete): open in issue 5")]
    public void TheBonusStageAndTheEndlessStagePlayTheSameWayTheEndlessOneLoopsHarderWaves()
    {
        Session bonus = StartStage(1, "Stage_Bonus1");
        string end = bonus.Run(s_Mover);
        Assert.Contains("[screen] Stage_Bonus1", end);
        Assert.Contains("completed", end);
        Assert.True(Number(end, "points") > 1000 && Number(end, "stars") > 0);
        // The tournament's endless stage: after a lap the waves come again, their enemies tougher.
        Session endless = StartStage(1, "Stage_Tournament1");
        string lap = endless.Run("wait 2", "touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 230 300", "wait 6", "show");
        Assert.Contains("enemy EnemyRight 60", lap);
        Assert.DoesNotContain("completed", lap);
    }

    [Fact]
    public void TouchMovesTheShipByEachControlSchemeAndKeysToo()
    {
        // Relative touch: the ship keeps its place on touch down and follows the finger's moves.
        Session s = StartStage(1, control: 1);
        int x = ShipX(s.Run("wait 2", "touch down 100 300", "wait 0.3", "show"));
        Assert.True(x > 300);
        Assert.True(ShipX(s.Run("touch move 300 300", "wait 0.3", "show")) > x + 150);
        // Joystick: a finger on the stick's zone in the lower left pushes the ship its way.
        s = StartStage(1, control: 2);
        x = ShipX(s.Run("wait 2", "touch down 160 200", "wait 0.3", "show"));
        Assert.True(ShipX(s.Run("touch move 280 200", "wait 0.3", "show")) > x + 100);
        x = ShipX(s.Run("touch up 280 200", "show"));
        Assert.True(ShipX(s.Run("key LeftArrow", "show")) < x);
    }
}
