// Stand-in for Rewired.Player: a player whose action values the host or a test sets (SetButton, SetAxis,
// SetNegativeButton by action id), read by id or by the action name registered in ReInput.mapping; the
// controllers assigned to it and their maps (Player.ControllerHelper, MapHelper) as plain data.
using System.Collections.Generic;

namespace Rewired
{
    public class Player
    {
        private readonly Dictionary<int, InputValue> m_Actions = new Dictionary<int, InputValue>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            descriptiveName = name;
            isPlaying = true;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public string descriptiveName { get; set; }
        public bool isPlaying { get; set; }
        public ControllerHelper controllers { get; private set; }

        // Host: press or release an action's positive side (value 1 or 0).
        public void SetButton(int actionId, bool down)
        {
            InputValue.Get(m_Actions, actionId).Set(down ? 1f : 0f);
        }

        public void SetButton(string actionName, bool down)
        {
            SetButton(ReInput.mapping.GetActionId(actionName), down);
        }

        // Host: press or release an action's negative side (value -1 or 0).
        public void SetNegativeButton(int actionId, bool down)
        {
            InputValue.Get(m_Actions, actionId).Set(down ? -1f : 0f);
        }

        // Host: set an action's axis value, -1 to 1.
        public void SetAxis(int actionId, float value)
        {
            InputValue.Get(m_Actions, actionId).Set(UnityEngine.Mathf.Clamp(value, -1f, 1f));
        }

        public void SetAxis(string actionName, float value)
        {
            SetAxis(ReInput.mapping.GetActionId(actionName), value);
        }

        public bool GetButton(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null && v.current > 0f;
        }

        public bool GetButton(string actionName)
        {
            return GetButton(ReInput.mapping.GetActionId(actionName));
        }

        public bool GetButtonDown(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null && v.positiveDown;
        }

        public bool GetButtonDown(string actionName)
        {
            return GetButtonDown(ReInput.mapping.GetActionId(actionName));
        }

        public bool GetButtonUp(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null && v.positiveUp;
        }

        public bool GetButtonUp(string actionName)
        {
            return GetButtonUp(ReInput.mapping.GetActionId(actionName));
        }

        public bool GetNegativeButton(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null && v.current < 0f;
        }

        public bool GetNegativeButton(string actionName)
        {
            return GetNegativeButton(ReInput.mapping.GetActionId(actionName));
        }

        public bool GetNegativeButtonDown(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null && v.negativeDown;
        }

        public bool GetNegativeButtonDown(string actionName)
        {
            return GetNegativeButtonDown(ReInput.mapping.GetActionId(actionName));
        }

        public bool GetNegativeButtonUp(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null && v.negativeUp;
        }

        public bool GetNegativeButtonUp(string actionName)
        {
            return GetNegativeButtonUp(ReInput.mapping.GetActionId(actionName));
        }

        public float GetAxis(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null ? v.current : 0f;
        }

        public float GetAxis(string actionName)
        {
            return GetAxis(ReInput.mapping.GetActionId(actionName));
        }

        /// <summary>
        /// In Rewired, GetAxisRaw returns the value without the sensitivity, dead zone and
        /// smoothing that GetAxis applies; this stub applies none of these, so both return the
        /// value the host set.
        /// </summary>
        public float GetAxisRaw(int actionId)
        {
            return GetAxis(actionId);
        }

        public float GetAxisRaw(string actionName)
        {
            return GetAxis(actionName);
        }

        public float GetAxisPrev(int actionId)
        {
            InputValue v = Read(actionId);
            return v != null ? v.previous : 0f;
        }

        public float GetAxisPrev(string actionName)
        {
            return GetAxisPrev(ReInput.mapping.GetActionId(actionName));
        }

        public bool GetAnyButton()
        {
            return isPlaying && InputValue.AnyPositive(m_Actions.Values);
        }

        public bool GetAnyButtonDown()
        {
            return isPlaying && InputValue.AnyPositiveDown(m_Actions.Values);
        }

        // A player that is not playing reads no input.
        private InputValue Read(int actionId)
        {
            if (!isPlaying)
            {
                return null;
            }
            InputValue value;
            return m_Actions.TryGetValue(actionId, out value) ? value : null;
        }

        public sealed class ControllerHelper
        {
            private readonly Player m_Player;
            private readonly List<Controller> m_Controllers = new List<Controller>();

            internal ControllerHelper(Player player)
            {
                m_Player = player;
                maps = new MapHelper(this);
            }

            public MapHelper maps { get; private set; }

            public bool hasKeyboard
            {
                get { return m_Controllers.Contains(ReInput.controllers.Keyboard); }
                set
                {
                    if (value)
                    {
                        AddController(ReInput.controllers.Keyboard, false);
                    }
                    else
                    {
                        RemoveController(ReInput.controllers.Keyboard);
                    }
                }
            }

            public bool hasMouse
            {
                get { return m_Controllers.Contains(ReInput.controllers.Mouse); }
                set
                {
                    if (value)
                    {
                        AddController(ReInput.controllers.Mouse, false);
                    }
                    else
                    {
                        RemoveController(ReInput.controllers.Mouse);
                    }
                }
            }

            public Keyboard Keyboard
            {
                get { return hasKeyboard ? ReInput.controllers.Keyboard : null; }
            }

            public Mouse Mouse
            {
                get { return hasMouse ? ReInput.controllers.Mouse : null; }
            }

            public int joystickCount
            {
                get { return Joysticks.Count; }
            }

            public IList<Joystick> Joysticks
            {
                get
                {
                    List<Joystick> list = new List<Joystick>();
                    for (int i = 0; i < m_Controllers.Count; i++)
                    {
                        Joystick joystick = m_Controllers[i] as Joystick;
                        if (joystick != null)
                        {
                            list.Add(joystick);
                        }
                    }
                    return list.AsReadOnly();
                }
            }

