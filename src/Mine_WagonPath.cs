/*
 * Editor helper that, while selected, collects its Mine_WagonPath_Node children in hierarchy order
 * and draws black lines between consecutive nodes.
 */
using UnityEngine;

public class Mine_WagonPath : MonoBehaviour
{
	public Mine_WagonPath_Node[] Nodes;

	private void OnDrawGizmosSelected()
	{
		DrawGizmos();
	}

	public void DrawGizmos()
	{
		Nodes = base.transform.GetComponentsInChildren<Mine_WagonPath_Node>();
		// With fewer than two nodes nothing is drawn.
		if (Nodes.Length >= 2)
		{
			for (int i = 1; i < Nodes.Length; i++)
			{
				Gizmos.color = Color.black;
				Gizmos.DrawLine(Nodes[i].transform.position, Nodes[i - 1].transform.position);
			}
		}
	}
}
