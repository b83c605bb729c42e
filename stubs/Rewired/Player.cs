// Stand-in for Rewired (device input library, not available here): a player, whose action values
// the host or a test sets (StandInSetButton / StandInSetAxis). A value set now is what the player
// reads from the next frame on (Time.frameCount), as Rewired samples input at the start of a
// frame; Down and Up are true during the frame the change takes effect. Press times are kept in
// unscaled time, for held time and double presses.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();

        internal Player(int id, string name)
        {
            this.id = id; this.name = name;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerHelper controllers { get; private set; }

        /// <summary>Stand-in: presses or releases an action's button (defining the action if new).</summary>
        public void StandInSetButton(string action, bool down) { StandInSetAxis(action, down ? 1f : 0f); }

        /// <summary>Stand-in: sets an action's axis value (defining the action if new).</summary>
        public void StandInSetAxis(string action, float value)
        {
            ReInput.StandInDefineAction(action);
            ActionState state;
            if (!actions.TryGetValue(action, out state)) actions[action] = state = new ActionState();
            state.Set(value);
        }

        ActionState State(string action) { ActionState s; return actions.TryGetValue(action, out s) ? s : null; }

        /// <summary>
        /// Action values here come only from StandInSetButton and StandInSetAxis. The controllers'
        /// buttons and axes and the loaded maps play no part in them, whereas Rewired derives each
        /// action's value from controller input through the player's enabled maps.
        /// </summary>
        public bool GetButton(string actionName) { var s = State(actionName); return s != null && s.ValueAt(Time.frameCount) != 0f; }
        public bool GetButtonPrev(string actionName) { var s = State(actionName); return s != null && s.ValueAt(Time.frameCount - 1) != 0f; }
        public bool GetButtonDown(string actionName) { var s = State(actionName); return s != null && s.Down(); }
        public bool GetButtonUp(string actionName) { var s = State(actionName); return s != null && s.Up(); }
        public bool GetButtonDoublePressDown(string actionName)
        {
            var s = State(actionName);
            return s != null && s.Down() && s.pressTime - s.previousPressTime <= ReInput.StandInDoublePressSpeed;
        }
        /// <summary>Seconds the button has been held without a break; 0 when it is up.</summary>
        public double GetButtonTimePressed(string actionName)
        {
            var s = State(actionName);
            if (s == null || s.ValueAt(Time.frameCount) == 0f) return 0.0;
            return System.Math.Max(0.0, Time.unscaledTime - s.pressTime);
        }
        public bool GetAnyButtonDown() { return actions.Values.Any(s => s.Down()); }
        public bool GetAnyButtonUp() { return actions.Values.Any(s => s.Up()); }
        public float GetAxis(string actionName) { var s = State(actionName); return s == null ? 0f : s.ValueAt(Time.frameCount); }
        /// <summary>
        /// This gives exactly the same value as GetAxis. In Rewired the two can differ, because
        /// GetAxis applies the action's input behavior settings, such as sensitivity, and
        /// GetAxisRaw does not.
        /// </summary>
        public float GetAxisRaw(string actionName) { return GetAxis(actionName); }

        /// <summary>Runs the motor of that index on every joystick of this player for the duration.</summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (Joystick j in controllers.Joysticks) j.SetMotor(motorIndex, motorLevel, duration);
        }

        class ActionState
        {
            float value, oldValue;
            int changeFrame = int.MinValue;
            public double pressTime, previousPressTime = double.NegativeInfinity;
            double cancelledPressBackup;

            public float ValueAt(int frame) { return frame >= changeFrame ? value : oldValue; }
            public bool Down() { return Time.frameCount == changeFrame && value != 0f && oldValue == 0f; }
            public bool Up() { return Time.frameCount == changeFrame && value == 0f && oldValue != 0f; }

            public void Set(float v)
            {
                int next = Time.frameCount + 1;
                bool pendingPress = changeFrame == next && value != 0f && oldValue == 0f;
                if (changeFrame != next) { oldValue = ValueAt(Time.frameCount); changeFrame = next; }
                value = v;
                bool press = value != 0f && oldValue == 0f;
                if (press && !pendingPress)
                {
                    cancelledPressBackup = previousPressTime;
                    previousPressTime = pressTime;
                    pressTime = Time.unscaledTime + UnityStandIn.FrameTime;
                }
                else if (!press && pendingPress)
                {
                    pressTime = previousPressTime;
                    previousPressTime = cancelledPressBackup;
                }
            }
        }

        public sealed class ControllerHelper
        {
            readonly Player player;
            readonly List<Joystick> joysticks = new List<Joystick>();
            bool keyboard;

            internal ControllerHelper(Player player) { this.player = player; maps = new MapHelper(); }

            public MapHelper maps { get; private set; }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public int joystickCount { get { return joysticks.Count; } }
            public Keyboard Keyboard { get { return keyboard ? ReInput.controllers.Keyboard : null; } }
            public bool hasKeyboard
            {
                get { return keyboard; }
                set
                {
                    if (value == keyboard) return;
                    keyboard = value;
                    if (value) maps.LoadDefaults(ReInput.controllers.Keyboard);
                    else maps.Drop(ReInput.controllers.Keyboard);
                }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                    for (int i = 0; i < ReInput.players.playerCount; i++)
                    {
                        Player other = ReInput.players.GetPlayer(i);
                        if (other != null && other != player) other.controllers.RemoveController(controller);
                    }
                if (controller is Keyboard) { hasKeyboard = true; return; }
                var joystick = controller as Joystick;
                if (joystick == null || joysticks.Contains(joystick)) return;
                joysticks.Add(joystick);
                maps.LoadDefaults(joystick);
            }

            internal void RemoveController(Controller controller)
            {
                if (controller is Keyboard) { hasKeyboard = false; return; }
                var joystick = controller as Joystick;
                if (joystick != null && joysticks.Remove(joystick)) maps.Drop(joystick);
            }

            internal List<Controller> Owned()
            {
                var owned = new List<Controller>(joysticks);
                if (keyboard) owned.Add(ReInput.controllers.Keyboard);
                return owned;
            }

            /// <summary>The player's controller used most recently, or null when none has been used.</summary>
            public Controller GetLastActiveController()
            {
                return Owned().Where(c => c.lastActivity > 0).OrderByDescending(c => c.lastActivity).FirstOrDefault();
            }

            public sealed class MapHelper
            {
                readonly List<ControllerMap> mapList = new List<ControllerMap>();

                internal MapHelper() { }

                internal void LoadDefaults(Controller controller)
                {
                    foreach (ReInput.MapTemplate t in ReInput.templates.Where(t => t.controllerType == controller.type && t.layoutName == "Default").ToList())
                        Load(controller.type, controller.id, t, true);
                }

                internal void Drop(Controller controller) { mapList.RemoveAll(m => m.controllerType == controller.type && m.controllerId == controller.id); }

                internal void Load(ControllerType type, int controllerId, ReInput.MapTemplate t, bool enabled)
                {
                    mapList.RemoveAll(m => m.controllerType == type && m.controllerId == controllerId && m.categoryName == t.categoryName);
                    mapList.Add(new ControllerMap { controllerType = type, controllerId = controllerId, categoryName = t.categoryName, layoutName = t.layoutName, enabled = enabled, elements = t.elements });
                }

                /// <summary>
                /// Enabling or disabling maps here only changes what GetFirstElementMapWithAction
                /// finds; action values are unaffected. In Rewired, a disabled map stops its
                /// bindings from producing input.
                /// </summary>
                public void SetAllMapsEnabled(bool state) { foreach (ControllerMap m in mapList) m.enabled = state; }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    foreach (ControllerMap m in mapList.Where(m => m.categoryName == categoryName)) m.enabled = state;
                }

                /// <summary>Loads the defined map of that category and layout for one controller, replacing its map of that category.</summary>
                public void LoadMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName, bool startEnabled)
                {
                    ReInput.MapTemplate t = ReInput.templates.FirstOrDefault(x => x.controllerType == controllerType && x.categoryName == categoryName && x.layoutName == layoutName);
                    if (t == null) { Debug.LogWarning("Rewired: no map defined for " + controllerType + " category '" + categoryName + "' layout '" + layoutName + "'"); return; }
                    Load(controllerType, controllerId, t, startEnabled);
                }

                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    if (controller == null) return null;
                    foreach (ControllerMap m in mapList)
                    {
                        if (m.controllerType != controller.type || m.controllerId != controller.id) continue;
                        if (skipDisabledMaps && !m.enabled) continue;
                        ActionElementMap found = m.elements.FirstOrDefault(e => e.actionId == actionId);
                        if (found != null) return found;
                    }
                    return null;
                }

                class ControllerMap
                {
                    public ControllerType controllerType;
                    public int controllerId;
                    public string categoryName;
                    public string layoutName;
                    public bool enabled;
                    public List<ActionElementMap> elements;
                }
            }
        }
    }
}
