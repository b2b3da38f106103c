// Stand-in for Rewired's controllers: Controller (buttons and axes the host sets with SetButton/SetAxis),
// Joystick (vibration levels kept as state), Keyboard, Mouse, and ControllerStatusChangedEventArgs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        private readonly Dictionary<int, InputValue> m_Buttons = new Dictionary<int, InputValue>();
        private readonly Dictionary<int, InputValue> m_Axes = new Dictionary<int, InputValue>();

        protected Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            // Here hardwareName is only a copy of the given name. In Rewired it is the name the
            // device itself reports, which can differ from name.
            this.hardwareName = name;
            this.type = type;
            isConnected = true;
            enabled = true;
        }

        public int id { get; private set; }
        public string name { get; set; }
        public string hardwareName { get; set; }
        public string tag { get; set; }
        public ControllerType type { get; private set; }
        public bool isConnected { get; internal set; }
        public bool enabled { get; set; }

        // Unscaled time of the last press or axis move, or -1 if none.
        internal float lastActiveTime
        {
            get
            {
                float time = -1f;
                foreach (InputValue value in m_Buttons.Values)
                {
                    time = Mathf.Max(time, value.lastActiveTime);
                }
                foreach (InputValue value in m_Axes.Values)
                {
                    time = Mathf.Max(time, value.lastActiveTime);
                }
                return time;
            }
        }

        // Host: press or release a button by element index.
        public void SetButton(int index, bool down)
        {
            // Only this stub lets the host press buttons. In Rewired, buttons are read from the
            // device and Controller has no such setter. Here a button reads as down only after the
            // host has set it.
            InputValue.Get(m_Buttons, index).Set(down ? 1f : 0f);
        }

        // Host: move an axis by element index.
        public void SetAxis(int index, float value)
        {
            InputValue.Get(m_Axes, index).Set(Mathf.Clamp(value, -1f, 1f));
        }

        public bool GetButton(int index)
        {
            InputValue value;
            return Readable() && m_Buttons.TryGetValue(index, out value) && value.current > 0f;
        }

        public bool GetButtonDown(int index)
        {
            InputValue value;
            return Readable() && m_Buttons.TryGetValue(index, out value) && value.positiveDown;
        }

        public bool GetButtonUp(int index)
        {
            InputValue value;
            return Readable() && m_Buttons.TryGetValue(index, out value) && value.positiveUp;
        }

        public float GetAxis(int index)
        {
            InputValue value;
            return Readable() && m_Axes.TryGetValue(index, out value) ? value.current : 0f;
        }

        public float GetAxisPrev(int index)
        {
            InputValue value;
            return Readable() && m_Axes.TryGetValue(index, out value) ? value.previous : 0f;
        }

        public bool GetAnyButton()
        {
            return Readable() && InputValue.AnyPositive(m_Buttons.Values);
        }

        public bool GetAnyButtonDown()
        {
            return Readable() && InputValue.AnyPositiveDown(m_Buttons.Values);
        }

        private bool Readable()
        {
            return enabled && isConnected;
        }
    }

    public sealed class Keyboard : Controller
    {
        /// <summary>
        /// The host builds this itself here. In Rewired, user code does not construct the keyboard;
        /// it is taken from ReInput.controllers.
        /// </summary>
        public Keyboard() : base(0, "Keyboard", ControllerType.Keyboard)
        {
        }
    }

    public sealed class Mouse : Controller
    {
        public Mouse() : base(0, "Mouse", ControllerType.Mouse)
        {
        }
    }

    public class Joystick : Controller
    {
        private readonly float[] m_MotorLevels = new float[2];
        private readonly float[] m_MotorEndTimes = { -1f, -1f };

        public Joystick(int id, string name) : base(id, name, ControllerType.Joystick)
        {
            systemId = id;
            // Every joystick claims vibration support here. In Rewired, supportsVibration reflects
            // what the device can actually do.
            supportsVibration = true;
        }

        public long? systemId { get; set; }
        public bool supportsVibration { get; set; }

        public float vibrationLeftMotor
        {
            get { return GetVibration(0); }
            set { SetVibration(0, value); }
        }

        public float vibrationRightMotor
        {
            get { return GetVibration(1); }
            set { SetVibration(1, value); }
        }

        public void SetVibration(int motorIndex, float motorLevel)
        {
            SetVibration(motorIndex, motorLevel, 0f, false);
        }

        // A duration of 0 or less vibrates until stopped.
        public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors)
        {
            if (!supportsVibration || motorIndex < 0 || motorIndex >= m_MotorLevels.Length)
            {
                return;
            }
            if (stopOtherMotors)
            {
                StopVibration();
            }
            // The level is only stored, clamped to 0..1, for GetVibration to return. Unlike
            // Rewired, no motor of a device is driven.
            m_MotorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
            m_MotorEndTimes[motorIndex] = duration > 0f ? Time.unscaledTime + duration : -1f;
        }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            SetVibration(0, leftMotorLevel);
            SetVibration(1, rightMotorLevel);
        }

        public float GetVibration(int motorIndex)
        {
            if (motorIndex < 0 || motorIndex >= m_MotorLevels.Length)
            {
                return 0f;
            }
            if (m_MotorEndTimes[motorIndex] >= 0f && Time.unscaledTime >= m_MotorEndTimes[motorIndex])
            {
                m_MotorLevels[motorIndex] = 0f;
                m_MotorEndTimes[motorIndex] = -1f;
            }
            return m_MotorLevels[motorIndex];
        }

        public void StopVibration()
        {
            for (int i = 0; i < m_MotorLevels.Length; i++)
            {
                m_MotorLevels[i] = 0f;
                m_MotorEndTimes[i] = -1f;
            }
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(Controller controller)
        {
            this.controller = controller;
        }

        public Controller controller { get; private set; }

        public string name
        {
            get { return controller.name; }
        }

        public int controllerId
        {
            get { return controller.id; }
        }

        public ControllerType controllerType
        {
            get { return controller.type; }
        }
    }
}
