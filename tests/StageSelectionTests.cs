/*
 * Drives the game through a Session with scripted taps, touches and waits, and checks the text
 * dump from "show" together with values read back through PlayerPrefsWrapper, SaveGame and
 * GameSettings. Each test seeds its save inside the callback of OpenStageSelection, before the
 * restart, so the stage selection screen loads that save. The tests cover stage and difficulty
 * locks, the polls, the hangar that spends and rebuilds planes over real time, and equipping with
 * stars.
 */
using Xunit;

public class StageSelectionTests
{
    /// <summary>
    /// A player past the intro (a new save otherwise) at stage selection, reached from the start:
    /// the title, then the main menu's start button.
    /// </summary>
    static Session OpenStageSelection(System.Action<Session> save = null)
    {
        Session s = new Session();
        // The intro flag is set before the restart, because without it the game takes the intro
        // path straight to Stage_0 instead of the title and menu (see TitleTests).
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        save?.Invoke(s);
        // The restart is what makes the game load the seeded values. Restart returns the session
        // to use from then on, so s is reassigned.
        s = s.Restart();
        s.ToStageSelection();
        // Lets the screen settle so the first "show" in a test sees it fully built.
        s.Run("wait 1");
        return s;
    }

    /// <summary>
    /// Writes through the named PlayerPrefsWrapper setter. Keys that the game reads with the secure
    /// getters, such as HangarNumPlanes, are passed SetIntSecure or SetIntSecureCloud instead of
    /// the default.
    /// </summary>
    static void SaveInt(Session s, string key, int value, string how = "SetIntCloud")
    {
        s.Call("PlayerPrefsWrapper", how, null, key, value);
    }

