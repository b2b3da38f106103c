// Stand-in for the UnityEngine 2D physics value types: RaycastHit2D, ContactPoint2D, Collision2D, ContactFilter2D, ColliderDistance2D and PhysicsMaterial2D.
using System;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 centroid { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }

        public Rigidbody2D rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return collider != null ? collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    /// <summary>
    /// Every property here can be set. In Unity, ContactPoint2D's properties are read-only.
    /// </summary>
    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get; set; }
        public bool enabled { get; set; }
    }

    // Built by the host or a test and sent with SendMessage("OnCollisionEnter2D", collision).
    public class Collision2D
    {
        private ContactPoint2D[] m_Contacts = new ContactPoint2D[0];
        private Rigidbody2D m_Rigidbody;
        private bool m_RigidbodySet;

        public Collision2D()
        {
            enabled = true;
        }

        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            enabled = true;
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        // The incoming collider (the other object).
        public Collider2D collider { get; set; }
        // The collider of the object receiving the message.
        public Collider2D otherCollider { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public bool enabled { get; set; }

        public Rigidbody2D rigidbody
        {
            get { return m_RigidbodySet ? m_Rigidbody : (collider != null ? collider.attachedRigidbody : null); }
            set { m_Rigidbody = value; m_RigidbodySet = true; }
        }

        public GameObject gameObject
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null)
                {
                    return body.gameObject;
                }
                return collider != null ? collider.gameObject : null;
            }
        }

        public Transform transform
        {
            get
            {
                GameObject go = gameObject;
                return go != null ? go.transform : null;
            }
        }

        public ContactPoint2D[] contacts
        {
            get { return m_Contacts; }
            set { m_Contacts = value ?? new ContactPoint2D[0]; }
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useDepth;
        public bool useOutsideDepth;
        /// <summary>
        /// This stub has no angle-range fields and no normal-angle check, so useNormalAngle and
        /// useOutsideNormalAngle change nothing. Unity's ContactFilter2D carries minNormalAngle and
        /// maxNormalAngle for these flags.
        /// </summary>
        public bool useNormalAngle;
        public bool useOutsideNormalAngle;
        public LayerMask layerMask;
        public float minDepth;
        public float maxDepth;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }

        public void SetDepth(float minDepth, float maxDepth)
        {
            this.minDepth = minDepth;
            this.maxDepth = maxDepth;
            useDepth = true;
        }

        public bool IsFilteringTrigger(Collider2D collider)
        {
            return !useTriggers && collider.isTrigger;
        }

        public bool IsFilteringLayerMask(GameObject obj)
        {
            return useLayerMask && (layerMask.value & (1 << obj.layer)) == 0;
        }

        public bool IsFilteringDepth(GameObject obj)
        {
            if (!useDepth)
            {
                return false;
            }
            float z = obj.transform.position.z;
            bool inside = z >= minDepth && z <= maxDepth;
            return useOutsideDepth ? inside : !inside;
        }

        internal bool Accepts(Collider2D collider)
        {
            return !IsFilteringTrigger(collider) && !IsFilteringLayerMask(collider.gameObject) && !IsFilteringDepth(collider.gameObject);
        }
    }

    public struct ColliderDistance2D
    {
        public Vector2 pointA { get; set; }
        public Vector2 pointB { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public bool isValid { get; set; }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
            friction = 0.4f;
            bounciness = 0f;
        }

        public PhysicsMaterial2D(string name)
            : this()
        {
            this.name = name;
        }

        public float friction { get; set; }
        public float bounciness { get; set; }
    }
}
