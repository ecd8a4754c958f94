// Pause, the end of a stage (summary, game over) and the mission rules, driven as a player drives
// them: stage selection's GO, the news and the equipment dialog start a stage; it is completed by
// following the waves, or lost by holding the ship under the enemies' fire; the game panel's
// COLLECT goes on to game over and the summary. The rule tests set the stage's counted figures
// (stars, people, units, points) as setup: no typed path reaches exact counts.
using System.Linq;
using System.Reflection;
using Xunit;

public class ResultsTests
{
    static object Stage(Session s) { return s.Get<object>("Stage", "singleton"); }
    static int Pref(Session s, string key) { return (int)s.Call("PlayerPrefsWrapper", "GetInt", null, key, 0); }

    /// <summary> The missions of stage n on Normal: 0 open, 2 just completed, 1 completed and shown in stage selection. </summary>
    static int[] Medals(Session s, int n) { return new[] { Pref(s, $"MIS_{n}_0_0"), Pref(s, $"MIS_{n}_1_0"), Pref(s, $"MIS_{n}_2_0") }; }

    /// <summary> A player who follows the waves: under the left one, then the right one, then the boss. </summary>
    static readonly string[] s_Mover = { "touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 365 300", "wait 25", "show" };

    /// <summary> Held under the enemies' fire the ship loses its last life in about 8 s. </summary>
    static readonly string[] s_Loser = { "touch down 440 300", "wait 9", "touch up 440 300", "show" };

    /// <summary> A save with the intro played and, given, the shop tutorial done; stages up to n open. </summary>
    static Session Saved(Session s = null, int n = 1, bool tutorialDone = false)
    {
        s ??= new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        if (tutorialDone) s.Call("SaveGame", "set_ShowTutorial", null, 0);
        for (int i = 2; i <= n; i++) s.Call("PlayerPrefsWrapper", "SetIntCloud", null, $"Stage{i}Status", 1);
        return s.Restart().ToStageSelection();
    }

    /// <summary> From stage selection: stage n, GO, the news, START. </summary>
    static Session Play(Session s, int n = 1)
    {
        s.Run($"tap btnstage_{n}", "tap BtnGO", "wait 6", "tap BtnNext", "wait 1", "tap BtnClose", "wait 3");
        return s;
    }

    /// <summary> Sets the stage's counted figures: stars, people, units (collected or done of total). </summary>
    static void Figures(Session s, int stars, int starsTotal, int humans, int humansTotal, int units, int unitsTotal, int points = -1)
    {
        object stage = Stage(s);
        foreach ((string f, int v) in new[] { ("_Stats_StarsCollected", stars), ("_Stats_StarsTotal", starsTotal), ("_Stats_HumanRescued", humans),
            ("_Stats_HumansTotal", humansTotal), ("_Stats_UnitsDestroyed", units), ("_Stats_UnitsTotal", unitsTotal) })
            stage.GetType().GetField(f).SetValue(stage, v);
        if (points >= 0) s.Call("Stage", "set_PointsNoAnim", stage, points);
    }

    static int Points(string shown) { return int.Parse(shown.Split('\n').First(l => l.StartsWith("stage:")).Split(',')[0].Split(' ').Last()); }

    [Fact]
    public void PauseShowsTheMissionsAndVolumesResumesRestartsAndQuitsAfterItsPrompt()
    {
        Session s = Play(Saved(tutorialDone: true));
        string shown = s.Run("key back", "wait 1", "show");
        Assert.Contains("dialog DialogQuitGame [SliderMusic, SliderSfx, SliderControl, A, B, BtnResume, BtnRestart, BtnMainMenu]", shown);
        Assert.Contains("Mission1/Description: COLLECT 80% OF THE STARS", shown);
        Assert.Contains("Mission3/Description: SAVE ALL PEOPLE", shown);
        Assert.Contains("SliderMusic/Label: Music", shown);

        object knob = s.Call("Host", "ScreenPoint", null, s.Call("Host", "Find", null, "SliderMusic"));
        int x = (int)(float)knob.GetType().GetField("x").GetValue(knob), y = (int)(float)knob.GetType().GetField("y").GetValue(knob);
        s.Run($"touch down {x} {y}", $"touch move {x - 60} {y}", $"touch up {x - 60} {y}");
        Assert.InRange((float)s.Call("PlayerPrefsWrapper", "GetFloat", null, "MusicVolume", 0f), 0.01f, 0.69f);

        Assert.Contains("AreYouSure/Question: Are you sure?", s.Run("tap BtnMainMenu", "wait 1", "show"));
        Assert.DoesNotContain("Are you sure?", s.Run("key back", "wait 1", "show"));
        Assert.DoesNotContain("DialogQuitGame", s.Run("tap BtnResume", "wait 1", "show"));

        // Quit, confirmed, goes back to stage selection (its interstitial ad pauses nothing); from
        // there GO plays again, and restart, confirmed, reloads the stage from its news and plays.
        shown = s.Run("key back", "wait 1", "tap BtnMainMenu", "wait 1", "tap BtnYes", "wait 6", "show");
        Assert.Contains(", over", shown);
        Assert.Contains("dialog DialogSelectStage", shown);
        Assert.DoesNotContain("DialogQuitGame", shown);
        Assert.Contains("dialog DialogNews [BtnNext]", Play(s).Run("key back", "wait 1", "tap BtnRestart", "wait 1", "tap BtnYes", "wait 3", "show"));
        Assert.True(Points(s.Run("tap BtnNext", "wait 1", "tap BtnClose", "touch down 230 300", "wait 6", "show")) > 0);
    }

