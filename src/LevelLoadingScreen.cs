using UnityEngine;
using System;

/// <summary>
/// Loading screen kept across scenes: made visible, it announces a new game and loads the selected
/// stage's scene (GameSettings.SelectedStageName), then hides once that scene is loaded.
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
                Application.LoadLevel(GameSettings.SelectedStageName);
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
