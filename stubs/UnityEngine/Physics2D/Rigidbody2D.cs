// Stand-in for UnityEngine.Rigidbody2D: a body that integrates gravity, forces, damping and velocity into its Transform each fixed step (no collision solving).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// These sleep thresholds are fixed constants in this stub, whereas Unity reads them from
        /// the adjustable Physics2D.linearSleepTolerance, Physics2D.angularSleepTolerance and
        /// Physics2D.timeToSleep settings.
        /// </summary>
        private const float LinearSleepTolerance = 0.01f;
        private const float AngularSleepTolerance = 2f;
        private const float TimeToSleep = 0.5f;

        private Vector2 m_Velocity;
        private float m_AngularVelocity;
        private float m_Mass = 1f;
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        private bool m_Simulated = true;
        private Vector2 m_CenterOfMass;
        private bool m_CenterOfMassSet;
        private float m_Inertia;
        private bool m_InertiaSet;
        private Vector2 m_Force;
        private float m_Torque;
        private bool m_HasMovePosition;
        private Vector2 m_MovePosition;
        private bool m_HasMoveRotation;
        private float m_MoveRotation;
        private bool m_Sleeping;
        private bool m_SleepStateDecided;
        private float m_SleepTime;
        private float m_Angle;
        private Quaternion m_WrittenRotation;
        private bool m_AngleValid;

        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints2D constraints { get; set; }
        /// <summary>
        /// This stub only stores the value and never reads it, so the Transform moves in whole
        /// fixed steps. In Unity, setting it makes the Transform interpolate or extrapolate between
        /// physics steps.
        /// </summary>
        public RigidbodyInterpolation2D interpolation { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        /// <summary>
        /// This stub only stores the material and no step reads it, so friction and bounciness have
        /// no effect. In Unity the material takes part in contact resolution.
        /// </summary>
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                if (value != Vector2.zero)
                {
                    WakeUp();
                }
            }
        }

        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                if (value != 0f)
                {
                    WakeUp();
                }
            }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(value, 0.0001f); }
        }

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                if (m_BodyType != value)
                {
                    m_BodyType = value;
                    if (value == RigidbodyType2D.Static)
                    {
                        m_Velocity = Vector2.zero;
                        m_AngularVelocity = 0f;
                    }
                    WakeUp();
                }
            }
        }

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public bool simulated
        {
            get { return m_Simulated; }
            set
            {
                m_Simulated = value;
                if (value)
                {
                    WakeUp();
                }
            }
        }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set
            {
                if (value)
                {
                    constraints |= RigidbodyConstraints2D.FreezeRotation;
                }
                else
                {
                    constraints &= ~RigidbodyConstraints2D.FreezeRotation;
                }
            }
        }

        public Vector2 position
        {
            get
            {
                Vector3 p = transform.position;
                return new Vector2(p.x, p.y);
            }
            // This stub writes the Transform at once. In Unity, setting the body position moves
            // the body immediately, but the Transform is only updated after the next simulation
            // step.
            set
            {
                Transform t = transform;
                t.position = new Vector3(value.x, value.y, t.position.z);
            }
        }

        // Angle about z in degrees, kept continuous (not wrapped) while the Transform holds what the body wrote.
        public float rotation
        {
            get
            {
                Quaternion q = transform.rotation;
                if (!m_AngleValid || Mathf.Abs(Quaternion.Dot(q, m_WrittenRotation)) < 0.9999999f)
                {
                    m_Angle = Mathf.DeltaAngle(0f, q.eulerAngles.z);
                    m_WrittenRotation = q;
                    m_AngleValid = true;
                }
                return m_Angle;
            }
            set
            {
                Transform t = transform;
                Vector3 e = t.eulerAngles;
                t.rotation = Quaternion.Euler(e.x, e.y, value);
                m_Angle = value;
                m_WrittenRotation = t.rotation;
                m_AngleValid = true;
            }
        }

        // Local to the body (rotation only, no scale); computed from the attached colliders unless set.
        public Vector2 centerOfMass
        {
            get
            {
                if (m_CenterOfMassSet)
                {
                    return m_CenterOfMass;
                }
                Vector2 local;
                float inertia;
                ComputeMassProperties(FindAttachedColliders(), out local, out inertia);
                return local;
            }
            set
            {
                m_CenterOfMass = value;
                m_CenterOfMassSet = true;
            }
        }

        public Vector2 worldCenterOfMass
        {
            get { return GetRelativePoint(centerOfMass); }
        }

        public float inertia
        {
            get
            {
                if (m_InertiaSet)
                {
                    return m_Inertia;
                }
                Vector2 local;
                float inertia;
                ComputeMassProperties(FindAttachedColliders(), out local, out inertia);
                return inertia;
            }
            set
            {
                m_Inertia = Mathf.Max(0f, value);
                m_InertiaSet = true;
            }
        }

        // ---- forces ----

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity += force / m_Mass;
            }
            else
            {
                m_Force += force;
            }
            WakeUp();
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(Rotate(relativeForce, rotation), mode);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            AddForce(force, mode);
            Vector2 arm = position - worldCenterOfMass;
            AddTorque(Shape2D.Cross(arm, force), mode);
        }

        // Torque in N·m; the angular velocity it produces is kept in degrees per second.
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                float i = inertia;
                if (i > 0f)
                {
                    m_AngularVelocity += torque / i * Mathf.Rad2Deg;
                }
            }
            else
            {
                m_Torque += torque;
            }
            WakeUp();
        }

        public void MovePosition(Vector2 position)
        {
            m_MovePosition = position;
            m_HasMovePosition = true;
            WakeUp();
        }

        public void MoveRotation(float angle)
        {
            m_MoveRotation = angle;
            m_HasMoveRotation = true;
            WakeUp();
        }

        public void MoveRotation(Quaternion rotation)
        {
            MoveRotation(rotation.eulerAngles.z);
        }

        // ---- sleep ----

        public void Sleep()
        {
            m_Sleeping = true;
            m_SleepStateDecided = true;
            m_Velocity = Vector2.zero;
            m_AngularVelocity = 0f;
            m_Force = Vector2.zero;
            m_Torque = 0f;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
            m_SleepStateDecided = true;
            m_SleepTime = 0f;
        }

        public bool IsSleeping()
        {
            DecideStartSleep();
            return m_Sleeping;
        }

        private void DecideStartSleep()
        {
            if (!m_SleepStateDecided)
            {
                m_SleepStateDecided = true;
                m_Sleeping = sleepMode == RigidbodySleepMode2D.StartAsleep;
            }
        }

        // ---- points and queries ----

        public Vector2 GetPoint(Vector2 point)
        {
            return Rotate(point - position, -rotation);
        }

        public Vector2 GetRelativePoint(Vector2 relativePoint)
        {
            return position + Rotate(relativePoint, rotation);
        }

        public Vector2 GetPointVelocity(Vector2 point)
        {
            Vector2 r = point - worldCenterOfMass;
            float w = m_AngularVelocity * Mathf.Deg2Rad;
            return m_Velocity + new Vector2(-w * r.y, w * r.x);
        }

        public bool OverlapPoint(Vector2 point)
        {
            foreach (Collider2D c in FindAttachedColliders())
            {
                if (c.OverlapPoint(point))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTouching(Collider2D collider)
        {
            foreach (Collider2D c in FindAttachedColliders())
            {
                if (Physics2D.AreTouching(c, collider))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTouching(ContactFilter2D contactFilter)
        {
            foreach (Collider2D c in FindAttachedColliders())
            {
                if (c.IsTouching(contactFilter))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            foreach (Collider2D c in FindAttachedColliders())
            {
                if (c.IsTouchingLayers(layerMask))
                {
                    return true;
                }
            }
            return false;
        }

        // Nearest approach between the body's colliders and the given collider.
        public ColliderDistance2D Distance(Collider2D collider)
        {
            ColliderDistance2D best = new ColliderDistance2D();
            foreach (Collider2D c in FindAttachedColliders())
            {
                ColliderDistance2D d = Physics2D.Distance(c, collider);
                if (d.isValid && (!best.isValid || d.distance < best.distance))
                {
                    best = d;
                }
            }
            return best;
        }

        internal List<Collider2D> FindAttachedColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Physics2D.CollidersInPhysics())
            {
                if (ReferenceEquals(c.attachedRigidbody, this))
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // ---- integration ----

        private void ComputeMassProperties(List<Collider2D> colliders, out Vector2 localCenter, out float bodyInertia)
        {
            localCenter = Vector2.zero;
            bodyInertia = 0f;
            if (colliders == null || colliders.Count == 0)
            {
                return;
            }
            float totalArea = 0f;
            Vector2 weighted = Vector2.zero;
            float[] areas = new float[colliders.Count];
            Vector2[] centers = new Vector2[colliders.Count];
            float[] moments = new float[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                colliders[i].GetMassInfo(out areas[i], out centers[i], out moments[i]);
                totalArea += areas[i];
                weighted += centers[i] * areas[i];
            }
            if (totalArea <= 0f)
            {
                return;
            }
            Vector2 worldCenter = weighted / totalArea;
            float areaInertia = 0f;
            for (int i = 0; i < colliders.Count; i++)
            {
                areaInertia += moments[i] + areas[i] * (centers[i] - worldCenter).sqrMagnitude;
            }
            localCenter = GetPoint(worldCenter);
            bodyInertia = m_Mass / totalArea * areaInertia;
        }

        internal void Integrate(float dt, List<Collider2D> colliders)
        {
            DecideStartSleep();
            if (!m_Simulated || m_BodyType == RigidbodyType2D.Static)
            {
                ClearStep();
                return;
            }
            if (m_Sleeping)
            {
                ClearStep();
                return;
            }

            Vector2 localCenter;
            float bodyInertia;
            ComputeMassProperties(colliders, out localCenter, out bodyInertia);
            if (m_CenterOfMassSet)
            {
                localCenter = m_CenterOfMass;
            }
            if (m_InertiaSet)
            {
                bodyInertia = m_Inertia;
            }

            float angle = rotation;
            Vector2 pos = position;
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                m_Velocity += dt * (Physics2D.gravity * gravityScale + m_Force / m_Mass);
                m_Velocity *= 1f / (1f + dt * drag);
                if (bodyInertia > 0f)
                {
                    m_AngularVelocity += dt * (m_Torque / bodyInertia) * Mathf.Rad2Deg;
                }
                m_AngularVelocity *= 1f / (1f + dt * angularDrag);
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                m_Velocity.x = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                m_Velocity.y = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0)
            {
                m_AngularVelocity = 0f;
            }

            // The centre of mass moves with the velocity; the body turns about it.
            Vector2 center = pos + Rotate(localCenter, angle);
            float newAngle = angle + m_AngularVelocity * dt;
            Vector2 newCenter = center + m_Velocity * dt;
            Vector2 newPos = newCenter - Rotate(localCenter, newAngle);
            if (m_HasMovePosition)
            {
                newPos = m_MovePosition;
            }
            if (m_HasMoveRotation)
            {
                newAngle = m_MoveRotation;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0 && !m_HasMovePosition)
            {
                newPos.x = pos.x;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0 && !m_HasMovePosition)
            {
                newPos.y = pos.y;
            }
            if (newPos != pos)
            {
                position = newPos;
            }
            if (newAngle != angle)
            {
                rotation = newAngle;
            }
            ClearStep();
            UpdateSleep(dt);
        }

        private void ClearStep()
        {
            m_Force = Vector2.zero;
            m_Torque = 0f;
            m_HasMovePosition = false;
            m_HasMoveRotation = false;
        }

        private void UpdateSleep(float dt)
        {
            if (sleepMode == RigidbodySleepMode2D.NeverSleep)
            {
                return;
            }
            if (m_Velocity.magnitude < LinearSleepTolerance && Mathf.Abs(m_AngularVelocity) < AngularSleepTolerance)
            {
                m_SleepTime += dt;
                if (m_SleepTime >= TimeToSleep)
                {
                    Sleep();
                }
            }
            else
            {
                m_SleepTime = 0f;
            }
        }

        internal static Vector2 Rotate(Vector2 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad;
            float c = Mathf.Cos(r);
            float s = Mathf.Sin(r);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }
    }
}
