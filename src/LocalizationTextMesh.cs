using UnityEngine;

/// <summary>
/// Shows the text of _TextID in the selected language on its TextMesh, and shows it again when
/// the language changes. Set once when it wakes, so a script that later formats the text (from
/// the same ID) is not overwritten when the object is shown again.
/// </summary>
public class LocalizationTextMesh : MonoBehaviour
{
    public string _TextID;

    private TextMesh m_COTextMesh;

    void Awake()
    {
        m_COTextMesh = GetComponent<TextMesh>();
        LocalizationManager.EventLanguageChanged += EvLanguageChanged;

        // A manager still to wake sets the text through the event when it loads its language.
        if (TSingleton<LocalizationManager>.singleton)
        {
            EvLanguageChanged();
        }
    }

    void OnDestroy()
    {
        LocalizationManager.EventLanguageChanged -= EvLanguageChanged;
    }

    private void EvLanguageChanged()
    {
        m_COTextMesh.text = TSingleton<LocalizationManager>.singleton.GetText(_TextID);
    }
}
