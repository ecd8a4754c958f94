// Pause, the end of a stage (summary, game over) and the mission rules. The stage is started as
// stage selection starts it (its EventStartStage) and played by typed commands; what the game
// panel (not built yet) does is reached through the game's own calls by reflection: its pause
// (DialogManager.ShowDialog) and its next button's event. The rule tests set the stage's counted
// figures on Stage and end it through its own game-over and completion paths.
using System.Linq;
using System.Reflection;
using Xunit;

public class ResultsTests
{
    const BindingFlags ALL = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static object Single(Session s, string type) { return s.Type(type).BaseType.GetProperty("singleton").GetValue(null); }
    static object Stage(Session s) { return s.Get<object>("Stage", "singleton"); }
    static int Pref(Session s, string key) { return (int)s.Call("PlayerPrefsWrapper", "GetInt", null, key, 0); }

    /// <summary> The missions of stage n on Normal: 0 open, 2 just completed, 1 completed and shown in stage selection. </summary>
    static int[] Medals(Session s, int n) { return new[] { Pref(s, $"MIS_{n}_0_0"), Pref(s, $"MIS_{n}_1_0"), Pref(s, $"MIS_{n}_2_0") }; }

    static void Raise(Session s, string type, string ev, params object[] args)
    {
        ((System.Delegate)s.Type(type).GetField(ev, ALL).GetValue(null))?.DynamicInvoke(args);
    }

    /// <summary> A new object of the scene with a component of the named type. </summary>
    static object Spawn(Session s, string type)
    {
        System.Type go = s.Type("UnityEngine.GameObject");
        return go.GetMethod("AddComponent", new[] { typeof(System.Type) }).Invoke(System.Activator.CreateInstance(go, type), new object[] { s.Type(type) });
    }

    /// <summary> Stage n loaded with the intro played, and started as the GO button starts it. </summary>
    static Session StartStage(Session s, int n, bool introPlayed = true)
    {
        s.Call("SaveGame", "set_IsIntroPlayed", null, introPlayed);
        s.Call("GameSettings", "set_SelectedStage", null, n);
        s.Call("UnityEngine.Application", "LoadLevel", null, "Stage_" + n);
        s.Run("wait 1");
        foreach (string d in new[] { "DialogSelectStage", "DialogNews" }) s.Call("DialogManager", "HideDialog", s.Type("DialogManager").BaseType.GetProperty("singleton").GetValue(null), d);
        Raise(s, "DialogSelectStage", "EventStartStage");
        s.Run("wait 0.5");
        return s;
    }

    /// <summary> Sets the stage's counted figures: stars, people, units (collected or done of total). </summary>
    static void Figures(Session s, int stars, int starsTotal, int humans, int humansTotal, int units, int unitsTotal, int points)
    {
        object stage = Stage(s);
        foreach ((string f, int v) in new[] { ("_Stats_StarsCollected", stars), ("_Stats_StarsTotal", starsTotal), ("_Stats_HumanRescued", humans),
            ("_Stats_HumansTotal", humansTotal), ("_Stats_UnitsDestroyed", units), ("_Stats_UnitsTotal", unitsTotal) })
            stage.GetType().GetField(f).SetValue(stage, v);
        s.Call("Stage", "set_PointsNoAnim", stage, points);
    }

    /// <summary> The stage ends (completed or lost) and the player taps the game panel's next button. </summary>
    static string End(Session s, bool completed)
    {
        s.Call("Stage", completed ? "_FireDelayedGameCompleted" : "EvGameOver", Stage(s));
        Raise(s, "DialogGamePanel", "EventBtnNextPressed");
        return s.Run("frames 3", "show", "wait 10", "show");
    }