            public IEnumerable<Controller> Controllers
            {
                get { return m_Controllers.ToArray(); }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                {
                    return;
                }
                if (removeFromOtherPlayers && controller.type == ControllerType.Joystick)
                {
                    foreach (Player other in ReInput.players.AllPlayers)
                    {
                        if (other != m_Player)
                        {
                            other.controllers.RemoveController(controller);
                        }
                    }
                }
                if (!m_Controllers.Contains(controller))
                {
                    m_Controllers.Add(controller);
                }
            }

            public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
            {
                AddController(ReInput.controllers.GetController(controllerType, controllerId), removeFromOtherPlayers);
            }

            public void RemoveController(Controller controller)
            {
                m_Controllers.Remove(controller);
            }

            public void RemoveController(ControllerType controllerType, int controllerId)
            {
                m_Controllers.RemoveAll(c => c.type == controllerType && c.id == controllerId);
            }

            public void ClearControllersOfType(ControllerType controllerType)
            {
                m_Controllers.RemoveAll(c => c.type == controllerType);
            }

            public void ClearAllControllers()
            {
                m_Controllers.Clear();
            }

            public bool ContainsController(Controller controller)
            {
                return controller != null && m_Controllers.Contains(controller);
            }

            public bool ContainsController(ControllerType controllerType, int controllerId)
            {
                return GetController(controllerType, controllerId) != null;
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return m_Controllers.Find(c => c.type == controllerType && c.id == controllerId);
            }

            // The assigned controller pressed or moved last; the first assigned one if none was used yet.
            public Controller GetLastActiveController()
            {
                return LastActive(m_Controllers, true);
            }

            public Controller GetLastActiveController(ControllerType controllerType)
            {
                return LastActive(m_Controllers.FindAll(c => c.type == controllerType), true);
            }

            internal static Controller LastActive(List<Controller> candidates, bool firstIfNone)
            {
                Controller best = null;
                float bestTime = -1f;
                for (int i = 0; i < candidates.Count; i++)
                {
                    float time = candidates[i].lastActiveTime;
                    if (time >= 0f && time >= bestTime)
                    {
                        best = candidates[i];
                        bestTime = time;
                    }
                }
                if (best == null && firstIfNone && candidates.Count > 0)
                {
                    best = candidates[0];
                }
                return best;
            }

            public sealed class MapHelper
            {
                private readonly ControllerHelper m_Owner;
                private readonly List<ControllerMap> m_Maps = new List<ControllerMap>();

                internal MapHelper(ControllerHelper owner)
                {
                    m_Owner = owner;
                }

                // Host: gives the player a map for a controller.
                public void AddMap(Controller controller, ControllerMap map)
                {
                    AddMap(controller.type, controller.id, map);
                }

                public void AddMap(ControllerType controllerType, int controllerId, ControllerMap map)
                {
                    if (map == null || map.controllerType != controllerType || map.controllerId != controllerId)
                    {
                        return;
                    }
                    if (!m_Maps.Contains(map))
                    {
                        m_Maps.Add(map);
                    }
                }

                public IList<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
                {
                    return m_Maps.FindAll(m => m.controllerType == controllerType && m.controllerId == controllerId).AsReadOnly();
                }

                public IList<ControllerMap> GetMaps(Controller controller)
                {
                    return GetMaps(controller.type, controller.id);
                }

                public ControllerMap GetMap(int mapId)
                {
                    return m_Maps.Find(m => m.id == mapId);
                }

                public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
                {
                    return m_Maps.Find(m => m.controllerType == controllerType && m.controllerId == controllerId
                        && m.categoryId == categoryId && m.layoutId == layoutId);
                }

                public ControllerMap GetMap(Controller controller, int categoryId, int layoutId)
                {
                    return GetMap(controller.type, controller.id, categoryId, layoutId);
                }

                public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId, bool skipDisabledMaps)
                {
                    return Select(Active(null, skipDisabledMaps), actionId, skipDisabledMaps, null);
                }

                public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
                {
                    return Select(Active(null, skipDisabledMaps).FindAll(m => m.controllerType == controllerType), actionId, skipDisabledMaps, null);
                }

                public IEnumerable<ActionElementMap> ElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    return Select(Active(controller, skipDisabledMaps), actionId, skipDisabledMaps, null);
                }

                public int GetElementMapsWithAction(int actionId, bool skipDisabledMaps, List<ActionElementMap> results)
                {
                    List<ActionElementMap> found = Select(Active(null, skipDisabledMaps), actionId, skipDisabledMaps, null);
                    results.AddRange(found);
                    return found.Count;
                }

                // Maps of the controllers the player holds (of one controller if given), in the order added.
                private List<ControllerMap> Active(Controller controller, bool skipDisabledMaps)
                {
                    return m_Maps.FindAll(m =>
                        (!skipDisabledMaps || m.enabled)
                        && (controller == null
                            ? m_Owner.ContainsController(m.controllerType, m.controllerId)
                            : m.controllerType == controller.type && m.controllerId == controller.id));
                }

                private static List<ActionElementMap> Select(List<ControllerMap> maps, int actionId, bool skipDisabledMaps, ControllerElementType? type)
                {
                    List<ActionElementMap> result = new List<ActionElementMap>();
                    foreach (ControllerMap map in maps)
                    {
                        foreach (ActionElementMap element in map.AllMaps)
                        {
                            if (element.actionId != actionId || (skipDisabledMaps && !element.enabled))
                            {
                                continue;
                            }
                            if (type.HasValue && element.elementType != type.Value)
                            {
                                continue;
                            }
                            result.Add(element);
                        }
                    }
                    return result;
                }
            }
        }
    }
}
