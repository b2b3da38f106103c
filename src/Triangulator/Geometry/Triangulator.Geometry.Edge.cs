/*
 * An undirected edge between two vertex indices. The triangulator uses it to spot edges shared by
 * two triangles.
 */
using System;

namespace Triangulator.Geometry
{
    public class Edge : IEquatable<Edge>
    {
        public int p1, p2;

        public Edge(int point1, int point2)
        {
            p1 = point1;
            p2 = point2;
        }
        public Edge() : this(0, 0) { }
        public bool Equals(Edge other)
        {
            // For example, (3, 7) equals (7, 3).
            return ((p1 == other.p2 && p2 == other.p1) || (p1 == other.p1 && p2 == other.p2));
        }

    }
}
