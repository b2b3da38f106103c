// Stand-in helper for Rewired: one input value (action or controller element) that the host sets. As with
// UnityEngine.Input, a change counts as "down"/"up" during the first frame that reads it, by Time.frameCount.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    internal sealed class InputValue
    {
        private float m_Value;
        private float m_ValueBefore;
        private int m_ChangeFrame = int.MinValue;
        private bool m_Pending;

        // Unscaled time of the last change to a non-zero value, or -1.
        public float lastActiveTime = -1f;

        public void Set(float value)
        {
            if (!m_Pending)
            {
                if (value == m_Value)
                {
                    return;
                }
                m_ValueBefore = m_Value;
                m_Pending = true;
            }
            m_Value = value;
            if (value != 0f)
            {
                lastActiveTime = Time.unscaledTime;
            }
        }

        private void Stamp()
        {
            if (m_Pending)
            {
                m_ChangeFrame = Time.frameCount;
                m_Pending = false;
            }
        }

        public float current
        {
            get
            {
                Stamp();
                return m_Value;
            }
        }

        // The value during the previous frame.
        public float previous
        {
            get
            {
                Stamp();
                return m_ChangeFrame == Time.frameCount ? m_ValueBefore : m_Value;
            }
        }

        public bool positiveDown
        {
            get { return current > 0f && !(previous > 0f); }
        }

        public bool positiveUp
        {
            get { return !(current > 0f) && previous > 0f; }
        }

        public bool negativeDown
        {
            get { return current < 0f && !(previous < 0f); }
        }

        public bool negativeUp
        {
            get { return !(current < 0f) && previous < 0f; }
        }

        // The value under id in a table of actions or elements, made on first use.
        public static InputValue Get(Dictionary<int, InputValue> table, int id)
        {
            InputValue value;
            if (!table.TryGetValue(id, out value))
            {
                value = new InputValue();
                table[id] = value;
            }
            return value;
        }

        // Whether any value is positive (reading stops at the first).
        public static bool AnyPositive(IEnumerable<InputValue> values)
        {
            foreach (InputValue value in values)
            {
                if (value.current > 0f)
                {
                    return true;
                }
            }
            return false;
        }

        // Whether any value went positive this frame; every one is read so that its change is stamped on this frame.
        public static bool AnyPositiveDown(IEnumerable<InputValue> values)
        {
            bool any = false;
            foreach (InputValue value in values)
            {
                any |= value.positiveDown;
            }
            return any;
        }
    }
}
