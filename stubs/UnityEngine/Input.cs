// Stand-in for Unity's Input: touches, mouse, keys and acceleration, fed by the program through
// the Feed* members and advanced by the Engine at the end of each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static List<Touch> s_Touches = new List<Touch>();
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];

        /// <summary>
        /// Setting this changes nothing in this stub, which reports every touch either way. Unity
        /// reports a single touch when it is off.
        /// </summary>
        public static bool multiTouchEnabled = true;
        public static Vector3 acceleration;
        public static Vector3 mousePosition;

        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
        /// <summary> Unity's default axes from the keys: Horizontal (the left and right arrows), Vertical (the down and up arrows). </summary>
        public static float GetAxis(string axisName)
        {
            // This stub reads only the arrow keys and jumps straight to -1, 0 or 1. Unity's
            // default axes also read A/D and W/S, and GetAxis eases toward the value over time.
            if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
            if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
            // This stub gives 0 for an axis name it does not know. Unity throws for an axis that
            // is not set up.
            return 0;
        }

        /// <summary> A finger touches down (Began), moves (Moved) or lifts (Ended) at a screen point; the mouse follows finger 0. </summary>
        public static void FeedTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            Vector2 delta = i >= 0 ? position - s_Touches[i].position : Vector2.zero;
            // tapCount is always 1 in this stub. Unity counts quick repeated taps.
            Touch touch = new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = Time.deltaTime };
            if (i >= 0) s_Touches[i] = touch; else s_Touches.Add(touch);
            if (fingerId != 0) return;
            mousePosition = position;
            if (phase == TouchPhase.Began) { s_Mouse[0] = true; s_MouseDown[0] = true; }
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) { s_Mouse[0] = false; s_MouseUp[0] = true; }
        }

        /// <summary> A key goes down (pressed) or up. </summary>
        public static void FeedKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (s_Held.Add(key)) s_Down.Add(key); }
            else if (s_Held.Remove(key)) s_Up.Add(key);
        }

        internal static void EndFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; }
                s_Touches[i] = t;
            }
            s_Down.Clear(); s_Up.Clear();
            s_MouseDown = new bool[3]; s_MouseUp = new bool[3];
        }

        internal static void Reset()
        {
            s_Touches.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear();
            s_Mouse = new bool[3]; s_MouseDown = new bool[3]; s_MouseUp = new bool[3];
            acceleration = Vector3.zero; mousePosition = Vector3.zero;
        }
    }
}
