// Stand-in for UnityEngine.Collider2D: base of the 2D colliders; its world-space shape answers the overlap, touch, distance and ray queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        // The Rigidbody2D on this GameObject or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                if (!IsInPhysics)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector2 min;
                Vector2 max;
                GetShape().GetAabb(out min, out max);
                Vector2 center = (min + max) * 0.5f;
                Vector2 size = max - min;
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        // Fills the shape in world space; the concrete colliders override it.
        internal virtual void BuildShape(Shape2D shape)
        {
        }

        internal Shape2D GetShape()
        {
            Shape2D shape = new Shape2D();
            BuildShape(shape);
            return shape;
        }

        internal Vector2 ToWorld(Vector2 local)
        {
            Vector3 p = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            return new Vector2(p.x, p.y);
        }

        internal float WorldScaleMax
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        // Enabled, on an active GameObject, and not on a body that was taken out of the simulation.
        internal bool IsInPhysics
        {
            get
            {
                if (this == null || !enabled || gameObject == null || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        internal float Depth
        {
            get { return transform.position.z; }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return IsInPhysics && GetShape().Contains(point);
        }

        /// <summary>
        /// These touch queries work from the current shapes at call time through
        /// Physics2D.AreTouching; Unity answers them from the contacts found in the last physics
        /// step.
        /// </summary>
        public bool IsTouching(Collider2D collider)
        {
            return Physics2D.AreTouching(this, collider);
        }

        public bool IsTouching(ContactFilter2D contactFilter)
        {
            foreach (Collider2D other in Physics2D.CollidersInPhysics())
            {
                if (contactFilter.Accepts(other) && Physics2D.AreTouching(this, other))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            foreach (Collider2D other in Physics2D.CollidersInPhysics())
            {
                if ((layerMask & (1 << other.gameObject.layer)) != 0 && Physics2D.AreTouching(this, other))
                {
                    return true;
                }
            }
            return false;
        }

        public ColliderDistance2D Distance(Collider2D collider)
        {
            return Physics2D.Distance(this, collider);
        }

        public Vector2 ClosestPoint(Vector2 position)
        {
            if (!IsInPhysics)
            {
                return position;
            }
            Vector2 closest;
            GetShape().DistanceToPoint(position, out closest);
            return closest;
        }

        // Casts from the collider's position, ignoring the collider itself.
        public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = Physics2D.AllLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            Vector2 origin = ToWorld(offset);
            List<RaycastHit2D> hits = Physics2D.CastRay(origin, direction, distance, layerMask, minDepth, maxDepth, this);
            return Physics2D.CopyHits(hits, results);
        }

        // Area, world centroid and area moment about the centroid, for the body's mass properties.
        internal void GetMassInfo(out float area, out Vector2 centroid, out float areaInertia)
        {
            Shape2D shape = GetShape();
            area = 0f;
            Vector2 weighted = Vector2.zero;
            float inertia = 0f;
            foreach (Vector2[] poly in shape.polygons)
            {
                float a = 0f;
                Vector2 c = Vector2.zero;
                int n = poly.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    float cross = Shape2D.Cross(poly[j], poly[i]);
                    a += cross;
                    c += (poly[j] + poly[i]) * cross;
                }
                a *= 0.5f;
                if (Mathf.Abs(a) < 1e-9f)
                {
                    continue;
                }
                c /= 6f * a;
                a = Mathf.Abs(a);
                Vector2 min = poly[0];
                Vector2 max = poly[0];
                foreach (Vector2 p in poly)
                {
                    min = Vector2.Min(min, p);
                    max = Vector2.Max(max, p);
                }
                Vector2 size = max - min;
                area += a;
                weighted += c * a;
                // Polygon inertia uses the box formula over each polygon's bounding rectangle, so
                // only axis-aligned rectangles get their exact moment, whereas Unity computes it
                // from the actual shape.
                inertia += a * (size.x * size.x + size.y * size.y) / 12f;
            }
            foreach (Shape2D.Capsule cap in shape.capsules)
            {
                if (cap.r <= 0f)
                {
                    continue;
                }
                float len = (cap.b - cap.a).magnitude;
                float a = Mathf.PI * cap.r * cap.r + 2f * cap.r * len;
                area += a;
                weighted += (cap.a + cap.b) * 0.5f * a;
                inertia += a * (cap.r * cap.r * 0.5f + len * len / 12f);
            }
            centroid = area > 0f ? weighted / area : ToWorld(offset);
            areaInertia = inertia;
        }
    }
}
