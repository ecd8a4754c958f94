using Xunit;
using Xunit.Abstractions;

public class ResultsTests
{
    readonly ITestOutputHelper m_Out;
    public ResultsTests(ITestOutputHelper o) { m_Out = o; }

    static object Single(Session s, string type) { return s.Type(type).BaseType.GetProperty("singleton").GetValue(null); }

    static void Raise(Session s, string type, string ev)
    {
        ((System.Delegate)s.Type(type).GetField(ev, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(null))?.DynamicInvoke();
    }

    [Fact]
    public void Scratch()
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("GameSettings", "set_SelectedStage", null, 1);
        s.Call("UnityEngine.Application", "LoadLevel", null, "Stage_1");
        string o = s.Run("wait 1");
        object stage = s.Get<object>("Stage", "singleton");
        s.Call("Stage", "EvStartGame", stage);
        o += s.Run("wait 1", "show");
        s.Call("DialogManager", "ShowDialog", Single(s, "DialogManager"), "DialogQuitGame");
        o += s.Run("wait 1", "tap BtnMainMenu", "wait 1", "tap BtnNo", "wait 1");
        s.Call("Stage", "EvGameOver", stage);
        o += s.Run("tap BtnResume", "wait 1", "show");
        Raise(s, "DialogGamePanel", "EventBtnNextPressed");
        o += s.Run("frames 5", "show", "wait 2", "show", "wait 8", "show", "tap BtnNextStage", "wait 2", "show");
        m_Out.WriteLine(o);
    }
}