    [Fact]
    public void CompletingAStageCountsUpTheSummarySavesBestMedalsAndStarsSeenAgainInStageSelection()
    {
        Session s = Play(Saved());
        string played = s.Run(s_Mover);
        Assert.Contains(", completed", played);
        int points = Points(played);
        object stage = Stage(s);
        int stars = (int)stage.GetType().GetField("_Stats_StarsCollected").GetValue(stage), starsTotal = (int)stage.GetType().GetField("_Stats_StarsTotal").GetValue(stage);
        Assert.Contains("BtnCollect/StarsThisStage: " + stars, played);

        string counting = s.Run("tap BtnCollect", "wait 2", "show");
        Assert.Contains("BasePoints/Value/Text: " + points, counting);
        Assert.DoesNotContain("[BtnNextStage]", counting);
        string summary = s.Run("wait 8", "show");
        Assert.Contains("StarsValue/Text: " + 100 * stars / starsTotal, summary);
        Assert.Contains("TotalTitle: NEW HIGH SCORE!", summary);
        Assert.Contains("dialog DialogSummaryStage [BtnNextStage]", summary);
        int total = (int)s.Call("PlayerPrefsWrapper", "GetIntSecureCloud", null, "St_1_HiS", 0);
        Assert.Contains("Total/Text: " + total, summary);
        int[] medals = Medals(s, 1);
        for (int i = 0; i < 3; i++) Assert.Equal(medals[i] == 2, summary.Contains($"Medal{i + 1}/Label"));
        Assert.Equal(stars, s.Get<int>("SaveGame", "CurrentNumCollectedStars"));
        Assert.Equal(2, Pref(s, "Stage1Status"));
        Assert.Contains("dialog DialogFriendsToBeat [BtnNext", s.Run("tap BtnNextStage", "wait 3", "show"));
        Assert.Contains("BestScore: " + total.ToString("000 000 000"), s.Run("tap BtnNext", "wait 3", "show"));

        // Restarted, the player opens stage selection as the main menu opens it.
        string selection = s.Restart().ToStageSelection().Run("show");
        Assert.Contains("BestScore: " + total.ToString("000 000 000"), selection);
        for (int i = 0; i < 3; i++) Assert.Equal(medals[i] == 2, selection.Contains($"Mission{i + 1}/New: new!"));
        // Stage 2 opens with stage 1 completed and 2 medals.
        Assert.Equal(medals.Sum() / 2 >= 2, selection.Contains("Stages/Stage2/Name: STAGE 02"));
    }

