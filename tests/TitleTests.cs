/*
 * Checks the two start-up paths: a first run goes through the intro into Stage_0, and a restart
 * with the intro played goes to the title and then the main menu.
 */
using Xunit;

public class TitleTests
{
    [Fact]
    public void FirstRunTakesTheIntroPathThenTheMenuPathOnceTheIntroIsPlayed()
    {
        Session s = new Session();
        Assert.Contains("Copyright: (c) the game's makers", s.Run("show"));
        Assert.Contains("[screen] Stage_0", s.Run("wait 3", "show"));
        // The intro path selects ship 3.
        Assert.Equal(3, s.Get<int>("GameSettings", "SelectedShip"));

        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s = s.Restart();
        Assert.Contains("[screen] Title", s.Run("wait 2", "show"));
        Assert.Contains("[screen] MainMenu", s.Run("wait 2", "show"));
        Assert.Equal(1, s.Get<int>("GameSettings", "SelectedStage"));
        // Neither run logged an engine error.
        Assert.Empty(s.Get<System.Collections.IList>("UnityEngine.Engine", "Errors"));
    }
}
