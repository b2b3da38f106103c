/*
 * The line geometry part of DelaunayTriangle: where the line through a probe and a point meets the
 * line through the two other probes.
 */
using UnityEngine;

namespace Pikuniku.ColourProbe
{
	public partial class DelaunayTriangle
	{
		// Intersection of the line through lineStart and linePoint with the line through edgeStart
		// and edgeEnd. When the lines are parallel (or lineStart and linePoint coincide) there is
		// none: the result is false and the point is the edge's midpoint, so that a point sitting on
		// a probe still measures a non-zero length to the opposite edge.
		public static bool LineIntersectionPoint(Vector2 lineStart, Vector2 linePoint, Vector2 edgeStart, Vector2 edgeEnd, out Vector2 intersection)
		{
			Vector2 r = linePoint - lineStart;
			Vector2 s = edgeEnd - edgeStart;
			float denominator = r.x * s.y - r.y * s.x;

			if (Mathf.Abs(denominator) <= 1e-12f)
			{
				intersection = (edgeStart + edgeEnd) * 0.5f;
				return false;
			}

			Vector2 q = edgeStart - lineStart;
			float t = (q.x * s.y - q.y * s.x) / denominator;
			intersection = lineStart + r * t;
			return true;
		}
	}
}
