/*
 * Draws an arm as a line through its segment transforms each LateUpdate, flattened to this
 * object's z, and places the hand at the last point with its up axis pointing back toward the
 * point before it.
 */
using UnityEngine;
public class PikuArm : MonoBehaviour
{
	public Transform[] segments;
	public LineRenderer lr;
	private Vector3[] points;
	public Transform hand;
	void Start()
    {
        points = new Vector3[segments.Length];
		lr.positionCount = points.Length;
		UpdateLine();
    }

    private void LateUpdate()
    {
		UpdateLine();
    }
	private void UpdateLine()
	{
		for (int i = 0; i < segments.Length; i++)
		{
			points[i].x = segments[i].position.x;
			points[i].y = segments[i].position.y;
			points[i].z = transform.position.z;
		}

		hand.position = points[points.Length - 1];
		hand.up = points[points.Length - 2] - points[points.Length - 1];
		lr.SetPositions(points);
	}
}
