// Stand-in for Prime31's GPGManager (the Play Game Services events that PlayGameServices raises) with the data it
// hands on, GPGScore and GPGPlayerInfo.
using System.Collections.Generic;

/// <summary>
/// Only these events are kept here; Prime31's GPGManager declares more.
/// </summary>
public static class GPGManager
{
    public static event System.Action<string> authenticationSucceededEvent;
    public static event System.Action<string> authenticationFailedEvent;
    public static event System.Action<List<GPGScore>> loadScoresSucceededEvent;
    public static event System.Action<string, string> loadScoresFailedEvent;
    public static event System.Action<string> profileImageLoadedAtPathEvent;
    public static event System.Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
    public static event System.Action<string, string> submitScoreFailedEvent;
    public static event System.Action<string, bool> unlockAchievementSucceededEvent;

    internal static void OnAuthenticationSucceeded(string playerId) { authenticationSucceededEvent?.Invoke(playerId); }
    internal static void OnAuthenticationFailed(string error) { authenticationFailedEvent?.Invoke(error); }
    internal static void OnLoadScoresSucceeded(List<GPGScore> scores) { loadScoresSucceededEvent?.Invoke(scores); }
    internal static void OnLoadScoresFailed(string leaderboardId, string error) { loadScoresFailedEvent?.Invoke(leaderboardId, error); }
    internal static void OnProfileImageLoadedAtPath(string path) { profileImageLoadedAtPathEvent?.Invoke(path); }
    internal static void OnSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> result) { submitScoreSucceededEvent?.Invoke(leaderboardId, result); }
    internal static void OnSubmitScoreFailed(string leaderboardId, string error) { submitScoreFailedEvent?.Invoke(leaderboardId, error); }
    internal static void OnUnlockAchievementSucceeded(string achievementId, bool newlyUnlocked) { unlockAchievementSucceededEvent?.Invoke(achievementId, newlyUnlocked); }
}

/// <summary> One player's entry on a leaderboard. </summary>
public class GPGScore
{
    public string leaderboardId;
    public string playerId;
    public string displayName;
    public string avatarUrl;
    public long value;
    public long rank;
}

public class GPGPlayerInfo
{
    public string playerId;
    public string name;
}