    [Fact]
    public void LosingTheLastLifeShowsGameOverThenTheSummaryOfWhatWasReachedAndStageSelectionToRetry()
    {
        Session s = new Session();
        s.Call("PlayerPrefsWrapper", "SetIntSecureCloud", null, "St_1_HiS", 1000000);
        s = Play(Saved(s, tutorialDone: true));
        string lost = s.Run(s_Loser);
        Assert.Contains(", over", lost);
        int points = Points(lost);
        Assert.Contains("dialog DialogGameOver", s.Run("tap BtnCollect", "frames 3", "show"));
        // The summary's fade blocks input until it has faded out.
        Assert.Contains("dialog DialogSummaryStage", s.Run("frames 7", "show"));
        Assert.False(s.Get<bool>("GameInput", "IsActive"));
        string shown = s.Run("wait 10", "show");
        Assert.DoesNotContain("dialog DialogGameOver", shown);
        Assert.Contains("BasePoints/Value/Text: " + points, shown);
        Assert.Contains("PeopleSavedValue/Text: 1/3", shown);
        Assert.DoesNotContain("Bonus/Points", shown);
        Assert.Contains("Total/Text: " + points, shown);
        // Below the saved best: not a new one, and the best stays as it was.
        Assert.Contains("TotalTitle: TOTAL SCORE", shown);
        Assert.Equal(1000000, (int)s.Call("PlayerPrefsWrapper", "GetIntSecureCloud", null, "St_1_HiS", 0));
        Assert.Equal(1, Pref(s, "Stage1Status"));
        Assert.Equal(new[] { 0, 0, 0 }, Medals(s, 1));

        // The summary's next goes on to stage selection, where GO plays the stage again, or the
        // back button leaves for the main menu.
        Assert.Contains("BtnGO", s.Run("tap BtnNextStage", "wait 3", "tap BtnNext", "wait 3", "show"));
        Assert.Contains(", over", Play(s).Run(s_Loser));
        Assert.Contains("dialog DialogStartMenu", s.Run("tap BtnCollect", "wait 10", "tap BtnNextStage", "wait 3", "tap BtnNext", "wait 3", "tap BtnOptions", "wait 5", "show"));
    }

    [Fact]
    public void EachBonusIsCountedWhenEarnedAndTheTotalIsMultipliedByDifficultyAndMedals()
    {
        Session s = new Session();
        for (int i = 0; i < 3; i++) s.Call("PlayerPrefsWrapper", "SetIntCloud", null, $"MIS_1_{i}_0", 1);
        s = Play(Saved(s, tutorialDone: true));
        s.Run(s_Loser);
        Figures(s, 19, 19, 2, 2, 9, 10, 1000);
        string shown = s.Run("tap BtnCollect", "wait 10", "show");
        Assert.Contains("StarsBonus/Points: +2000", shown);
        Assert.Contains("PeopleSavedValue/Text: 2/2", shown);
        Assert.Contains("PeopleSavedBonus/Points: +4000", shown);
        Assert.Contains("DestroyedValue/Text: 90", shown);
        Assert.DoesNotContain("DestroyedBonus", shown);
        // The ship was hit: no bonus for an untouched shield.
        Assert.DoesNotContain("UntouchedBonus", shown);
        Assert.Contains("Multiplier: x4", shown);
        Assert.Contains("Total/Text: 28000", shown);

        // A stage with no stars to collect earns no all-stars bonus.
        s.Run("tap BtnNextStage", "wait 3", "tap BtnNext", "wait 3");
        Play(s).Run(s_Loser);
        Figures(s, 0, 0, 0, 0, 9, 10, 1000);
        shown = s.Run("tap BtnCollect", "wait 10", "show");
        Assert.DoesNotContain("StarsBonus", shown);
        Assert.Contains("Total/Text: 4000", shown);
    }

    [Fact]
    public void MissionsPassAtTheirThresholdsAndFailOnTheirFirstBreach()
    {
        // Held under fire on stage 1 the ship collects 8 stars, destroys 7 units and rescues 1
        // person before it is lost; the figures set at the start add to those.
        // Stage 1: stars 80 %, destroy 90 %, save all people. 79 % of stars fails (floored), 90 of 100 units passes.
        Session s = Play(Saved(tutorialDone: true));
        Figures(s, 71, 100, 0, 1, 83, 100);
        Assert.Contains(", over", s.Run(s_Loser));
        s.Run("tap BtnCollect", "wait 3");
        Assert.Equal(new[] { 0, 2, 2 }, Medals(s, 1));

        // A mission once completed stays so: a run that breaks it keeps the saved medal.
        s = Play(Saved(s, tutorialDone: true));
        Figures(s, 72, 100, 0, 2, 0, 100);
        s.Run(s_Loser);
        s.Run("tap BtnCollect", "wait 3");
        Assert.Equal(new[] { 2, 1, 1 }, Medals(s, 1));

        // Stage 2: take no damage, failed by the hits; stage 3: kill only the boss, failed by the
        // first other enemy destroyed.
        s = Play(Saved(s, 3), 2);
        s.Run(s_Loser);
        s.Run("tap BtnCollect", "wait 3");
        Assert.Equal(0, Pref(s, "MIS_2_2_0"));
        s = Play(Saved(s, 3), 3);
        s.Run(s_Loser);
        Assert.Equal(0, Pref(s, "MIS_3_2_0"));
    }
}
