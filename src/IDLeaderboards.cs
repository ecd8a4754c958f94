using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's own leaderboards on its server: the tournament boards are numbered from Tournament_1.
/// A board's name ends with its section after the last ':' ("tournament:3:GLOB" is the world board
/// of "tournament:3"); a regional board is the same prefix with the country code as that section.
/// Each player keeps their best score on a board; replies are JSON, passed to the callback as the
/// server sends them.
/// </summary>
public static class IDLeaderboards
{
    public const int Tournament_1 = 1;

    /// <summary>
    /// Keeps, per board prefix, the player ID last reported there, so that the regional report and
    /// the rankings use the same identity (Game Center or Facebook) as the world report.
    /// </summary>
    private const string PLAYER_KEY = "LeaderboardPlayer_";

    /// <summary>
    /// Reports a score for a player; the reply is {"best", "rank"} of that player on the board.
    /// </summary>
    public static void reportScore(int nScore, string strLeaderboard, string strPlayerID, Action<bool, string> callback)
    {
        PlayerPrefsWrapper.SetString(PLAYER_KEY + strLeaderboard.Substring(0, strLeaderboard.LastIndexOf(':') + 1), strPlayerID);
        Report(strLeaderboard, strPlayerID, nScore, callback);
    }

    /// <summary>
    /// Reports a score on the regional board of a prefix that ends with ':', for the player last
    /// reported on that prefix.
    /// </summary>
    public static void reportScoreRegional(int nScore, string strLeaderboardPrefix, Action<bool, string> callback)
    {
        Report(strLeaderboardPrefix + EtceteraWrapper.GetCountryCode(), PlayerID(strLeaderboardPrefix), nScore, callback);
    }

    /// <summary>
    /// The scores of the given players (a JSON array of IDs) on a board; the reply is a JSON array
    /// of {"id", "val", "rank"}, best first, of those who have a score there.
    /// </summary>
    public static void getScore(string strLeaderboard, string strJsonIDs, Action<bool, string> callback)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("board", strLeaderboard);
        data.Add("ids", Prime31.Json.decode(strJsonIDs));
        NetTransporter.SendData("get_score", Prime31.Json.encode(data), callback);
    }

    /// <summary>
    /// The rankings of a tournament's board prefix (with no closing ':'): the reply is a JSON
    /// object with "friends" (as getScore gives, on the world board), "global" and "regional" (the
    /// top of the world board and of the player's country board) and "local_surrounding" (the
    /// places around the player on the country board), each of these three a flat array of ID,
    /// score, ID, score...
    /// </summary>
    public static void getAllScore(string strLeaderboardPrefix, string strJsonIDs, Action<bool, string> callback)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("board", strLeaderboardPrefix);
        data.Add("region", EtceteraWrapper.GetCountryCode());
        data.Add("id", PlayerID(strLeaderboardPrefix + ":"));
        data.Add("ids", Prime31.Json.decode(strJsonIDs));
        NetTransporter.SendData("get_all_score", Prime31.Json.encode(data), callback);
    }

    static void Report(string strLeaderboard, string strPlayerID, int nScore, Action<bool, string> callback)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("board", strLeaderboard);
        data.Add("id", strPlayerID);
        data.Add("score", nScore);
        NetTransporter.SendData("report_score", Prime31.Json.encode(data), callback);
    }

    /// <summary>
    /// The player last reported on the prefix (only such a player can have a place there).
    /// </summary>
    static string PlayerID(string strLeaderboardPrefix)
    {
        return PlayerPrefsWrapper.GetString(PLAYER_KEY + strLeaderboardPrefix, string.Empty);
    }
}
