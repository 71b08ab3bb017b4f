// Stand-in for Unity's Input (engine not available here): keyboard/mouse state set by the host.
// A change set by the host becomes visible from the next frame (Time.frameCount + 1); Down is true
// only in the frame the change became visible.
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

        public static bool GetKeyDown(KeyCode key) => Get("k" + (int)key).downAt == Time.frameCount;
        public static float GetAxis(string name) => Get("a" + name).now;
        public static bool GetMouseButtonDown(int button) => Get("m" + button).downAt == Time.frameCount;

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
        Return = 13, Escape = 27, E = 101, F, P = 112, UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }
}
