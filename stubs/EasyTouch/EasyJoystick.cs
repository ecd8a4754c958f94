// Stand-in for EasyTouch's EasyJoystick: an on-screen joystick fed by UnityEngine.Input touches. Its zone is a
// circle set in the inspector (centre in screen pixels, radius in pixels). While enabled, a touch that begins in the
// zone (or the finger handed to Enable, if it lies in the zone) drives the stick until released: the axis is the
// touch's offset from the centre over the radius, at most 1 long (-1..1 each way). EventInputChanged gets the axis as
// (x, y, 0) every frame that it changes or is held off centre, and zero once when the stick is let go.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public Vector2 zoneCenter = new Vector2(160, 160);
    public float zoneRadius = 120;

    public static event System.Action<Vector3> EventInputChanged;

    bool m_bOn;
    int m_nFinger = -1;
    Vector3 m_vAxis;

    /// <summary> Turns the joystick on and hands it the finger with that id when the finger is down in the zone. </summary>
    public void Enable(int fingerId)
    {
        m_bOn = true;
        if (m_nFinger >= 0) return;
        foreach (Touch touch in Input.touches)
            if (touch.fingerId == fingerId && Down(touch) && InZone(touch.position)) m_nFinger = fingerId;
    }

    /// <summary> Turns the joystick off, letting go of its finger. </summary>
    public void Disable()
    {
        m_bOn = false;
        Release();
    }

    void Update()
    {
        if (!m_bOn) return;
        Touch[] touches = Input.touches;
        if (m_nFinger < 0)
            foreach (Touch touch in touches)
                if (touch.phase == TouchPhase.Began && InZone(touch.position)) { m_nFinger = touch.fingerId; break; }
        if (m_nFinger < 0) return;
        int i = System.Array.FindIndex(touches, t => t.fingerId == m_nFinger);
        if (i < 0 || !Down(touches[i])) { Release(); return; }
        Vector2 offset = (touches[i].position - zoneCenter) / Mathf.Max(zoneRadius, 1f);
        if (offset.magnitude > 1f) offset = offset.normalized;
        Set(new Vector3(offset.x, offset.y, 0f));
    }

    void OnDisable() { Release(); }

    bool InZone(Vector2 position) { return (position - zoneCenter).magnitude <= zoneRadius; }

    static bool Down(Touch touch) { return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled; }

    void Release()
    {
        m_nFinger = -1;
        Set(Vector3.zero);
    }

    void Set(Vector3 axis)
    {
        bool changed = axis.x != m_vAxis.x || axis.y != m_vAxis.y;
        m_vAxis = axis;
        if ((changed || axis.x != 0f || axis.y != 0f) && EventInputChanged != null) EventInputChanged(axis);
    }
}
