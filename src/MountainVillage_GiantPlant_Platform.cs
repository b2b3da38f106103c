using Pikuniku;
using UnityEngine;

/// <summary>
/// Tilts a plant platform to targetAngle while a player stands on it and back to 0 when they step
/// off. Step events only set the target and enable the component. FixedUpdate then eases the
/// rotation and disables itself once close enough.
/// </summary>
public class MountainVillage_GiantPlant_Platform : MonoBehaviour
{
	public SpecialPlatform sp;
	public Rigidbody2D rb;

	private bool onIt;

	private float currentRotation;
	private float currentTarget;
	public float targetAngle = -20;

	private void FixedUpdate()
	{
		// At a 0.02 s step the factor is 0.1, so going from 0 toward -20 the first step reaches
		// -2, and each step covers a tenth of what remains.
		currentRotation = Mathf.LerpAngle(currentRotation, currentTarget, Time.fixedDeltaTime * 5);

		// Within 0.05 degrees the angle snaps to the target and updates stop, so the easing does
		// not run forever.
		if (MathHelpers.Approximate(currentRotation, currentTarget, 0.05f))
		{
			currentRotation = currentTarget;
			this.enabled = false;
		}

		rb.rotation = currentRotation;
	}

	private void Start()
	{
		sp.ActivationEvent += Step_On;
		sp.DeactivationEvent += Step_Off;
	}

	private void Step_Off(Piku obj)
	{
		onIt = false;
		currentTarget = 0;
		this.enabled = true;
	}

	private void Step_On(Piku obj)
	{
		onIt = true;
		currentTarget = targetAngle;
		this.enabled = true;
	}
}
