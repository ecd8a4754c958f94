/// <summary>
/// The game's own leaderboards on its server: the tournament boards are numbered from Tournament_1.
/// </summary>
public static class IDLeaderboards
{
    public const int Tournament_1 = 1;
}
