// Stand-in for UnityEngine.Physics2D: gravity, query settings, ray/line/overlap queries against the colliders' shapes and layer masks, ignored pairs, and the fixed-step integration (bodies, constant forces, springs, distance joints) the engine loop calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);
        private static readonly HashSet<PairKey> ignoredPairs = new HashSet<PairKey>();

        public static Vector2 gravity { get; set; } = defaultGravity;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static float defaultContactOffset { get; set; } = 0.01f;

        private struct PairKey : IEquatable<PairKey>
        {
            private readonly Collider2D a;
            private readonly Collider2D b;

            public PairKey(Collider2D first, Collider2D second)
            {
                if (RuntimeHelpers.GetHashCode(first) <= RuntimeHelpers.GetHashCode(second))
                {
                    a = first;
                    b = second;
                }
                else
                {
                    a = second;
                    b = first;
                }
            }

            public bool Equals(PairKey other)
            {
                return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
            }

            public override bool Equals(object obj)
            {
                return obj is PairKey other && Equals(other);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) * 397 ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        // ---- settings and pairs ----

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ReferenceEquals(collider1, null) || ReferenceEquals(collider2, null))
            {
                return;
            }
            PairKey key = new PairKey(collider1, collider2);
            if (ignore)
            {
                ignoredPairs.Add(key);
            }
            else
            {
                ignoredPairs.Remove(key);
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            if (ReferenceEquals(collider1, null) || ReferenceEquals(collider2, null))
            {
                return false;
            }
            return ignoredPairs.Contains(new PairKey(collider1, collider2));
        }

        // Called by EngineLoop.Reset: back to the defaults for the next run.
        internal static void Reset()
        {
            ignoredPairs.Clear();
            gravity = defaultGravity;
            queriesHitTriggers = true;
            queriesStartInColliders = true;
            Physics.Reset();
        }

        // ---- raycasts ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            List<RaycastHit2D> hits = CastRay(origin, direction, distance, layerMask, minDepth, maxDepth, null);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            List<RaycastHit2D> hits = CastRay(origin, direction, distance, AllLayers, Mathf.NegativeInfinity, Mathf.Infinity, null);
            hits.RemoveAll(h => !contactFilter.Accepts(h.collider));
            return CopyHits(hits, results);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return CopyHits(CastRay(origin, direction, distance, layerMask, minDepth, maxDepth, null), results);
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return CastRay(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth, null).ToArray();
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return CopyHits(CastRay(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth, null), results);
        }

        // ---- overlaps ----

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            List<Collider2D> found = OverlapPointList(point, layerMask, minDepth, maxDepth);
            return found.Count > 0 ? found[0] : null;
        }

        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return CopyColliders(OverlapPointList(point, layerMask, minDepth, maxDepth), results);
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return CopyColliders(OverlapCircleList(point, radius, layerMask, minDepth, maxDepth), results);
        }

        public static ColliderDistance2D Distance(Collider2D colliderA, Collider2D colliderB)
        {
            ColliderDistance2D result = new ColliderDistance2D();
            if (colliderA == null || colliderB == null || !colliderA.IsInPhysics || !colliderB.IsInPhysics || ReferenceEquals(colliderA, colliderB))
            {
                return result;
            }
            Shape2D a = colliderA.GetShape();
            Shape2D b = colliderB.GetShape();
            if (a.IsEmpty || b.IsEmpty)
            {
                return result;
            }
            Vector2 pointA;
            Vector2 pointB;
            bool overlapped;
            float gap = Shape2D.Distance(a, b, out pointA, out pointB, out overlapped);
            if (overlapped)
            {
                Vector2 n;
                float depth = Shape2D.Penetration(a, b, out n, out pointA, out pointB);
                if (depth > 1e-4f)
                {
                    result.pointA = pointA;
                    result.pointB = pointB;
                    result.normal = n;
                    result.distance = -depth;
                    result.isValid = true;
                    return result;
                }
                gap = 0f;
            }
            result.pointA = pointA;
            result.pointB = pointB;
            result.normal = gap > 0f ? (pointB - pointA).normalized : (b.Center - a.Center).normalized;
            result.distance = Mathf.Max(gap, 0f);
            result.isValid = true;
            return result;
        }

        // ---- shared machinery ----

        internal static List<Collider2D> CollidersInPhysics()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.IsInPhysics)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        private static bool PassesQuery(Collider2D c, int layerMask, float minDepth, float maxDepth)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0)
            {
                return false;
            }
            if (c.isTrigger && !queriesHitTriggers)
            {
                return false;
            }
            float z = c.Depth;
            return z >= minDepth && z <= maxDepth;
        }

        internal static List<RaycastHit2D> CastRay(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth, Collider2D ignore)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f || distance < 0f)
            {
                return hits;
            }
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in CollidersInPhysics())
            {
                if (ReferenceEquals(c, ignore) || !PassesQuery(c, layerMask, minDepth, maxDepth))
                {
                    continue;
                }
                float t;
                Vector2 normal;
                if (!c.GetShape().Raycast(origin, dir, distance, queriesStartInColliders, out t, out normal))
                {
                    continue;
                }
                RaycastHit2D hit = new RaycastHit2D();
                hit.collider = c;
                hit.point = origin + dir * t;
                hit.centroid = hit.point;
                hit.normal = normal;
                hit.distance = t;
                hit.fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance;
                hits.Add(hit);
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        private static List<Collider2D> OverlapPointList(Vector2 point, int layerMask, float minDepth, float maxDepth)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in CollidersInPhysics())
            {
                if (PassesQuery(c, layerMask, minDepth, maxDepth) && c.GetShape().Contains(point))
                {
                    found.Add(c);
                }
            }
            return found;
        }

        private static List<Collider2D> OverlapCircleList(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in CollidersInPhysics())
            {
                Vector2 closest;
                if (PassesQuery(c, layerMask, minDepth, maxDepth) && c.GetShape().DistanceToPoint(point, out closest) <= radius)
                {
                    found.Add(c);
                }
            }
            return found;
        }

        internal static int CopyHits(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            if (results == null)
            {
                return 0;
            }
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        private static int CopyColliders(List<Collider2D> found, Collider2D[] results)
        {
            if (results == null)
            {
                return 0;
            }
            int count = Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }
            return count;
        }

        // Two colliders touch when both are in the simulation, not on the same body, not ignored, and their shapes meet (within the contact offset).
        internal static bool AreTouching(Collider2D a, Collider2D b)
        {
            if (a == null || b == null || ReferenceEquals(a, b) || !a.IsInPhysics || !b.IsInPhysics)
            {
                return false;
            }
            Rigidbody2D bodyA = a.attachedRigidbody;
            if (bodyA != null && ReferenceEquals(bodyA, b.attachedRigidbody))
            {
                return false;
            }
            if (GetIgnoreCollision(a, b))
            {
                return false;
            }
            Shape2D sa = a.GetShape();
            Shape2D sb = b.GetShape();
            if (sa.IsEmpty || sb.IsEmpty)
            {
                return false;
            }
            float margin = defaultContactOffset * 2f;
            Vector2 minA;
            Vector2 maxA;
            Vector2 minB;
            Vector2 maxB;
            sa.GetAabb(out minA, out maxA);
            sb.GetAabb(out minB, out maxB);
            if (minA.x > maxB.x + margin || minB.x > maxA.x + margin || minA.y > maxB.y + margin || minB.y > maxA.y + margin)
            {
                return false;
            }
            Vector2 pa;
            Vector2 pb;
            bool overlapped;
            float gap = Shape2D.Distance(sa, sb, out pa, out pb, out overlapped);
            return overlapped || gap <= margin;
        }

        // ---- simulation ----

        // One fixed step: integrates every simulated, awake, non-static body on an active GameObject; no collision solving.
        internal static void Step(float deltaTime)
        {
            if (deltaTime <= 0f)
            {
                return;
            }
            Dictionary<Rigidbody2D, List<Collider2D>> attached = new Dictionary<Rigidbody2D, List<Collider2D>>();
            foreach (Collider2D c in CollidersInPhysics())
            {
                Rigidbody2D body = c.attachedRigidbody;
                if (body == null)
                {
                    continue;
                }
                List<Collider2D> list;
                if (!attached.TryGetValue(body, out list))
                {
                    list = new List<Collider2D>();
                    attached[body] = list;
                }
                list.Add(c);
            }
            foreach (ConstantForce2D constant in Object.FindObjectsOfType<ConstantForce2D>())
            {
                constant.Apply();
            }
            foreach (SpringJoint2D spring in Object.FindObjectsOfType<SpringJoint2D>())
            {
                spring.Step(deltaTime);
            }
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || body.gameObject == null || !body.gameObject.activeInHierarchy)
                {
                    continue;
                }
                List<Collider2D> colliders;
                attached.TryGetValue(body, out colliders);
                body.Integrate(deltaTime, colliders);
            }
            foreach (DistanceJoint2D joint in Object.FindObjectsOfType<DistanceJoint2D>())
            {
                joint.Step(deltaTime);
            }
            foreach (FixedJoint2D joint in Object.FindObjectsOfType<FixedJoint2D>())
            {
                joint.Step();
            }
            // The 3D rigidbodies are advanced from inside this 2D step, so both worlds move
            // together. In Unity, the 2D and 3D physics run as separate simulations.
            Physics.Step(deltaTime);
        }
    }
}
