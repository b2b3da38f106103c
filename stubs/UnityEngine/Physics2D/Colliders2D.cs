// Stand-in for UnityEngine.BoxCollider2D, CircleCollider2D, PolygonCollider2D and EdgeCollider2D: their shapes placed by the Transform (position, rotation, lossyScale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }

        internal override void BuildShape(Shape2D shape)
        {
            Vector2 h = size * 0.5f;
            Vector2[] corners = new Vector2[]
            {
                ToWorld(offset + new Vector2(-h.x, -h.y)),
                ToWorld(offset + new Vector2(h.x, -h.y)),
                ToWorld(offset + new Vector2(h.x, h.y)),
                ToWorld(offset + new Vector2(-h.x, h.y))
            };
            shape.polygons.Add(corners);
            if (edgeRadius > 0f)
            {
                for (int i = 0, j = 3; i < 4; j = i++)
                {
                    shape.capsules.Add(new Shape2D.Capsule(corners[j], corners[i], edgeRadius));
                }
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void BuildShape(Shape2D shape)
        {
            Vector2 c = ToWorld(offset);
            shape.capsules.Add(new Shape2D.Capsule(c, c, radius * WorldScaleMax));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> paths = new List<Vector2[]>
        {
            new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                int count = Math.Max(0, value);
                while (paths.Count > count)
                {
                    paths.RemoveAt(paths.Count - 1);
                }
                while (paths.Count < count)
                {
                    paths.Add(new Vector2[0]);
                }
            }
        }

        // The first path.
        public Vector2[] points
        {
            get { return paths.Count > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0]; }
            set
            {
                if (paths.Count == 0)
                {
                    paths.Add(new Vector2[0]);
                }
                paths[0] = value == null ? new Vector2[0] : (Vector2[])value.Clone();
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= paths.Count)
            {
                pathCount = index + 1;
            }
            paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
        }

        public void SetPath(int index, List<Vector2> points)
        {
            SetPath(index, points == null ? null : points.ToArray());
        }

        public int GetTotalPointCount()
        {
            int total = 0;
            foreach (Vector2[] path in paths)
            {
                total += path.Length;
            }
            return total;
        }

        internal override void BuildShape(Shape2D shape)
        {
            foreach (Vector2[] path in paths)
            {
                if (path.Length < 3)
                {
                    continue;
                }
                Vector2[] world = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++)
                {
                    world[i] = ToWorld(offset + path[i]);
                }
                shape.polygons.Add(world);
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public float edgeRadius { get; set; }

        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null || value.Length < 2 ? new Vector2[] { Vector2.zero, Vector2.zero } : (Vector2[])value.Clone(); }
        }

        internal override void BuildShape(Shape2D shape)
        {
            Vector2 previous = ToWorld(offset + m_Points[0]);
            for (int i = 1; i < m_Points.Length; i++)
            {
                Vector2 current = ToWorld(offset + m_Points[i]);
                shape.capsules.Add(new Shape2D.Capsule(previous, current, edgeRadius));
                previous = current;
            }
        }
    }
}
