/*
 * Maps a distance along a chain of transforms to a position. Start stores the running length up to
 * each node and the total. GetPosition finds the segment containing the distance by binary search
 * and interpolates along it, optionally shifted sideways. Distances must be computed before
 * GetPosition is called.
 */
using System;
using UnityEngine;

namespace Pikuniku.Worm {
	[ExecuteInEditMode]
	public class WormPath : MonoBehaviour {
		[Header("Path")] public Transform[] Path;
		private float[] Distances;
		[ReadOnly] public float MaxDistance;

		private void Start() {
			CalculateDistances();
		}

		private void CalculateDistances() {
			var accumulate = 0f;
			Distances = new float[Path.Length];
			Distances[0] = 0;

			for (var a = 1; a < Distances.Length; a++) {
				Distances[a] = accumulate + Vector3.Distance(Path[a - 1].position, Path[a].position);
				accumulate = Distances[a];
			}

			MaxDistance = accumulate;
		}

		private int Find(float distance) {
			var index = Array.BinarySearch(Distances, distance);
			if (index >= 0) return index;

			// A miss yields the complement of the first larger entry, which is the node ending the
			// segment.
			index = ~index;
			return index;
		}

		public Vector3 GetPosition(float distance, float offset = 0) {
			if (distance < 0)
				distance += MaxDistance;

			// Distances wrap around the path, so -1 on a 10-long path becomes 9.
			distance %= MaxDistance;

			var index = Find(distance);

			if (index == 0)
				index = 1;

			var iA = index - 1;
			var iB = index;

			var tangent = Orthogonal2D(Path[iA].position, Path[iB].position);

			var a = Path[iA].position;
			var b = Path[iB].position;

			var n = (b - a).normalized;

			// Both ends move inward by half the offset's size, then the point shifts by offset
			// along the segment's left-hand perpendicular. For nodes (0,0), (4,0), (4,3) at
			// distance 5 with no offset, segment 1–2 at fraction 1/3 gives (4,1).
			a += n * Mathf.Abs(offset) / 2f;
			b -= n * Mathf.Abs(offset) / 2f;

			var position = (distance - Distances[iA]) / (Distances[iB] - Distances[iA]) * (b - a) + a + tangent * offset;

			return position;
		}

		private void OnDrawGizmos() {
			if (Path.Length == 0)
				return;

			for (var a = 0; a < Path.Length - 1; a++) {
				var from = Path[a].position;
				var to = Path[a + 1].position;

				Debug.DrawLine(from, to, Color.red);

				Gizmos.color = Color.red;
				Gizmos.DrawWireSphere(to, 0.25f);
			}
		}

		public Vector3 Orthogonal2D(Vector3 a, Vector3 b) {
			var direction = a - b;
			var cross = Vector3.Cross(direction, Vector3.forward);
			cross.Normalize();
			return cross;
		}
	}
}
