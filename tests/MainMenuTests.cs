/*
 * Drives the title and main menu through a Session by taps, touches, keys and waits, and reads the
 * results from the "show" text or by reflection. Menu restarts a session with the intro marked as
 * played and waits on the title, so every test starts at the main menu. A test that leaves the
 * menu passes its session back to Menu, which saves the flag again and restarts, so settings saved
 * before it are read back by the new session. MusicSources gives the menu music's audio sources by
 * index, and the quality test compares their volume with the music slider.
 */
using System.Linq;
using System.Reflection;
using Xunit;

public class MainMenuTests
{
    /// <summary> A player who has played the intro, started again: the title, then the main menu. </summary>
    static Session Menu(Session s = null)
    {
        // A null session gets a fresh one; one passed in keeps its saved prefs across the Restart
        // below.
        s ??= new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        // Restart returns the session to use from here on, so the result must be kept.
        s = s.Restart();
        s.Run("wait 4");
        return s;
    }

    static object[] MusicSources(Session s)
    {
        // The static singleton property is looked up on the base type of MainMenuMusicManager.
        object music = s.Type("MainMenuMusicManager").BaseType.GetProperty("singleton").GetValue(null);
        // The parameterless generic overload, made for AudioSource below, so index 0 and 1 are the
        // first and second child sources.
        MethodInfo find = music.GetType().GetMethods().First(m => m.Name == "GetComponentsInChildren" && m.GetParameters().Length == 0);
        return ((System.Array)find.MakeGenericMethod(s.Type("UnityEngine.AudioSource")).Invoke(music, null)).Cast<object>().ToArray();
    }

    [Fact]
    public void MainMenuButtonsStartLeaderboardsMoreGamesExitAndBack()
    {
        // Each remaining button leaves the menu, so Menu(s) restarts the same session before the
        // next one.
        Session s = Menu();
        string menu = s.Run("show");
        Assert.Contains("dialog DialogStartMenu [BtnStartGame, BtnGameCenter, BtnOptions, BtnStatistics, BtnMoreGames, BtnExit]", menu);
        Assert.Contains("BtnStartGame/Label: START GAME", menu);
        Assert.Contains("[open url] www.gamestudio.example", s.Run("tap BtnMoreGames"));
        Assert.Contains("dialog DialogFriendsToBeat", s.Run("tap BtnGameCenter", "wait 1", "show"));
        Assert.Contains("dialog DialogSelectStage [", s.Run("wait 2", "tap BtnNext", "wait 5", "show"));
        // The stage selector's ad was a video, which the hangar takes as a plane: its OK, then GO starts the stage.
        Assert.Contains("dialog DialogNews", s.Run("tap BtnAdsThanks", "wait 1", "tap BtnGO", "wait 6", "show"));
        Assert.Contains("enemy", s.Run("tap BtnNext", "wait 1", "tap BtnClose", "wait 3", "show"));

        s = Menu(s);
        Assert.Contains("[screen] Stage_1", s.Run("tap BtnStartGame", "wait 2", "show"));
        s = Menu(s);
        Assert.Contains("[quit]", s.Run("tap BtnExit"));
        s = Menu(s);
        Assert.Contains("[quit]", s.Run("key back"));
    }

    [Fact]
    public void OptionsAreChangedByTouchAndReadBackAfterARestart()
    {
        Session s = Menu();
        string options = s.Run("tap BtnOptions", "wait 1", "show");
        // The music slider starts at 70%, its knob at x 98 on this screen.
        Assert.Contains("SliderMusic/Knob/Value: 70% (knob at 98,1225)", options);
        Assert.Contains("A/Down/Mark: [x]", options);
        Assert.Contains("BtniCloudOFF/Down/Mark: [x]", options);
        Assert.Contains("Language: LANGUAGE: ENGLISH", options);

        // Music dragged from 98 to 48 goes from 70% to 20%, one point per pixel; the sfx knob at
        // 269 dragged to 230 gives 61%, so it started at 100%. Then control scheme C, the next
        // language and iCloud on.
        string changed = s.Run("touch down 98 1225", "touch move 48 1225", "touch up 48 1225", "touch down 269 1225", "touch move 230 1225",
            "touch up 230 1225", "tap C", "tap BtnNextLang", "tap BtniCloudON", "show");
        s = Menu(s);
        // The changed values must show both at once and after a restart.
        foreach (string shown in new[] { changed, s.Run("tap BtnOptions", "wait 1", "show") })
        {
            Assert.Contains("SliderMusic/Knob/Value: 20%", shown);
            Assert.Contains("SliderSfx/Knob/Value: 61%", shown);
            Assert.Contains("C/Down/Mark: [x]", shown);
            Assert.Contains("BtniCloudON/Down/Mark: [x]", shown);
            Assert.Contains("Language: BAHASA: INDONESIA", shown);
            Assert.Contains("SliderMusic/Label: MUSIK", shown);
        }
        // Back from options goes on to stage selection, whose texts are now Indonesian.
        string selection = s.Run("key back", "wait 2", "show");
        Assert.Contains("Hangar/NextPlane: HANGGAR PENUH", selection);
        Assert.Contains("Details/StageName: TAHAP 01", selection);
        Assert.Empty(s.Get<System.Collections.IList>("UnityEngine.Engine", "Errors"));
    }

