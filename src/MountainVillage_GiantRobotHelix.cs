/*
 * Spins a transform around its local Y axis by speed degrees each frame, and switches itself on or
 * off to follow the VisibilityDetector, so it only spins while visible.
 */
using UnityEngine;

public class MountainVillage_GiantRobotHelix : MonoBehaviour
{
    public Transform helixTransform;

	public VisibilityDetector vd;

	public float speed = 20f;

	private Vector3 CurrentRotation = Vector3.zero;

	public void Start()
	{
		vd.Event_OnVisibilityChange += new System.Action<bool>(OnVisibilityChanged);
		CurrentRotation = helixTransform.localEulerAngles;
		base.enabled = vd.isVisible;
	}

	private void Update()
	{
		CurrentRotation.y += speed;
		// Wraps once past 360 or -360, e.g. 350 + 20 = 370 becomes 10.
		if (speed > 0f && CurrentRotation.y > 360f)
		{
			CurrentRotation.y -= 360f;
		}
		else if (speed < 0f && CurrentRotation.y < -360f)
		{
			CurrentRotation.y += 360f;
		}
		helixTransform.localEulerAngles = CurrentRotation;
	}

	private void OnVisibilityChanged(bool isVisible)
	{
		base.enabled = isVisible;
	}
}
