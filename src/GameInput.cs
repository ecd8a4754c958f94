/*
 * Polls input once per frame and passes it on. Orientation changes, the back key, keyboard axes
 * and each touch's phase go first to the DialogManager, when one is set, and then to static
 * events. A touch-down that the DialogManager reports as handled raises no EventTouchDown. A
 * release within TIME_CLICK seconds of the recorded press also counts as a click. The static
 * IsActive flag gates Update after the orientation check, as well as the static button and key
 * queries; the per-index touch helpers read Input.touches directly. A static accelerometer
 * calibration rotation is kept as well.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameInput : MonoBehaviour
{
    public DialogManager _DialogManager;

    public static event System.Action<int> EventTouchDown;
    public static event System.Action<int> EventTouchUp;
    public static event System.Action<int> EventTouchClicked;
    public static event System.Action<int> EventTouchPressed;
    public static event System.Action EventBtnBackPressed;
    public static event System.Action<float> EventMouseScrolled;
    public static event System.Action<float, float> EventAxisUpdated;
    public static event System.Action<ScreenOrientation> EventScreenRotated;

    private ScreenOrientation m_eCurrentScreenOrientation;

    /// <summary>
    /// This holds the Time.time of each finger's last touch-down, keyed by fingerId, for the click
    /// test on release.
    /// </summary>
    private Dictionary<int, float> m_vTimeButtonPressed = new Dictionary<int, float>();

    /// <summary>
    /// The value is in seconds: a touch pressed at 10.00 and released at 10.15 is a click, but one
    /// released at 10.25 is not.
    /// </summary>
    public const float TIME_CLICK = 0.19f;

    /// <summary>
    /// Identity leaves readings unchanged until CalibrateAccelerometr sets it.
    /// </summary>
    public static Quaternion m_vCalibrationQuaternion = Quaternion.identity;

    /// <summary>
    /// This is static and shared by every caller; FadeScreen switches it off while a fade is shown.
    /// </summary>
    private static bool m_bIsActive = true;
    public static bool IsActive
    {
        get
        {
            return m_bIsActive;
        }
        set
        {
            m_bIsActive = value;
        }
    }
    public static Vector3 acceleration
    {
        get
        {
            return Input.acceleration;
        }
    }

    public static Vector3 calibratedAcceleration
    {
        get
        {
            return GetFixAcceleration(Input.acceleration, m_vCalibrationQuaternion);
        }
    }

    void Awake()
    {
        Input.multiTouchEnabled = true;
    }

    void Start()
    {
        m_eCurrentScreenOrientation = Screen.orientation;
    }

    void Update()
    {
        // Orientation is checked before the IsActive gate, so rotations are reported even while
        // input is off.
        if (m_eCurrentScreenOrientation != Screen.orientation)
        {
            m_eCurrentScreenOrientation = Screen.orientation;

            if (GameInput.EventScreenRotated != null)
            {
                GameInput.EventScreenRotated(m_eCurrentScreenOrientation);
            }
        }

        if (!m_bIsActive)
        {
            return;
        }

        if (GetKeyDown(KeyCode.Escape))
        {
            // The DialogManager and the event listeners both get the back press.
            if (_DialogManager)
            {
                _DialogManager.EvKeyBackPressed();
            }

            if (EventBtnBackPressed != null)
            {
                EventBtnBackPressed();
            }
        }

        // The keys' axes move the ship in every control scheme.
        float fVertical = Input.GetAxis("Vertical"), fHorizontal = Input.GetAxis("Horizontal");
        // When both axes are 0, nothing is raised.
        if ((fVertical != 0 || fHorizontal != 0) && EventAxisUpdated != null)
        {
            EventAxisUpdated(fVertical, fHorizontal);
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (GetTouchDownByIndex(i))
            {
                // The press time is stored even when the DialogManager takes the touch, so the
                // later release can still be judged as a click.
                SetTouchPressedTime(GetTouchID(i), Time.time);

                // A true return means the DialogManager took the touch, and EventTouchDown is
                // skipped. Without a DialogManager the event fires for every touch-down.
                if (!_DialogManager || !_DialogManager.EvMouseButtonDown(GetTouchID(i), GetTouchPositionByIndex(i)))
                {
                    if (EventTouchDown != null)
                    {
                        EventTouchDown(GetTouchID(i));
                    }
                }
            }
            else if (GetTouchUpByIndex(i))
            {
                // Canceled counts as a release too, so a quickly canceled touch can count as a
                // click.
                bool bMouseUpClicked = Time.time - GetTouchPressedTime(GetTouchID(i)) <= TIME_CLICK;

                if (_DialogManager)
                {
                    _DialogManager.EvMouseButtonUp(GetTouchID(i), GetTouchPositionByIndex(i), bMouseUpClicked);
                }

                // Listeners get EventTouchClicked before EventTouchUp, and both fire whatever the
                // DialogManager did with the release.
                if (EventTouchClicked != null && bMouseUpClicked)
                {
                    EventTouchClicked(GetTouchID(i));
                }
                if (EventTouchUp != null)
                {
                    EventTouchUp(GetTouchID(i));
                }
            }
            else if (GetTouchPressedByIndex(i))
            {
                if (_DialogManager)
                {
                    _DialogManager.EvMouseButton(GetTouchID(i), GetTouchPositionByIndex(i));
                }

                if (EventTouchPressed != null)
                {
                    EventTouchPressed(GetTouchID(i));
                }
            }
        }
    }

    public static Vector3 GetPosition(int nID)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (GetTouchID(i) == nID)
            {
                return GetTouchPositionByIndex(i);
            }
        }

        // With no touch of that ID, the mouse position is returned instead.
        return Input.mousePosition;
    }

    /// <summary>
    /// These three read touches only, matched by fingerId; an unknown ID, or IsActive set to false,
    /// gives false.
    /// </summary>
    public static bool GetMouseButtonDown(int nID)
    {
        if (m_bIsActive)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchDownByIndex(i);
                }
            }
            return false;
        }

        return false;
    }

    public static bool GetMouseButton(int nID)
    {
        if (m_bIsActive)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchPressedByIndex(i);
                }
            }
            return false;
        }

        return false;
    }

    public static bool GetMouseButtonUp(int nID)
    {
        if (m_bIsActive)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchUpByIndex(i);
                }
            }
            return false;
        }

        return false;
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return m_bIsActive && Input.GetKeyUp(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return m_bIsActive && Input.GetKeyDown(key);
    }

    public static bool GetKey(KeyCode key)
    {
        return m_bIsActive && Input.GetKey(key);
    }

    public static Vector3 DeltaPosition(int nIndex)
    {
        // This takes a touch index, not a fingerId, and is not gated by IsActive.
        return Input.GetTouch(nIndex).deltaPosition;
    }

    public static bool Moved(int nID)
    {
        int index = GetTouchIndex(nID);

        return index != -1 && GetTouchPhaseByIndex(index, TouchPhase.Moved);
    }

    void SetTouchPressedTime(int nTouchID, float fTime)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            m_vTimeButtonPressed[nTouchID] = fTime;
        }
        else
        {
            m_vTimeButtonPressed.Add(nTouchID, fTime);
        }
    }

    float GetTouchPressedTime(int nTouchID)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            return m_vTimeButtonPressed[nTouchID];
        }
        else
        {
            // Returning 0 makes the elapsed time equal to Time.time, so such a release counts as a
            // click only within TIME_CLICK of startup.
            Debug.Log("Warning : TouchID = " + nTouchID + " not registered");
            return 0;
        }
    }

    public static bool GetTouchDownByIndex(int nTouchIndex)
    {
        return Input.touches[nTouchIndex].phase == TouchPhase.Began;
    }

    public static bool GetTouchDownByID(int nTouchID)
    {
        int index = GetTouchIndex(nTouchID);

        if (index != -1)
            return Input.touches[index].phase == TouchPhase.Began;

        return false;
    }

    public static bool GetTouchPressedByIndex(int nTouchIndex)
    {
        return Input.touches[nTouchIndex].phase == TouchPhase.Stationary || Input.touches[nTouchIndex].phase == TouchPhase.Moved;
    }

    public static bool GetTouchPressedByID(int nTouchID)
    {
        int index = GetTouchIndex(nTouchID);

        if (index != -1)
            return Input.touches[index].phase == TouchPhase.Stationary || Input.touches[index].phase == TouchPhase.Moved;

        return false;
    }

    public static int touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }

    public static int NumTouchPressed
    {
        get
        {
            int nTouchPressed = 0;
            for (int i = 0; i < Input.touchCount; i++)
            {
                // Touches in the Began, Ended or Canceled phase are not counted.
                if (Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary)
                {
                    nTouchPressed++;
                }
            }
            return nTouchPressed;
        }
    }

    public static bool GetTouchUpByIndex(int nTouchIndex)
    {
        return Input.touches[nTouchIndex].phase == TouchPhase.Ended || Input.touches[nTouchIndex].phase == TouchPhase.Canceled;
    }

    public static bool GetTouchUpByID(int nTouchID)
    {
        int index = GetTouchIndex(nTouchID);

        if (index != -1)
            return Input.touches[index].phase == TouchPhase.Ended || Input.touches[index].phase == TouchPhase.Canceled;

        return false;
    }

    public static bool GetTouchPhaseByIndex(int nTouchIndex, TouchPhase ePhase)
    {
        return Input.touches[nTouchIndex].phase == ePhase;
    }

    public static bool GetTouchPhaseByID(int nTouchID, TouchPhase ePhase)
    {
        int index = GetTouchIndex(nTouchID);

        if (index != -1)
            return Input.touches[index].phase == ePhase;

        return false;
    }

    public static Vector3 GetTouchPositionByIndex(int nTouchIndex)
    {
        return Input.touches[nTouchIndex].position;
    }

    public static Vector3 GetTouchPositionByID(int nTouchID)
    {
        int index = GetTouchIndex(nTouchID);

        if (index != -1)
            return Input.touches[index].position;

        return Vector3.zero;
    }

    public static int GetTouchID(int nTouchIndex)
    {
        return Input.touches[nTouchIndex].fingerId;
    }

    public static int GetTouchIndex(int nTouchID)
    {
        // This is a linear search by fingerId. On a miss it logs and returns -1, which the ByID
        // helpers turn into false or Vector3.zero.
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].fingerId == nTouchID)
            {
                return i;
            }
        }

        Debug.Log("Warning : TouchID = " + nTouchID + " not registered");
        return -1;
    }

    public static void CalibrateAccelerometr()
    {
        m_vCalibrationQuaternion = GetCalibrateAccelerometer();
    }

    public static Quaternion GetCalibrateAccelerometer()
    {
        // The rotation maps the current reading onto the direction (0,0,-1). For a reading of
        // (0,-1,0), calibratedAcceleration gives (0,0,-1) while the device stays in that pose.
        return Quaternion.Inverse(Quaternion.FromToRotation(new Vector3(0, 0, -1), Input.acceleration));
    }

    public static Vector3 GetFixAcceleration(Vector3 acceleration, Quaternion calibrationQuaternion)
    {
        return calibrationQuaternion * acceleration;
    }
}
