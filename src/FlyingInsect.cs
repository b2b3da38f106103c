/*
 * Moves an insect around an anchor with Perlin noise and tilts it with a second noise sample.
 * While Piku is in the trigger the anchor rises by avoidanceHeight, and it sinks back once Piku
 * leaves. When a visibility detector is set, it turns the component off while the insect is
 * unseen.
 */
using UnityEngine;

public class FlyingInsect : MonoBehaviour
{
	public VisibilityDetector vd;
	public Transform insect;
	private float localTime;
	public float xScale = 1;
	public float yScale = 1;
	public float positionSpeed = 4;
	public float angleSpeed = 0.3f;
	public float maxAngle = 25;
	private Vector3 startPosition;
	public float avoidanceHeight = 5;
	public float avoidanceSpeed = 1;

	private Vector3 currentPosition = Vector3.zero;
	private Vector3 currentRotation = Vector3.zero;
	private Vector3 perlinPos = Vector3.zero;
	private Vector3 anchorPos = Vector3.zero;

	/// <summary>
	/// Counts Piku colliders currently inside, so overlapping colliders keep the anchor raised
	/// until the last one leaves.
	/// </summary>
	private int isInside;
	float currentVelocity;

	void OnTriggerEnter2D (Collider2D hit)
	{
		if (!hit.IsPiku())
		{
			return;
		}

		isInside++;
	}
	void OnTriggerExit2D (Collider2D hit)
	{
		if (!hit.IsPiku())
		{
			return;
		}

		isInside--;
	}

	void Start ()
	{
		startPosition = anchorPos = currentPosition = insect.position;
		// A random start time keeps insects from moving in step.
		localTime = Random.Range(0, 100);

		if(vd)
		{
			vd.Event_OnVisibilityChange += OnVisibilityChanged;
		}
	}

	void Update ()
	{
		MoveInsect();
		RotateInsect();
		MoveAnchor();
		localTime += Time.deltaTime;
	}

	void MoveAnchor()
	{
		if(isInside > 0)
        {
			// Eases toward the target with a smooth time of 1 second, sharing one velocity between
			// rising and falling.
			anchorPos.y = Mathf.SmoothDamp(anchorPos.y, startPosition.y + avoidanceHeight, ref currentVelocity, 1);
		}
        else
        {
			anchorPos.y = Mathf.SmoothDamp(anchorPos.y, startPosition.y, ref currentVelocity, 1);
		}
	}

	void MoveInsect()
	{
		// Noise in about 0..1 is remapped to -1..1, so the offset spans roughly ±xScale
		// horizontally and ±yScale vertically.
		perlinPos.x = (Mathf.PerlinNoise(localTime * positionSpeed, 0) - 0.5f) * 2 * xScale;
		perlinPos.y = (Mathf.PerlinNoise(0, localTime * positionSpeed) - 0.5f) * 2 * yScale;

		currentPosition.x = anchorPos.x + perlinPos.x;
		currentPosition.y = anchorPos.y + perlinPos.y;

		insect.position = currentPosition;
	}

	void RotateInsect()
	{
		currentRotation.z = (Mathf.PerlinNoise(localTime * angleSpeed, localTime * angleSpeed) - 0.5f) * 2 * maxAngle;
		insect.localEulerAngles = currentRotation;
	}

	void OnVisibilityChanged(bool isVisible)
	{
		enabled = isVisible;
	}

	private void OnDrawGizmosSelected()
	{
		if(!insect)
        {
			return;
        }
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(insect.position, new Vector3(xScale, yScale, 0));
	}
}
