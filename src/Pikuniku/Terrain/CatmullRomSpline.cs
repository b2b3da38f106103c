/*
 * Evaluates a Catmull-Rom curve through a point list. A fractional t picks the segment between
 * points floor(t) and ceil(t), and the outer control points are pushed along their neighbour
 * tangents by the block's per-point extrusion.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Terrain {
	public static class CatmullRomSpline {
		public static Vector2 GetPosition(IList<Vector2> list, float t, VertexBlock block) {
			var prev = Mathf.FloorToInt(t);
			var next = Mathf.CeilToInt(t);

			var prevPrev = Clamp(list, prev - 1);
			var nextNext = Clamp(list, next + 1);

			var p0 = list[prevPrev] + block.GetTangent(prev, prevPrev) * block.GetExtrusion(prev);
			var p1 = list[prev];
			var p2 = list[next];
			var p3 = list[nextNext] + block.GetTangent(next, nextNext) * block.GetExtrusion(next);

			// Only the fractional part is passed on, so t = 2.3 uses points 2 and 3 at 0.3.
			return GetPosition(t - prev, p0, p1, p2, p3);
		}

		private static int Clamp(IList<Vector2> list, int i) {
			if (i < 0)
				i = 0;
			else if (i > list.Count - 1)
				i = list.Count - 1;

			return i;
		}

		/// <summary>
		/// With this standard polynomial form, t = 0 yields p1 and t = 1 yields p2.
		/// </summary>
		public static Vector2 GetPosition(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
			var a = 2 * p1;
			var b = p2 - p0;
			var c = 2 * p0 - 5 * p1 + 4 * p2 - p3;
			var d = -p0 + 3 * p1 - 3 * p2 + p3;

			var pos = 0.5f * (a + b * t + c * t * t + d * t * t * t);

			return pos;
		}
	}
}
