/*
 * Circular influence read by VertexBlock.Force: Radius bounds it and signed Strength scales it.
 * Moving it while selected rebuilds the parent Vertex3000, and its gizmo is red for positive
 * Strength and blue otherwise.
 */
using UnityEngine;

namespace Pikuniku.Terrain.Vertex3000 {
	public class VertexModifier : MonoBehaviour {
		[Range(0.25f, 3)] public float Radius = 1;
		[Range(-10, 10)] public float Strength = 1;
		
		public void OnDrawGizmosSelected() {
			if (transform.hasChanged) {
				transform.parent.GetComponent<Vertex3000>().Create();
				transform.hasChanged = false;
			}
		}

		public void OnDrawGizmos() {
			Gizmos.color = Strength > 0 ? Color.red : Color.blue;
			Gizmos.DrawWireSphere(transform.position, Radius);
			Gizmos.DrawSphere(transform.position, 0.1f);
		}
	}
}
