// Stand-in for UnityEngine.Input: key and mouse state that the host or a test sets (SetKey, SetMouseButton, mousePosition).
// A press counts as "down" during the first frame that asks about it, by Time.frameCount.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

        public static Vector3 mousePosition { get; set; }

        // Driver: press (true) or release (false) a key.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key))
            {
                pendingDown.Add(key);
            }
            else if (!pressed)
            {
                held.Remove(key);
            }
        }

        // Driver: press or release mouse button 0 (left), 1 (right) or 2 (middle).
        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        // Driver: release everything and forget pending presses.
        public static void ResetInputAxes()
        {
            held.Clear();
            pendingDown.Clear();
            downFrame.Clear();
        }

        static void Stamp()
        {
            int frame = Time.frameCount;
            foreach (KeyCode key in pendingDown)
            {
                downFrame[key] = frame;
            }
            pendingDown.Clear();
        }

        static bool ThisFrame(Dictionary<KeyCode, int> frames, KeyCode key)
        {
            Stamp();
            int frame;
            return frames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static bool GetKeyDown(KeyCode key) { return ThisFrame(downFrame, key); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static bool anyKey { get { return held.Count > 0; } }

        public static bool anyKeyDown
        {
            get
            {
                Stamp();
                foreach (int frame in downFrame.Values)
                {
                    if (frame == Time.frameCount)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
