/*
 * Keeps tournament timing fetched from the server and derives whether a tournament is running and
 * how long until the next change. A persistent singleton requests the timers shortly after Awake
 * and on every resume. Each reply stores the server's now, start, end, previous end and next start
 * plus a config string, and records the local clock at that moment so later calls can estimate the
 * current server time. Status changes are broadcast through EventTournamentStatusChanged, and the
 * config value decides which leaderboard is used.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Tournament : MonoBehaviour 
{
    public static Tournament singleton;

    bool isReady = false;
    DateTime now;
    DateTime start;
    DateTime end;
    DateTime endprev;
    DateTime startnext;
    string config;

    DateTime local_now;

    public static System.Action EventTournamentStatusChanged;

    /// <summary>
    /// Starts at -1 so the first evaluation, which always sets 0 or 1, raises the change event.
    /// </summary>
    int _isTournamentActive = -1;

    int isTournamentActive
    {
        get
        {
            return _isTournamentActive;
        }
        set
        {
            if (_isTournamentActive != value)
            {
                _isTournamentActive = value;
                if (EventTournamentStatusChanged != null)
                    EventTournamentStatusChanged();
            }
        }
    }

	void Awake () 
	{
        DontDestroyOnLoad(gameObject);
        singleton = this;
        // Called by name after 0.2 s, so the method name must stay in step with this string.
        Invoke("RefreshServerData", 0.2f);
    }

    void OnApplicationPause(bool bPause)
    {
        if (!bPause && Tournament.singleton != null)
        {
            RefreshServerData();
        }
    }

    public void RefreshServerData()
    {
        NetTransporter.SendData("get_tournament_timers", String.Empty, this.OnServerData);
    }

    void OnServerData(bool result, string data)
    {
        // Cleared first so a failed or unparsable reply leaves the data marked not ready.
        isReady = false;

        if (result == false)
            return;
        if(data == null)
            return;

        Dictionary<string, string> responseJson = Prime31.Json.decode<Dictionary<string, string>>(data);
        
            if(DateTime.TryParse(responseJson["start"], out start) == false)
                return;

            if(DateTime.TryParse(responseJson["end"], out end) == false)
                return;

            if(DateTime.TryParse(responseJson["now"], out now) == false)
                return;

            if(DateTime.TryParse(responseJson["endprev"], out endprev) == false)
                return;

            if(DateTime.TryParse(responseJson["startnext"], out startnext) == false)
                return;

            config = responseJson["config"];
        
        TimeSpan elapse_to_spawn;
        elapse_to_spawn = new TimeSpan();
        if (now > start && now < end)
        {
            elapse_to_spawn = end - now;
        }
        else if (now < start)
        {
            elapse_to_spawn = start - now;
        }

        local_now = DateTime.Now;
        isReady = true;

        // Re-evaluates the status right away so listeners hear about any change from the fresh
        // data.
        getTimeSpan();
    }

    public TimeSpan getTotalTimeSpan()
    {
        TimeSpan local_to_now = new TimeSpan();
        local_to_now = DateTime.Now - local_now;
        DateTime server_now = now.Add(local_to_now);

        TimeSpan elapse_to_spawn = new TimeSpan();
        // During a tournament the span is end - start; before it, the gap since the previous one
        // ended; after it, the gap until the next one starts.
        elapse_to_spawn = startnext - end;

        if (server_now > start && server_now < end)
        {
            elapse_to_spawn = end - start;
        }
        else if (server_now <= start)
        {
            elapse_to_spawn = start - endprev;
        }

        return elapse_to_spawn;
    }

    public TimeSpan getTimeSpan()
    {
        TimeSpan local_to_now = new TimeSpan();
        local_to_now = DateTime.Now - local_now;
        // Server time is estimated as the reply's now plus the local time elapsed since the reply:
        // a reply 90 s old gives its now + 90 s.
        DateTime server_now = now.Add(local_to_now);

        TimeSpan elapse_to_spawn = new TimeSpan();

        // Both boundaries count as active. The returned span is the time to end while a tournament
        // runs, to start before it, and to the next start after it. Before any reply all times are
        // default, so the status reads inactive.
        if (server_now >= start && server_now <= end)
        {
            isTournamentActive = 1;
            elapse_to_spawn = end - server_now;
        }
        if (server_now < start)
        {
            isTournamentActive = 0;
            elapse_to_spawn = start - server_now;
        }
        if (server_now > end)
        {
            isTournamentActive = 0;
            elapse_to_spawn = startnext - server_now;
        }

        return elapse_to_spawn;
    }

    public bool getTournamentisActive()
    {
        getTimeSpan();
        if (isTournamentActive == 1)
            return true;
        else
            return false;
    }

    void Participate()
    {
        int id = LevelID();
        if (leaderboard_id != id)
        {
            leaderboard_id = id;
            PlayerPrefsWrapper.SetInt("Tournament_part", id);
        }
    }

    int leaderboard_id = -1;

    public int LeaderboardID()
    {
        int id = LevelID();
        // Outside a tournament the previous leaderboard is used, so config 5 gives 4. A result of
        // 0 or less falls back to Tournament_1; this covers config 1 and any config that
        // int.TryParse in LevelID turns into 0.
        if (!getTournamentisActive())
            id--;

        if (id <= 0)
            id = IDLeaderboards.Tournament_1;

        return id;
    }

    public int LevelID()
    {
        int id = 1;
        int.TryParse(config, out id);
        return id;
    }
}
