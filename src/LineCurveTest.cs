/*
 * Each LateUpdate rebuilds a cubic Bezier in this object's local space, running from its origin to
 * two units above target. It samples the curve into the line renderer and places attachedObject at
 * the last sample, facing along the curve.
 */
using UnityEngine;

public class LineCurveTest : MonoBehaviour
{
	public LineRenderer lineRendo;

	public Transform target;

	public Transform attachedObject;

	private Vector3[] points;

	public int PointsNbr = 8;

	private Vector2[] curvePoints = new Vector2[4];

	[Range(0f, 1f)]
	public float lerp = 0.5f;

	public void Start()
	{
		points = new Vector3[PointsNbr];
		lineRendo.positionCount = PointsNbr;
	}

	public void UpdateCurve()
	{
		curvePoints[0] = Vector2.zero;
		curvePoints[3] = base.transform.InverseTransformPoint(target.position + Vector3.up * 2f);
		// Both middle control points share this height: two above this object when it is higher
		// than target, otherwise four above target.
		float y = ((base.transform.position.y > target.position.y) ? (base.transform.position.y + 2f) : (target.position.y + 4f));
		curvePoints[1].x = base.transform.position.x;
		curvePoints[1].y = y;
		curvePoints[1] = base.transform.InverseTransformPoint(curvePoints[1]);
		curvePoints[2].x = target.position.x;
		curvePoints[2].y = y;
		curvePoints[2] = base.transform.InverseTransformPoint(curvePoints[2]);
	}

	private void LateUpdate()
	{
		UpdateCurve();
		for (int i = 0; i < points.Length; i++)
		{
			// Samples t from 0 to lerp. With 8 points and lerp 0.5, t steps by 0.5/7 and ends at
			// 0.5, so only half the curve is drawn.
			points[i] = GetPoint((float)i / (float)(PointsNbr - 1) * lerp);
		}
		UpdateLineRenderer();
		// At least two points are needed, since the facing uses the last two samples.
		attachedObject.localPosition = points[points.Length - 1];
		attachedObject.up = base.transform.TransformDirection(points[points.Length - 1] - points[points.Length - 2]);
	}

	public Vector2 GetPoint(float lerp)
	{
		return Bezier.GetPoint(curvePoints[0], curvePoints[1], curvePoints[2], curvePoints[3], lerp);
	}

	private void UpdateLineRenderer()
	{
		lineRendo.SetPositions(points);
	}
}
