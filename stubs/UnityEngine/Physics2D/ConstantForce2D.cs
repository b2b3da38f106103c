// Stand-in for UnityEngine.ConstantForce2D: adds its force, relative force and torque to the Rigidbody2D on the same GameObject every fixed step while enabled.
namespace UnityEngine
{
    public class ConstantForce2D : Behaviour
    {
        public Vector2 force { get; set; }
        public Vector2 relativeForce { get; set; }
        public float torque { get; set; }

        internal void Apply()
        {
            if (this == null || !enabled || gameObject == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            Rigidbody2D body = GetComponent<Rigidbody2D>();
            if (body == null)
            {
                return;
            }
            if (force != Vector2.zero)
            {
                body.AddForce(force);
            }
            if (relativeForce != Vector2.zero)
            {
                body.AddRelativeForce(relativeForce);
            }
            if (torque != 0f)
            {
                body.AddTorque(torque);
            }
        }
    }
}
