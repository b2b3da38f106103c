// Stand-in for the UnityEngine 3D physics that a few files use: Physics.Raycast/RaycastNonAlloc against the colliders (a BoxCollider's box placed by its Transform; a plain Collider has no shape to hit), Rigidbody forces integrated each fixed step, RaycastHit, ForceMode, QueryTriggerInteraction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return collider != null ? collider.transform : null;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        // Entry distance of a ray (unit direction) into the shape, with the surface normal there.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the box's own space (position, rotation, lossyScale): the ray's parameter there is still its world distance.
        internal override bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(origin) - center;
            Vector3 d = transform.InverseTransformVector(direction);
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float h = Mathf.Abs(size[i]) * 0.5f;
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (Mathf.Abs(o[i]) > h)
                    {
                        exit = float.NegativeInfinity;
                    }
                    continue;
                }
                float near = (-h - o[i]) / d[i];
                float far = (h - o[i]) / d[i];
                if (near > far)
                {
                    float swap = near;
                    near = far;
                    far = swap;
                }
                if (near > enter)
                {
                    enter = near;
                    axis = i;
                }
                exit = Mathf.Min(exit, far);
            }
            distance = enter;
            normal = Vector3.zero;
            // As in Unity, a ray starting inside the box does not hit it.
            if (axis < 0 || enter < 0f || enter > exit)
            {
                return false;
            }
            Vector3 local = Vector3.zero;
            local[axis] = d[axis] > 0f ? -1f : 1f;
            normal = transform.TransformVector(local).normalized;
            if (Vector3.Dot(normal, direction) > 0f)
            {
                normal = -normal;
            }
            return true;
        }
    }

    public class Rigidbody : Component
    {
        private Vector3 m_Force;
        private Vector3 m_Torque;
        private Vector3 m_CenterOfMass;

        public Vector3 velocity { get; set; }
        // Radians per second, as in Unity's 3D physics.
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        // Scalar stand-in for the inertia tensor: a unit cube of the body's mass.
        internal float Inertia
        {
            get { return Mathf.Max(mass, 0.0001f) / 6f; }
        }

        public Vector3 centerOfMass
        {
            get { return m_CenterOfMass; }
            set { m_CenterOfMass = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(m_CenterOfMass); }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            float m = Mathf.Max(mass, 0.0001f);
            switch (mode)
            {
                case ForceMode.Impulse:
                    velocity += force / m;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
                case ForceMode.Acceleration:
                    m_Force += force * m;
                    break;
                default:
                    m_Force += force;
                    break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Impulse:
                    angularVelocity += torque / Inertia;
                    break;
                case ForceMode.VelocityChange:
                    angularVelocity += torque;
                    break;
                case ForceMode.Acceleration:
                    m_Torque += torque * Inertia;
                    break;
                default:
                    m_Torque += torque;
                    break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        }

        /// <summary>
        /// The stub only integrates motion and resolves no contacts, so a body passes through any
        /// collider. Unity's 3D physics detects and solves those collisions.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                m_Force = Vector3.zero;
                m_Torque = Vector3.zero;
                return;
            }
            float m = Mathf.Max(mass, 0.0001f);
            Vector3 v = velocity + dt * ((useGravity ? Physics.gravity : Vector3.zero) + m_Force / m);
            v *= 1f / (1f + dt * drag);
            // The stub puts no cap on the spin. Unity's Rigidbody limits angular speed with
            // maxAngularVelocity.
            Vector3 w = angularVelocity + dt * (m_Torque / Inertia);
            w *= 1f / (1f + dt * angularDrag);
            velocity = v;
            angularVelocity = w;
            Transform t = transform;
            Vector3 comBefore = worldCenterOfMass;
            if (w.sqrMagnitude > 0f)
            {
                float angle = w.magnitude * dt * Mathf.Rad2Deg;
                t.rotation = Quaternion.AngleAxis(angle, w.normalized) * t.rotation;
            }
            // Keep the centre of mass on its path while the body turns about it.
            Vector3 comAfterTurn = worldCenterOfMass;
            if (v.sqrMagnitude > 0f || comAfterTurn != comBefore)
            {
                t.position += comBefore + v * dt - comAfterTurn;
            }
            m_Force = Vector3.zero;
            m_Torque = Vector3.zero;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity { get; set; } = defaultGravity;
        public static bool queriesHitTriggers { get; set; } = true;

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = CastRay(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = CastRay(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        private static List<RaycastHit> CastRay(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.isTrigger && !hitTriggers)
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (c.RaycastShape(origin, dir, out distance, out normal) && distance <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.point = origin + dir * distance;
                    hit.normal = normal;
                    hit.distance = distance;
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body != null && body.gameObject != null && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(deltaTime);
                }
            }
        }

        internal static void Reset()
        {
            gravity = defaultGravity;
            queriesHitTriggers = true;
        }
    }
}
