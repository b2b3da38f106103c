/*
 * Draws an ellipse, or part of one, as local-space line renderer points, and rebuilds them
 * whenever percentage changes.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRenderer_Circle : MonoBehaviour
{
	public LineRenderer line;

	[Range(0f, 1f)]
	public float percentage = 1f;

	private float oldPercentage;

	public int segments;

	public float xradius;

	public float yradius;

	private void Start()
	{
		line.useWorldSpace = false;
		CreatePoints();
	}

	private void Update()
	{
		if (oldPercentage != percentage)
		{
			CreatePoints();
		}
		oldPercentage = percentage;
	}

	private void CreatePoints()
	{
		line.positionCount = segments + 1;
		float z = 0f;
		// Start angle in degrees. Using sin for x and cos for y makes the path begin near the top
		// and run clockwise.
		float num = 20f;
		for (int i = 0; i < segments + 1; i++)
		{
			if (!((float)i / (float)segments > percentage))
			{
				float x = Mathf.Sin(Mathf.Deg2Rad * num) * xradius;
				float y = Mathf.Cos(Mathf.Deg2Rad * num) * yradius;
				line.SetPosition(i, new Vector3(x, y, z));
				num += 360f / (float)segments;
			}
			else
			{
				// Truncates the line. With 10 segments and percentage 0.45, points 0 to 4 are
				// kept.
				line.positionCount = i;
				break;
			}
		}
	}
}
