/*
 * Drives the upgrade shop through the game's own screens and checks stars, prices, upgrade levels
 * and how the ship is armed. Each test writes a save through SaveGame's setters, then restarts on
 * the same folder so the game starts from that save, and goes from stage selection into the shop.
 * Checks read either the scene text that Run returns after "show" or the game's static state,
 * taken by reflection from the session's own copies of SaveGame and Player. Restart returns a new
 * Session, so every caller reassigns its variable before going on.
 */
using System.Reflection;
using Xunit;

public class ShopTests
{
    /// <summary> A player whose save holds these stars (and tutorial state), in the shop opened from stage selection. </summary>
    static Session Shop(int stars, int tutorial = 0)
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_CurrentNumCollectedStars", null, stars);
        s.Call("SaveGame", "set_ShowTutorial", null, tutorial);
        // The save is written in this first session; only the restarted program loads it, so the
        // shop sees these stars and tutorial state.
        s = s.Restart();
        return Open(s);
    }

    /// <summary> From the title through the main menu's start to stage selection, then its shop button. </summary>
    static Session Open(Session s)
    {
        s.ToStageSelection().Run("tap BtnSHOP", "wait 2");
        return s;
    }

    /// <summary>
    /// Takes the shop dialog's own line from the shown text; its bracketed list holds the buttons
    /// that can be tapped now, so a missing "plus_" name means no upgrade can be bought. Array.Find
    /// gives null when no such line is shown.
    /// </summary>
    static string Header(string shown) { return System.Array.Find(shown.Split('\n'), l => l.StartsWith("dialog DialogUpgradeShop")); }

    /// <summary> Whether the ship of the stage carries the weapon (Player's setup from the save). </summary>
    static object WeaponActive(Session s, string type)
    {
        // Player's static singleton only exists once a stage scene is loaded, so callers first
        // start a stage.
        object player = s.Get<object>("Player", "singleton");
        System.Collections.IDictionary weapons = (System.Collections.IDictionary)player.GetType().GetField("weapons_dictionary", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
        // Keys are compared through ToString, so a type name such as "DoubleShot" matches an enum
        // or string key alike.
        foreach (System.Collections.DictionaryEntry e in weapons)
            if (e.Key.ToString() == type)
            {
                object go = e.Value.GetType().GetProperty("gameObject").GetValue(e.Value);
                return go.GetType().GetProperty("activeSelf").GetValue(go);
            }
        // Null means the ship has no entry for that weapon, which is different from an entry whose
        // object is inactive (false).
        return null;
    }

    static int Level(Session s, string name) { return s.Get<int>("SaveGame", "UpgradeLevel" + name); }

    [Fact]
    public void ABoughtWeaponTakesItsPriceAndArmsTheShipInTheNextStage()
    {
        Session s = Shop(100);
        string shop = s.Run("show");
        Assert.Contains("dialog DialogUpgradeShop", shop);
        Assert.Contains("Stars: 100", shop);
        Assert.Contains("Shield/plus_shield/Price: 19", shop);
        Assert.Contains("SingleShot/Quads: ..........", shop);
        // An unbought weapon shows dashes and a bought one shows dots, so the two rows separate
        // owned from unowned at the same empty level.
        Assert.Contains("DoubleShot/Quads: ----------", shop);
        Assert.Contains("Laser/plus_laser/Label: Equip", shop);

        Assert.Contains("dialog DialogWeaponDetails [BtnYes, BtnNo]", s.Run("tap plus_double_shot", "wait 1", "show"));
        shop = s.Run("tap BtnYes", "wait 6", "show");
        // 100 stars to 50: the double shot's first buy costs 50, the price shown at 30 stars in
        // the next test.
        Assert.Contains("Stars: 50", shop);
        Assert.Contains("DoubleShot/Quads: ..........", shop);
        Assert.Contains("DoubleShot/plus_double_shot/Price: 38", shop);
        // The first buy leaves the level at 0, not 1; an unbought weapon stays at -1, as the
        // refused missile shows below.
        Assert.Equal(0, Level(s, "DoubleShotFrequency"));

        // Starts stage 1 and closes the equipment dialog so Player exists when WeaponActive reads
        // it.
        s.Run("tap BtnClose", "wait 3", "tap BtnGO", "wait 5", "tap BtnNext", "wait 1", "tap BtnClose", "wait 1");
        Assert.Equal(true, WeaponActive(s, "DoubleShot"));
        Assert.Equal(false, WeaponActive(s, "Missile"));
    }

    [Fact]
    public void PricesFollowTheLevelTooFewStarsAreRefusedAndTheMaximumLevelIsFull()
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_CurrentNumCollectedStars", null, 30);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        s.Call("SaveGame", "set_UpgradeLevelShield", null, 10);
        s.Call("SaveGame", "set_UpgradeLevelSingleShotFrequency", null, 4);
        s.Call("SaveGame", "set_UpgradeLevelMagnet", null, 8);
        s = Open(s.Restart());
        string shop = s.Run("show");
        Assert.Contains("Shield/plus_shield/Label: Full", shop);
        Assert.DoesNotContain("Shield/plus_shield/Price", shop);
        // Level 4 fills four of the ten marks with "#".
        Assert.Contains("SingleShot/Quads: ####......", shop);
        Assert.Contains("SingleShot/plus_single_shot/Price: 55", shop);
        Assert.Contains("Magnet/plus_magnet/Price: 182", shop);
        Assert.Contains("DoubleShot/plus_double_shot/Price: 50", shop);
        // With 30 stars every shown price is too high and the shield is full, so no plus button is
        // offered.
        Assert.DoesNotContain("plus_", Header(shop));

        // All three taps go through while no button is listed, and neither the stars nor the
        // levels change.
        shop = s.Run("tap plus_shield", "tap plus_single_shot", "tap plus_double_shot", "wait 1", "show");
        Assert.Contains("Stars: 30", shop);
        Assert.DoesNotContain("DialogWeaponDetails", shop);
        Assert.Equal(10, Level(s, "Shield"));
        Assert.Equal(4, Level(s, "SingleShotFrequency"));
    }

    [Fact]
    public void ATimedUpgradeFinishesAfterItsTimeAlsoAcrossARestart()
    {
        Session s = Shop(100);
        s.Run("tap plus_shield", "wait 4.5");
        Assert.Contains("Shield/plus_shield_now/TimeLeft: 00:06", s.Run("show"));
        // The timer survives a restart: after 4.5 seconds of a roughly 10-second upgrade, the new
        // program still counts down instead of finishing or losing it.
        s = Open(s.Restart());
        Assert.Equal(0, Level(s, "Shield"));
        Assert.Contains("Shield/plus_shield_now/TimeLeft: 00:0", s.Run("show"));
        s.Run("wait 10");
        Assert.Equal(1, Level(s, "Shield"));
        Assert.Contains("Shield/Quads: +.........", s.Run("show"));
        // 100 stars minus the shield's 19 gives 81, charged once even across the restart.
        Assert.Equal(81, s.Get<int>("SaveGame", "CurrentNumCollectedStars"));

        string shop = s.Run("tap plus_single_shot", "wait 2.5", "show");
        Assert.Contains("SingleShot/plus_single_shot_now/TimeLeft: 00:08", shop);
        Assert.Contains("SingleShot/plus_single_shot_now/Price: 2", shop);
        shop = s.Run("tap plus_single_shot_now", "wait 1", "show");
        // 81 stars down to 60 here, 21 in all, with the level finished at once instead of after
        // the timer.
        Assert.Contains("Stars: 60", shop);
        Assert.Contains("SingleShot/Quads: +.........", shop);
        Assert.Equal(1, Level(s, "SingleShotFrequency"));
    }

    [Fact]
    public void AFirstBuyAsksForConfirmationAndNoKeepsTheStars()
    {
        Session s = Shop(100);
        string details = s.Run("tap plus_missile", "wait 1", "show");
        Assert.Contains("dialog DialogWeaponDetails [BtnYes, BtnNo]", details);
        Assert.Contains("Price: 80", details);
        Assert.Contains("Stars: 100", s.Run("tap BtnNo", "wait 1", "show"));
        // Refusing in the details dialog buys nothing, so the missile stays at level -1.
        Assert.Equal(-1, Level(s, "MissileShotFrequency"));

        details = s.Run("tap BtnInfoLaser", "wait 1", "show");
        Assert.Contains("LaserDetails(Clone)/Text: Laser: equipment", details);
        // An info button opens the details with only BtnNo, so nothing can be bought from it.
        Assert.Contains("dialog DialogWeaponDetails [BtnNo]", details);
        Assert.Contains("Stars: 100", s.Run("tap BtnNo", "wait 1", "show"));
    }

    [Fact]
    public void TheFirstVisitRunsTheTutorialAndLaterVisitsDoNot()
    {
        Session s = Shop(15, tutorial: 1);
        string shop = s.Run("show");
        Assert.Contains("TutorialWelcome(Clone)/Text", shop);
        shop = s.Run("tap BtnResume", "wait 1", "show");
        // During the tutorial the shop offers only the scroll and the shield, at 15 instead of 19.
        Assert.Contains("dialog DialogUpgradeShop [Scroll, plus_shield]", shop);
        Assert.Contains("Shield/plus_shield/Price: 15", shop);
        Assert.Contains("TutorialTimer(Clone)/Text", s.Run("tap plus_shield", "wait 1", "show"));
        // Back does not close the timer while its Resume is hidden.
        Assert.Contains("TutorialTimer(Clone)/Text", s.Run("key back", "wait 1", "show"));
        s.Run("wait 10", "tap BtnResume", "wait 1");
        Assert.Equal(1, Level(s, "Shield"));
        Assert.Equal(0, s.Get<int>("SaveGame", "ShowTutorial"));

        shop = Open(s.Restart()).Run("show");
        Assert.DoesNotContain("Tutorial", shop);
        // 28 is the shield's price at level 1, up from 19 at level 0.
        Assert.Contains("Shield/plus_shield/Price: 28", shop);
    }
}