    [Fact]
    public void StatisticsShowTheCountsAndTheTimeKeptOnExitThenNextLoadsTheStage()
    {
        Session s = new Session();
        // Games played reads Stats_Sessions and stars collected reads Stats_TotalXP as set here;
        // the two starts after it do not raise the shown count of 3.
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "Stats_Sessions", 3);
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "Stats_TotalXP", 120);
        s = Menu(s);
        // Time played is saved on exit, so the 60 s wait is kept for the next run's statistics.
        s.Run("wait 60", "tap BtnExit");
        s = Menu(s);
        string stats = s.Run("tap BtnStatistics", "wait 2", "show");
        Assert.Contains("dialog DialogStatistics [BtnNext]", stats);
        Assert.Contains("output: GAMES PLAYED: 3 / TIME PLAYED: 0:01:08 / STARS COLLECTED: 120", stats);
        Assert.Contains("[screen] Stage_1", s.Run("tap BtnNext", "wait 2", "show"));
    }

    [Fact]
    public void QualityIsPickedFromTheDeviceAndMenuMusicPlaysAtTheMusicVolumeThenTheNextSong()
    {
        Session s = Menu();
        // The quality level and shader LOD are picked from the device the session reports.
        Assert.Equal("Low", s.Get<object>("QualityManager", "_CurrentQualityLevel").ToString());
        Assert.Equal(200, s.Get<int>("QualityManager", "_ShaderMaximumLOD"));
        dynamic[] slots = MusicSources(s);
        Assert.True(slots[0].isPlaying);
        // Volume 0.7 is the music slider's 70%.
        Assert.Equal(0.7f, (float)slots[0].volume, 3);
        Assert.Equal("MenuSong1", (string)slots[0].clip.name);

        // A 20-pixel drag takes the music slider from 70% to 50%, applied to the playing source at
        // once.
        s.Run("tap BtnOptions", "wait 1", "touch down 98 1225", "touch move 78 1225", "touch up 78 1225");
        Assert.Equal(0.5f, (float)slots[0].volume, 2);

        // After 40 s the first song has ended and the second source plays it on at the changed
        // volume.
        s.Run("wait 40");
        Assert.False(slots[0].isPlaying);
        Assert.True(slots[1].isPlaying);
        Assert.Equal("MenuSong2", (string)slots[1].clip.name);
        Assert.Equal(0.5f, (float)slots[1].volume, 2);
    }

    [Fact]
    public void OptionsOpenHelpAndBackLanguagesWrapRestoreRunsAndTheBackKeyGoesOnToStageSelection()
    {
        Session s = Menu();
        string help = s.Run("tap BtnOptions", "wait 1", "tap BtnHelp", "wait 2", "show");
        Assert.Contains("dialog DialogHelp [BtnBack]", help);
        Assert.Contains("Text: Touch the screen to fly your ship", help);
        Assert.Contains("dialog DialogOptions", s.Run("key back", "wait 1", "show"));
        // Previous from English wraps round to Indonesian, and next wraps back to English.
        Assert.Contains("Language: BAHASA: INDONESIA", s.Run("tap BtnPrevLang", "show"));
        Assert.Contains("Language: LANGUAGE: ENGLISH", s.Run("tap BtnNextLang", "show"));
        s.Run("tap BtnRestorePurchases", "wait 1");
        Assert.Empty(s.Get<System.Collections.IList>("UnityEngine.Engine", "Errors"));
        Assert.Contains("[screen] Stage_1", s.Run("key back", "wait 2", "show"));
    }

    [Fact]
    public void SwitchSlidersFlipOnATapAndSnapToTheEndADragMovesTo()
    {
        Session s = Menu();
        // A tap on a switch slider flips it and moves its knob to the end.
        string options = s.Run("tap BtnOptions", "wait 1", "tap SliderCloud", "show");
        Assert.Contains("BtniCloudON/Down/Mark: [x]", options);
        Assert.Contains("SliderCloud/Knob/Value: 100%", options);

        // A short drag on the control switch snaps its knob to 100% and picks B.
        options = s.Run("touch down 310 1225", "touch move 330 1225", "touch up 330 1225", "show");
        Assert.Contains("SliderControl/Knob/Value: 100%", options);
        Assert.Contains("B/Down/Mark: [x]", options);
    }
}
