using UnityEngine;

/// <summary>
/// Play statistics and counters for the game's server: a stage's statistics (stars, rescues, kills,
/// time, the stage lost) are sent while the server's "stats" switch is on, counters (such as the
/// stage polls' votes) while its "counters" switch is on.
/// </summary>
public class HerokuStatistics : TSingleton<HerokuStatistics>
{
    protected override void Awake()
    {
        base.Awake();
        if (singleton == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Adds one to the server's counter of that ID.
    /// </summary>
    public static void CounterInc(string strCounterID)
    {
        if (NetConfig.Counters)
        {
            NetTransporter.SendData("counter_inc", strCounterID, null);
        }
    }

    /// <summary>
    /// A stage is about to start: the reports that earlier runs could not send go first.
    /// </summary>
    public void PrepareNextStatistics()
    {
        if (NetConfig.Statistics)
        {
            NetTransporter.ResendCachedData();
        }
    }

    /// <summary>
    /// Sends one stage run's statistics (a JSON object of counts).
    /// </summary>
    public void SendStats(string strStats)
    {
        if (NetConfig.Statistics)
        {
            NetTransporter.SendData("send_stats", strStats, null);
        }
    }
}
