/*
 * Provides static game-time values. deltaTime multiplies Unity's Time.deltaTime, which already
 * reflects Time.timeScale, by this class's own timeScale, and deltaTimeInDays converts that delta
 * into game days. A separate unscaled delta is measured from realtimeSinceStartup in Update.
 */
using UnityEngine;

public class GameTime : MonoBehaviour
{
    private static float m_fTimeScale = 1;
    private static float m_fDeltaTimeNoScale;
    private static float m_fTimeLastFrame;
    /// <summary>
    /// Divisor for days: with scale 1, a 0.02 s frame gives 0.02 / 4 = 0.005 days.
    /// </summary>
    private static float m_fOneDayTime = 4;
    
    public static float DeltaTimeNoScale
    {
        get
        {
            return m_fDeltaTimeNoScale;
        }
        set
        {
            m_fDeltaTimeNoScale = value;
        }
    }

    public static float timeScale
    {
        get
        {
            return m_fTimeScale;
        }
        set
        {
            m_fTimeScale = value;
        }
    }

    public static float deltaTime
    {
        get
        {
            return m_fTimeScale * Time.deltaTime;
        }
    }

    public static float deltaTimeInDays
    {
        get
        {
            return m_fTimeScale * Time.deltaTime / m_fOneDayTime;
        }
    }

    public static float GetTimeInDays(float fTime)
    {
        return fTime / m_fOneDayTime;
    }


    void Awake()
    {
        m_fTimeLastFrame = Time.realtimeSinceStartup;
    }

    void Update()
    {
        m_fDeltaTimeNoScale = Time.realtimeSinceStartup - m_fTimeLastFrame;
        m_fTimeLastFrame = Time.realtimeSinceStartup;
    }

    void OnApplicationPause(bool bPause)
    {
        // Resetting the stamp keeps the paused time out of the next DeltaTimeNoScale.
        m_fTimeLastFrame = Time.realtimeSinceStartup;
    }
}
