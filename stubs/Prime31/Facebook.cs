// Stand-in for Prime31's Facebook (graph calls) with its results FacebookMeResult, FacebookFriendsResult and
// FacebookFriend: answers at once from the local sign-in (FacebookAndroid) and the friends file (LocalFriends).
using System.Collections.Generic;
using Prime31;

public class Facebook
{
    const string NoSession = "No Facebook session: sign in first";

    public static Facebook instance { get; } = new Facebook();

    public void getMe(System.Action<string, FacebookMeResult> completion)
    {
        if (!FacebookAndroid.isSessionValid()) { completion?.Invoke(NoSession, null); return; }
        completion?.Invoke(null, new FacebookMeResult { id = LocalFriends.PlayerId, name = LocalFriends.PlayerName });
    }

    public void getFriends(System.Action<string, FacebookFriendsResult> completion)
    {
        if (!FacebookAndroid.isSessionValid()) { completion?.Invoke(NoSession, null); return; }
        FacebookFriendsResult result = new FacebookFriendsResult { data = new List<FacebookFriend>() };
        foreach (LocalFriends.Friend friend in LocalFriends.Read()) result.data.Add(new FacebookFriend { id = friend.id, name = friend.name });
        completion?.Invoke(null, result);
    }

    /// <summary> Serves the people lookup: an empty path with an "ids" parameter (ids joined by commas) answers a
    /// JsonObject of {"id", "name"} objects keyed by id, for the ids known here (the local player and friends). </summary>
    public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, System.Action<string, object> completion)
    {
        if (!FacebookAndroid.isSessionValid()) { completion?.Invoke(NoSession, null); return; }
        if (!string.IsNullOrEmpty((path ?? string.Empty).Trim('/')) || parameters == null || !parameters.TryGetValue("ids", out object ids) || ids == null)
        {
            completion?.Invoke("Graph request not served here: " + verb + " /" + path, null);
            return;
        }
        Dictionary<string, string> known = new Dictionary<string, string> { { LocalFriends.PlayerId, LocalFriends.PlayerName } };
        foreach (LocalFriends.Friend friend in LocalFriends.Read()) known[friend.id] = friend.name;
        JsonObject answer = new JsonObject();
        foreach (string id in ids.ToString().Split(',', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries))
            if (known.TryGetValue(id, out string name)) answer[id] = new JsonObject { { "id", id }, { "name", name } };
        completion?.Invoke(null, answer);
    }
}

public class FacebookMeResult
{
    public string id;
    public string name;
}

public class FacebookFriendsResult
{
    public List<FacebookFriend> data;
}

public class FacebookFriend
{
    public string id;
    public string name;
}
