/*
 * Turns a simple polygon (its outline points in order, either winding) into a flat mesh by ear
 * clipping. The mesh keeps the points as its vertices (z = 0). Its triangles wind counter-clockwise
 * in the xy plane; flip winds them clockwise, the side a camera looking down +z draws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Terrain.Vertex3000 {
	public static class Triangulator {
		private const float Epsilon = 1e-5f;

		public static Mesh CreateMesh(Vector2[] points, bool flip) {
			var vertices = new Vector3[points.Length];
			for (var a = 0; a < points.Length; a++)
				vertices[a] = new Vector3(points[a].x, points[a].y, 0f);

			var triangles = Triangulate(points);

			if (flip) {
				for (var a = 0; a < triangles.Length; a += 3) {
					var swap = triangles[a + 1];
					triangles[a + 1] = triangles[a + 2];
					triangles[a + 2] = swap;
				}
			}

			var mesh = new Mesh();
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.RecalculateBounds();
			return mesh;
		}

		// Indices of counter-clockwise triangles covering the polygon, three per triangle.
		public static int[] Triangulate(Vector2[] points) {
			var result = new List<int>();
			var n = points.Length;
			if (n < 3)
				return result.ToArray();

			// Walk the outline counter-clockwise whatever its winding.
			var ccw = SignedArea(points) >= 0f;
			var indices = new List<int>(n);
			for (var a = 0; a < n; a++)
				indices.Add(ccw ? a : n - 1 - a);

			var cursor = 0;
			var misses = 0;
			while (indices.Count > 3) {
				var count = indices.Count;
				if (cursor >= count)
					cursor = 0;

				var prev = indices[(cursor + count - 1) % count];
				var cur = indices[cursor];
				var next = indices[(cursor + 1) % count];

				if (IsEar(points, indices, prev, cur, next)) {
					result.Add(prev);
					result.Add(cur);
					result.Add(next);
					indices.RemoveAt(cursor);
					misses = 0;
					continue;
				}

				cursor++;
				misses++;
				if (misses < count)
					continue;

				// A full round without an ear: drop a point lying on the line of its neighbours
				// (it adds no area), or else clip the first corner so the loop always ends.
				misses = 0;
				var flat = -1;
				for (var a = 0; a < count && flat < 0; a++) {
					if (IsFlat(points[indices[(a + count - 1) % count]], points[indices[a]], points[indices[(a + 1) % count]]))
						flat = a;
				}

				if (flat >= 0) {
					indices.RemoveAt(flat);
				}
				else {
					result.Add(indices[count - 1]);
					result.Add(indices[0]);
					result.Add(indices[1]);
					indices.RemoveAt(0);
				}
			}

			if (!IsFlat(points[indices[0]], points[indices[1]], points[indices[2]])) {
				result.Add(indices[0]);
				result.Add(indices[1]);
				result.Add(indices[2]);
			}

			return result.ToArray();
		}

		public static float SignedArea(Vector2[] points) {
			var area = 0f;
			for (int a = points.Length - 1, b = 0; b < points.Length; a = b++)
				area += points[a].x * points[b].y - points[b].x * points[a].y;
			return area * 0.5f;
		}

		// z of (b - a) × (c - b): positive when a, b, c turn left.
		private static float Cross(Vector2 a, Vector2 b, Vector2 c) {
			return (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
		}

		private static float Tolerance(Vector2 a, Vector2 b, Vector2 c) {
			return Epsilon * ((b - a).sqrMagnitude + (c - b).sqrMagnitude);
		}

		private static bool IsFlat(Vector2 a, Vector2 b, Vector2 c) {
			return Mathf.Abs(Cross(a, b, c)) <= Tolerance(a, b, c);
		}

		private static bool IsEar(Vector2[] points, List<int> indices, int prev, int cur, int next) {
			var a = points[prev];
			var b = points[cur];
			var c = points[next];

			var tolerance = Tolerance(a, b, c);
			if (Cross(a, b, c) <= tolerance)
				return false;

			// No other point may lie inside the corner's triangle or on its edges.
			for (var i = 0; i < indices.Count; i++) {
				var index = indices[i];
				if (index == prev || index == cur || index == next)
					continue;

				var p = points[index];
				if (p == a || p == b || p == c)
					continue;

				if (Cross(a, b, p) >= -tolerance && Cross(b, c, p) >= -tolerance && Cross(c, a, p) >= -tolerance)
					return false;
			}

			return true;
		}
	}
}
