/*
 * Steers a toast rigidbody toward a target with wandering turns. At random intervals it aims at a
 * point scattered around the target, then turns gradually toward that aim. It moves a fixed step
 * along its current direction on each physics step. Appear and Disappear toggle the mesh, the
 * collider and this component together.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowToast : MonoBehaviour
{
	public Rigidbody2D target;
	public float speed = 5;
	public float angleSpeed = 2;

	public Rigidbody2D rb;
	public Transform meshTransform;
	public MeshRenderer meshRenderer;
	public CircleCollider2D collido;

	private Vector2 currentDirection;
	private Vector2 targetDirection;
	public CollisionWithPiku colwpik;

	private float CurrentTime;
	private float NextChange;
	private float ChangeDuration = 1;

	public void Disappear()
	{
		meshRenderer.enabled = false;
		collido.enabled = false;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;
		ScreenEffects.S.LaunchSmallPuff(rb.position);
		enabled = false;
	}

	public void Appear(Vector2 position)
	{
		rb.transform.position = new Vector3(position.x, position.y, rb.transform.position.z);
		currentDirection = Vector2.up;
		meshTransform.up = Vector2.up;
		// Zero until the next direction pick, which happens on the first FixedUpdate once
		// fixedTime passes NextChange.
		targetDirection = Vector2.zero;

		meshRenderer.enabled = true;
		collido.enabled = true;
		ScreenEffects.S.LaunchSmallPuff(rb.position);
		enabled = true;
	}

	public void FixedUpdate()
	{
		if (NextChange <= Time.fixedTime)
		{
			float distance = Vector2.Distance(rb.position, target.position);
			// The scatter radius is the distance capped at 5: a target 3 units away gets an aim
			// within 3 units of it, while a distant one gets within 5.
			targetDirection = (target.position + (Random.insideUnitCircle * Mathf.Clamp(distance, 0, 5)) - rb.position)
							  .normalized;
			// The next pick comes after a random 0..ChangeDuration seconds.
			NextChange = Time.fixedTime + (ChangeDuration * Random.value);
		}

		// The vector is not renormalised, so while it turns its length, and with it the step, can
		// fall below speed.
		currentDirection = Vector2.Lerp(currentDirection, targetDirection, Time.fixedDeltaTime * angleSpeed);

		meshTransform.up = currentDirection;

		Vector2 newPos = rb.position + currentDirection * speed * Time.fixedDeltaTime;
		rb.MovePosition(newPos);
	}
}
