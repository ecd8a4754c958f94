using System.Linq;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// A later run (the intro played) that starts a stage as a player does: the main menu, stage
    /// selection, the stage's button and GO, the news, then the ship's equipment, where charges
    /// are bought with the stars saved for them; the magnet at the shop level given (-1: not bought).
    /// </summary>
    static Session StartStage(string button = "btnstage_1", int charges = 0, int control = 0, int magnet = -1)
    {
        Session s = new Session();
        s.Call("SaveGame", "set_UpgradeLevelMagnet", null, magnet);
        s.Call("GameSettings", "set_ControlType", null, System.Enum.ToObject(s.Type("GameSettings+EControlType"), control));
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("PlayerPrefsWrapper", "SetIntCloud", null, "StageB1Status", 1);
        // For charges: the power-ups unlocked in the shop, and the stars to buy them.
        foreach (string power in new[] { "LaserEnergy", "MegaBomb", "EnergyShield" }) if (charges > 0) s.Call("SaveGame", "set_UpgradeLevel" + power, null, 0);
        s.Call("SaveGame", "set_CurrentNumCollectedStars", null, 200);
        s = s.Restart().ToStageSelection();
        s.Run("tap " + button, "wait 1", "tap BtnGO", "wait 6", "tap BtnNext", "wait 1");
        for (int i = 0; i < charges; i++) s.Run("tap plus_laser", "tap plus_mega_bomb", "tap plus_energy_shield");
        s.Run("tap BtnClose");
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
        Session s = StartStage();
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
    public void AnEquippedMagnetRunsOutAndABossDownedByOneHitTakesItsHealthPanelAlong()
    {
        // The magnet bought in the shop is on as the stage starts, for its level's 10 s.
        Session s = StartStage(magnet: 0);
        object player = s.Get<object>("Player", "singleton");
        dynamic magnet = player.GetType().GetField("m_COMagnet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(player);
        s.Run("wait 2");
        Assert.True(magnet.IsActive);
        s.Run(s_Mover.Take(5).Append("wait 4").ToArray());
        Assert.False(magnet.IsActive);
        // The boss's hull is just open: the ship hits it, steps aside, and its health panel fades
        // out, when one hit takes it down.
        s.Run("touch move 100 300", "wait 3");
        dynamic boss = s.Type("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(System.Type) }).Invoke(null, new object[] { s.Type("Boss") });
        Assert.InRange((int)boss.Health, 76, 149);
        boss.TakeDamage(1000f);
        Assert.Contains("completed", s.Run("wait 3", "show"));
        var live = (System.Collections.IEnumerable)s.Type("UnityEngine.Engine").GetMethod("LiveObjects", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
        Assert.DoesNotContain(live.Cast<dynamic>(), go => go.name == "EnemyPanel");
    }

    [Fact]
    public void TheFirstRunPlaysTheIntroStageThenGoesOnToTheMainMenu()
    {
        Session s = new Session();
        Assert.Contains("[screen] Stage_0", s.Run("wait 3", "show"));
        Assert.Contains("ship at", s.Run("wait 6", "show"));
        Assert.Contains("dialog DialogStartMenu", s.Run("wait 30", "show"));
        Assert.True(s.Get<bool>("SaveGame", "IsIntroPlayed"));
        // The intro's show ship leaves the save's own upgrade levels: a new save's, in the shop's tutorial after stage 1.
        s.Call("SaveGame", "set_ShowTutorial", null, 1);
        string shop = s.Restart().ToStageSelection().Run("tap BtnSHOP", "wait 3", "tap BtnResume", "wait 1", "show");
        Assert.Contains("dialog DialogUpgradeShop [Scroll, plus_shield]", shop);
        Assert.Contains("SingleShot/Quads: ..........", shop);
        Assert.Contains("DoubleShot/Quads: ----------", shop);
        Assert.Contains("Laser/Quads: ----------", shop);
        Assert.Contains("Magnet/Quads: ----------", shop);
    }

    [Fact]
    public void EnemyHitsTakeTheShieldFirstThenALifeUntilTheGameIsOver()
    {
        // A ship that picks up the fire-rate bonus in the middle, then keeps to the left wave's line of fire.
        Session s = StartStage();
        string hit = s.Run("touch down 366 300", "wait 5.5", "touch move 300 300", "wait 1", "show");
        Assert.True(Number(hit, "shield") < 100);
        Assert.Equal(1, Number(hit, "lives"));
        Assert.Contains("SingleShot rate 1", hit);
        string over = s.Run("wait 8", "show");
        Assert.Equal(0, Number(over, "lives"));
        Assert.Contains(", over", over);
        // The lost ship dropped its fire-rate pickups and keeps no level of them.
        Assert.Equal(0, (int)((dynamic)s.Get<object>("Player", "singleton")).GetSingleShotFireRate());
    }

    [Fact]
    public void ThePowerUpButtonsShowWhenTheFingerLiftsAndFireTheSavedCharges()
    {
        Session s = StartStage(charges: 2);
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
        Session s = StartStage();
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

    [Fact]
    public void TheBonusStagePlaysTheSameWayWithItsCombosAndEndsWhenAllItsEnemiesAreDestroyed()
    {
        Session bonus = StartStage("btnstage_b1");
        string end = bonus.Run("wait 20", "show");
        Assert.Contains("[screen] Stage_Bonus1", end);
        Assert.Contains("completed", end);
        Assert.True(Number(end, "points") > 700 && Number(end, "stars") > 0);
        // Ten kills in a row reached the first combo level.
        Assert.Contains("ComboBar/ComboLevel: NICE", end);
        // On its way it picked up the bonuses lying in the middle: a life, a charge each, saved.
        Assert.Equal(2, Number(end, "lives"));
        Assert.Equal(1, Number(end, "mega bomb"));
        Assert.Equal(1, bonus.Get<int>("SaveGame", "CollectedNumEnergyShield"));
    }

    [Fact]
    public void TouchMovesTheShipByEachControlSchemeAndKeysToo()
    {
        // Relative touch: the ship keeps its place on touch down and follows the finger's moves.
        Session s = StartStage(control: 1);
        int x = ShipX(s.Run("wait 2", "touch down 100 300", "wait 0.3", "show"));
        Assert.True(x > 300);
        Assert.True(ShipX(s.Run("touch move 300 300", "wait 0.3", "show")) > x + 150);
        // Joystick: a finger on the stick's zone in the lower left pushes the ship its way.
        s = StartStage(control: 2);
        x = ShipX(s.Run("wait 2", "touch down 160 200", "wait 0.3", "show"));
        Assert.True(ShipX(s.Run("touch move 280 200", "wait 0.3", "show")) > x + 100);
        x = ShipX(s.Run("touch up 280 200", "show"));
        Assert.True(ShipX(s.Run("key LeftArrow", "show")) < x);
    }
}
