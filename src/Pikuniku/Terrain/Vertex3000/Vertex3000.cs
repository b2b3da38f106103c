/*
 * The root of a Vertex3000 terrain piece. Create() rebuilds every VertexBlock below it: each block
 * lays out its outline, every VertexModifier below the root pushes the outline along its normals,
 * and the block turns the result into its mesh and collider.
 */
using UnityEngine;

namespace Pikuniku.Terrain.Vertex3000 {
	public class Vertex3000 : MonoBehaviour {
		[ExposeInEditor(RuntimeOnly = false)]
		public void Create() {
			var blocks = GetComponentsInChildren<VertexBlock>();
			var modifiers = GetComponentsInChildren<VertexModifier>();

			foreach (var block in blocks) {
				block.Create();
				block.Modify(modifiers);
				block.CreateMesh();
			}
		}
	}
}
