// Not a stand-in itself: what the game's server stand-in (Server.cs) keeps, in memory and, when given a path, in
// a JSON file that is read at start and written after every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    /// <summary> The server's stored data; every member is read and written under the server's lock. </summary>
    public class ServerState
    {
        /// <summary> The feature switches that get_config_android answers ("news", "tournaments"...). </summary>
        public List<string> Config { get; set; } = new List<string>();

        /// <summary> The tournament that get_tournament_timers answers; null when none is set. </summary>
        public TournamentTimes Tournament { get; set; }

        /// <summary> Leaderboards: board name, then player ID, then the player's best score. </summary>
        public Dictionary<string, Dictionary<string, long>> Boards { get; set; } = new Dictionary<string, Dictionary<string, long>>();

        /// <summary> News waiting for each recipient: recipient ID, then sender ID, then the news (a JSON text). </summary>
        public Dictionary<string, Dictionary<string, string>> News { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary> Game Center player ID to the same player's Facebook ID. </summary>
        public Dictionary<string, string> GcToFb { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, long> Counters { get; set; } = new Dictionary<string, long>();

        /// <summary> The stage statistics summed over all reports, by key ("SC", "HR", "UD", "GT", "PL_S3"...). </summary>
        public Dictionary<string, long> Stats { get; set; } = new Dictionary<string, long>();
        public int StatsReports { get; set; }

        /// <summary> Push registrations by token: the form fields sent (gc, alias, lang, loc, game, hash, path). </summary>
        public Dictionary<string, Dictionary<string, string>> PushTokens { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary> Push messages asked for (GC, alias, message, hash2, hash), in order. </summary>
        public List<Dictionary<string, string>> PushMessages { get; set; } = new List<Dictionary<string, string>>();

        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static ServerState Load(string strPath)
        {
            if (strPath == null || !File.Exists(strPath)) return new ServerState();
            return JsonSerializer.Deserialize<ServerState>(File.ReadAllText(strPath), s_Options) ?? new ServerState();
        }

        public void Save(string strPath)
        {
            if (strPath == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strPath)));
            File.WriteAllText(strPath, JsonSerializer.Serialize(this, s_Options));
        }
    }

    /// <summary> A tournament's times (server time) and its config, the number of its stage and board. </summary>
    public class TournamentTimes
    {
        public System.DateTime Start { get; set; }
        public System.DateTime End { get; set; }
        public System.DateTime EndPrev { get; set; }
        public System.DateTime StartNext { get; set; }
        public string Config { get; set; }
    }
}
