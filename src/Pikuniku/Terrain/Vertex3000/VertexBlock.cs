/*
 * Base for editor-built terrain outlines. A subclass's Create fills Vertices and matching Normals.
 * Modify displaces each vertex along its normal by the summed pull of circular modifiers, writing
 * ModifiedVertices. CreateMesh triangulates that displaced outline into Object's mesh filter and
 * optional polygon collider. The steps must run in the order Create, Modify, CreateMesh, because
 * each reads arrays the previous one writes.
 */
using UnityEngine;

namespace Pikuniku.Terrain.Vertex3000 {
	public abstract class VertexBlock : MonoBehaviour {
		[HideInInspector] public Vector2[] Vertices;
		[HideInInspector] public Vector2[] Normals;
		[HideInInspector] public Vector2[] ModifiedVertices;
		[Header("Object")] public GameObject Object;
		public bool FlipMesh = true;
		public bool CreateCollider = true;
		[Space] public bool DrawNormals;

		public abstract void Create();

		/// <summary>
		/// Vertices and Normals must be the same length; an empty modifier array leaves every
		/// vertex unchanged.
		/// </summary>
		public void Modify(VertexModifier[] modifiers) {
			ModifiedVertices = new Vector2[Vertices.Length];

			for (var a = 0; a < ModifiedVertices.Length; a++)
				ModifiedVertices[a] = Vertices[a] + TotalForce(Vertices[a], Normals[a], modifiers);
		}

		private Vector2 TotalForce(Vector2 vertex, Vector2 normal, VertexModifier[] modifiers) {
			var output = Vector2.zero;

			foreach (var modifier in modifiers)
				output += Force(vertex, normal, modifier);

			return output;
		}

		/// <summary>
		/// Moves the vertex along its normal by its distance back to the circle edge opposite the
		/// normal. That distance is scaled by a linear falloff from Strength at the centre to zero
		/// at Radius, so a vertex at the centre of a radius-2, strength-1 modifier moves 2 units. A
		/// zero normal gives no movement.
		/// </summary>
		private Vector2 Force(Vector2 vertex, Vector2 normal, VertexModifier modifier) {
			if (modifier.Strength == 0)
				return Vector2.zero;

			var point = vertex;
			var center = (Vector2) modifier.transform.position;

			var distance = Vector2.Distance(point, center);

			if (distance >= modifier.Radius)
				return Vector2.zero;

			var vector = center - point;
			var dot = Vector2.Dot(vector, normal);
			var intersection = point + normal * dot;

			var interDistance = Vector2.Distance(center, intersection);
			var x = Mathf.Sqrt(modifier.Radius * modifier.Radius - interDistance * interDistance);
			var distanceToIntersectionProjected2 = x - dot;

			var force = (1 - distance / modifier.Radius) * modifier.Strength;

			return normal * (distanceToIntersectionProjected2 * force);
		}

		public void CreateMesh() {
			var mesh = Triangulator.CreateMesh(ModifiedVertices, FlipMesh);
			var meshFilter = Object.transform.GetOrAddComponent<MeshFilter>();
			meshFilter.mesh = mesh;

			if (CreateCollider) {
				var collider = Object.transform.GetOrAddComponent<PolygonCollider2D>();
				PolygonColliderForMeshes.CreateFromMesh(mesh, collider, 100000);
			}
		}

		/// <summary>
		/// Moving the block while it is selected rebuilds it through the parent Vertex3000; the
		/// outline is drawn as a closed loop, with the displaced outline drawn only where vertices
		/// moved.
		/// </summary>
		public virtual void OnDrawGizmosSelected() {
			if (transform.hasChanged) {
				transform.parent.GetComponent<Vertex3000>().Create();
				transform.hasChanged = false;
			}

			var lineColor = new Color(0.5f, 0.5f, 0.5f);
			var modifiedLineColor = new Color(0.75f, 0.75f, 0.75f);
			var normalColor = new Color(0.25f, 0, 0);

			for (var a = 0; a < Vertices.Length; a++) {
				var nextIndex = (a + 1) % Vertices.Length;

				var vertex = Vertices[a];
				var normal = Normals[a];
				var modifiedVertex = ModifiedVertices[a];

				var nextVertex = Vertices[nextIndex];
				var modifiedNextVertex = ModifiedVertices[nextIndex];

				if (DrawNormals)
					Debug.DrawLine(vertex, vertex + normal * 0.25f, normalColor);

				Debug.DrawLine(vertex, nextVertex, lineColor);

				if (modifiedVertex != vertex)
					Debug.DrawLine(modifiedVertex, modifiedNextVertex, modifiedLineColor);
			}
		}
	}
}