    [Fact]
    public void PauseShowsTheMissionsAndVolumesResumesAndQuitsAfterItsPrompt()
    {
        Session s = StartStage(new Session(), 1);
        string shown = s.Run("wait 3", "key back", "wait 1", "show");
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

        s.Run("key back", "wait 5", "tap BtnRestart", "wait 1", "tap BtnYes", "wait 3");
        Assert.Equal("Intro", Stage(s).GetType().GetField("stage_state", ALL).GetValue(Stage(s)).ToString());

        StartStage(s, 1);
        s.Call("DialogManager", "ShowDialog", Single(s, "DialogManager"), "DialogQuitGame");
        shown = s.Run("wait 1", "tap BtnMainMenu", "wait 1", "tap BtnYes", "wait 3", "show");
        Assert.DoesNotContain("DialogQuitGame", shown);
        Assert.Contains("dialog DialogSelectStage", shown);
        Assert.True((bool)s.Call("Stage", "isGameOver", Stage(s)));
    }

    [Fact]
    public void CompletingAStageCountsUpTheSummarySavesBestMedalsAndStarsSeenAgainInStageSelection()
    {
        Session s = StartStage(new Session(), 1);
        // A player who follows the waves: under the left one, then the right one, then the boss.
        string played = s.Run("touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 365 300", "wait 25", "show");
        Assert.Contains(", completed", played);
        object stage = Stage(s);
        int points = (int)s.Call("Stage", "get_Points", stage), stars = (int)stage.GetType().GetField("_Stats_StarsCollected").GetValue(stage);
        int starsTotal = (int)stage.GetType().GetField("_Stats_StarsTotal").GetValue(stage);
        Raise(s, "DialogGamePanel", "EventBtnNextPressed");
        string counting = s.Run("wait 2", "show");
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
        Assert.Contains("dialog DialogFriendsToBeat", s.Run("tap BtnNextStage", "wait 3", "show"));

        // Restarted, the player opens stage selection as the main menu opens it.
        s = s.Restart();
        s.ToStageSelection();
        string selection = s.Run("wait 3", "show");
        Assert.Contains("BestScore: " + total.ToString("000 000 000"), selection);
        for (int i = 0; i < 3; i++) Assert.Equal(medals[i] == 2, selection.Contains($"Mission{i + 1}/New: new!"));
        // Stage 2 opens with stage 1 completed and 2 medals.
        Assert.Equal(medals.Sum() / 2 >= 2, selection.Contains("Stages/Stage2/Name: STAGE 02"));
    }

    [Fact]
    public void EachBonusIsCountedWhenEarnedAndTheTotalIsMultipliedByDifficultyAndMedals()
    {
        Session s = StartStage(new Session(), 1);
        Figures(s, 19, 19, 2, 2, 9, 10, 1000);
        string shown = End(s, true);
        Assert.Contains("StarsBonus/Points: +2000", shown);
        Assert.Contains("PeopleSavedValue/Text: 2/2", shown);
        Assert.Contains("PeopleSavedBonus/Points: +4000", shown);
        Assert.Contains("DestroyedValue/Text: 90", shown);
        Assert.DoesNotContain("DestroyedBonus", shown);
        Assert.Contains("UntouchedBonus/Points: +5000", shown);
        Assert.Contains("Multiplier: x4", shown);
        Assert.Contains("Total/Text: 48000", shown);
    }

    [Fact]
    public void LosingTheLastLifeShowsGameOverThenTheSummaryOfWhatWasReached()
    {
        Session s = StartStage(new Session(), 2);
        Figures(s, 5, 10, 0, 3, 2, 10, 700);
        s.Call("Stage", "set_Lifes", Stage(s), 1);
        Raise(s, "Player", "EventShipTookDamage");
        Raise(s, "Player", "EventPlayerDestroyed");
        Raise(s, "DialogGamePanel", "EventBtnNextPressed");
        Assert.Contains("dialog DialogGameOver", s.Run("frames 3", "show"));
        string shown = s.Run("wait 10", "show");
        Assert.DoesNotContain("dialog DialogGameOver", shown);
        Assert.Contains("BasePoints/Value/Text: 700", shown);
        Assert.Contains("StarsValue/Text: 50", shown);
        Assert.Contains("PeopleSavedValue/Text: 0/3", shown);
        Assert.Contains("DestroyedValue/Text: 20", shown);
        Assert.DoesNotContain("Bonus/Points", shown);
        Assert.Contains("Total/Text: 700", shown);
        Assert.Equal(0, Pref(s, "Stage2Status"));
        Assert.Equal(new[] { 0, 0, 0 }, Medals(s, 2));
    }

