/*
 * Builds a rectangular outline of Size centred on the block's world position, walking the top,
 * right, bottom and left edges clockwise, each with its outward normal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Terrain.Vertex3000 {
	public class VertexBlockBox : VertexBlock {
		[Header("Box")] public Vector2 Size;
		[Range(0.01f, 1)] public float Distance = 0.1f;

		public override void Create() {
			var vertices = new List<Vector2>();
			var normals = new List<Vector2>();

			var origin = (Vector2) transform.position;

			var n = Size / 2;

			var topLeft = origin + Vector2.up * n.y + Vector2.left * n.x;
			var topRight = origin + Vector2.up * n.y + Vector2.right * n.x;
			var bottomLeft = origin + Vector2.down * n.y + Vector2.left * n.x;
			var bottomRight = origin + Vector2.down * n.y + Vector2.right * n.x;

			var division = Size / Distance;

			// Each edge stops short of its end corner, which the next edge starts on, so every
			// corner appears once. With Size.x 1 and Distance 0.3, division is about 3.33 and the
			// top edge gets samples at 0, 0.3, 0.6 and 0.9.
			for (var a = 0; a < division.x; a++) {
				vertices.Add(Vector2.Lerp(topLeft, topRight, a / division.x));
				normals.Add(Vector2.up);
			}

			for (var a = 0; a < division.y; a++) {
				vertices.Add(Vector2.Lerp(topRight, bottomRight, a / division.y));
				normals.Add(Vector2.right);
			}

			for (var a = 0; a < division.x; a++) {
				vertices.Add(Vector2.Lerp(bottomRight, bottomLeft, a / division.x));
				normals.Add(Vector2.down);
			}

			for (var a = 0; a < division.y; a++) {
				vertices.Add(Vector2.Lerp(bottomLeft, topLeft, a / division.y));
				normals.Add(Vector2.left);
			}

			Vertices = vertices.ToArray();
			Normals = normals.ToArray();
		}
	}
}
