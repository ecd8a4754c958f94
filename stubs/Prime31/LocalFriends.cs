// Not a plug-in type: the local player and the friends list that the Facebook and Play Game Services stand-ins
// share. The friends file is Engine.Setting("FriendsFile", <PlayerPrefs.Folder>/friends.txt); no file, no friends.
//
// Friends file format, one friend a line, fields separated by '|' (spaces around them are trimmed):
//     id | name | score | avatar
//   id      the friend's player id, the same on both services (required)
//   name    the shown name (empty: the id)
//   score   optional whole number: the friend's best score on every leaderboard (empty: not on the leaderboards)
//   avatar  optional path of the friend's PNG or JPEG picture, relative to the friends file's folder or absolute
// Blank lines and lines starting with # are skipped; a repeated id or the local player's id is skipped.
// Example:
//     # my friends
//     anna-01 | Anna | 12500 | avatars/anna.png
//     bob-02  | Bob  |
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

internal static class LocalFriends
{
    public const string PlayerId = "local-player";

    public static string PlayerName { get { return Engine.Setting("PlayerName", "Pilot"); } }

    public static string FilePath { get { return Engine.Setting("FriendsFile", Path.Combine(PlayerPrefs.Folder, "friends.txt")); } }

    public class Friend
    {
        public string id, name, avatar;
        public long? score;
    }

    /// <summary> The friends listed in the friends file, in its order. </summary>
    public static List<Friend> Read()
    {
        List<Friend> friends = new List<Friend>();
        string path = FilePath;
        if (!File.Exists(path)) return friends;
        string folder = Path.GetDirectoryName(Path.GetFullPath(path));
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] part = line.Split('|');
            string id = part[0].Trim();
            if (id.Length == 0 || id == PlayerId || friends.Exists(f => f.id == id)) continue;
            Friend friend = new Friend { id = id, name = part.Length > 1 && part[1].Trim().Length > 0 ? part[1].Trim() : id, avatar = string.Empty };
            if (part.Length > 2 && long.TryParse(part[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long score)) friend.score = score;
            if (part.Length > 3 && part[3].Trim().Length > 0) friend.avatar = Path.GetFullPath(Path.Combine(folder, part[3].Trim()));
            friends.Add(friend);
        }
        return friends;
    }
}
