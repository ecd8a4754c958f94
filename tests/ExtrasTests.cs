/*
 * Plays stage 1 from a save past the intro and checks it end to end: the letterbox object exists
 * once the title has run, a list of named stage objects is found after GO, the news and the
 * equipment dialog, the touch path that follows the waves completes the stage, and the engine logs
 * no errors.
 */
using System.Collections;
using System.Linq;
using Xunit;

public class ExtrasTests
{
    [Fact]
    public void AStageLoadedByThePlayerHoldsTheExtraHelpersAndRunsToItsEndWithoutExceptions()
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s = s.Restart();
        s.Run("wait 5");
        Assert.NotNull(s.Call("UnityEngine.GameObject", "Find", null, "LetterboxGuiFX"));
        s.ToStageSelection().Run("tap BtnGO", "wait 5", "tap BtnNext", "wait 1", "tap BtnClose", "wait 3");
        foreach (string name in new[] { "MipMapBiasControl", "Overlay", "IconPause", "StarsGenerator", "SfxMissionStart", "Clear Camera", "MiniBossWave", "WaveTank" })
            Assert.NotNull(s.Call("UnityEngine.GameObject", "Find", null, name));
        // The same touch path as PlayTests' s_Mover: under the left wave, then the right one, then
        // the boss.
        Assert.Contains("completed", s.Run("touch down 230 300", "wait 6", "touch move 500 300", "wait 7", "touch move 365 300", "wait 25", "show"));
        Assert.Empty(((IEnumerable)s.Get<object>("UnityEngine.Engine", "Errors")).Cast<object>());
    }
}
