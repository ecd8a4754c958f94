using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The texts of the selected language, read from the data file Localization/LANGUAGE (one
/// "ID=text" a line, \n for a new line). The selected language is kept in the prefs; a
/// LocalizationTextMesh refreshes its text when the language changes.
/// </summary>
public class LocalizationManager : TSingleton<LocalizationManager>
{
    public enum ELanguageID
    {
        ENGLISH,
        INDONESIAN
    }

    public static event Action EventLanguageChanged;

    private Dictionary<string, string> m_vTexts = new Dictionary<string, string>();
    private ELanguageID m_eSelectedLanguage = ELanguageID.ENGLISH;

    public ELanguageID SelectedLanguage
    {
        get { return m_eSelectedLanguage; }
    }

    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            DontDestroyOnLoad(gameObject);
            LoadLanguage(GameSettings.SelectedLanguage);
        }
    }

    public void LoadLanguage(ELanguageID eLanguage)
    {
        m_eSelectedLanguage = eLanguage;
        PlayerPrefsWrapper.SetInt("SelectedLanguage", (int)eLanguage);

        m_vTexts.Clear();
        TextAsset coData = Resources.Load("Localization/" + eLanguage) as TextAsset;
        if (coData != null)
        {
            foreach (string strLine in coData.text.Split('\n'))
            {
                int nSplit = strLine.IndexOf('=');
                if (nSplit > 0)
                {
                    m_vTexts[strLine.Substring(0, nSplit).Trim()] = strLine.Substring(nSplit + 1).TrimEnd('\r').Replace("\\n", "\n");
                }
            }
        }

        if (EventLanguageChanged != null)
        {
            EventLanguageChanged();
        }
    }

    /// <summary>
    /// The text of an ID in the selected language; an unknown ID gives the ID itself.
    /// </summary>
    public string GetText(string strID)
    {
        string strText;
        return strID != null && m_vTexts.TryGetValue(strID, out strText) ? strText : strID;
    }
}
