// Stand-in for Rewired's enums: controller and element types, poles, axis ranges,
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

    public enum InputActionType
    {
        Axis = 0,
        Button = 1
    }
}
