// Stand-in for Rewired.ReInput, the input manager: its players (made on first use by id), the connected
// controllers (one keyboard, one mouse and the joysticks the host adds or removes), the action names
// (ReInput.mapping, filled by the host) and the configuration. Reset() drops everything for the next test.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        private static PlayerHelper s_Players = new PlayerHelper();
        private static ControllerHelper s_Controllers = new ControllerHelper();
        private static MappingHelper s_Mapping = new MappingHelper();
        private static ConfigHelper s_Configuration = new ConfigHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static PlayerHelper players
        {
            get { return s_Players; }
        }

        public static ControllerHelper controllers
        {
            get { return s_Controllers; }
        }

        public static MappingHelper mapping
        {
            get { return s_Mapping; }
        }

        public static ConfigHelper configuration
        {
            get { return s_Configuration; }
        }

        // Host: forget players, joysticks, actions, settings and event listeners.
        public static void Reset()
        {
            s_Players = new PlayerHelper();
            s_Controllers = new ControllerHelper();
            s_Mapping = new MappingHelper();
            s_Configuration = new ConfigHelper();
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
        }

        private static void Raise(Action<ControllerStatusChangedEventArgs> handler, Controller controller)
        {
            if (handler != null)
            {
                handler(new ControllerStatusChangedEventArgs(controller));
            }
        }

        public sealed class PlayerHelper
        {
            private readonly List<Player> m_Players = new List<Player>();
            private Player m_SystemPlayer;

            public IList<Player> Players
            {
                get { return m_Players.AsReadOnly(); }
            }

            public IList<Player> AllPlayers
            {
                get
                {
                    List<Player> all = new List<Player>();
                    all.Add(SystemPlayer);
                    all.AddRange(m_Players);
                    return all.AsReadOnly();
                }
            }

            public Player SystemPlayer
            {
                get
                {
                    if (m_SystemPlayer == null)
                    {
                        m_SystemPlayer = new Player(9999999, "SYSTEM");
                    }
                    return m_SystemPlayer;
                }
            }

            // Players 0..playerId are made on first use, named "Player0", "Player1", ...
            public Player GetPlayer(int playerId)
            {
                if (playerId == SystemPlayer.id)
                {
                    return SystemPlayer;
                }
                if (playerId < 0)
                {
                    return null;
                }
                // Unlike Rewired, which returns null for an id with no player configured in the
                // input manager, this stub creates every missing player from the current count up
                // to playerId, so any non-negative id returns a player.
                while (m_Players.Count <= playerId)
                {
                    m_Players.Add(new Player(m_Players.Count, "Player" + m_Players.Count));
                }
                return m_Players[playerId];
            }

            public Player GetPlayer(string name)
            {
                if (name == SystemPlayer.name)
                {
                    return SystemPlayer;
                }
                return m_Players.Find(p => p.name == name);
            }
        }

        public sealed class ControllerHelper
        {
            private readonly Keyboard m_Keyboard = new Keyboard();
            private readonly Mouse m_Mouse = new Mouse();
            private readonly List<Joystick> m_Joysticks = new List<Joystick>();
            private int m_NextJoystickId;

            public Keyboard Keyboard
            {
                get { return m_Keyboard; }
            }

            public Mouse Mouse
            {
                get { return m_Mouse; }
            }

            public IList<Joystick> Joysticks
            {
                get { return m_Joysticks.AsReadOnly(); }
            }

            public int joystickCount
            {
                get { return m_Joysticks.Count; }
            }

            public IEnumerable<Controller> Controllers
            {
                get { return AllControllers(); }
            }

            // Host: plugs in a joystick; with autoAssignJoysticks it goes to the first player short of joysticks.
            public Joystick AddJoystick(string name)
            {
                Joystick joystick = new Joystick(m_NextJoystickId++, name);
                m_Joysticks.Add(joystick);
                if (configuration.autoAssignJoysticks)
                {
                    foreach (Player player in players.Players)
                    {
                        if (player.controllers.joystickCount < configuration.maxJoysticksPerPlayer)
                        {
                            player.controllers.AddController(joystick, true);
                            break;
                        }
                    }
                }
                Raise(ControllerConnectedEvent, joystick);
                return joystick;
            }

            // Host: unplugs a joystick; every player loses it.
            public void RemoveJoystick(Joystick joystick)
            {
                if (joystick == null || !m_Joysticks.Contains(joystick))
                {
                    return;
                }
                Raise(ControllerPreDisconnectEvent, joystick);
                m_Joysticks.Remove(joystick);
                joystick.isConnected = false;
                foreach (Player player in players.AllPlayers)
                {
                    player.controllers.RemoveController(joystick);
                }
                Raise(ControllerDisconnectedEvent, joystick);
            }

            public Joystick GetJoystick(int joystickId)
            {
                return m_Joysticks.Find(j => j.id == joystickId);
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard:
                        return controllerId == 0 ? m_Keyboard : null;
                    case ControllerType.Mouse:
                        return controllerId == 0 ? m_Mouse : null;
                    case ControllerType.Joystick:
                        return GetJoystick(controllerId);
                    default:
                        return null;
                }
            }

            public bool IsJoystickAssigned(int joystickId)
            {
                return IsJoystickAssigned(GetJoystick(joystickId));
            }

            public bool IsJoystickAssigned(Joystick joystick)
            {
                if (joystick == null)
                {
                    return false;
                }
                foreach (Player player in players.AllPlayers)
                {
                    if (player.controllers.ContainsController(joystick))
                    {
                        return true;
                    }
                }
                return false;
            }

            // The controller pressed or moved last, or null if none was used yet.
            public Controller GetLastActiveController()
            {
                return Player.ControllerHelper.LastActive(AllControllers(), false);
            }

            public Controller GetLastActiveController(ControllerType controllerType)
            {
                return Player.ControllerHelper.LastActive(AllControllers().FindAll(c => c.type == controllerType), false);
            }

            public bool GetAnyButton()
            {
                foreach (Controller controller in AllControllers())
                {
                    if (controller.GetAnyButton())
                    {
                        return true;
                    }
                }
                return false;
            }

            public bool GetAnyButtonDown()
            {
                bool any = false;
                foreach (Controller controller in AllControllers())
                {
                    any |= controller.GetAnyButtonDown();
                }
                return any;
            }

            private List<Controller> AllControllers()
            {
                List<Controller> all = new List<Controller>();
                all.Add(m_Keyboard);
                all.Add(m_Mouse);
                all.AddRange(m_Joysticks);
                return all;
            }
        }

        public sealed class MappingHelper
        {
            private readonly List<InputAction> m_Actions = new List<InputAction>();

            // Host: registers an action id under a name.
            public InputAction AddAction(int id, string name, InputActionType type = InputActionType.Button, string descriptiveName = null)
            {
                m_Actions.RemoveAll(a => a.id == id);
                InputAction action = new InputAction(id, name, type, descriptiveName);
                m_Actions.Add(action);
                return action;
            }

            public InputAction GetAction(int actionId)
            {
                return m_Actions.Find(a => a.id == actionId);
            }

            public InputAction GetAction(string actionName)
            {
                return m_Actions.Find(a => a.name == actionName);
            }

            // The id of the named action, or -1 if no action has that name.
            public int GetActionId(string actionName)
            {
                InputAction action = GetAction(actionName);
                return action != null ? action.id : -1;
            }
        }

        public sealed class ConfigHelper
        {
            public ConfigHelper()
            {
                autoAssignJoysticks = true;
                maxJoysticksPerPlayer = 1;
            }

            public bool autoAssignJoysticks { get; set; }
            public int maxJoysticksPerPlayer { get; set; }
        }
    }
}