    [Fact]
    public void ABestScoreIsSavedOnlyWhenItBeatsTheStoredOne()
    {
        Session s = StartStage(new Session(), 1);
        s.Call("PlayerPrefsWrapper", "SetIntSecureCloud", null, "St_1_HiS", 5000);
        Figures(s, 0, 10, 0, 2, 0, 10, 5000);
        Assert.Contains("TotalTitle: TOTAL SCORE", End(s, false));
        Assert.Equal(5000, (int)s.Call("PlayerPrefsWrapper", "GetIntSecureCloud", null, "St_1_HiS", 0));

        s = StartStage(s.Restart(), 1);
        Figures(s, 0, 10, 0, 2, 0, 10, 5001);
        Assert.Contains("TotalTitle: NEW HIGH SCORE!", End(s, false));
        Assert.Equal(5001, (int)s.Call("PlayerPrefsWrapper", "GetIntSecureCloud", null, "St_1_HiS", 0));
    }

    [Fact]
    public void MissionsPassAtTheirThresholdsAndFailOnTheirFirstBreach()
    {
        // Stage 1: stars 80 %, destroy 90 %, save all people. 79 % of stars fails (floored), 9 of 10 units is 90.
        Session s = StartStage(new Session(), 1);
        Figures(s, 79, 100, 0, 0, 9, 10, 0);
        End(s, false);
        Assert.Equal(new[] { 0, 2, 2 }, Medals(s, 1));

        // A mission once completed stays so: the next run with nothing done keeps the saved medals.
        s = StartStage(s.Restart(), 1);
        Figures(s, 80, 100, 1, 2, 0, 10, 0);
        End(s, false);
        Assert.Equal(new[] { 2, 1, 1 }, Medals(s, 1));

        // Stage 2: take no damage. One hit fails it; one person left behind fails stage 1's rule.
        s = StartStage(s.Restart(), 2);
        Raise(s, "Player", "EventShipTookDamage");
        Figures(s, 0, 0, 0, 0, 0, 10, 0);
        End(s, true);
        Assert.Equal(new[] { 0, 0, 0 }, Medals(s, 2));

        // Stage 3: kill only the boss. A boss's death keeps it, any other enemy's fails it at once.
        s = StartStage(s.Restart(), 3);
        Raise(s, "Enemy", "onKilledEvent", Spawn(s, "Boss"));
        End(s, true);
        Assert.Equal(2, Pref(s, "MIS_3_2_0"));
        s = StartStage(s.Restart(), 3);
        s.Call("PlayerPrefsWrapper", "SetInt", null, "MIS_3_2_0", 0);
        s = StartStage(s.Restart(), 3);
        Raise(s, "Enemy", "onKilledEvent", Spawn(s, "Enemy"));
        End(s, true);
        Assert.Equal(0, Pref(s, "MIS_3_2_0"));
    }

    [Fact]
    public void BeforeTheIntroIsPlayedTheEndOfAStageLeadsToTheMainMenu()
    {
        Session s = StartStage(new Session(), 1, false);
        Figures(s, 0, 10, 0, 2, 0, 10, 100);
        s.Call("Stage", "EvGameOver", Stage(s));
        Raise(s, "DialogGamePanel", "EventBtnNextPressed");
        Assert.Contains("MainMenu", s.Run("wait 3", "show"));
    }
}
