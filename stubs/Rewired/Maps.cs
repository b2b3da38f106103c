// Stand-in for Rewired's mapping data: InputAction, ControllerMap and ActionElementMap, plain data that the
// host or a test fills (ControllerMap.AddElementMap, Player.controllers.maps.AddMap).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputAction
    {
        public InputAction(int id, string name, InputActionType type, string descriptiveName)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.descriptiveName = string.IsNullOrEmpty(descriptiveName) ? name : descriptiveName;
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public string descriptiveName { get; set; }
        public InputActionType type { get; private set; }
        public int categoryId { get; set; }
    }

    public class ActionElementMap
    {
        private static int s_NextId;

        public ActionElementMap()
        {
            id = s_NextId++;
            enabled = true;
            axisRange = AxisRange.Full;
            elementIdentifierName = "";
        }

        public int id { get; private set; }
        public int actionId { get; set; }
        public string actionDescriptiveName
        {
            get
            {
                InputAction action = ReInput.mapping.GetAction(actionId);
                return action != null ? action.descriptiveName : "";
            }
        }
        public int elementIdentifierId { get; set; }
        public string elementIdentifierName { get; set; }
        public int elementIndex { get; set; }
        public ControllerElementType elementType { get; set; }
        public Pole axisContribution { get; set; }
        public AxisRange axisRange { get; set; }
        public AxisType axisType { get; set; }
        public bool invert { get; set; }
        public KeyCode keyCode { get; set; }
        public KeyCode keyboardKeyCode { get; set; }
        public ModifierKey modifierKey1 { get; set; }
        public ModifierKey modifierKey2 { get; set; }
        public ModifierKey modifierKey3 { get; set; }
        public bool enabled { get; set; }
        public ControllerMap controllerMap { get; internal set; }

        public bool hasModifiers
        {
            get { return modifierKey1 != ModifierKey.None || modifierKey2 != ModifierKey.None || modifierKey3 != ModifierKey.None; }
        }
    }

    public class ControllerMap
    {
        private static int s_NextId;
        private readonly List<ActionElementMap> m_Maps = new List<ActionElementMap>();

        public ControllerMap(ControllerType controllerType, int controllerId)
        {
            id = s_NextId++;
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            enabled = true;
            name = "";
        }

        public int id { get; private set; }
        public string name { get; set; }
        public int categoryId { get; set; }
        public int layoutId { get; set; }
        public bool enabled { get; set; }
        public ControllerType controllerType { get; private set; }
        public int controllerId { get; private set; }

        public Controller controller
        {
            get { return ReInput.controllers.GetController(controllerType, controllerId); }
        }

        public int elementMapCount
        {
            get { return m_Maps.Count; }
        }

        public IEnumerable<ActionElementMap> AllMaps
        {
            get { return m_Maps.ToArray(); }
        }

        public IEnumerable<ActionElementMap> ElementMaps
        {
            get { return m_Maps.ToArray(); }
        }

        public IEnumerable<ActionElementMap> ButtonMaps
        {
            get { return ElementMapsOfType(ControllerElementType.Button); }
        }

        public IEnumerable<ActionElementMap> AxisMaps
        {
            get { return ElementMapsOfType(ControllerElementType.Axis); }
        }

        // Host: adds an element map to this map.
        public ActionElementMap AddElementMap(ActionElementMap elementMap)
        {
            elementMap.controllerMap = this;
            m_Maps.Add(elementMap);
            return elementMap;
        }

        public ActionElementMap CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
        {
            ActionElementMap map = new ActionElementMap();
            map.actionId = actionId;
            map.axisContribution = axisContribution;
            map.elementIdentifierId = elementIdentifierId;
            map.elementType = elementType;
            map.axisRange = axisRange;
            map.invert = invert;
            return AddElementMap(map);
        }

        public bool DeleteElementMap(int elementMapId)
        {
            return m_Maps.RemoveAll(m => m.id == elementMapId) > 0;
        }

        public void ClearElementMaps()
        {
            m_Maps.Clear();
        }

        public bool ContainsAction(int actionId)
        {
            return GetFirstElementMapWithAction(actionId) != null;
        }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return GetElementMapsWithAction(actionId);
        }

        public ActionElementMap[] GetElementMapsWithAction(int actionId)
        {
            return m_Maps.FindAll(m => m.actionId == actionId).ToArray();
        }

        public ActionElementMap GetFirstElementMapWithAction(int actionId)
        {
            return m_Maps.Find(m => m.actionId == actionId);
        }

        public ActionElementMap GetFirstButtonMapWithAction(int actionId)
        {
            return m_Maps.Find(m => m.actionId == actionId && m.elementType == ControllerElementType.Button);
        }

        public ActionElementMap GetFirstAxisMapWithAction(int actionId)
        {
            return m_Maps.Find(m => m.actionId == actionId && m.elementType == ControllerElementType.Axis);
        }

        public ActionElementMap GetElementMap(int elementMapId)
        {
            return m_Maps.Find(m => m.id == elementMapId);
        }

        private IEnumerable<ActionElementMap> ElementMapsOfType(ControllerElementType type)
        {
            return m_Maps.FindAll(m => m.elementType == type).ToArray();
        }
    }
}
