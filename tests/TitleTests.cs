using Xunit;

public class TitleTests
{
    [Fact]
    public void FirstRunTakesTheIntroPathThenTheMenuPathOnceTheIntroIsPlayed()
    {
        Session s = new Session();
        Assert.Contains("Copyright: (c) the game's makers", s.Run("show"));
        Assert.Contains("[scene] Stage_0 is not joined to the build yet", s.Run("wait 3"));
        Assert.Equal(3, GameSettings.SelectedShip);

        SaveGame.IsIntroPlayed = true;
        s = s.Restart();
        Assert.DoesNotContain("not joined", s.Run("wait 2"));
        Assert.Contains("[scene] Stage_1 is not joined to the build yet", s.Run("wait 2"));
        Assert.Equal(1, GameSettings.SelectedStage);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
