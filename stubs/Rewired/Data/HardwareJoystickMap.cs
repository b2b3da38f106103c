// Stand-in for Rewired.Data.Mapping.HardwareJoystickMap, the hardware joystick definition asset; src only
// names it as a field type. (Declaring Rewired.Data.Mapping also makes the Rewired.Data namespace exist.)
using UnityEngine;

namespace Rewired.Data.Mapping
{
    public class HardwareJoystickMap : ScriptableObject
    {
    }
}
