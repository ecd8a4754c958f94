using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Talks to the game's server: SendData posts a command and its data to ServerURL/command and calls
/// back with the result and the reply. A send with no callback that fails is kept (also across
/// runs) until ResendCachedData sends it again.
/// </summary>
public class NetTransporter : MonoBehaviour
{
    /// <summary>
    /// The server's address; the program sets it from its settings.
    /// </summary>
    public static string ServerURL = "http://127.0.0.1:8642";

    private const string CACHE_KEY = "NetTransporterCache";

    private static NetTransporter m_Instance;

    static NetTransporter Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = new GameObject("NetTransporter");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<NetTransporter>();
            }
            return m_Instance;
        }
    }

    public static void SendData(string strCommand, string strData, Action<bool, string> callback)
    {
        Instance.StartCoroutine(Instance.Send(strCommand, strData, callback));
    }

    /// <summary>
    /// Sends again what could not be sent before.
    /// </summary>
    public static void ResendCachedData()
    {
        List<string[]> vCached = LoadCache();
        PlayerPrefsWrapper.DeleteKey(CACHE_KEY);
        foreach (string[] entry in vCached)
        {
            SendData(entry[0], entry[1], null);
        }
    }

    IEnumerator Send(string strCommand, string strData, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", strData ?? string.Empty);
        WWW www = new WWW(ServerURL + "/" + strCommand, form);
        yield return www;

        bool bResult = string.IsNullOrEmpty(www.error);
        if (!bResult && callback == null)
        {
            List<string[]> vCached = LoadCache();
            vCached.Add(new string[] { strCommand, strData ?? string.Empty });
            PlayerPrefsWrapper.SetString(CACHE_KEY, Prime31.Json.encode(vCached));
        }
        if (callback != null)
        {
            callback(bResult, bResult ? www.text : null);
        }
    }

    static List<string[]> LoadCache()
    {
        List<string[]> vCached = new List<string[]>();
        List<object> vStored = Prime31.Json.decode(PlayerPrefsWrapper.GetString(CACHE_KEY, "[]")) as List<object>;
        if (vStored != null)
        {
            foreach (object entry in vStored)
            {
                List<object> vPair = entry as List<object>;
                if (vPair != null && vPair.Count == 2)
                {
                    vCached.Add(new string[] { vPair[0] as string, vPair[1] as string });
                }
            }
        }
        return vCached;
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}
