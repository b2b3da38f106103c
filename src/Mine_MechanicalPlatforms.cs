/*
 * Moves platform rigidbodies along a chain of node transforms at constant speed, wrapping from the
 * last node to the first. Each fixed step computes a target point toward the current node, trims
 * any overshoot onto the node and moves on to the next index. It then sets velocity so the
 * rigidbody reaches that point in one step. A negative speed walks the nodes in reverse.
 */
using Pikuniku;
using Sirenix.OdinInspector;
using UnityEngine;

public class Mine_MechanicalPlatforms : MonoBehaviour
{
	private float minDistance = 0.05f;

	[ReadOnly]
	public Platform[] platforms;

	[System.Serializable]
	public class Platform
	{
		public GameObject gameObject;
		public Transform transform;
		public Rigidbody2D rb;
		public int indexTarget;
	}

	public Transform[] nodes;
	public LineRenderer lr;
	public Vector2 lineRenderer_offset = Vector2.zero;
	[Range(1, 10)]
	public int Count = 3;

	public float speed = 10.0f;

	public GameObject prefab;
	public bool isLooping;

	private void OnDrawGizmos()
	{
		if (nodes == null) return;
		if (nodes.Length <= 1) return;

		Gizmos.color = Color.red;

		for (int i = 1; i < nodes.Length; i++)
		{
			if (!nodes[i]) return;
			if (!nodes[i-1]) return;

			Gizmos.DrawLine(nodes[i].position, nodes[i - 1].position);
		}

		// The closing segment from last to first node matches how FixedUpdate wraps the index.
		Gizmos.DrawLine(nodes[0].position, nodes[nodes.Length - 1].position);
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < Count; i++)
		{
			int indexTarget = platforms[i].indexTarget;

			Vector2 direction = ((Vector2)nodes[indexTarget].position - platforms[i].rb.position).normalized;

			// Sign(speed) times speed equals the absolute speed, so the platform always heads
			// toward its node; the sign only sets which way the index steps.
			Vector2 target = platforms[i].rb.position + Mathf.Sign(speed) * direction * (speed * Time.fixedDeltaTime);

			float distanceToTarget = Vector2.Distance(platforms[i].rb.position, target);
			float distanceToDestination = Vector2.Distance(platforms[i].rb.position, nodes[indexTarget].position);

			// With speed 10 and a 0.02 s step the move is 0.2. If the node is 0.15 away, diff is
			// 0.05 and the target is pulled back onto the node.
			if (distanceToTarget >= distanceToDestination)
			{
				float diff = distanceToTarget - distanceToDestination;

				target -= direction * diff;

				platforms[i].indexTarget += (int)Mathf.Sign(speed);

				if (platforms[i].indexTarget >= nodes.Length)
				{
					platforms[i].indexTarget = 0;
				}
				else if (platforms[i].indexTarget < 0)
				{
					platforms[i].indexTarget = nodes.Length - 1;
				}
			}

			// Driving the rigidbody by velocity rather than position moves it through the physics
			// step toward the target.
			platforms[i].rb.velocity = (target - platforms[i].rb.position) * (1 / Time.fixedDeltaTime);
		}
	}
}
