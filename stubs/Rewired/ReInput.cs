// Stand-in for Rewired (device input library, not available here): ReInput, the entry point to
// players, controllers and the action list. The host or a test sets up players, joysticks,
// actions and map templates through the StandIn* methods; everything is cleared on
// UnityStandIn.Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }

    public static class ReInput
    {
        /// <summary>Players made after a reset, before StandInSetPlayerCount is called.</summary>
        public const int StandInDefaultPlayerCount = 4;
        /// <summary>Longest time in seconds between two presses that counts as a double press.</summary>
        public static float StandInDoublePressSpeed = 0.3f;

        static readonly List<Player> playerList = new List<Player>();
        static readonly List<Joystick> joystickList = new List<Joystick>();
        static readonly List<InputAction> actionList = new List<InputAction>();
        internal static readonly List<MapTemplate> templates = new List<MapTemplate>();
        static Keyboard keyboard = new Keyboard();
        static int nextJoystickId;

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();

        static ReInput()
        {
            UnityStandIn.WorldReset += StandInReset;
            StandInReset();
        }

        /// <summary>Drops every player, joystick, action and map template and makes the default players.</summary>
        public static void StandInReset()
        {
            playerList.Clear(); joystickList.Clear(); actionList.Clear(); templates.Clear();
            keyboard = new Keyboard();
            nextJoystickId = 0;
            StandInDoublePressSpeed = 0.3f;
            StandInSetPlayerCount(StandInDefaultPlayerCount);
        }

        /// <summary>Makes the given number of players (ids 0..count-1); player 0 holds the keyboard.</summary>
        public static void StandInSetPlayerCount(int count)
        {
            playerList.Clear();
            for (int i = 0; i < count; i++)
            {
                var p = new Player(i, "Player" + i);
                playerList.Add(p);
                if (i == 0) p.controllers.hasKeyboard = true;
            }
        }

        /// <summary>Connects a joystick; like Rewired's auto-assign, it goes to the first player that has none.</summary>
        public static Joystick StandInAddJoystick(Guid hardwareTypeGuid, string name, int vibrationMotorCount = 2)
        {
            var joystick = new Joystick(nextJoystickId++, name, hardwareTypeGuid, vibrationMotorCount);
            joystickList.Add(joystick);
            Player free = playerList.FirstOrDefault(p => p.controllers.joystickCount == 0);
            if (free != null) free.controllers.AddController(joystick, false);
            return joystick;
        }

        /// <summary>Adds an action to the action list (or returns the one of that name).</summary>
        public static InputAction StandInDefineAction(string name)
        {
            InputAction action = actionList.FirstOrDefault(a => a.name == name);
            if (action != null) return action;
            action = new InputAction(actionList.Count, name);
            actionList.Add(action);
            return action;
        }

        /// <summary>Defines a controller map as the Rewired editor would; players load it when a
        /// controller of that type is given to them (layout "Default") or through maps.LoadMap.</summary>
        public static void StandInDefineMap(ControllerType controllerType, string categoryName, string layoutName, params ActionElementMap[] elements)
        {
            templates.RemoveAll(t => t.controllerType == controllerType && t.categoryName == categoryName && t.layoutName == layoutName);
            var template = new MapTemplate { controllerType = controllerType, categoryName = categoryName, layoutName = layoutName, elements = elements.ToList() };
            templates.Add(template);
            if (layoutName != "Default") return;
            foreach (Player p in playerList)
                foreach (Controller c in p.controllers.Owned().Where(x => x.type == controllerType))
                    p.controllers.maps.Load(c.type, c.id, template, true);
        }

        internal class MapTemplate
        {
            public ControllerType controllerType;
            public string categoryName;
            public string layoutName;
            public List<ActionElementMap> elements;
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }
            public int playerCount { get { return playerList.Count; } }
            public Player GetPlayer(int playerId) { return playerList.FirstOrDefault(p => p.id == playerId); }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }
            public IList<Joystick> Joysticks { get { return joystickList.AsReadOnly(); } }
            public int joystickCount { get { return joystickList.Count; } }
            public Keyboard Keyboard { get { return keyboard; } }
        }

        public sealed class MappingHelper
        {
            internal MappingHelper() { }
            public InputAction GetAction(string actionName) { return actionList.FirstOrDefault(a => a.name == actionName); }
        }
    }

    public class InputAction
    {
        internal InputAction(int id, string name) { this.id = id; this.name = name; }
        public int id { get; private set; }
        public string name { get; private set; }
    }

    /// <summary>One binding in a controller map: an action on a controller element.</summary>
    public class ActionElementMap
    {
        /// <summary>Stand-in constructor: the host builds the maps the Rewired editor would hold.</summary>
        public ActionElementMap(int actionId, int elementIdentifierId, AxisRange axisRange = AxisRange.Full, KeyCode keyCode = KeyCode.None)
        {
            this.actionId = actionId; this.elementIdentifierId = elementIdentifierId; this.axisRange = axisRange; this.keyCode = keyCode;
        }
        public int actionId { get; private set; }
        public int elementIdentifierId { get; private set; }
        public AxisRange axisRange { get; private set; }
        public KeyCode keyCode { get; private set; }
    }
}

namespace Rewired.Data.Mapping
{
    /// <summary>Stand-in for the asset describing one kind of joystick hardware; it names the hardware Guid.</summary>
    public class HardwareJoystickMap : ScriptableObject
    {
        [SerializeField] string guid = "";
        public Guid Guid
        {
            get { Guid g; return Guid.TryParse(guid, out g) ? g : Guid.Empty; }
            set { guid = value.ToString(); }
        }
    }
}
