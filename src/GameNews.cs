/*
 * Keeps per-stage, per-difficulty counts of failed games, and when a game is completed it turns a
 * nonzero count into news messages sent to every app friend through NetTransporter, then drops
 * that count. News received through DownloadNews and EvGetNewsComplete is appended as JSON strings
 * to a queue saved in PlayerPrefsWrapper under "NewsQueue", and getNextNews hands the items out
 * one at a time. The counts live in entries, which is saved under "News". Start loads both stores.
 * While the component is enabled, the Stage game-over and game-completed events drive the
 * counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameNews : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the instance that woke most recently, and other code reaches the
    /// component through it.
    /// </summary>
    public static GameNews singleton = null;
    /// <summary>
    /// Maps keys such as "S3D2D" (stage 3, difficulty index 1 plus one) to a failure count. Values
    /// decoded from JSON may not be boxed ints, so readers convert them with ToString and
    /// int.TryParse. A failed load leaves this null, and then saving and both game event handlers
    /// do nothing.
    /// </summary>
    Dictionary<string,object>	entries = new Dictionary<string, object>();
    /// <summary>
    /// Holds one JSON-encoded cNewsData string per queued item, in arrival order.
    /// </summary>
    List<string>				news_queue = new List<string>();

    void Awake()
    {
        singleton = this;
    }

	// Use this for initialization
	void Start () 
    {
        // Counts are loaded before the queue. Each load reads only its own PlayerPrefsWrapper key.
        LoadPlayerData();
        LoadQueue();
	}
	
    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled or destroyed component
        // no longer receives the static Stage events.
        Stage.EventGameOver			+= EvGameOver;
        Stage.EventGameCompleted	+= EvGameCompleted;
    }

    void OnDisable()
    {
        Stage.EventGameOver			-= EvGameOver;
        Stage.EventGameCompleted	-= EvGameCompleted;
    }

    /// <summary>
    /// Seeds a zero count for each tracked stage and difficulty pair. Stages missing from this list
    /// never get a key, so game overs on them are never counted. It uses Add, so it needs an empty
    /// dictionary, which is the case on a first run.
    /// </summary>
    void InitEmpty()
    {
        entries.Add("S1D1D", 0);
        entries.Add("S1D2D", 0);
        entries.Add("S1D3D", 0);

        entries.Add("S2D1D", 0);
        entries.Add("S2D2D", 0);
        entries.Add("S2D3D", 0);

        entries.Add("S3D1D", 0);
        entries.Add("S3D2D", 0);
        entries.Add("S3D3D", 0);

        entries.Add("S4D1D", 0);
        entries.Add("S4D2D", 0);
        entries.Add("S4D3D", 0);

        entries.Add("S7D1D", 0);
        entries.Add("S7D2D", 0);
        entries.Add("S7D3D", 0);

        entries.Add("S8D1D", 0);
        entries.Add("S8D2D", 0);
        entries.Add("S8D3D", 0);
    }

    void LoadQueue()
    {
        if ( PlayerPrefsWrapper.HasKey("NewsQueue") )
        {
            try
            {
                news_queue = Prime31.Json.decode<List<string>>(PlayerPrefsWrapper.GetString("NewsQueue", string.Empty));
            }
            catch (System.Exception)
            {
            }

            // A decode that throws keeps the previous list. A null result drops the stored key and
            // starts an empty queue.
            if ( news_queue == null )
            {
                PlayerPrefsWrapper.DeleteKey("NewsQueue");
                news_queue = new List<string>();
            }
        }
    }

    /// <summary>
    /// Rewrites the whole queue each time. It is called after every change to news_queue.
    /// </summary>
    void SaveQueue()
    {
        PlayerPrefsWrapper.SetString("NewsQueue", Prime31.Json.encode(news_queue));
    }

	void LoadPlayerData ()
	{
        if ( PlayerPrefsWrapper.HasKey("News") )
        {
            string		data = PlayerPrefsWrapper.GetString("News", string.Empty);

            // If the stored text is not a JSON object, entries becomes null and the key is
            // deleted. For the rest of this session counting is off, and the next launch starts
            // fresh through InitEmpty.
            entries = Prime31.Json.jsonDecode(data) as Dictionary<string,object>;
            if (entries == null)
            {
                PlayerPrefsWrapper.DeleteKey("News");
            }
        }
		else
        {
            InitEmpty();
        }
	}

    void SavePlayerData ()
    {
        if ( entries == null )
            return;

        PlayerPrefsWrapper.SetString("News", Prime31.Json.encode(entries));
    }

    void EvGameOver()
    {
        // Example: stage 2 with difficulty enum value 0 gives the key "S2D1D".
        int         stage           = GameSettings.SelectedStage;
        int         difficulty      = ((int)GameSettings.SelectedDifficulty) + 1;
        string      key             = string.Format("S{0}D{1}D", stage, difficulty);

        if ( entries == null ) return;

        int         val = 0;

        // Only keys that already exist are counted. An unknown key, or a value that doesn't parse
        // as an int, leaves entries unchanged, but the dictionary is still saved.
        if ( entries.ContainsKey(key) && int.TryParse(entries[key].ToString(), out val) )
        {
            val++;

            entries[key] = val;
        }

        SavePlayerData();
    }

    public void DownloadNews()
    {
        Hashtable   data    = new Hashtable();

        data.Add("uid", IDSocial.singleton.ID());

        // The request payload is built even when news is off, but it is sent only when
        // NetConfig.News is set.
        if (NetConfig.News)
        {
            NetTransporter.SendData("get_news", Prime31.Json.encode(data), EvGetNewsComplete);
        }
    }

    void EvGameCompleted()
    {
        int         stage       = GameSettings.SelectedStage;
        int         difficulty  = ((int)GameSettings.SelectedDifficulty) + 1;
        string      key         = string.Format("S{0}D{1}D", stage, difficulty);

        if ( entries == null ) return;

        if ( entries.ContainsKey(key) )
        {
            List<IDGameCenterWrapper.GCFriend>  friends = null;
            int                                 val     = 0;

            if ( int.TryParse(entries[key].ToString(), out val) == false )
            {
                return;
            }

            friends = FriendsManager.singleton.GetSortedAllAppFriends();
            // With no friends it returns before removing the key, so the count is kept and can
            // still be sent after a later completion.
            if ( friends == null || friends.Count == 0 )
            {
                return;
            }

            // The key is removed before the count is checked, so a zero count is dropped too.
            // After that, game overs for this key stop counting, because only InitEmpty creates
            // keys and it runs only when no "News" data is stored.
            entries.Remove(key);

            if ( val > 0 )
            {
                Dictionary<string, string>  data = new Dictionary<string, string>();
                string                      myid = IDSocial.singleton.ID();

                /*
                 * k = news:friend_id:uid
                 */

                cNewsData                   news = new cNewsData();

                news.uid    = myid;
                news.typ    = 0;
                news.s      = stage;
                news.d      = difficulty;
                news.n      = val;

                string                      plid = IDSocial.singleton.ID();

                for ( int i=0; i!=friends.Count; i++ )
                {
                    if ( friends[i]._Id != plid )
                    {
                        // Each map key is "news:<friend id>:<own id>" and each value is the JSON
                        // of the same news object. The player's own id is skipped, so two friends
                        // plus the player yield two entries. A duplicate friend id would make Add
                        // throw.
                        data.Add("news:"+friends[i]._Id+":"+myid, Prime31.Json.jsonEncode(news));
                    }
                }

                if (NetConfig.News)
                {
                    NetTransporter.SendData("send_news", Prime31.Json.encode(data), null);
                }
            }

            // The removal is saved whether or not anything was sent.
            SavePlayerData();
        }
    }

    void EvGetNewsComplete (bool ok, string data)
    {
        if ( ok == false )
        {
            return;
        }
        else if ( data == "empty" )
        {
            return;
        }

        // The very first successful, non-"empty" response only sets this flag and its data is
        // thrown away. Later responses are queued.
        if ( PlayerPrefsWrapper.HasKey("NewsFirstTime") == false )
        {
            PlayerPrefsWrapper.SetInt("NewsFirstTime", 1);
            return;
        }

        List<string>    worklist = null;

        try
        {
            // A body that isn't a JSON list of strings is ignored without notice.
            worklist = Prime31.Json.decode<List<string>>(data);
        }
        catch (System.Exception)
        {
        }

        if ( worklist == null ) return;

        for ( int i=0; i!=worklist.Count; i++ )
        {
            news_queue.Add(worklist[i]);
        }

        SaveQueue();
    }

    /// <summary>
    /// Returns a random queued item of type 0 or 1 and removes it from the queue. Items of other
    /// types are never picked and stay queued. An entry that fails to decode is skipped, and the
    /// others can still be picked.
    /// </summary>
    public cNewsData getNextNews()
    {
        if ( news_queue != null && news_queue.Count > 0 )
        {
            List<string>        worklist    = new List<string>();

            for ( int i=0; i!=news_queue.Count; i++ )
            {
                cNewsData   news = null;

                try
                {
                    news = Prime31.Json.decode<cNewsData>(news_queue[i]);
                }
                catch (System.Exception)
                {
                    continue;
                }

                if (news != null)
                {
                    if (news.typ == 0)
                    {
                        worklist.Add(news_queue[i]);
                    }
                    else if (news.typ == 1)
                    {
                        worklist.Add(news_queue[i]);
                    }
                }
            }

            if ( worklist.Count == 0 )
            {
                return null;
            }

            // With int arguments, Random.Range excludes its upper bound, so any index from 0 to
            // Count-1 can be chosen.
            string      item = worklist[UnityEngine.Random.Range(0, worklist.Count)];

            cNewsData   new_news = null;

            try
            {
                new_news = Prime31.Json.decode<cNewsData>(item);
            }
            catch (System.Exception)
            {
                return null;
            }

            // Remove deletes only the first matching string, so when the queue holds identical
            // items, one copy is consumed and the rest stay.
            news_queue.Remove(item);
            SaveQueue();

            if ( new_news != null ) return new_news;
        }

        return null;
    }
}
