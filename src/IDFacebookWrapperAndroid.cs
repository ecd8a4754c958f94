/*
 * Runs Facebook login on Android through the Prime31 plugin and feeds the results into the base
 * class flow. Awake initializes the plugin and, when a session already exists, fetches player data
 * at once. Login subscribes the four plugin handlers and starts a read-permission login. Each
 * handler unsubscribes itself when it fires, so every new attempt must go through Login again.
 * After a session opens, a coroutine waits for an access token before calling GetPlayerData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IDFacebookWrapperAndroid : IDFacebookWrapper
{
	#region METHODS

	protected override void Awake()
	{
		base.Awake();
		if(TSingleton<IDFacebookWrapper>.singleton == this)
		{
			FacebookAndroid.init(true);
			
			if(IsLoggedIn)
			{
				if(CheckPermissions(true))
					GetPlayerData();
			}
		}
	}

	protected override void OnDestroy()
	{
		if(TSingleton<IDFacebookWrapper>.singleton == this)
		{
			// Removes all four plugin handlers so none of them runs on a destroyed object.
			FacebookManager.sessionOpenedEvent			-= LoginSuccess;
			FacebookManager.reauthorizationSucceededEvent-= ReauthSuccess;
			FacebookManager.loginFailedEvent 			-= LoginFailed;
			FacebookManager.reauthorizationFailedEvent 	-= ReauthFailed;
		}

		base.OnDestroy();
	}


	public override void Logout()
	{
		FacebookAndroid.logout();
	}

	/// <summary>
	/// Results come back through the reauthorization events, which reach this object only if Login
	/// subscribed them and they have not fired since.
	/// </summary>
	public void PreLoginSuccess()
	{
		string[] readPermissions = new string[]{ "public_profile", "user_about_me", "user_friends" };
		FacebookAndroid.reauthorizeWithReadPermissions(readPermissions);
	}

	public override void Login()
	{
		// Removing each handler before adding it keeps exactly one subscription per handler when
		// Login is called repeatedly.
		FacebookManager.sessionOpenedEvent			-= LoginSuccess;
		FacebookManager.sessionOpenedEvent			+= LoginSuccess;
		FacebookManager.reauthorizationSucceededEvent-= ReauthSuccess;
		FacebookManager.reauthorizationSucceededEvent+= ReauthSuccess;
		FacebookManager.reauthorizationFailedEvent 	-= ReauthFailed;
		FacebookManager.reauthorizationFailedEvent 	+= ReauthFailed;
		FacebookManager.loginFailedEvent 			-= LoginFailed;
		FacebookManager.loginFailedEvent 			+= LoginFailed;

		m_nBestScore = -1;
		string[] readPermissions = new string[]{ "public_profile", "user_about_me", "user_friends" };
		FacebookAndroid.loginWithReadPermissions(readPermissions);
	}

	public override bool CheckPermissions(bool requestIfNeeded=true)
	{
		if(!IsLoggedIn)
			return false;
		
		return true;
	}


	protected override void LoginSuccess()
	{
		FacebookManager.sessionOpenedEvent -= LoginSuccess;
		StartCoroutine(RetrievePlayerData());
	}

	private IEnumerator RetrievePlayerData()
	{
		string token = FacebookAndroid.getAccessToken();
		// Polls once per frame, with no time limit, until the plugin returns a token.
		while(string.IsNullOrEmpty(token)){
			yield return null;
			token = FacebookAndroid.getAccessToken();
		}
		
		if(CheckPermissions(true))
			GetPlayerData();
	}

	protected override void LoginFailed(Prime31.P31Error error)
	{
		FacebookManager.loginFailedEvent 			-= LoginFailed;

		FireEventLoginFailed(error.message);
	}

	protected override void ReauthFailed(Prime31.P31Error error)
	{
		FacebookManager.reauthorizationFailedEvent 	-= ReauthFailed;

		FireEventLoginFailed("ReauthFailed -> " + error.message);
	}

	protected override void ReauthSuccess()
	{
		FacebookManager.reauthorizationSucceededEvent-= ReauthSuccess;
		
		if(CheckPermissions(true))
			GetPlayerData();
	}
    #endregion
    #region HAS_TOKEN
    public override bool HasToken {
	    get
	    {
		    return !string.IsNullOrEmpty(FacebookAndroid.getAccessToken());
	    }
    }
    #endregion
}
