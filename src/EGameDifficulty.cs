/// <summary>
/// Stage difficulty, stored as an int; the default level is the normal one.
/// </summary>
public enum EGameDifficulty
{
    Normal = 0,
    Default = Normal,
    Hard = 1,
    Insane = 2
}
