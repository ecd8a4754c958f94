/*
 * Keeps the player's progress in secure prefs, with the star count and upgrade levels going
 * through the Cloud variants of the calls. The setters for owned stars and stars spent capture
 * whether the in-app shop was locked before writing, then raise EventInAppUnlocked only if the
 * write crossed the threshold. The running star count lives in memory and is loaded lazily from
 * the saved count, which refreshes it whenever it is written. The laser and energy shield setters
 * report each new value to their listeners.
 */
using System;

/// <summary>
/// The player's saved progress: stars, shop spending, upgrade levels, the equipment charges
/// collected, and the intro and tutorial flags. Values are kept as secure prefs.
/// CurrentNumCollectedStarsNotSafe is the running count during a stage; it becomes the saved count
/// when the stage banks it.
/// </summary>
public static class SaveGame
{
    public static event Action EventInAppUnlocked;
    public static event Action<int> EventNumLaserChanged;
    public static event Action<int> EventNumEnergyShieldChanged;

    /// <summary>
    /// A negative value means not loaded yet, so the first read of CurrentNumCollectedStarsNotSafe
    /// fills it from the saved count.
    /// </summary>
    private static int m_nNumCollectedStarsNotSafe = -1;

    public static bool IsIntroPlayed
    {
        // The flag is stored as 1 or 0, and any other stored value reads as false.
        get { return PlayerPrefsWrapper.GetIntSecure("IntroPlayed", 0) == 1; }
        set { PlayerPrefsWrapper.SetIntSecure("IntroPlayed", value ? 1 : 0); }
    }

    /// <summary>
    /// 2 until the first stage ends, then 1 until the shop tutorial has run, then 0.
    /// </summary>
    public static int ShowTutorial
    {
        get { return PlayerPrefsWrapper.GetIntSecure("ShowTutorial", 2); }
        set { PlayerPrefsWrapper.SetIntSecure("ShowTutorial", value); }
    }

    public static int CurrentNumCollectedStars
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("Stars", 0); }
        set
        {
            // The lock state must be read before the write; read afterwards it would already
            // reflect the new value and no transition could be seen. For example, with 0 spent,
            // setting 41 stars over 40 fires the event, and a later 42 does not.
            bool bInAppLocked = !IsInAppUnlocked;
            PlayerPrefsWrapper.SetIntSecureCloud("Stars", value);
            // Keeps the running count in step with the saved one, so a later read of the running
            // count never returns an older value.
            m_nNumCollectedStarsNotSafe = value;
            CheckInAppUnlocked(bInAppLocked);
        }
    }

    public static int CurrentNumCollectedStarsNotSafe
    {
        get
        {
            // Also reloads from the saved count if a negative value was ever written through the
            // setter.
            if (m_nNumCollectedStarsNotSafe < 0)
            {
                m_nNumCollectedStarsNotSafe = CurrentNumCollectedStars;
            }
            return m_nNumCollectedStarsNotSafe;
        }
        // Changes memory only; nothing is persisted until CurrentNumCollectedStars is set.
        set { m_nNumCollectedStarsNotSafe = value; }
    }

    public static int StarsSpentInShop
    {
        get { return PlayerPrefsWrapper.GetIntSecure("StarsSpentInShop", 0); }
        set
        {
            // For example, going from 999 to 1000 spent fires the event if owned stars were 40 or
            // fewer.
            bool bInAppLocked = !IsInAppUnlocked;
            PlayerPrefsWrapper.SetIntSecure("StarsSpentInShop", value);
            CheckInAppUnlocked(bInAppLocked);
        }
    }

    /// <summary>
    /// The in-app shop opens once 1000 stars were spent in the shop or more than 40 are owned.
    /// </summary>
    static bool IsInAppUnlocked
    {
        get { return StarsSpentInShop >= 1000 || CurrentNumCollectedStars > 40; }
    }

    static void CheckInAppUnlocked(bool bWasLocked)
    {
        // Fires only on a locked-to-unlocked transition with at least one subscriber, so lowering
        // either value never raises it.
        if (bWasLocked && IsInAppUnlocked && EventInAppUnlocked != null)
        {
            EventInAppUnlocked();
        }
    }

    public static int CollectedNumLaser
    {
        get { return PlayerPrefsWrapper.GetIntSecure("CollectedNumLaser", 0); }
        set
        {
            PlayerPrefsWrapper.SetIntSecure("CollectedNumLaser", value);
            // Raised on every write, even when the value is unchanged.
            if (EventNumLaserChanged != null)
            {
                EventNumLaserChanged(value);
            }
        }
    }

    public static int CollectedNumEnergyShield
    {
        get { return PlayerPrefsWrapper.GetIntSecure("CollectedNumEnergyShield", 0); }
        set
        {
            PlayerPrefsWrapper.SetIntSecure("CollectedNumEnergyShield", value);
            if (EventNumEnergyShieldChanged != null)
            {
                EventNumEnergyShieldChanged(value);
            }
        }
    }

    public static int CollectedNumMegaBomb
    {
        get { return PlayerPrefsWrapper.GetIntSecure("CollectedNumMegaBomb", 0); }
        // Unlike laser and energy shield, writing this count raises no event.
        set { PlayerPrefsWrapper.SetIntSecure("CollectedNumMegaBomb", value); }
    }

    public static int UpgradeLevelShield
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelShield", 0); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelShield", value); }
    }

    public static int UpgradeLevelSingleShotFrequency
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelSingleShotFrequency", 0); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelSingleShotFrequency", value); }
    }

    /// <summary> The weapons and equipment other than shield and single shot start not owned (-1). </summary>
    public static int UpgradeLevelDoubleShotFrequency
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelDoubleShotFrequency", -1); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelDoubleShotFrequency", value); }
    }

    public static int UpgradeLevelMissileShotFrequency
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelMissileShotFrequency", -1); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelMissileShotFrequency", value); }
    }

    public static int UpgradeLevelLaserEnergy
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelLaserEnergy", -1); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelLaserEnergy", value); }
    }

    public static int UpgradeLevelMegaBomb
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelMegaBomb", -1); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelMegaBomb", value); }
    }

    public static int UpgradeLevelEnergyShield
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelEnergyShield", -1); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelEnergyShield", value); }
    }

    public static int UpgradeLevelMagnet
    {
        get { return PlayerPrefsWrapper.GetIntSecureCloud("UpgradeLevelMagnet", -1); }
        set { PlayerPrefsWrapper.SetIntSecureCloud("UpgradeLevelMagnet", value); }
    }
}
