/*
 * Holds static, process-wide game settings. The static constructor reads saved values from
 * PlayerPrefsWrapper and records the native screen size and Android density. Most setters write
 * back under the same key, and some raise a static event so listeners can react. Stage type and
 * stage number together produce the full and short stage names that other code uses as prefixes
 * for saved keys. Resolution changes go through SetResolution, which uses the native size as the
 * reference for the fallback size and for DPI. Unity layer indices are looked up by name on first
 * use and cached.
 */
using System;
using UnityEngine;

public class GameSettings
{
    // ==================================================================
    // ==================================================================
    public static event Action<float> EventSfxMaxVolumeChanged = null;
    /// <summary>
    /// Raised by the MusicVolume setter on every assignment, even when the value hasn't changed.
    /// </summary>
    public static event Action<float> EventMusicMaxVolumeChanged = null;
    /// <summary>
    /// Raised only when ControlType actually changes.
    /// </summary>
    public static event Action<EControlType> EventControlTypeChanged = null;
    /// <summary>
    /// Carries the new width, the new height and the DPI recomputed for that width.
    /// </summary>
    public static event Action<int, int, float> EventResolutionChanged = null;

    // ==================================================================
    // ==================================================================
    public enum EControlType
    {
        TOUCH,
        RELATIVE_TOUCH,
        JOYSTICK
    }

    // ==================================================================
    // ==================================================================
    static int m_nWaterLayer = -1;
    /// <summary>
    /// -1 means the layer hasn't been looked up yet. The layer properties fill these in on first
    /// access.
    /// </summary>
    static int m_nEnemyLayer = -1;
    static int m_nDynamicShadowsLayer = -1;
    static int m_nDefaultLayer = -1;

    /// <summary>
    /// 0 is TOUCH, the first member.
    /// </summary>
    static EControlType m_eControlType = 0;
    static EGameDifficulty m_eSelectedDifficulty = EGameDifficulty.Default;
    static float m_fSfxVolume = 1.0f;
    static float m_fMusicVolume = 0.7f;
    /// <summary>
    /// This stage number is appended to the stage names and feeds GameNews keys.
    /// </summary>
    static int m_nSelectedStage = 0;
    static int m_nSelectedShip = 0;

    public enum EStageType
    {
        NORMAL,
        BONUS,
        TOURNAMENT
    }

    static EStageType    m_eStageType = EStageType.NORMAL;

    /// <summary>
    /// The current render size and density, changed only by SetResolution.
    /// </summary>
    static int m_nWidth;
    static int m_nHeight;
    static float m_fDPI;

    /// <summary>
    /// The native values, captured once by the static constructor. They are the reference for
    /// scaling, for DPI and for the fallback size.
    /// </summary>
    static int m_nScreenWidth;
    static int m_nScreenHeight;
    static float m_fScreenDPI;
    /// <summary>
    /// The last scale given to SetScreenScale. SetLowResolution reapplies it, and it stays 1 until
    /// SetScreenScale is called.
    /// </summary>
    static float m_fScreenScale = 1.0f;

    // ==================================================================
    // ==================================================================
    public static float GlobalAggression = 10.0f;

    // ==================================================================
    // ==================================================================
    static GameSettings()
    {
        // The defaults match the field initialisers, so a fresh install gets the same values as an
        // unread class.
        m_fSfxVolume = PlayerPrefsWrapper.GetFloat("SfxVolume", 1.0f);
        m_fMusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.7f);
        // The stored ints are cast to the enums without a range check.
        m_eSelectedDifficulty = (EGameDifficulty)PlayerPrefsWrapper.GetInt("Difficulty", 0);
        m_eControlType = (EControlType)PlayerPrefsWrapper.GetInt("ControlType", 0);
        m_nSelectedStage = PlayerPrefsWrapper.GetInt("SelectedStage", 0);
        m_nSelectedShip = PlayerPrefsWrapper.GetInt("SelectedShip", 0);

        // The stage type is stored under the key "BonusStage" for every type, not only BONUS.
        m_eStageType = (EStageType)PlayerPrefsWrapper.GetInt("BonusStage", 0);

