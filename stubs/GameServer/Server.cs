// Stand-in for the game's server, which NetTransporter and PushNotifications talk to: a small HTTP server on
// 127.0.0.1 (System.Net.HttpListener) that keeps what is sent to it (ServerState: in memory, and in a JSON file
// when given a path) and builds every answer from that. NetTransporter posts the form field "data" to
// /<command>; PushNotifications posts its own form fields. Commands and answers:
//   get_config_android     -> JSON array of the switches set by SetConfig ("news", "tournaments", "counters"...)
//   get_tournament_timers  -> {"start","end","now","endprev","startnext","config"}, times "yyyy-MM-dd HH:mm:ss",
//                             of the tournament set by SetTournament (404 while none is set)
//   send_news {"news:<to>:<from>": news JSON, ...} -> "ok"; each news kept for its recipient, one per sender
//   get_news {"uid"}       -> JSON array of the news texts waiting for uid, which are then delivered; "empty" if none
//   send_gc2fb {"gc","fb"} -> "ok";  get_gc2fb [gc ids] -> {gc: fb} for the known ones
//   report_score {"board","id","score"} -> {"best","rank"}: the player's best score on the board and its rank
//   get_score {"board","ids"} -> [{"id","val","rank"}], best first, for those of ids with a score on the board
//   get_all_score {"board","region","id","ids"} -> {"friends": as get_score on board+":GLOB", "global": the top 100
//                             of board+":GLOB", "regional": the top 100 of board+":"+region, "local_surrounding": 5
//                             places either side of id on the regional board}, those three as [id, score, id, ...]
//   counter_inc <counter id> -> the counter's new count
//   send_stats {key: count, ...} -> "ok"; each count added to the key's total
//   push2google (GC, alias, message, hash2, hash) -> "ok";  registertoken / registertokenandroid (token, gc,
//                             alias, lang, loc, game, hash) -> "ok"
// Ranks count the players with a better score (equal scores share a rank). An unknown command answers 404, data
// that does not parse 400.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class Server : IDisposable
    {
        const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
        const int TOP = 100;
        const int SURROUNDING = 5;
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly object m_Lock = new object();
        readonly string m_strPath;
        readonly ServerState m_State;
        HttpListener m_Listener;
        Thread m_Thread;
        volatile bool m_bStopping;

        /// <summary> A server that keeps its data in the JSON file at strStorePath (read now if it exists), or only in memory. </summary>
        public Server(string strStorePath = null)
        {
            m_strPath = strStorePath;
            m_State = ServerState.Load(strStorePath);
        }

        public int Port { get; private set; }

        /// <summary> The address to point NetTransporter.ServerURL at. </summary>
        public string Address { get { return "http://127.0.0.1:" + Port; } }

        /// <summary> Starts answering on the port, or on a free one when it is 0; returns the port. </summary>
        public int Start(int nPort = 0)
        {
            if (nPort == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
            m_Listener.Start();
            Port = nPort;
            m_Thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            m_Thread.Start(m_Listener);
            return nPort;
        }

        public void Stop()
        {
            if (m_Listener == null) return;
            m_bStopping = true;
            m_Listener.Close();
            m_Thread.Join();
            m_Listener = null;
        }

        public void Dispose() { Stop(); }

        // ------------------------------------------------------------------ set by a test or the operator

        /// <summary> The feature switches that the game reads (NetConfig): global, wrecks, news, stats, scores, counters, tournaments. </summary>
        public void SetConfig(params string[] tSwitches)
        {
            Change(s => s.Config = new List<string>(tSwitches));
        }

        /// <summary> The current tournament: its start and end, the previous one's end, the next one's start, and its config (the number of its stage and board). </summary>
        public void SetTournament(DateTime start, DateTime end, DateTime endPrev, DateTime startNext, string strConfig)
        {
            Change(s => s.Tournament = new TournamentTimes { Start = start, End = end, EndPrev = endPrev, StartNext = startNext, Config = strConfig });
        }

        /// <summary> Reports a score as report_score does (for instance a friend's); returns the player's best. </summary>
        public long ReportScore(string strBoard, string strPlayer, long lScore)
        {
            long lBest = 0;
            Change(s => lBest = Report(strBoard, strPlayer, lScore));
            return lBest;
        }

        // ------------------------------------------------------------------ read back

        /// <summary> Reads what is stored, under the server's lock: server.Read(s => s.Counters["counter:poll_level2"]). </summary>
        public T Read<T>(Func<ServerState, T> reader)
        {
            lock (m_Lock) return reader(m_State);
        }

        /// <summary> The player's rank on the board, 0 when the player has no score there. </summary>
        public int GetRank(string strBoard, string strPlayer)
        {
            lock (m_Lock)
            {
                Dictionary<string, long> board;
                long lScore;
                return m_State.Boards.TryGetValue(strBoard, out board) && board.TryGetValue(strPlayer, out lScore) ? Rank(board, lScore) : 0;
            }
        }

        // ------------------------------------------------------------------ serving

        void Change(Action<ServerState> change)
        {
            lock (m_Lock)
            {
                change(m_State);
                m_State.Save(m_strPath);
            }
        }

        void Listen(object oListener)
        {
            HttpListener listener = (HttpListener)oListener;
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }       // the listener was closed by Stop
                try { Answer(context); }
                catch (Exception) when (m_bStopping) { return; }      // closed by Stop while answering
            }
        }

        void Answer(HttpListenerContext context)
        {
            int nStatus = 200;
            string strReply;
            try
            {
                string strBody;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) strBody = reader.ReadToEnd();
                NameValueCollection form = HttpUtility.ParseQueryString(strBody);
                lock (m_Lock)
                {
                    strReply = Handle(context.Request.Url.AbsolutePath.Trim('/'), form);
                    m_State.Save(m_strPath);
                }
                if (strReply == null)
                {
                    nStatus = 404;
                    strReply = "not found";
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is ArgumentException || e is NullReferenceException || e is KeyNotFoundException)
            {
                nStatus = 400;
                strReply = e.Message;
            }
            byte[] tReply = Encoding.UTF8.GetBytes(strReply);
            context.Response.StatusCode = nStatus;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = tReply.Length;
            context.Response.OutputStream.Write(tReply, 0, tReply.Length);
            context.Response.Close();
        }

        /// <summary> The answer to a command, null when there is none (unknown command, no tournament). </summary>
        string Handle(string strCommand, NameValueCollection form)
        {
            switch (strCommand)
            {
                case "get_config_android":
                    return JsonSerializer.Serialize(m_State.Config, s_Json);
                case "get_tournament_timers":
                    return TournamentTimers();
                case "send_news":
                    foreach (KeyValuePair<string, JsonNode> entry in Data(form).AsObject())
                    {
                        // The key is "news:<to>:<from>"; IDs may hold ':', so the sender is read from the news itself.
                        string strNews = entry.Value.GetValue<string>();
                        string strFrom = JsonNode.Parse(strNews)["uid"].GetValue<string>();
                        if (!entry.Key.StartsWith("news:") || !entry.Key.EndsWith(":" + strFrom)) throw new FormatException("not a news key: " + entry.Key);
                        string strTo = entry.Key.Substring(5, entry.Key.Length - 5 - strFrom.Length - 1);
                        if (!m_State.News.ContainsKey(strTo)) m_State.News[strTo] = new Dictionary<string, string>();
                        m_State.News[strTo][strFrom] = strNews;
                    }
                    return "ok";
                case "get_news":
                {
                    string strUid = Data(form)["uid"].GetValue<string>();
                    Dictionary<string, string> vNews;
                    if (!m_State.News.TryGetValue(strUid, out vNews) || vNews.Count == 0) return "empty";
                    m_State.News.Remove(strUid);
                    return JsonSerializer.Serialize(vNews.Values.ToList(), s_Json);
                }
                case "send_gc2fb":
                {
                    JsonNode data = Data(form);
                    m_State.GcToFb[data["gc"].GetValue<string>()] = data["fb"].GetValue<string>();
                    return "ok";
                }
                case "get_gc2fb":
                {
                    JsonObject known = new JsonObject();
                    foreach (JsonNode id in Data(form).AsArray())
                    {
                        string strFb;
                        if (m_State.GcToFb.TryGetValue(id.GetValue<string>(), out strFb)) known[id.GetValue<string>()] = strFb;
                    }
                    return known.ToJsonString(s_Json);
                }
                case "report_score":
                {
                    JsonNode data = Data(form);
                    string strBoard = data["board"].GetValue<string>();
                    long lBest = Report(strBoard, data["id"].GetValue<string>(), data["score"].GetValue<long>());
                    return new JsonObject { ["best"] = lBest, ["rank"] = Rank(m_State.Boards[strBoard], lBest) }.ToJsonString(s_Json);
                }
                case "get_score":
                {
                    JsonNode data = Data(form);
                    return Scores(data["board"].GetValue<string>(), data["ids"]).ToJsonString(s_Json);
                }
                case "get_all_score":
                {
                    JsonNode data = Data(form);
                    string strBoard = data["board"].GetValue<string>();
                    string strRegional = strBoard + ":" + data["region"].GetValue<string>();
                    List<KeyValuePair<string, long>> vRegional = Sorted(strRegional);
                    int nMe = vRegional.FindIndex(p => p.Key == (string)data["id"]);
                    JsonObject all = new JsonObject();
                    all["friends"] = Scores(strBoard + ":GLOB", data["ids"]);
                    all["global"] = Flat(Sorted(strBoard + ":GLOB").Take(TOP));
                    all["regional"] = Flat(vRegional.Take(TOP));
                    all["local_surrounding"] = Flat(nMe < 0 ? vRegional.Take(0) : vRegional.Skip(Math.Max(0, nMe - SURROUNDING)).Take(nMe - Math.Max(0, nMe - SURROUNDING) + SURROUNDING + 1));
                    return all.ToJsonString(s_Json);
                }
                case "counter_inc":
                {
                    string strCounter = form["data"];
                    if (string.IsNullOrEmpty(strCounter)) throw new FormatException("no counter");
                    long lCount;
                    m_State.Counters.TryGetValue(strCounter, out lCount);
                    m_State.Counters[strCounter] = lCount + 1;
                    return (lCount + 1).ToString();
                }
                case "send_stats":
                    foreach (KeyValuePair<string, JsonNode> stat in Data(form).AsObject())
                    {
                        long lTotal;
                        m_State.Stats.TryGetValue(stat.Key, out lTotal);
                        m_State.Stats[stat.Key] = lTotal + long.Parse(stat.Value.ToString());
                    }
                    m_State.StatsReports++;
                    return "ok";
                case "push2google":
                    m_State.PushMessages.Add(Fields(form));
                    return "ok";
                case "registertoken":
                case "registertokenandroid":
                {
                    Dictionary<string, string> vFields = Fields(form);
                    if (!vFields.ContainsKey("token")) throw new FormatException("no token");
                    vFields["path"] = strCommand;
                    m_State.PushTokens[vFields["token"]] = vFields;
                    return "ok";
                }
            }
            return null;
        }

        string TournamentTimers()
        {
            TournamentTimes t = m_State.Tournament;
            if (t == null) return null;
            JsonObject timers = new JsonObject();
            timers["start"] = Time(t.Start);
            timers["end"] = Time(t.End);
            timers["now"] = Time(DateTime.Now);
            timers["endprev"] = Time(t.EndPrev);
            timers["startnext"] = Time(t.StartNext);
            timers["config"] = t.Config ?? string.Empty;
            return timers.ToJsonString(s_Json);
        }

        static string Time(DateTime time) { return time.ToString(TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture); }

        static JsonNode Data(NameValueCollection form)
        {
            return JsonNode.Parse(form["data"] ?? string.Empty) ?? throw new FormatException("no data");
        }

        static Dictionary<string, string> Fields(NameValueCollection form)
        {
            Dictionary<string, string> vFields = new Dictionary<string, string>();
            foreach (string strKey in form.AllKeys) if (strKey != null) vFields[strKey] = form[strKey];
            return vFields;
        }

        /// <summary> Keeps the better of the player's scores on the board; returns the best. </summary>
        long Report(string strBoard, string strPlayer, long lScore)
        {
            if (string.IsNullOrEmpty(strBoard) || string.IsNullOrEmpty(strPlayer)) throw new FormatException("no board or player");
            Dictionary<string, long> board;
            if (!m_State.Boards.TryGetValue(strBoard, out board)) m_State.Boards[strBoard] = board = new Dictionary<string, long>();
            long lBest;
            if (!board.TryGetValue(strPlayer, out lBest) || lScore > lBest) board[strPlayer] = lBest = lScore;
            return lBest;
        }

        static int Rank(Dictionary<string, long> board, long lScore) { return 1 + board.Values.Count(v => v > lScore); }

        /// <summary> The board's players, best first (equal scores by ID). </summary>
        List<KeyValuePair<string, long>> Sorted(string strBoard)
        {
            Dictionary<string, long> board;
            if (!m_State.Boards.TryGetValue(strBoard, out board)) return new List<KeyValuePair<string, long>>();
            return board.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal).ToList();
        }

        /// <summary> [{"id","val","rank"}] for the given IDs that have a score on the board, best first. </summary>
        JsonArray Scores(string strBoard, JsonNode ids)
        {
            HashSet<string> vIds = new HashSet<string>(ids.AsArray().Select(id => id.GetValue<string>()));
            JsonArray scores = new JsonArray();
            Dictionary<string, long> board;
            m_State.Boards.TryGetValue(strBoard, out board);
            foreach (KeyValuePair<string, long> p in Sorted(strBoard).Where(p => vIds.Contains(p.Key)))
                scores.Add(new JsonObject { ["id"] = p.Key, ["val"] = p.Value, ["rank"] = Rank(board, p.Value) });
            return scores;
        }

        static JsonArray Flat(IEnumerable<KeyValuePair<string, long>> vEntries)
        {
            JsonArray flat = new JsonArray();
            foreach (KeyValuePair<string, long> p in vEntries)
            {
                flat.Add(p.Key);
                flat.Add(p.Value);
            }
            return flat;
        }
    }
}
