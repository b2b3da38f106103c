/*
 * On the first collision with the player character, vibrates the controller and throws every
 * rigidbody in rbs with the same impulse force and torque. isDone makes this happen once.
 */
using UnityEngine;

public class HQ_TownMockup : MonoBehaviour {

	public Rigidbody2D[] rbs;
	bool isDone = false;
	public Vector2 force;
	public float torque;

	public RumbleAsset rumble_OnDestroy;

	public void OnTableHit() {
		for (int i = 0; i < rbs.Length; i++) {
			// Kinematic is turned off first so the impulses actually move the body.
			rbs [i].isKinematic = false;
			rbs[i].AddForce (force, ForceMode2D.Impulse);
			rbs [i].AddTorque (torque, ForceMode2D.Impulse);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		if (isDone) {
			return;
		}

        if (collision.collider.IsPiku() == false) {
			return;
		}

		PlayerManager.S.GetPlayer (0).Vibrate_OneShot (rumble_OnDestroy, 0.15f);
		OnTableHit ();

		isDone = true;
	}
}
