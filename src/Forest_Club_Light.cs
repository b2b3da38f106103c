/*
 * Swings a projector between minAngle and maxAngle using PingPong, with a per-light offset of up
 * to 10 so the lights drift apart. It stops updating while the visibility detector reports the
 * projector hidden.
 */
using UnityEngine;

public class Forest_Club_Light : MonoBehaviour
{
	public VisibilityDetector vd;
	public Transform projector;
	public float minAngle = -25;
	public float maxAngle = 25;
	public float speed = 3f;
	float currentLerp;
	private Vector3 currentRot = Vector3.zero;
	
	private float randomOffset;

	void Start ()
	{
		randomOffset = Random.value * 10f;
		vd.Event_OnVisibilityChange += OnVisibilityChange;
		SetRotation();
	}

	void OnVisibilityChange(bool isVisible)
	{
		enabled = isVisible;

	}

	void Update ()
	{
		SetRotation();
	}

	void SetRotation()
    {
		currentLerp = Mathf.PingPong(Time.time * speed + randomOffset, 1);

		currentRot.z = Mathf.Lerp(minAngle, maxAngle, currentLerp);
		
		projector.localEulerAngles = currentRot;
	}
}