        // Current and native values start out equal. This runs on the first use of the class, so
        // they reflect the screen at that moment.
        m_nWidth = m_nScreenWidth = Screen.width;
        m_nHeight = m_nScreenHeight = Screen.height;
        m_fDPI = m_fScreenDPI = DisplayMetricsAndroid.DensityDPI;
    }

    // ==================================================================
    // ==================================================================
    public static EControlType ControlType
    {
        get { return m_eControlType; }
        // Only a value different from the current one is saved and announced.
        set
        {
            if (m_eControlType != value)
            {
                m_eControlType = value;
                PlayerPrefsWrapper.SetInt("ControlType", (int)value);
                if (EventControlTypeChanged != null)
                {
                    EventControlTypeChanged.Invoke(m_eControlType);
                }
            }
        }
    }

    // ==================================================================
    // ==================================================================
    public static EGameDifficulty SelectedDifficulty
    {
        get { return m_eSelectedDifficulty; }
        // Saves the value but raises no event.
        set
        {
            m_eSelectedDifficulty = value;

            PlayerPrefsWrapper.SetInt("Difficulty", (int)value);
        }
    }

    // ==================================================================
    // ==================================================================
    public static LocalizationManager.ELanguageID SelectedLanguage
    {
        // Read from storage on every access, with English as the default. This class never writes
        // the key.
        get
        {
            return (LocalizationManager.ELanguageID)PlayerPrefsWrapper.GetInt("SelectedLanguage", (int)LocalizationManager.ELanguageID.ENGLISH);
        }
    }

    // ==================================================================
    // ==================================================================
    public static int SelectedStage
    {
        get { return m_nSelectedStage; }
        set
        {
            m_nSelectedStage = value;

            PlayerPrefsWrapper.SetInt("SelectedStage", value);
        }
    }

    // ==================================================================
    // ==================================================================
    public static EStageType SelectedStageType
    {
        get { return m_eStageType; }
        set
        {
            m_eStageType = value;
            PlayerPrefsWrapper.SetInt("BonusStage", (int)m_eStageType);
        }
    }

    // ==================================================================
    // ==================================================================
    public static string SelectedStageName
    {

        // Example: NORMAL stage 3 gives "Stage_3" and BONUS stage 1 gives "Stage_Bonus1".
        // TOURNAMENT appends Tournament.singleton.LevelID() instead of the stored stage number.
        // Any other type logs an error and falls back to the stage number.
        get
        {
            switch (m_eStageType)
            {
                case EStageType.NORMAL:
                    return GetStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.BONUS:
                    return GetStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.TOURNAMENT:
                    return GetStageNamePrefix(m_eStageType) + Tournament.singleton.LevelID();
                default:
                    Debug.LogError("Nieznany Typ ! Trzeba uzupełnić");
                    return GetStageNamePrefix(m_eStageType) + m_nSelectedStage;
            }
        }
    }

    // ==================================================================
    // ==================================================================
    public static string ShortSelectedStageName
    {

        // Follows the same scheme with the short prefixes, for example "St_3" and "St_B1". The
        // short form is what GlobalGameData builds its high-score keys from.
        get
        {
            switch (m_eStageType)
            {
                case EStageType.NORMAL:
                    return GetShortStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.BONUS:
                    return GetShortStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.TOURNAMENT:
                    return GetShortStageNamePrefix(m_eStageType) + Tournament.singleton.LevelID();
                default:
                    Debug.LogError("Nieznany Typ ! Trzeba uzupełnić");
                    return GetShortStageNamePrefix(m_eStageType) + m_nSelectedStage;
            }
        }
    }

    // ==================================================================
    // ==================================================================
    public static string StageNamePrefix
    {
        get { return GetStageNamePrefix(m_eStageType); }
    }
    public static string ShortStageNamePrefix
    {
        get { return GetShortStageNamePrefix(m_eStageType); }
    }
    // ==================================================================
    // ==================================================================
    public static int Width
    {
        get { return m_nWidth; }
    }

    // ==================================================================
    // ==================================================================
    public static int Height
    {
        get { return m_nHeight; }
    }

    // ==================================================================
    // ==================================================================
    public static float DPI
    {
        get { return m_fDPI; }
    }

    // ==================================================================
    // ==================================================================
    public static int ScreenWidth
    {
        get { return m_nScreenWidth; }
    }

    // ==================================================================
    // ==================================================================
    public static int ScreenHeight
    {
        get { return m_nScreenHeight; }
    }

    // ==================================================================
    // ==================================================================
    public static float ScreenDPI
    {
        get { return m_fScreenDPI; }
    }

    // ==================================================================
    // ==================================================================
    public static string GetStageNamePrefix(EStageType eStageType)
    {
        // Only the NORMAL prefix ends in an underscore, so a name such as "Stage_3" has a
        // separator while "Stage_Bonus1" has none.
        switch (eStageType)
        {
            case EStageType.NORMAL: return "Stage_";
            case EStageType.BONUS: return "Stage_Bonus";
            case EStageType.TOURNAMENT: return "Stage_Tournament";
            default:
                Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
                return "Stage";
        }
    }

    public static string GetShortStageNamePrefix(EStageType eStageType)
    {
        switch (eStageType)
        {
            case EStageType.NORMAL: return "St_";
            case EStageType.BONUS: return "St_B";
            case EStageType.TOURNAMENT: return "St_T";
            default:
                Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
                return "Stage";
        }
    }
    // ==================================================================
    // ==================================================================
    public static string GetStageStatusPrefix(EStageType eStageType)
    {
        // A third prefix set that has no separators, such as "StageB".
        switch (eStageType)
        {
            case EStageType.NORMAL: return "Stage";
            case EStageType.BONUS: return "StageB";
            case EStageType.TOURNAMENT: return "StageT";
            default:
                Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
                return "Stage";
        }
    }
    // ==================================================================
    // ==================================================================

    public static bool IsSelectedNormalStage
    {
        // Each of these three flags is true for exactly one stage type.
        get { return ( m_eStageType == EStageType.NORMAL ) ? true : false;  }
    }

    public static bool IsSelectedBonusStage
    {
        get { return ( m_eStageType == EStageType.BONUS ) ? true : false; }
    }

    public static bool IsSelectedTournamentStage
    {
        get { return ( m_eStageType == EStageType.TOURNAMENT ) ? true : false; }
    }

    // ==================================================================
    // ==================================================================
    public static int SelectedShip
    {
        get { return m_nSelectedShip; }
        set
        {
            m_nSelectedShip = value;

            PlayerPrefsWrapper.SetInt("SelectedShip", value);
        }
    }

    // ==================================================================
    // ==================================================================
    public static bool UnlockAll
    {
        // Always returns false, and any assignment is ignored.
        get { return false; }
        set { }
    }

    // ==================================================================
    // ==================================================================
    public static bool GodMode
    {
        // Always returns false, and any assignment is ignored.
        get { return false; }
        set { }
    }

    // ==================================================================
    // ==================================================================
    public static float MusicVolume
    {
        get { return m_fMusicVolume; }
        // Stored and broadcast on every assignment, with no range check.
        set
        {
            m_fMusicVolume = value;

            PlayerPrefsWrapper.SetFloat("MusicVolume", value);

            if (EventMusicMaxVolumeChanged != null)
            {
                EventMusicMaxVolumeChanged(m_fMusicVolume);
            }
        }
    }

    // ==================================================================
    // ==================================================================
    public static float SfxVolume
    {
        get { return m_fSfxVolume; }
        // Like MusicVolume, it saves and raises its event on every assignment.
        set
        {
            m_fSfxVolume = value;

            PlayerPrefsWrapper.SetFloat("SfxVolume", value);

            if (EventSfxMaxVolumeChanged != null)
            {
                EventSfxMaxVolumeChanged(m_fSfxVolume);
            }
        }
    }

    // ==================================================================
    // ==================================================================
    public static void SetLowResolution()
    {
        // Reapplies the stored scale to the native size. After SetFullResolution, a call here
        // restores the earlier reduced size.
        SetScreenScale(m_fScreenScale, true);
    }

    // ==================================================================
    // ==================================================================
    public static void SetFullResolution()
    {
        // Asks for the native size. It leaves m_fScreenScale unchanged.
        SetResolution(m_nScreenWidth, m_nScreenHeight, true);
    }

    // ==================================================================
    // ==================================================================
    public static void SetScreenScale(float fScale, bool bChangeResolution = true)
    {
        // The scale is stored even when bChangeResolution is false, so a later SetLowResolution
        // applies it. Example: a native 1920x1080 at 0.5 becomes 960x540.
        m_fScreenScale = fScale;
        if (bChangeResolution)
        {
            int nWidth = Mathf.RoundToInt(m_nScreenWidth * fScale);
            int nHeight = Mathf.RoundToInt(m_nScreenHeight * fScale);
            SetResolution(nWidth, nHeight);
        }
    }

    // ==================================================================
    // ==================================================================
    public static void SetResolution(int nWidth, int nHeight, bool bFullscreen = true)
    {
        // If either side is 128 or less, including a size shrunk to near zero by a tiny scale, the
        // native size is used instead.
        if (nWidth <= 128 || nHeight <= 128)
        {
            nWidth = m_nScreenWidth;
            nHeight = m_nScreenHeight;
        }
        
        // Asking for the current size does nothing and raises no event.
        if (nWidth != m_nWidth || nHeight != m_nHeight)
        {
            m_nWidth = nWidth;
            m_nHeight = nHeight;

            Screen.SetResolution(m_nWidth, m_nHeight, bFullscreen);
            
            // DPI scales with the width ratio only. Example: 320 dpi native at half width gives
            // 160.
            float fScale = (float)nWidth / (float)m_nScreenWidth;
            m_fDPI = m_fScreenDPI * fScale;

            if (EventResolutionChanged != null)
            {
                EventResolutionChanged(nWidth, nHeight, m_fDPI);
            }
        }
    }

    // ==================================================================
    // ==================================================================
    public static int WaterLayer
    {
        get
        {
            // NameToLayer returns -1 for an unknown name, so a missing layer is looked up again on
            // every access.
            if (m_nWaterLayer < 0)
            {
                m_nWaterLayer = LayerMask.NameToLayer("Water");
            }
            return m_nWaterLayer;
        }
    }

    // ==================================================================
    // ==================================================================
    public static int DefaultLayer
    {
        get
        {
            if (m_nDefaultLayer < 0)
            {
                m_nDefaultLayer = LayerMask.NameToLayer("Default");
            }
            return m_nDefaultLayer;
        }
    }

    // ==================================================================
    // ==================================================================
    public static int EnemyLayer
    {
        get
        {
            if (m_nEnemyLayer < 0)
            {
                m_nEnemyLayer = LayerMask.NameToLayer("Enemy");
            }
            return m_nEnemyLayer;
        }
    }

    // ==================================================================
    // ==================================================================
    public static int DynamicShadowsLayer
    {
        get
        {
            if (m_nDynamicShadowsLayer < 0)
            {
                m_nDynamicShadowsLayer = LayerMask.NameToLayer("DynamicShadows");
            }
            return m_nDynamicShadowsLayer;
        }
    }
}
