/*
 * Every secure read goes through SecurePrefs.Read, so a missing key, a stored string with no ':'
 * or one whose sum does not match all yield the caller's default. Typed secure getters store
 * numbers as text and parse them back. The secure cloud pair picks IDCloudWrapper when cloud
 * saving is on, else the secure local copy.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Access to the saved keys: plain ones in PlayerPrefs, "Cloud" ones through IDCloudWrapper, and
/// "Secure" ones stored with a check sum, so that a value edited by hand reads as the default.
/// </summary>
public static class PlayerPrefsWrapper
{
    /// <summary>
    /// Secure strings kept in PlayerPrefs under the key itself.
    /// </summary>
    public static class SecurePrefs
    {
        public static bool HasKey(string strKey)
        {
            return Read(strKey) != null;
        }

        public static string GetString(string strKey, string strDefault)
        {
            return Read(strKey) ?? strDefault;
        }

        public static void SetString(string strKey, string strValue)
        {
            // Stored as "sum:value": the sum is 16 hex digits, so "42" becomes sixteen digits, ':'
            // and "42".
            PlayerPrefs.SetString(strKey, Sum(strKey, strValue) + ":" + strValue);
        }

        public static void DeleteKey(string strKey)
        {
            PlayerPrefs.DeleteKey(strKey);
        }

        static string Read(string strKey)
        {
            string strStored = PlayerPrefs.GetString(strKey, null);
            // The sum has no ':', so the first ':' always ends it, even when the value itself
            // contains ':'.
            int nSplit = strStored == null ? -1 : strStored.IndexOf(':');
            if (nSplit < 0)
            {
                return null;
            }
            string strValue = strStored.Substring(nSplit + 1);
            // The sum covers the key too, so a stored string copied under another key fails the
            // check and reads as absent.
            return strStored.Substring(0, nSplit) == Sum(strKey, strValue) ? strValue : null;
        }

        static string Sum(string strKey, string strValue)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(strKey + "\n" + strValue));
            // Only the first 8 of the 32 hash bytes are kept, two hex digits each.
            return Convert.ToHexString(hash, 0, 8);
        }
    }

    public static bool HasKey(string strKey) { return PlayerPrefs.HasKey(strKey); }
    public static void DeleteKey(string strKey) { PlayerPrefs.DeleteKey(strKey); }

    public static int GetInt(string strKey, int nDefault = 0) { return PlayerPrefs.GetInt(strKey, nDefault); }
    public static void SetInt(string strKey, int nValue) { PlayerPrefs.SetInt(strKey, nValue); }
    public static float GetFloat(string strKey, float fDefault = 0) { return PlayerPrefs.GetFloat(strKey, fDefault); }
    public static void SetFloat(string strKey, float fValue) { PlayerPrefs.SetFloat(strKey, fValue); }
    public static string GetString(string strKey, string strDefault = "") { return PlayerPrefs.GetString(strKey, strDefault); }
    public static void SetString(string strKey, string strValue) { PlayerPrefs.SetString(strKey, strValue); }

    public static int GetIntCloud(string strKey, int nDefault = 0) { return IDCloudWrapper.GetInt(strKey, nDefault); }
    public static void SetIntCloud(string strKey, int nValue) { IDCloudWrapper.SetInt(strKey, nValue); }

    public static int GetIntSecure(string strKey, int nDefault = 0)
    {
        int nValue;
        // A failed check gives null, which TryParse rejects, so the result is nDefault.
        return int.TryParse(SecurePrefs.GetString(strKey, null), out nValue) ? nValue : nDefault;
    }

    public static void SetIntSecure(string strKey, int nValue) { SecurePrefs.SetString(strKey, nValue.ToString()); }

    public static float GetFloatSecure(string strKey, float fDefault = 0)
    {
        float fValue;
        // Invariant culture matches SetFloatSecure, so a value written as "0.5" reads back
        // whatever the device's locale.
        return float.TryParse(SecurePrefs.GetString(strKey, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
    }

    /// <summary>
    /// "R" keeps enough digits for the float to parse back to the same value.
    /// </summary>
    public static void SetFloatSecure(string strKey, float fValue) { SecurePrefs.SetString(strKey, fValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
    public static string GetStringSecure(string strKey, string strDefault = "") { return SecurePrefs.GetString(strKey, strDefault); }
    public static void SetStringSecure(string strKey, string strValue) { SecurePrefs.SetString(strKey, strValue); }

    /// <summary>
    /// Secure values that go through the cloud store when cloud saving is on.
    /// </summary>
    public static int GetIntSecureCloud(string strKey, int nDefault = 0)
    {
        int nValue;
        // The local secure copy is read when cloud saving is off or the cloud lacks the key, so a
        // value saved locally still reads after cloud saving is turned on.
        if (IDCloudWrapper.CloudEnabled && IDCloudWrapper.hasKey(strKey))
        {
            return IDCloudWrapper.GetInt(strKey, nDefault);
        }
        return int.TryParse(SecurePrefs.GetString(strKey, null), out nValue) ? nValue : nDefault;
    }

    public static void SetIntSecureCloud(string strKey, int nValue)
    {
        // With cloud saving on, only the cloud is written; the local secure copy keeps its older
        // value, and that older value is what reads back once cloud saving is off.
        if (IDCloudWrapper.CloudEnabled)
        {
            IDCloudWrapper.SetInt(strKey, nValue);
        }
        else
        {
            SetIntSecure(strKey, nValue);
        }
    }
}
