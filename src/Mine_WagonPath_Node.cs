/*
 * Selecting a node draws the whole path's gizmo, if a path is assigned.
 */
using UnityEngine;

public class Mine_WagonPath_Node : MonoBehaviour
{
	public Mine_WagonPath Path;

	private void OnDrawGizmosSelected()
	{
		if ((bool)Path)
		{
			Path.DrawGizmos();
		}
	}
}
