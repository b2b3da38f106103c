/*
 * Holds three indices into a vertex list; the triangulator creates and reads them.
 */
namespace Triangulator.Geometry
{
    public struct Triangle
    {
        public int p1, p2, p3;
        
        public Triangle(int point1, int point2, int point3)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;
        }
    }
}
