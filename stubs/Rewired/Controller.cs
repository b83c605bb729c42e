// Stand-in for Rewired (device input library, not available here): controllers. A controller
// keeps the state of its buttons and axes as the host or a test sets it (StandInSetButton,
// StandInSetAxis), and a joystick keeps its vibration motor levels.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        readonly Dictionary<int, bool> buttons = new Dictionary<int, bool>();
        readonly Dictionary<int, float> axes = new Dictionary<int, float>();
        static int activityCounter;
        internal int lastActivity;

        protected Controller(int id, string name, ControllerType type)
        {
            this.id = id; this.name = name; this.type = type; isConnected = true;
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerType type { get; private set; }
        public bool isConnected { get; internal set; }

        public bool GetAnyButton() { return buttons.Values.Any(b => b); }
        public float GetAxis(int index) { float v; return axes.TryGetValue(index, out v) ? v : 0f; }

        /// <summary>Stand-in: presses or releases the button with the given element index.</summary>
        public void StandInSetButton(int index, bool down) { buttons[index] = down; Touch(); }
        /// <summary>Stand-in: moves the axis with the given element index.</summary>
        public void StandInSetAxis(int index, float value) { axes[index] = value; Touch(); }

        void Touch() { lastActivity = ++activityCounter; }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }
    }

    public sealed class Joystick : Controller
    {
        readonly float[] motorLevels;
        readonly float[] motorEnds;

        internal Joystick(int id, string name, Guid hardwareTypeGuid, int vibrationMotorCount) : base(id, name, ControllerType.Joystick)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
            motorLevels = new float[Math.Max(0, vibrationMotorCount)];
            motorEnds = new float[motorLevels.Length];
        }

        public Guid hardwareTypeGuid { get; private set; }

        internal void SetMotor(int motorIndex, float level, float duration)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return;
            motorLevels[motorIndex] = Mathf.Clamp01(level);
            motorEnds[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.PositiveInfinity;
        }

        /// <summary>Stand-in: the level a motor runs at now (0 once its duration has passed).</summary>
        public float StandInGetVibration(int motorIndex)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return 0f;
            return Time.unscaledTime < motorEnds[motorIndex] ? motorLevels[motorIndex] : 0f;
        }
    }
}
