/*
 * Registers the device for push messages and posts messages through a web service. Start resends
 * cached network data and, if push is allowed and no token has been sent, asks Google Cloud
 * Messaging to register. The success callback stores the token, and one second later
 * RegisterGoogleToken posts it with the player's ID, alias, language and country. A non-empty
 * reply sets PushTokenSent, so later starts skip registering. SendPushMessage posts a message with
 * two hashes and ignores the reply.
 */
using UnityEngine;
using System.Collections;
using Prime31;

public class PushNotifications : MonoBehaviour
{
	public static PushNotifications singleton;
	
	string URL = "http://push-service.example";

	string android_token = string.Empty;
	
	void Awake()
	{
		singleton = this;
				
		// Runs on each successful registration; Invoke looks up RegisterGoogleToken by name, so
		// that method name must not change.
		GoogleCloudMessagingManager.registrationSucceededEvent += (regId) =>
		{
			android_token = regId;
			Invoke("RegisterGoogleToken", 1);
		};
		
	}

	void Start()
	{
		NetTransporter.ResendCachedData();

		if(PlayerPrefsWrapper.GetInt("PushAllowed", 0) == 1 && PlayerPrefsWrapper.GetInt("PushTokenSent", 0) == 0)
			Register();

		DontDestroyOnLoad(gameObject);
	}
	
	void OnApplicationPause(bool bPause)
	{
	}
	
	void OnApplicationQuit()
    {
		OnApplicationPause(true);
    }
		
	public void Register()
	{
		// No registration is attempted in the editor.
		if(!Application.isEditor)
			GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");
	}

	void GetToken()
	{
	}
	
	public void SendPushMessage(string GC, string alias, string message)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		// hash2 is derived from the message, and hash from hash2, both through the SHA1 helpers.
		string hash2 = SHA1.HashPure(message);
		
		WWWForm form = new WWWForm();

		form.AddField("GC", GC);
		form.AddField("alias", alias);
		form.AddField("message", message);
		form.AddField("hash2", hash2);
		form.AddField("hash", SHA1.Hash(hash2));

		// Started by name, so the coroutine's name and its single WWWForm parameter must match.
		this.StartCoroutine("_SendMessage", form);
	}
	
	IEnumerator _SendMessage(WWWForm form)
	{
		WWW www = new WWW(URL + "/push2google", form);

		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			//on error
		}
		
		if(!string.IsNullOrEmpty(www.text))
		{
			//on sucess
		}
	}
	
	void RegisterGoogleToken()
	{
		// Returns without retrying when offline or not logged in; PushTokenSent then stays 0, so
		// the next Start registers again.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		if (!IDSocial.singleton.isLoggedIn())
		{
			return;
		}

		string hash = SHA1.Hash(android_token);

		WWWForm form = new WWWForm();
		
		form.AddField("token", android_token);
		form.AddField("gc", IDSocial.singleton.ID());
		form.AddField("alias", IDSocial.singleton.Alias());
		form.AddField("lang", Application.systemLanguage.ToString());
		form.AddField("loc",  EtceteraWrapper.GetCountryCode() );
		form.AddField("game", "sf10_a");
		form.AddField("hash", hash);

		StartCoroutine("_RegisterAndroidToken", form);
	}
	
	void RegisterToken(byte[] token)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		if (!IDSocial.singleton.isLoggedIn())
		{
			return;
		}

		// BitConverter gives "0A-FF" for bytes 0x0A and 0xFF; removing the dashes sends "0AFF".
		string token_str = System.BitConverter.ToString(token).Replace("-","");
		string hash = SHA1.Hash(token_str);

		WWWForm form = new WWWForm();

		form.AddField("token", token_str);
		form.AddField("gc", IDSocial.singleton.ID());
		form.AddField("lang", Application.systemLanguage.ToString());
		form.AddField("loc",  EtceteraWrapper.GetCountryCode() );
		form.AddField("game", "sf10");
		form.AddField("hash", hash);

		this.StartCoroutine("_RegisterToken", form);
	}
	
	IEnumerator _RegisterToken(WWWForm form)
	{
		WWW www = new WWW(URL + "/registertoken", form);

		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			//on error
		}
		
		if(!string.IsNullOrEmpty(www.text))
		{
			PlayerPrefsWrapper.SetInt("PushTokenSent", 1);
		}
	}
	
	IEnumerator _RegisterAndroidToken(WWWForm form)
	{
		print("------------------------ _RegisterToken");
		
		WWW www = new WWW(URL + "/registertokenandroid", form);
		
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error))
		{
			//on error
			print("_RegisterAndroidToken www.error "+www.error);
		}
		
		// Any non-empty body marks the token as sent, whatever the error branch found.
		if(!string.IsNullOrEmpty(www.text))
		{
			print("_RegisterAndroidToken www.text "+www.text);			
			PlayerPrefsWrapper.SetInt("PushTokenSent", 1);
		}
	}
}
