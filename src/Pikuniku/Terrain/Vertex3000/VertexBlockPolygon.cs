/*
 * Builds an outline from the block's own transform and its child transforms, taken as a closed
 * loop. Each edge is sampled about every Distance units, and every sample gets that edge's normal.
 * With ExecuteInEditMode, moving any point rebuilds through the parent Vertex3000.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Terrain.Vertex3000 {
	[ExecuteInEditMode]
	public class VertexBlockPolygon : VertexBlock {
		[Header("Points")] [ReadOnly] public Transform[] Points;
		[Range(0.01f, 1)] public float Distance = 0.1f;
		public bool FixedCorners = true;

		[ExposeInEditor(RuntimeOnly = false)]
		public override void Create() {
			Points = GetComponentsInChildren<Transform>();
			var vertices = new List<Vector2>();
			var normals = new List<Vector2>();

			for (var a = 0; a < Points.Length; a++) {
				var nextIndex = (a + 1) % Points.Length;

				var pointA = (Vector2) Points[a].transform.position;
				var pointB = (Vector2) Points[nextIndex].transform.position;

				// Crossing with the back axis turns the edge direction a quarter turn
				// counter-clockwise, so an edge running +x gets normal +y.
				var normal = (Vector2) Vector3.Cross((pointB - pointA).normalized, Vector3.back);

				// A 1-unit edge with Distance 0.3 rounds to 3 samples, at 0, 1/3 and 2/3; its end
				// point belongs to the next edge.
				var count = Mathf.RoundToInt(Vector2.Distance(pointA, pointB) / Distance);

				for (var b = 0; b < count; b++) {
					var point = Vector2.Lerp(pointA, pointB, b / (float) count);

					vertices.Add(point);
					normals.Add(normal);
				}

				// A zero normal makes Force leave this last sample of the edge in place.
				if (FixedCorners)
					normals[normals.Count - 1] = Vector2.zero;
			}

			Vertices = vertices.ToArray();
			Normals = normals.ToArray();
		}

		private void Update() {
			for (var a = 0; a < Points.Length; a++) {
				if (Points[a].transform.hasChanged) {
					Points[a].transform.hasChanged = false;
					transform.parent.GetComponent<Vertex3000>().Create();
				}
			}
		}
	}
}
