using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: scene objects by name, material and text colours, and
/// wall-clock times kept in the prefs (the hangar and the upgrade counters go on while the game is
/// closed).
/// </summary>
public static class Util
{
    /// <summary>
    /// Switches the scene's object of that name on or off; GameObject.Find sees active objects
    /// only, and a scene without it is left as it is.
    /// </summary>
    public static void EnableGameObject(string strName, bool bEnable)
    {
        GameObject goObject = GameObject.Find(strName);
        if (goObject)
        {
            goObject.SetActive(bEnable);
        }
    }

    public static void SetMaterialColor(Material coMaterial, Color coColor)
    {
        coMaterial.color = coColor;
    }

    /// <summary>
    /// Gives the renderer the material, keeping the alpha its colour had (a fading dialog drives
    /// that alpha).
    /// </summary>
    public static void SetMaterialKeepAlpha(Renderer coRenderer, Material coMaterial)
    {
        float fAlpha = coRenderer.material.color.a;
        coRenderer.material = coMaterial;

        Color coColor = coRenderer.material.color;
        coColor.a = fAlpha;
        coRenderer.material.color = coColor;
    }

    /// <summary>
    /// Gives the text the colour, keeping its present alpha.
    /// </summary>
    public static void SetTextColorKeepAlpha(TextMesh coText, Color coColor)
    {
        coColor.a = coText.color.a;
        coText.color = coColor;
    }

    /// <summary>
    /// Keeps a point in time under the key (secure, so an edited value reads as missing).
    /// </summary>
    public static void SaveTime(string strKey, DateTime dtTime)
    {
        PlayerPrefsWrapper.SetStringSecure(strKey, dtTime.ToBinary().ToString());
    }

    /// <summary>
    /// The time kept under the key; a missing one reads as now, so no time has passed since.
    /// </summary>
    public static DateTime LoadTime(string strKey)
    {
        long lBinary;
        if (long.TryParse(PlayerPrefsWrapper.GetStringSecure(strKey, string.Empty), out lBinary))
        {
            return DateTime.FromBinary(lBinary);
        }
        return DateTime.Now;
    }

    /// <summary>
    /// Time from dtFrom to dtTo, never negative (a clock set back gives no time).
    /// </summary>
    public static TimeSpan GetPassedTime(DateTime dtFrom, DateTime dtTo)
    {
        TimeSpan tsPassed = dtTo - dtFrom;
        return tsPassed > TimeSpan.Zero ? tsPassed : TimeSpan.Zero;
    }
}
