// Stand-in for Rewired's enums: controller and element types, poles, axis ranges and types, modifier keys,
// action types.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2
    }

    public enum AxisType
    {
        None = 0,
        Normal = 1,
        Split = 2
    }

    public enum ModifierKey
    {
        None = 0,
        Control = 1,
        Alt = 2,
        Shift = 3,
        Command = 4
    }

    public enum InputActionType
    {
        Axis = 0,
        Button = 1
    }
}
