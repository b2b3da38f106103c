/*
 * Wobbles a transform's local position and rotation with Perlin noise sampled along time. Each
 * sample is remapped to roughly plus or minus its scale or maxAngle.
 */
using UnityEngine;

public class LocalPerlinMove : MonoBehaviour
{
	public Transform selfTransform;

	public bool ThreeAxisRotation;

	public bool AllowPosition = true;

	public float positionSpeed = 2f;

	public float xScale = 0.5f;

	public float yScale = 0.5f;

	public bool AllowRotation = true;

	public float maxAngle = 25f;

	public float angleSpeed = 2f;

	private Vector3 CurrentPosition = Vector3.zero;

	private Vector3 CurrentRotation = Vector3.zero;

	private void Update()
	{
		if (AllowPosition)
		{
			// X and y read different noise axes, so they move independently. The assignment
			// replaces any other local offset.
			CurrentPosition.x = (Mathf.PerlinNoise(Time.time * positionSpeed, 0f) - 0.5f) * 2f * xScale;
			CurrentPosition.y = (Mathf.PerlinNoise(0f, Time.time * positionSpeed) - 0.5f) * 2f * yScale;
			selfTransform.localPosition = CurrentPosition;
		}
		if (AllowRotation)
		{
			if (ThreeAxisRotation)
			{
				CurrentRotation.x = (Mathf.PerlinNoise(0f, Time.time * angleSpeed) - 0.5f) * 2f * maxAngle;
				CurrentRotation.y = (Mathf.PerlinNoise(Time.time * angleSpeed, 0f) - 0.5f) * 2f * maxAngle;
				CurrentRotation.z = (Mathf.PerlinNoise(Time.time * angleSpeed, Time.time * angleSpeed) - 0.5f) * 2f * maxAngle;
			}
			else
			{
				// In single-axis mode, the x and y rotation keep their last values, which are zero
				// unless three-axis mode ran before.
				CurrentRotation.z = (Mathf.PerlinNoise(Time.time * angleSpeed, Time.time * angleSpeed) - 0.5f) * 2f * maxAngle;
			}
			selfTransform.localEulerAngles = CurrentRotation;
		}
	}
}
