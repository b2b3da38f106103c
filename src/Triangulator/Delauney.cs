using System;
using System.Collections.Generic;
using Triangulator.Geometry;

namespace Triangulator
{
    public class Delauney
    {

        //Vertex is the vertices of the points to triangulate
        public static List<Triangle> Triangulate(List<Point> Vertex)
        {
            int nv = Vertex.Count;
            if (nv < 3) { throw new ArgumentException("Need at least three vertices for triangulation"); }
            int max_edges = 4 * nv;

            // Find the maximum and minimum vertex bounds. This is to allow calculation of the bounding triangle
            double xmin = Vertex[0].X;
            double ymin = Vertex[0].Y;
            double xmax = xmin;
            double ymax = ymin;
            for (int i = 1; i < nv; i++)
            {
                if (Vertex[i].X < xmin) { xmin = Vertex[i].X; }
                if (Vertex[i].X > xmax) { xmax = Vertex[i].X; }
                if (Vertex[i].Y < ymin) { ymin = Vertex[i].Y; }
                if (Vertex[i].Y > ymax) { ymax = Vertex[i].Y; }
            }
            double dx = xmax - xmin;
            double dy = ymax - ymin;
            double dmax = (dx > dy) ? dx : dy;
            double xmid = (xmax + xmin) * 0.5;
            double ymid = (ymax + ymin) * 0.5;


            // Set up the supertriangle
            // This is a triangle which encompasses all the sample points.
            // The supertriangle coordinates are added to the end of the
            // vertex list. The supertriangle is the first triangle in
            // the triangle list.
            Vertex.Add(new Point((xmid - 2.0 * dmax), (ymid - dmax)));
            Vertex.Add(new Point(xmid, (ymid + 2.0 * dmax)));
            Vertex.Add(new Point((xmid + 2.0 * dmax), (ymid - dmax)));
            List<Triangle> Triangles = new List<Triangle>();
            Triangles.Add(new Triangle(nv, nv + 1, nv + 2));


            // Include each point one at a time into the existing mesh
            for (int i = 0; i < nv; i++)
            {
                List<Edge> Edges = new List<Edge>();


                // Set up the edge buffer.
                // If the point (Vertex[i].x,Vertex[i].y) lies inside the circumcircle then the
                // three edges of that triangle are added to the edge buffer and the triangle is
                // removed from list.
                for (int j = 0; j < Triangles.Count; j++)
                {
                    if (InCircle(Vertex[i], Vertex[Triangles[j].p1], Vertex[Triangles[j].p2], Vertex[Triangles[j].p3]))
                    {
                        Edges.Add(new Edge(Triangles[j].p1, Triangles[j].p2));
                        Edges.Add(new Edge(Triangles[j].p2, Triangles[j].p3));
                        Edges.Add(new Edge(Triangles[j].p3, Triangles[j].p1));
                        Triangles.RemoveAt(j);
                        j--;
                        continue;
                    }
                }

                if (i >= nv) continue; //Skip the supertriangle


                /*
                Delete all duplicate edges:
                If two triangles share an edge, then that edge is added to the edge buffer twice
                as described above. These common edges should be removed as the triangles are not
                Delaunay. In fact, any edge which occurs more than once in the edge buffer should
                be removed, not just duplicate edges.
                Edges which are not duplicated in the edge buffer determine triangles which
                are Delaunay with respect to the data points. 
                 */
                for (int m = Edges.Count - 2; m >= 0; m--)
                {
                    for (int n = Edges.Count - 1; n >= m + 1; n--)
                    {
                        if (Edges[m].Equals(Edges[n]))
                        {
                            Edges.RemoveAt(n);
                            Edges.RemoveAt(m);
                            n--;
                        }
                        else continue;
                    }
                }
                // Form new triangles for the current point
                // Skipping over any tagged edges.
                // All edges are arranged in clockwise order.
                for (int j = 0; j < Edges.Count; j++)
                {
                    if (Triangles.Count >= max_edges) throw new ApplicationException("Exceeded maximum edges");
                    Triangles.Add(new Triangle(Edges[j].p1, Edges[j].p2, i));
                }
                Edges.Clear();
                Edges = null;

            }



            /*
             Remove triangles with supertriangle vertices
             These are triangles which have a vertex number greater than NV
             */
            for (int i = Triangles.Count - 1; i >= 0; i--)
            {
                if (Triangles[i].p1 >= nv || Triangles[i].p2 >= nv || Triangles[i].p3 >= nv)
                {
                    Triangles.RemoveAt(i);
                }
            }

            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Triangles.TrimExcess();

            return Triangles;
        }
        /*
         This returns TRUE if the point (xp,yp) lies inside the circumcircle
         made up by points (x1,y1) (x2,y2) (x3,y3)
         NOTE: A point on the edge is inside the circumcircle
         */
        private static bool InCircle(Point p, Point p1, Point p2, Point p3)
        {
            if (Math.Abs(p1.Y - p2.Y) < double.Epsilon && Math.Abs(p2.Y - p3.Y) < double.Epsilon)
            {
                return false;
            }
            double xc, yc;
            double m1, m2, mx1, mx2, my1, my2;

            double dx, dy, rsqr, drsqr;

            if (Math.Abs(p2.Y - p1.Y) < double.Epsilon)
            {
                m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
                mx2 = (p2.X + p3.X) * 0.5;
                my2 = (p2.Y + p3.Y) * 0.5;
                //Calculate CircumCircle centre and radius
                xc = (p2.X + p1.X) * 0.5;
                yc = m2 * (xc - mx2) + my2;
            }
            else if (Math.Abs(p3.Y - p2.Y) < double.Epsilon)
            {
                m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
                mx1 = (p1.X + p2.X) * 0.5;
                my1 = (p1.Y + p2.Y) * 0.5;
                //Calculate CircumCircle centre And radius
                xc = (p3.X + p2.X) * 0.5;
                yc = m1 * (xc - mx1) + my1;
            }
            else
            {
                m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
                m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
                mx1 = (p1.X + p2.X) * 0.5;
                mx2 = (p2.X + p3.X) * 0.5;
                my1 = (p1.Y + p2.Y) * 0.5;
                my2 = (p2.Y + p3.Y) * 0.5;
                //Calculate CircumCircle centre And radius
                xc = (m1 * mx1 - m2 * mx2 + my2 - my1) / (m1 - m2);
                yc = m1 * (xc - mx1) + my1;
            }

            dx = p2.X - xc;
            dy = p2.Y - yc;
            rsqr = dx * dx + dy * dy;

            dx = p.X - xc;
            dy = p.Y - yc;
            drsqr = dx * dx + dy * dy;

            return (drsqr <= rsqr);
        }

    }
}
