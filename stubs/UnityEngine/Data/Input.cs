// Stand-in for Unity's Input (engine not available here): keyboard/mouse state set by the host.
// A change set by the host becomes visible from the next frame (Time.frameCount + 1); Down/Up are true
// only in the frame the change became visible. Buttons are axes: pressed while their value is non-zero.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        class State { public float now, next; public int from = -1, downAt = -1, upAt = -1; }

        static readonly Dictionary<string, State> states = new Dictionary<string, State>();

        public static Vector3 mousePosition { get; set; }

        // Host methods.
        public static void SetKey(KeyCode key, bool down) => Set("k" + (int)key, down ? 1f : 0f);
        public static void SetAxis(string name, float value) => Set("a" + name, value);
        public static void SetMouseButton(int button, bool down) => Set("m" + button, down ? 1f : 0f);
        public static void Clear() { states.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) => Get("k" + (int)key).now != 0f;
        public static bool GetKeyDown(KeyCode key) => Get("k" + (int)key).downAt == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => Get("k" + (int)key).upAt == Time.frameCount;
        public static float GetAxis(string name) => Get("a" + name).now;
        public static float GetAxisRaw(string name) => Get("a" + name).now;
        public static bool GetButton(string name) => GetAxis(name) != 0f;
        public static bool GetButtonDown(string name) => Get("a" + name).downAt == Time.frameCount;
        public static bool GetButtonUp(string name) => Get("a" + name).upAt == Time.frameCount;
        public static bool GetMouseButton(int button) => Get("m" + button).now != 0f;
        public static bool GetMouseButtonDown(int button) => Get("m" + button).downAt == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => Get("m" + button).upAt == Time.frameCount;

        static void Set(string id, float value)
        {
            State s = Get(id);
            s.next = value;
            s.from = Time.frameCount + 1;
        }

        static State Get(string id)
        {
            if (!states.TryGetValue(id, out State s)) states[id] = s = new State();
            if (s.from >= 0 && Time.frameCount >= s.from)
            {
                if ((s.now != 0f) != (s.next != 0f))
                {
                    if (s.next != 0f) s.downAt = s.from; else s.upAt = s.from;
                }
                s.now = s.next;
                s.from = -1;
            }
            return s;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
