using UnityEngine;
using System;

/// <summary>
/// Loading screen kept across scenes: made visible, it announces a new game and loads the next
/// scene, then hides once that scene is loaded. Between the title's launch and the main menu's
/// start (TitleScreen.launched) that is the main menu, but for the intro's stage 0; otherwise the
/// selected stage's scene (GameSettings.SelectedStageName).
/// </summary>
public class LevelLoadingScreen : TSingleton<LevelLoadingScreen>
{
    public GameObject _Screen;

    public static event Action EventStartNewGame;

    private bool m_bVisible = false;

    public bool Visible
    {
        get { return m_bVisible; }
        set
        {
            m_bVisible = value;
            if (_Screen)
            {
                _Screen.SetActive(value);
            }

            if (value)
            {
                if (EventStartNewGame != null)
                {
                    EventStartNewGame();
                }
                Application.LoadLevel(TitleScreen.launched && GameSettings.SelectedStage != 0 ? "MainMenu" : GameSettings.SelectedStageName);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            if (_Screen)
            {
                _Screen.SetActive(false);
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnLevelWasLoaded(int nLevel)
    {
        if (m_bVisible)
        {
            m_bVisible = false;
            if (_Screen)
            {
                _Screen.SetActive(false);
            }
        }
    }
}
