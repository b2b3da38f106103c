// Stand-in helper for UnityEngine 2D physics: a collider's shape in world space (filled polygons plus rounded segments) and the geometry the queries need.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        internal struct Capsule
        {
            public Vector2 a;
            public Vector2 b;
            public float r;

            public Capsule(Vector2 a, Vector2 b, float r)
            {
                this.a = a;
                this.b = b;
                this.r = r;
            }
        }

        // Closed filled outlines (even-odd across all of them, so later paths can cut holes).
        internal readonly List<Vector2[]> polygons = new List<Vector2[]>();
        // Segments swept by a radius: circles (a == b), capsules, edges (r may be 0).
        internal readonly List<Capsule> capsules = new List<Capsule>();

        internal bool IsEmpty
        {
            get { return polygons.Count == 0 && capsules.Count == 0; }
        }

        internal void GetAabb(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
            foreach (Vector2[] poly in polygons)
            {
                foreach (Vector2 p in poly)
                {
                    min = Vector2.Min(min, p);
                    max = Vector2.Max(max, p);
                }
            }
            foreach (Capsule c in capsules)
            {
                Vector2 r = new Vector2(c.r, c.r);
                min = Vector2.Min(min, Vector2.Min(c.a, c.b) - r);
                max = Vector2.Max(max, Vector2.Max(c.a, c.b) + r);
            }
            if (IsEmpty)
            {
                min = max = Vector2.zero;
            }
        }

        internal bool Contains(Vector2 p)
        {
            if (polygons.Count > 0)
            {
                bool inside = false;
                foreach (Vector2[] poly in polygons)
                {
                    int n = poly.Length;
                    for (int i = 0, j = n - 1; i < n; j = i++)
                    {
                        Vector2 pi = poly[i];
                        Vector2 pj = poly[j];
                        if ((pi.y > p.y) != (pj.y > p.y) && p.x < (pj.x - pi.x) * (p.y - pi.y) / (pj.y - pi.y) + pi.x)
                        {
                            inside = !inside;
                        }
                    }
                }
                if (inside)
                {
                    return true;
                }
            }
            foreach (Capsule c in capsules)
            {
                Vector2 q = ClosestOnSegment(c.a, c.b, p);
                float d = (p - q).magnitude;
                if (d <= c.r || (c.r <= 0f && d < 1e-5f))
                {
                    return true;
                }
            }
            return false;
        }

        // Distance from p to the shape's surface seen from outside (0 when p is inside), with the nearest surface point.
        internal float DistanceToPoint(Vector2 p, out Vector2 closest)
        {
            if (Contains(p))
            {
                closest = p;
                return 0f;
            }
            return BoundaryDistance(p, out closest);
        }

        internal float BoundaryDistance(Vector2 p, out Vector2 closest)
        {
            float best = float.PositiveInfinity;
            closest = p;
            foreach (Vector2[] poly in polygons)
            {
                int n = poly.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    Vector2 q = ClosestOnSegment(poly[j], poly[i], p);
                    float d = (p - q).magnitude;
                    if (d < best)
                    {
                        best = d;
                        closest = q;
                    }
                }
            }
            foreach (Capsule c in capsules)
            {
                Vector2 q = ClosestOnSegment(c.a, c.b, p);
                Vector2 delta = p - q;
                float len = delta.magnitude;
                float d = len - c.r;
                if (d < best)
                {
                    best = d;
                    closest = len > 1e-6f ? q + delta / len * c.r : q;
                }
            }
            return best;
        }

        // First entry point of the ray along dir (unit), up to maxDistance. A ray starting inside hits at 0 when startInside.
        internal bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, bool startInside, out float t, out Vector2 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector2.zero;
            if (Contains(origin))
            {
                if (!startInside)
                {
                    return false;
                }
                t = 0f;
                normal = -dir;
                return true;
            }
            foreach (Vector2[] poly in polygons)
            {
                int n = poly.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    RaySegment(origin, dir, poly[j], poly[i], ref t, ref normal);
                }
            }
            foreach (Capsule c in capsules)
            {
                if (c.r <= 0f)
                {
                    RaySegment(origin, dir, c.a, c.b, ref t, ref normal);
                    continue;
                }
                RayCircle(origin, dir, c.a, c.r, ref t, ref normal);
                Vector2 axis = c.b - c.a;
                float len = axis.magnitude;
                if (len > 1e-6f)
                {
                    RayCircle(origin, dir, c.b, c.r, ref t, ref normal);
                    Vector2 side = new Vector2(-axis.y, axis.x) / len * c.r;
                    RaySegment(origin, dir, c.a + side, c.b + side, ref t, ref normal);
                    RaySegment(origin, dir, c.a - side, c.b - side, ref t, ref normal);
                }
            }
            return t <= maxDistance;
        }

        private static void RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, ref float bestT, ref Vector2 bestNormal)
        {
            Vector2 e = b - a;
            float denom = Cross(d, e);
            if (Mathf.Abs(denom) < 1e-9f)
            {
                return;
            }
            Vector2 ao = a - o;
            float t = Cross(ao, e) / denom;
            float s = Cross(ao, d) / denom;
            if (t < 0f || s < -1e-6f || s > 1f + 1e-6f || t >= bestT)
            {
                return;
            }
            Vector2 n = new Vector2(-e.y, e.x).normalized;
            if (Vector2.Dot(n, d) > 0f)
            {
                n = -n;
            }
            bestT = t;
            bestNormal = n;
        }

        private static void RayCircle(Vector2 o, Vector2 d, Vector2 center, float r, ref float bestT, ref Vector2 bestNormal)
        {
            Vector2 m = o - center;
            float b = Vector2.Dot(m, d);
            float c = Vector2.Dot(m, m) - r * r;
            float disc = b * b - c;
            if (disc < 0f)
            {
                return;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t >= bestT)
            {
                return;
            }
            bestT = t;
            bestNormal = (o + d * t - center).normalized;
        }

        // Gap between two shapes (negative or zero when they overlap), with the nearest points on each.
        internal static float Distance(Shape2D A, Shape2D B, out Vector2 pointA, out Vector2 pointB, out bool overlapped)
        {
            float best = float.PositiveInfinity;
            pointA = Vector2.zero;
            pointB = Vector2.zero;
            List<Capsule> primsA = A.Primitives();
            List<Capsule> primsB = B.Primitives();
            foreach (Capsule ca in primsA)
            {
                foreach (Capsule cb in primsB)
                {
                    Vector2 qa;
                    Vector2 qb;
                    SegmentSegment(ca.a, ca.b, cb.a, cb.b, out qa, out qb);
                    Vector2 delta = qb - qa;
                    float len = delta.magnitude;
                    float d = len - ca.r - cb.r;
                    if (d < best)
                    {
                        best = d;
                        Vector2 n = len > 1e-6f ? delta / len : Vector2.zero;
                        pointA = qa + n * ca.r;
                        pointB = qb - n * cb.r;
                    }
                }
            }
            overlapped = best <= 0f || A.AnyInteriorPointIn(B) || B.AnyInteriorPointIn(A);
            return best;
        }

        // Smallest overlap depth of B into A over the separating-axis candidates (edge normals, then the centre line), with the deepest points.
        internal static float Penetration(Shape2D A, Shape2D B, out Vector2 normal, out Vector2 pointA, out Vector2 pointB)
        {
            // Every depth here comes from Support, which takes the farthest point over all
            // outlines and capsules at once, so a concave polygon or one with holes is measured as
            // its convex hull; Unity measures against the collider's actual outline, so depth and
            // normal can differ for such shapes.
            Vector2 centerLine = B.Center - A.Center;
            centerLine = centerLine.sqrMagnitude > 1e-12f ? centerLine.normalized : Vector2.up;
            List<Vector2> axes = new List<Vector2>();
            axes.Add(centerLine);
            // Above 256 vertices and capsules in total, only the centre line is tried. Taking the
            // minimum over fewer axes can only leave the depth equal or larger. Unity applies no
            // such cap.
            if (A.VertexCount + B.VertexCount <= 256)
            {
                A.AddEdgeNormals(axes);
                B.AddEdgeNormals(axes);
            }
            float best = float.PositiveInfinity;
            normal = centerLine;
            foreach (Vector2 axis in axes)
            {
                Vector2 n = Vector2.Dot(axis, centerLine) < 0f ? -axis : axis;
                float depth = Vector2.Dot(A.Support(n) - B.Support(-n), n);
                if (depth < best)
                {
                    best = depth;
                    normal = n;
                }
            }
            pointA = A.Support(normal);
            pointB = pointA - normal * best;
            return best;
        }

        private int VertexCount
        {
            get
            {
                int count = capsules.Count;
                foreach (Vector2[] poly in polygons)
                {
                    count += poly.Length;
                }
                return count;
            }
        }

        private void AddEdgeNormals(List<Vector2> axes)
        {
            foreach (Vector2[] poly in polygons)
            {
                int n = poly.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    Vector2 e = poly[i] - poly[j];
                    if (e.sqrMagnitude > 1e-12f)
                    {
                        axes.Add(new Vector2(-e.y, e.x).normalized);
                    }
                }
            }
        }

        internal Vector2 Support(Vector2 n)
        {
            float best = float.NegativeInfinity;
            Vector2 result = Vector2.zero;
            foreach (Vector2[] poly in polygons)
            {
                foreach (Vector2 p in poly)
                {
                    float d = Vector2.Dot(p, n);
                    if (d > best)
                    {
                        best = d;
                        result = p;
                    }
                }
            }
            foreach (Capsule c in capsules)
            {
                Vector2 p = Vector2.Dot(c.a, n) >= Vector2.Dot(c.b, n) ? c.a : c.b;
                p += n * c.r;
                float d = Vector2.Dot(p, n);
                if (d > best)
                {
                    best = d;
                    result = p;
                }
            }
            return result;
        }

        internal Vector2 Center
        {
            get
            {
                Vector2 min;
                Vector2 max;
                GetAabb(out min, out max);
                return (min + max) * 0.5f;
            }
        }

        private bool AnyInteriorPointIn(Shape2D other)
        {
            foreach (Vector2[] poly in polygons)
            {
                if (poly.Length > 0 && other.Contains(poly[0]))
                {
                    return true;
                }
            }
            foreach (Capsule c in capsules)
            {
                if (other.Contains(c.a))
                {
                    return true;
                }
            }
            return false;
        }

        private List<Capsule> Primitives()
        {
            List<Capsule> list = new List<Capsule>(capsules);
            foreach (Vector2[] poly in polygons)
            {
                int n = poly.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    list.Add(new Capsule(poly[j], poly[i], 0f));
                }
            }
            return list;
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        internal static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len2 = Vector2.Dot(ab, ab);
            if (len2 < 1e-12f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2);
            return a + ab * t;
        }

        private static void SegmentSegment(Vector2 p1, Vector2 q1, Vector2 p2, Vector2 q2, out Vector2 c1, out Vector2 c2)
        {
            Vector2 d1 = q1 - p1;
            Vector2 d2 = q2 - p2;
            float denom = Cross(d1, d2);
            if (Mathf.Abs(denom) > 1e-9f)
            {
                Vector2 r = p2 - p1;
                float s = Cross(r, d2) / denom;
                float u = Cross(r, d1) / denom;
                if (s >= 0f && s <= 1f && u >= 0f && u <= 1f)
                {
                    c1 = c2 = p1 + d1 * s;
                    return;
                }
            }
            // No crossing: the nearest pair involves an endpoint.
            Vector2 bestA = p1;
            Vector2 bestB = ClosestOnSegment(p2, q2, p1);
            float best = (bestB - bestA).sqrMagnitude;
            Vector2 cand = ClosestOnSegment(p2, q2, q1);
            float d = (cand - q1).sqrMagnitude;
            if (d < best)
            {
                best = d;
                bestA = q1;
                bestB = cand;
            }
            cand = ClosestOnSegment(p1, q1, p2);
            d = (cand - p2).sqrMagnitude;
            if (d < best)
            {
                best = d;
                bestA = cand;
                bestB = p2;
            }
            cand = ClosestOnSegment(p1, q1, q2);
            d = (cand - q2).sqrMagnitude;
            if (d < best)
            {
                bestA = cand;
                bestB = q2;
            }
            c1 = bestA;
            c2 = bestB;
        }
    }
}
