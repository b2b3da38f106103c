// Stand-in for Rewired's mapping data: InputAction, ControllerMap and ActionElementMap, plain data that the
// host or a test fills (ControllerMap.AddElementMap, Player.controllers.maps.AddMap).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Plain mapping records: a ControllerMap keeps its ActionElementMaps in a private list,
    /// AddElementMap sets each one's controllerMap before adding it, and AllMaps and the action
    /// queries return fresh arrays. ActionElementMap and ControllerMap ids come from separate
    /// static counters, which only count up in this file. An empty or null descriptive name falls
    /// back to the action's name.
    /// </summary>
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
        public int elementIdentifierId { get; set; }
        public string elementIdentifierName { get; set; }
        public ControllerElementType elementType { get; set; }
        public Pole axisContribution { get; set; }
        public AxisRange axisRange { get; set; }
        public KeyCode keyboardKeyCode { get; set; }
        public bool enabled { get; set; }
        public ControllerMap controllerMap { get; internal set; }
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

        public IEnumerable<ActionElementMap> AllMaps
        {
            get { return m_Maps.ToArray(); }
        }

        // Host: adds an element map to this map.
        public ActionElementMap AddElementMap(ActionElementMap elementMap)
        {
            elementMap.controllerMap = this;
            m_Maps.Add(elementMap);
            return elementMap;
        }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return GetElementMapsWithAction(actionId);
        }

        public ActionElementMap[] GetElementMapsWithAction(int actionId)
        {
            return m_Maps.FindAll(m => m.actionId == actionId).ToArray();
        }

        public ActionElementMap GetElementMap(int elementMapId)
        {
            return m_Maps.Find(m => m.id == elementMapId);
        }
    }
}
