// Stand-in for Prime31's PlayGameServices: authenticate signs in one local player ("local-player", named by the
// PlayerName setting) until signOut or the next init (a program start: the game has no path that picks up a
// remembered sign-in). Each leaderboard's best submitted score and the unlocked achievements are kept in
// playgames.txt in PlayerPrefs.Folder (lines "score<TAB>leaderboard<TAB>value" and "achievement<TAB>id"), so they
// last between runs. loadScoresForLeaderboard ranks the kept score with the friends' scores (LocalFriends), whose
// pictures loadProfileImageForUri hands over; show* calls write a line to Engine.Out. Answers at once through
// GPGManager.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class PlayGameServices
{
    static bool s_bInitialized, s_bSignedIn;

    static string DataFile { get { return Path.Combine(PlayerPrefs.Folder, "playgames.txt"); } }

    /// <summary> Starts the service, signed out; the options pick the real service's scopes and pop-ups, nothing to pick here. </summary>
    public static void init(string clientId, bool option1, bool option2, bool option3)
    {
        s_bInitialized = true;
        s_bSignedIn = false;
    }

    public static void authenticate()
    {
        if (!s_bInitialized) { GPGManager.OnAuthenticationFailed("Play Game Services is not initialised"); return; }
        s_bSignedIn = true;
        GPGManager.OnAuthenticationSucceeded(LocalFriends.PlayerId);
    }

    public static bool isSignedIn() { return s_bSignedIn; }

    public static void signOut() { s_bSignedIn = false; }

    public static GPGPlayerInfo getLocalPlayerInfo()
    {
        return isSignedIn() ? new GPGPlayerInfo { playerId = LocalFriends.PlayerId, name = LocalFriends.PlayerName } : null;
    }

    public static void showLeaderboards() { Engine.Out.WriteLine("[play games] leaderboards"); }

    public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
    {
        Engine.Out.WriteLine("[play games] leaderboard " + leaderboardId + " (" + timeScope + ")");
    }

    public static void showAchievements() { Engine.Out.WriteLine("[play games] achievements"); }

    public static void submitScore(string leaderboardId, long score)
    {
        if (!isSignedIn()) { GPGManager.OnSubmitScoreFailed(leaderboardId, "Not signed in"); return; }
        Dictionary<string, long> scores; HashSet<string> achievements;
        Load(out scores, out achievements);
        bool best = !scores.TryGetValue(leaderboardId, out long kept) || score > kept;
        if (best) { scores[leaderboardId] = score; Save(scores, achievements); }
        GPGManager.OnSubmitScoreSucceeded(leaderboardId, new Dictionary<string, object> { { "score", best ? score : kept }, { "newBest", best } });
    }

    /// <summary> Unlocks an achievement; with announce on, a new unlock is written to Engine.Out. </summary>
    public static void unlockAchievement(string achievementId, bool announce)
    {
        if (!isSignedIn()) return;
        Dictionary<string, long> scores; HashSet<string> achievements;
        Load(out scores, out achievements);
        bool isNew = achievements.Add(achievementId);
        if (isNew)
        {
            Save(scores, achievements);
            if (announce) Engine.Out.WriteLine("[play games] achievement unlocked: " + achievementId);
        }
        GPGManager.OnUnlockAchievementSucceeded(achievementId, isNew);
    }

    /// <summary> Answers the local player's kept score and the friends' scores, best first; equal values share a
    /// rank. The players known here are all friends, so friendsOnly and playerCentered change nothing. </summary>
    public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool friendsOnly, bool playerCentered)
    {
        if (!isSignedIn()) { GPGManager.OnLoadScoresFailed(leaderboardId, "Not signed in"); return; }
        Dictionary<string, long> scores; HashSet<string> achievements;
        Load(out scores, out achievements);
        List<GPGScore> list = new List<GPGScore>();
        if (scores.TryGetValue(leaderboardId, out long mine))
            list.Add(new GPGScore { leaderboardId = leaderboardId, playerId = LocalFriends.PlayerId, displayName = LocalFriends.PlayerName, avatarUrl = string.Empty, value = mine });
        foreach (LocalFriends.Friend friend in LocalFriends.Read())
            if (friend.score.HasValue)
                list.Add(new GPGScore { leaderboardId = leaderboardId, playerId = friend.id, displayName = friend.name, avatarUrl = AvatarUri(friend), value = friend.score.Value });
        list = list.OrderByDescending(s => s.value).ToList();
        for (int i = 0; i < list.Count; i++) list[i].rank = i > 0 && list[i].value == list[i - 1].value ? list[i - 1].rank : i + 1;
        GPGManager.OnLoadScoresSucceeded(list);
    }

    /// <summary> Answers the path of a copy of the friend's picture that uri names (from GPGScore.avatarUrl), in
    /// avatars/ in PlayerPrefs.Folder, named after the uri with '/' as '-' plus ".png"; no picture, no answer. </summary>
    public static void loadProfileImageForUri(string uri)
    {
        LocalFriends.Friend friend = LocalFriends.Read().Find(f => AvatarUri(f) == uri);
        if (string.IsNullOrEmpty(uri) || friend == null || !File.Exists(friend.avatar)) return;
        string folder = Path.Combine(PlayerPrefs.Folder, "avatars");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, uri.Replace('/', '-') + ".png");
        File.Copy(friend.avatar, path, true);
        GPGManager.OnProfileImageLoadedAtPath(path);
    }

    /// <summary> "avatar/" and the friend's id in hex (no '-', so the name of the copy maps back), or empty. </summary>
    static string AvatarUri(LocalFriends.Friend friend)
    {
        return friend.avatar.Length == 0 ? string.Empty : "avatar/" + System.Convert.ToHexString(System.Text.Encoding.UTF8.GetBytes(friend.id));
    }

    static void Load(out Dictionary<string, long> scores, out HashSet<string> achievements)
    {
        scores = new Dictionary<string, long>();
        achievements = new HashSet<string>();
        if (!File.Exists(DataFile)) return;
        foreach (string line in File.ReadAllLines(DataFile))
        {
            string[] part = line.Split('\t');
            if (part.Length == 3 && part[0] == "score" && long.TryParse(part[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out long value)) scores[part[1]] = value;
            else if (part.Length == 2 && part[0] == "achievement") achievements.Add(part[1]);
        }
    }

    static void Save(Dictionary<string, long> scores, HashSet<string> achievements)
    {
        Directory.CreateDirectory(PlayerPrefs.Folder);
        IEnumerable<string> lines = scores.Select(s => "score\t" + s.Key + "\t" + s.Value.ToString(CultureInfo.InvariantCulture))
            .Concat(achievements.Select(a => "achievement\t" + a));
        File.WriteAllLines(DataFile, lines);
    }
}
