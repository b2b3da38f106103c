// Stand-in for the UnityEngine 2D joints (Joint2D, AnchoredJoint2D, SpringJoint2D, DistanceJoint2D, SliderJoint2D, WheelJoint2D, FixedJoint2D, RelativeJoint2D) and their settings structs: mostly state; springs and distance joints pull their bodies in the fixed step, a fixed joint holds its connected body, SliderJoint2D reports its translation and limit state.
using System;

namespace UnityEngine
{
    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public struct JointTranslationLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponent<Rigidbody2D>(); }
        }

        internal bool IsActiveJoint
        {
            get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal static bool IsMovable(Rigidbody2D body)
        {
            return body != null && body.simulated && body.bodyType == RigidbodyType2D.Dynamic && body.gameObject.activeInHierarchy;
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;

        // The anchor in world space, on this body.
        internal Vector2 WorldAnchor
        {
            get
            {
                Vector3 p = transform.TransformPoint(new Vector3(anchor.x, anchor.y, 0f));
                return new Vector2(p.x, p.y);
            }
        }

        // The connected anchor in world space: local to the connected body, or a world point without one.
        internal Vector2 WorldConnectedAnchor
        {
            get
            {
                if (connectedBody == null)
                {
                    return connectedAnchor;
                }
                Vector3 p = connectedBody.transform.TransformPoint(new Vector3(connectedAnchor.x, connectedAnchor.y, 0f));
                return new Vector2(p.x, p.y);
            }
        }
    }

    // What SpringJoint2D and DistanceJoint2D share: a rest distance that, until the game sets it, an auto-configured
    // joint takes from the anchors at the first step, and the look at both ends that each step starts with.
    public abstract class DistanceJointBase2D : AnchoredJoint2D
    {
        private float m_Distance = 1f;
        private bool m_DistanceSet;

        public float distance
        {
            get { return m_Distance; }
            set
            {
                m_Distance = value;
                m_DistanceSet = true;
            }
        }
        public bool autoConfigureDistance { get; set; } = true;

        // For an active joint with a movable end and anchors apart: hands Pull the bodies, which of them can move,
        // the anchors, the unit direction from this anchor to the connected one, and their distance.
        internal void Step(float dt)
        {
            if (!IsActiveJoint)
            {
                return;
            }
            Rigidbody2D bodyA = attachedRigidbody;
            Rigidbody2D bodyB = connectedBody;
            bool moveA = IsMovable(bodyA);
            bool moveB = IsMovable(bodyB);
            if (!moveA && !moveB)
            {
                return;
            }
            Vector2 pA = WorldAnchor;
            Vector2 pB = WorldConnectedAnchor;
            Vector2 delta = pB - pA;
            float length = delta.magnitude;
            if (autoConfigureDistance && !m_DistanceSet)
            {
                distance = length;
            }
            if (length >= 1e-6f)
            {
                Pull(dt, bodyA, bodyB, moveA, moveB, pA, pB, delta / length, length);
            }
        }

        protected abstract void Pull(float dt, Rigidbody2D bodyA, Rigidbody2D bodyB, bool moveA, bool moveB, Vector2 pA, Vector2 pB, Vector2 dir, float length);
    }

    public class SpringJoint2D : DistanceJointBase2D
    {
        public float frequency { get; set; } = 1f;
        public float dampingRatio { get; set; }

        // Before integration: a damped spring force between the two anchors, toward the rest distance.
        protected override void Pull(float dt, Rigidbody2D bodyA, Rigidbody2D bodyB, bool moveA, bool moveB, Vector2 pA, Vector2 pB, Vector2 dir, float length)
        {
            float mass = moveA && moveB ? bodyA.mass * bodyB.mass / (bodyA.mass + bodyB.mass) : (moveA ? bodyA.mass : bodyB.mass);
            // Frequency 0 means as stiff as the step allows.
            float omega = frequency > 0f ? 2f * Mathf.PI * frequency : 1f / dt;
            omega = Mathf.Min(omega, 1f / dt);
            float stiffness = mass * omega * omega;
            float damping = 2f * mass * dampingRatio * omega;
            Vector2 vA = moveA ? bodyA.GetPointVelocity(pA) : Vector2.zero;
            Vector2 vB = moveB ? bodyB.GetPointVelocity(pB) : Vector2.zero;
            float stretch = length - distance;
            float speed = Vector2.Dot(vB - vA, dir);
            Vector2 force = dir * (stiffness * stretch + damping * speed);
            if (moveA)
            {
                bodyA.AddForceAtPosition(force, pA);
            }
            if (moveB)
            {
                bodyB.AddForceAtPosition(-force, pB);
            }
        }
    }

    public class DistanceJoint2D : DistanceJointBase2D
    {
        public bool maxDistanceOnly { get; set; }

        // After integration: puts the anchors back at the joint's distance and drops the velocity that pulls them apart.
        protected override void Pull(float dt, Rigidbody2D bodyA, Rigidbody2D bodyB, bool moveA, bool moveB, Vector2 pA, Vector2 pB, Vector2 dir, float length)
        {
            float error = length - distance;
            if ((maxDistanceOnly && error <= 0f) || Mathf.Abs(error) < 1e-5f)
            {
                return;
            }
            float invA = moveA ? 1f / bodyA.mass : 0f;
            float invB = moveB ? 1f / bodyB.mass : 0f;
            float share = 1f / (invA + invB);
            Vector2 vA = moveA ? bodyA.velocity : Vector2.zero;
            Vector2 vB = moveB ? bodyB.velocity : Vector2.zero;
            float separating = Vector2.Dot(vB - vA, dir);
            float impulse = maxDistanceOnly ? Mathf.Max(separating, 0f) * share : separating * share;
            if (moveA)
            {
                bodyA.position += dir * (error * invA * share);
                bodyA.velocity += dir * (impulse * invA);
            }
            if (moveB)
            {
                bodyB.position -= dir * (error * invB * share);
                bodyB.velocity -= dir * (impulse * invB);
            }
        }
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        private Rigidbody2D m_Held;
        private float m_HeldAngle;

        // After integration: puts the connected anchor back on this anchor, at the angle the connected body had to
        // this body when it was connected, and moves it with this body.
        internal void Step()
        {
            Rigidbody2D body = attachedRigidbody;
            if (!IsActiveJoint || body == null || !IsMovable(connectedBody))
            {
                m_Held = null;
                return;
            }
            if (m_Held != connectedBody)
            {
                m_Held = connectedBody;
                m_HeldAngle = connectedBody.rotation - body.rotation;
            }
            Vector2 anchorAt = WorldAnchor;
            connectedBody.rotation = body.rotation + m_HeldAngle;
            connectedBody.position += anchorAt - WorldConnectedAnchor;
            connectedBody.velocity = body.GetPointVelocity(anchorAt);
            connectedBody.angularVelocity = body.angularVelocity;
        }
    }

    public class WheelJoint2D : AnchoredJoint2D
    {
        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
    }

    public class SliderJoint2D : AnchoredJoint2D
    {
        private const float LimitTolerance = 0.005f;

        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
        public JointTranslationLimits2D limits { get; set; }
        public bool useLimits { get; set; }
        // Slide axis angle in degrees, relative to this body.
        public float angle { get; set; }

        // How far the anchor sits from the connected anchor along the slide axis.
        public float jointTranslation
        {
            get
            {
                float worldAngle = (angle + transform.eulerAngles.z) * Mathf.Deg2Rad;
                Vector2 axis = new Vector2(Mathf.Cos(worldAngle), Mathf.Sin(worldAngle));
                return Vector2.Dot(WorldAnchor - WorldConnectedAnchor, axis);
            }
        }

        public JointLimitState2D limitState
        {
            get
            {
                if (!useLimits)
                {
                    return JointLimitState2D.Inactive;
                }
                JointTranslationLimits2D l = limits;
                if (Mathf.Abs(l.max - l.min) < 2f * LimitTolerance)
                {
                    return JointLimitState2D.EqualLimits;
                }
                float t = jointTranslation;
                if (t <= l.min + LimitTolerance)
                {
                    return JointLimitState2D.LowerLimit;
                }
                if (t >= l.max - LimitTolerance)
                {
                    return JointLimitState2D.UpperLimit;
                }
                return JointLimitState2D.Inactive;
            }
        }
    }

    public class RelativeJoint2D : Joint2D
    {
        public Vector2 linearOffset { get; set; }
    }
}