    static string StageState(Session s)
    {
        object stage = s.Get<object>("Stage", "singleton");
        // Reads the private instance field stage_state of the Stage singleton by reflection and
        // returns it as text, such as "Intro" or "Game". If the field is renamed, GetField returns
        // null and this line throws.
        return stage.GetType().GetField("stage_state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(stage).ToString();
    }

    [Fact]
    public void GoTakesAPlaneThenTheChosenStageLoadsAndStartsAfterNewsAndEquipping()
    {
        // Stage 1 done with 2 medals, which open stage 2.
        Session s = OpenStageSelection(p => { SaveInt(p, "Stage1Status", 2); SaveInt(p, "MIS_1_0_0", 1); SaveInt(p, "MIS_1_1_0", 1); });
        s.Run("tap btnstage_2", "wait 1");
        // The hangar starts full at 5, so the dump shows 04/5 once GO has taken a plane.
        string news = s.Run("tap BtnGO", "wait 1.2", "show");
        Assert.Contains("dialog DialogNews\n", news);
        Assert.Contains("Hangar/Planes: 04/5", news);

        string loaded = s.Run("wait 4", "show");
        Assert.Contains("[screen] Stage_2", loaded);
        Assert.Contains("dialog DialogNews [BtnNext]", loaded);
        Assert.Contains("dialog DialogEquipShip [BtnClose]", s.Run("tap BtnNext", "wait 1", "show"));
        // The stage stays in Intro while the equip dialog is open. Only closing the dialog moves
        // it to Game.
        Assert.Equal("Intro", StageState(s));
        s.Run("tap BtnClose");
        Assert.Equal("Game", StageState(s));
        // The spent plane is saved as well, so the secure count reads 4.
        Assert.Equal(4, (int)s.Call("PlayerPrefsWrapper", "GetIntSecure", null, "HangarNumPlanes", 0));
    }

    [Fact]
    public void ANewPlayerHasStageOneOpenAndTheOthersLockedWithSavedMedalsScoresAndMissions()
    {
        // Stage 1 done on normal with all its missions and a best score: hard opens, insane not.
        Session s = OpenStageSelection(p =>
        {
            SaveInt(p, "Stage1Status", 2);
            for (int i = 0; i < 4; i++) SaveInt(p, "MIS_1_" + i + "_0", 1);
            SaveInt(p, "St_1_HiS", 1234, "SetIntSecureCloud");
        });
        string shown = s.Run("show");
        Assert.Contains("Stages/Stage1/Name: STAGE 01", shown);
        Assert.Contains("Stages/Stage2/Name: STAGE 02", shown);
        Assert.Contains("Stages/Stage3/Locked: locked", shown);
        Assert.Contains("Details/StageName: STAGE 01", shown);
        Assert.Contains("Details/BestScore: 000 001 234", shown);
        // Normal gives x5 and hard gives x6, as the later checks after the arrow show.
        Assert.Contains("Difficulty/NORMAL/Multiplier: x5", shown);
        Assert.Contains("Mission1/Text: COLLECT 80% OF THE STARS", shown);

        // Hard is open: the arrow goes to it and keeps it for the stage; insane stays shut.
        shown = s.Run("tap BtnDificulty_R", "wait 1", "show");
        Assert.Contains("Difficulty/HARD/Multiplier: x6", shown);
        Assert.Equal("Hard", s.Get<object>("GameSettings", "SelectedDifficulty").ToString());
        // A second tap on the right arrow still shows hard, because insane is locked.
        Assert.Contains("Difficulty/HARD/Multiplier: x6", s.Run("tap BtnDificulty_R", "wait 1", "show"));

        // A locked stage shows why it is locked and cannot be started.
        shown = s.Run("tap btnstage_3", "wait 1.5", "show");
        Assert.Contains("Locked/StageName: STAGE 03", shown);
        Assert.Contains("BtnGO/State: LOCKED", shown);
        // The test expects "BtnGO," to be absent from the dump for a locked stage.
        Assert.DoesNotContain("BtnGO,", shown);
    }

    [Fact]
    public void APollStageShowsItsPollAndCountsAVoteOnlyWhenVoteIsPressed()
    {
        // Stages 1 to 6 done and 30 medals: stage 7 waits for the players' votes.
        Session s = OpenStageSelection(p =>
        {
            for (int i = 1; i <= 6; i++) SaveInt(p, "Stage" + i + "Status", 2);
            // Five stages times three missions times two difficulty indices (0 and 1) gives the 30
            // medals.
            for (int i = 1; i <= 5; i++) for (int j = 0; j < 3; j++) { SaveInt(p, $"MIS_{i}_{j}_0", 1); SaveInt(p, $"MIS_{i}_{j}_1", 1); }
        });
        Assert.Contains("Poll/Pilots:", s.Run("tap btnstage_7", "wait 1.5", "show"));
        // Only opening the poll does not count a vote: the voted flag is still 0 and poll_level7
        // still reads its default "1".
        Assert.Equal(0, (int)s.Call("PlayerPrefsWrapper", "GetInt", null, "poll_level7_voted", 0));
        Assert.Equal("1", s.Call("PlayerPrefsWrapper", "GetString", null, "poll_level7", "1"));
        s.Run("tap BtnPollVoteYES", "wait 0.5");
        Assert.Equal("2", s.Call("PlayerPrefsWrapper", "GetString", null, "poll_level7", "1"));
    }

    [Fact]
    public void ACancelledTapGivesThePlaneBackAndWithNoPlaneLeftTheStageDoesNotStart()
    {
        Session s = OpenStageSelection();
        // Pressing at one point and releasing far from it cancels the tap, so the plane count
        // stays at 05/5.
        s.Run("touch down 360 165", "touch up 360 640", "wait 0.5");
        Assert.Contains("Hangar/Planes: 05/5", s.Run("show"));
        Assert.Equal(5, (int)s.Call("PlayerPrefsWrapper", "GetIntSecure", null, "HangarNumPlanes", 0));

        // The save has no planes and 100 stars, enough to pay for the speed-up.
        s = OpenStageSelection(p => { SaveInt(p, "HangarNumPlanes", 0, "SetIntSecure"); p.Call("SaveGame", "set_CurrentNumCollectedStars", null, 100); });
        string shown = s.Run("show");
        Assert.Contains("Hangar/Planes: 00/5", shown);
        Assert.Contains("BtnGO/State: NO PLANES", shown);
        Assert.DoesNotContain("dialog DialogNews", s.Run("tap BtnGO", "wait 2", "show"));

        // The speed-up buys the plane in production for stars: 10 a minute left.
        shown = s.Run("tap BtnSpeedUpHangar", "wait 0.5", "show");
        Assert.Contains("Hangar/Planes: 01/5", shown);
        Assert.Contains("BtnGO/State: GO", shown);
        // The cost depends on how much production time is left when the button is tapped, so the
        // check allows anywhere from 1 to 30 stars spent.
        Assert.InRange(s.Get<int>("SaveGame", "CurrentNumCollectedStars"), 70, 99);
    }

    [Fact]
    public void PlanesAreProducedOverRealTimeAndTheCountSurvivesARestart()
    {
        // Three planes left when the game was closed 100 s ago: one more was made (84 s a plane).
        Session s = OpenStageSelection(p =>
        {
            SaveInt(p, "HangarNumPlanes", 3, "SetIntSecure");
            // 100 s at 84 s a plane is one plane with 16 s over: 3 becomes 4, and the next plane
            // is due 68 s later.
            p.Call("Util", "SaveTime", null, "HangarExitTime", System.DateTime.Now.AddSeconds(-100));
        });
        Assert.Contains("Hangar/Planes: 04/5", s.Run("show"));
        // The next one in 68 s, less the seconds since the stage with its hangar loaded.
        Assert.Contains("Hangar/NextPlane: 00:01:0", s.Run("show"));
    }

    [Fact]
    public void EquippingSpendsStarsOnChargesUpToTheMaximumAndRefusesWithoutEnoughStars()
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_CurrentNumCollectedStars", null, 200);
        s.Call("SaveGame", "set_UpgradeLevelLaserEnergy", null, 0);
        s.Call("SaveGame", "set_UpgradeLevelMegaBomb", null, 0);
        // ToStageSelection also returns the session, so the restart and the navigation can be
        // chained.
        s = s.Restart().ToStageSelection();
        // GO, the news, then equipping.
        string shown = s.Run("tap BtnGO", "wait 6", "tap BtnNext", "wait 1", "show");
        Assert.Contains("StarsLeft/Stars: ±200", shown);
        Assert.Contains("EnergyShield/Locked: locked", shown);
        Assert.Contains("MegaBomb/Price/Value: 20±", shown);

        shown = s.Run("tap plus_mega_bomb", "tap plus_mega_bomb", "tap plus_mega_bomb", "show");
        Assert.Equal(3, s.Get<int>("SaveGame", "CollectedNumMegaBomb"));
        // Three bombs cost 120 of the 200 stars, so the price rises after the first 20.
        Assert.Contains("StarsLeft/Stars: ±80", shown);
        Assert.Contains("MegaBomb/Price/Value: MAX", shown);
        s.Run("tap plus_mega_bomb");
        Assert.Equal(3, s.Get<int>("SaveGame", "CollectedNumMegaBomb"));

        shown = s.Run("tap plus_laser", "tap plus_laser", "tap plus_laser", "show");
        Assert.Equal(3, s.Get<int>("SaveGame", "CollectedNumLaser"));
        Assert.Contains("StarsLeft/Stars: ±20", shown);
        // The next laser costs 40 but only 20 stars are left, so the fourth tap is refused.
        Assert.Contains("Laser/PriceTooHigh/Value: 40±", shown);
        s.Run("tap plus_laser");
        Assert.Equal(3, s.Get<int>("SaveGame", "CollectedNumLaser"));
        // The refused taps spend nothing.
        Assert.Equal(20, s.Get<int>("SaveGame", "CurrentNumCollectedStars"));
    }
}
