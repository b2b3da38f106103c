/*
 * Builds a closed terrain mesh from editable points, triangulated into the mesh filter with an
 * optional polygon collider. Each point stays a corner or, when its Smooths flag is set, becomes
 * samples of a Catmull-Rom segment to the next point. Points, Extrusions and Smooths are parallel
 * lists read at the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using Pikuniku.Terrain;
using Sirenix.OdinInspector;

namespace Pikuniku.Terrain {
	using Triangulator = Pikuniku.Terrain.Vertex3000.Triangulator;
	public class VertexBlock : MonoBehaviour {
		//Editor
		public float SnapSize;
		public List<Vector2> Points;
		public List<float> Extrusions;
		public List<bool> Smooths;

		//Object
		[Header("Object")] public bool FlipMesh = true;
		public bool CreateCollider = true;

		//Size
		[Header("Size")] [Range(0.05f, 1)] public float NodeSize = 0.1f;
		[Space] [Range(0.01f, 1)] public float Step = 0.1f;

		private void Start() { }

		public Vector2 GetNormal(int i) {
			// Neighbours wrap around the loop, and the normal is perpendicular to the chord from
			// the previous point to the next.
			var i1 = i == 0 ? Points.Count - 1 : (i - 1) % Points.Count;
			var i3 = (i + 1) % Points.Count;

			if (i < 0)
				i = 0;
			else if (i > Points.Count - 1)
				i = Points.Count - 1;

			var p1 = Points[i1];
			var p2 = Points[i];
			var p3 = Points[i3];

			var normal = (Vector2) Vector3.Cross((p3 - p1).normalized, Vector3.back);

			return normal;
		}

		public float GetExtrusion(int i) {
			if (i < 0)
				i = 0;
			else if (i > Points.Count - 1)
				i = Points.Count - 1;

			return Extrusions[i];
		}

		public Vector2 GetTangent(int i, int j) {
			if (i < 0)
				i = 0;
			else if (i > Points.Count - 1)
				i = Points.Count - 1;

			if (j < 0)
				j = 0;
			else if (j > Points.Count - 1)
				j = Points.Count - 1;

			return (Points[j] - Points[i]).normalized;
		}

		[ExposeInEditor(RuntimeOnly = false)]
		public void CreateMesh() {
			var positions = new List<Vector2>();
			var vertices = new List<Vector2>();

			for (var a = 0; a < Points.Count; a++)
				vertices.Add(Points[a]);

			// The first two points are repeated at the end so that the segment from the last point
			// back to the first has a next and a next-next point.
			vertices.Add(Points[0]);
			vertices.Add(Points[1]);

			for (var a = 0; a < Points.Count; a++) {
				if (Smooths[a]) {
					var t = 0f;

					// A Step of 0.25 gives four samples, at a, a+0.25, a+0.5 and a+0.75; the next
					// point supplies the segment's end.
					while (t < 1) {
						positions.Add(CatmullRomSpline.GetPosition(vertices, a + t, this));
						t += Step;
					}
				}
				else
					positions.Add(Points[a]);
			}

			var mesh = Triangulator.CreateMesh(positions.ToArray(), FlipMesh);
			var meshFilter = transform.GetOrAddComponent<MeshFilter>();
			meshFilter.mesh = mesh;

			if (CreateCollider) {
				var collider = transform.GetOrAddComponent<PolygonCollider2D>();
				PolygonColliderForMeshes.CreateFromMesh(mesh, collider, 1000);
			}
		}
	}
}
