/*
 * Holds an NPC's references to its hat and mask transform, renderer and mesh filter.
 */
using UnityEngine;

public class HatSystem : MonoBehaviour
{
	public NPC npc;
	public Transform hatTransform;
	public MeshRenderer hatRenderer;
	public MeshFilter hatFilter;

	public Transform maskTransform;
	public MeshRenderer maskRenderer;
	public MeshFilter maskFilter;
}
