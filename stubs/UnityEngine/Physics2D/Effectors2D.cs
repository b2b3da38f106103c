// Stand-in for UnityEngine.Effector2D and BuoyancyEffector2D: state only.
namespace UnityEngine
{
    public class Effector2D : Behaviour
    {
    }

    public class BuoyancyEffector2D : Effector2D
    {
        // World-space height of the fluid surface, relative to the effector's position.
        public float surfaceLevel { get; set; }
    }
}
