using UnityEngine;

/// <summary>
/// The player's identity on the social services, as the game's server knows it: the Facebook
/// player once signed in there, else the Game Center (Play Game Services) player.
/// </summary>
public class IDSocial : TSingleton<IDSocial>
{
    protected override void Awake()
    {
        base.Awake();
        if (singleton == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public bool isLoggedIn()
    {
        return IsFacebookPlayer || IsGameCenterPlayer;
    }

    /// <summary>
    /// The player's ID on the service signed in, empty when signed in nowhere.
    /// </summary>
    public string ID()
    {
        if (IsFacebookPlayer)
        {
            return TSingleton<IDFacebookWrapper>.singleton.PlayerID;
        }
        return IsGameCenterPlayer ? TSingleton<IDGameCenterWrapper>.singleton.GetPlayerIdentifier() : string.Empty;
    }

    public string Alias()
    {
        if (IsFacebookPlayer)
        {
            return TSingleton<IDFacebookWrapper>.singleton.PlayerName;
        }
        return IsGameCenterPlayer ? TSingleton<IDGameCenterWrapper>.singleton.GetPlayerAlias() : string.Empty;
    }

    /// <summary>
    /// Signed in to Facebook with the player's profile loaded.
    /// </summary>
    bool IsFacebookPlayer
    {
        get
        {
            return IDFacebookWrapper.IsLoggedIn && TSingleton<IDFacebookWrapper>.singleton != null
                && !string.IsNullOrEmpty(TSingleton<IDFacebookWrapper>.singleton.PlayerID);
        }
    }

    bool IsGameCenterPlayer
    {
        get { return TSingleton<IDGameCenterWrapper>.singleton != null && TSingleton<IDGameCenterWrapper>.singleton.IsPlayerAuthenticated(); }
    }
}
