using Xunit;

public class StageSelectionTests
{
    /// <summary>
    /// A player past the intro (a new save otherwise) at stage selection, reached as the main menu
    /// reaches it: the stage scene loaded with ShowStageSelector set while the fade goes.
    /// </summary>
    static Session OpenStageSelection(System.Action<Session> save = null)
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        save?.Invoke(s);
        s = s.Restart();
        s.ToStageSelection();
        s.Run("wait 3");
        return s;
    }

    static void SaveInt(Session s, string key, int value, string how = "SetIntCloud")
    {
        s.Call("PlayerPrefsWrapper", how, null, key, value);
    }

    static string StageState(Session s)
    {
        object stage = s.Get<object>("Stage", "singleton");
        return stage.GetType().GetField("stage_state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(stage).ToString();
    }

    [Fact]
    public void GoTakesAPlaneThenTheChosenStageLoadsAndStartsAfterNewsAndEquipping()
    {
        // Stage 1 done with 2 medals, which open stage 2.
        Session s = OpenStageSelection(p => { SaveInt(p, "Stage1Status", 2); SaveInt(p, "MIS_1_0_0", 1); SaveInt(p, "MIS_1_1_0", 1); });
        s.Run("tap btnstage_2", "wait 1");
        string news = s.Run("tap BtnGO", "wait 1.2", "show");
        Assert.Contains("dialog DialogNews\n", news);
        Assert.Contains("Hangar/Planes: 04/5", news);

        string loaded = s.Run("wait 4", "show");
        Assert.Contains("[screen] Stage_2", loaded);
        Assert.Contains("dialog DialogNews [BtnNext]", loaded);
        Assert.Contains("dialog DialogEquipShip [BtnClose]", s.Run("tap BtnNext", "wait 1", "show"));
        Assert.Equal("Intro", StageState(s));
        s.Run("tap BtnClose");
        Assert.Equal("Game", StageState(s));
        Assert.Equal(4, (int)s.Call("PlayerPrefsWrapper", "GetIntSecure", null, "HangarNumPlanes", 0));
    }
}
