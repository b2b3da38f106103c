/*
 * Joins three colour probes from triangulation output into a triangle that tests whether a point
 * lies inside and estimates a colour at a point. Each probe's colour is weighted by how close the
 * point is to that probe.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pikuniku.ColourProbe
{
	[System.Serializable]
	public partial class DelaunayTriangle
	{
		public ColourProbe Probe1;
		public ColourProbe Probe2;
		public ColourProbe Probe3;

		public DelaunayTriangle(Triangulator.Geometry.Triangle triangle, List<Triangulator.Geometry.Point> vertices)
		{
			// Each vertex must be a Point<ColourProbe>; any other point type makes the cast null,
			// and reading Attribute then throws.
			Probe1 = (vertices[triangle.p1] as Triangulator.Geometry.Point<ColourProbe>).Attribute;
			Probe2 = (vertices[triangle.p2] as Triangulator.Geometry.Point<ColourProbe>).Attribute;
			Probe3 = (vertices[triangle.p3] as Triangulator.Geometry.Point<ColourProbe>).Attribute;
		}

		public bool IsPointInside(Vector2 point)
		{
			return IsPointInside(point, Probe1, Probe2, Probe3);
		}

		public Color GetColour(Vector2 point)
		{
			// Each weight is 1 - d / l, where d is the distance from the point to a probe and l is
			// the length from that probe through the point to the opposite edge. At the centroid
			// every d / l is 2/3, so each colour gets weight 1/3.
			float d1 = Vector2.Distance(point, Probe1);
			float d2 = Vector2.Distance(point, Probe2);
			float d3 = Vector2.Distance(point, Probe3);

			Vector2 p1;
			LineIntersectionPoint(Probe1, point, Probe2, Probe3, out p1);
			float l1 = Vector2.Distance(Probe1, p1);

			Vector2 p2;
			LineIntersectionPoint(Probe2, point, Probe1, Probe3, out p2);
			float l2 = Vector2.Distance(Probe2, p2);

			Vector2 p3;
			LineIntersectionPoint(Probe3, point, Probe1, Probe2, out p3);
			float l3 = Vector2.Distance(Probe3, p3);

			Color c1 = Probe1;
			Color c2 = Probe2;
			Color c3 = Probe3;

			// The three-argument Color constructor leaves alpha at 1, and the channels are not
			// clamped.
			return new Color(
				c1.r * (1 - d1 / l1) + c2.r * (1 - d2 / l2) + c3.r * (1 - d3 / l3),
				c1.g * (1 - d1 / l1) + c2.g * (1 - d2 / l2) + c3.g * (1 - d3 / l3),
				c1.b * (1 - d1 / l1) + c2.b * (1 - d2 / l2) + c3.b * (1 - d3 / l3)
			);
		}

		private float Sign(Vector2 p1, Vector2 p2, Vector2 p3)
		{
			// The sign shows which side of the line through p2 and p3 the point p1 is on; zero
			// means p1 lies on that line.
			return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
		}


		private bool IsPointInside(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
		{
			bool b1 = Sign(pt, v1, v2) < 0.0f;
			bool b2 = Sign(pt, v2, v3) < 0.0f;
			bool b3 = Sign(pt, v3, v1) < 0.0f;

			// The point is inside when all three edges agree in sign, which holds for either
			// vertex winding.
			return ((b1 == b2) && (b2 == b3));
		}
	}
}
