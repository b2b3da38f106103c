/*
 * Mine cart paired with linkedWagon. When the player activates it, the coroutine seats the player,
 * sends this cart off under a closing transition, then moves the player into the linked cart and
 * rolls that cart in while the transition opens. Both carts' action modules stay disabled for the
 * whole ride and come back half a second after the player is released. A looping rumble follows
 * the ride, rising as this cart leaves and fading as the linked cart arrives.
 */
using System.Collections;
using Pikuniku.Rumble;
using UnityEngine;

public class Mine_Wagon : MonoBehaviour
{
	public Mine_Wagon linkedWagon;

	public Rigidbody2D rb_wagon;

	public Transform pos_wagon_normal;

	public Transform pos_wagon_enRoute;

	public Transform transform_door1;

	public Transform transform_door2;

	public Vector3 angle_door1_norm;

	public Vector3 angle_door2_norm;

	public Vector3 angle_door1_open;

	public Vector3 angle_door2_open;

	public Transform transform_pikuSeat;

	public float duration_travel;

	public Collider2D collider_door;

	public TransitionType transitionFX_OnEnter;

	public TransitionType transitionFX_OnExit;

	public ActionModule am;

	public AutoJuicer wagon_autoJuicer;

	public ParticleSystem particles;

	public SFX_Object SFX_OnEnter;

	public SFX_Object SFX_OnLeave;

	public SFX_Object SFX_Travel;

	public RumbleAsset rumble_OnEnter;

	public void Start()
	{
		am.Event_Activation += Launch;
	}

	public void Launch(NPC npc, int param)
	{
		// Only the player starts a ride; activations by other NPCs are ignored.
		if (npc == LevelSpecific.S.Piku)
		{
			StartCoroutine(_Launch(LevelSpecific.S.Piku));
		}
	}

	public IEnumerator _Launch(Piku piku)
	{
		am.Disable();
		linkedWagon.am.Disable();
		Vector2 pikuPosOnStart = piku.bodyRb.position;
		Vector2 middlePoint = Vector2.Lerp(pikuPosOnStart, transform_pikuSeat.position, 0.5f);
		middlePoint.y += 1.5f;
		// Custom behaviours are cleared, velocities zeroed and the body made kinematic, so neither
		// physics nor input moves the player while the script places it.
		piku.CustomBehavior(null);
		piku.CustomMove(null);
		piku.behaviourState = NPC.behaviourEnum.None;
		piku.legSystem.Regroup();
		piku.bodyRb.velocity = Vector2.zero;
		piku.bodyRb.angularVelocity = 0f;
		piku.bodyRb.bodyType = RigidbodyType2D.Kinematic;
		piku.legSystem.TuckIn();
		float rotOnStart = piku.bodyRb.rotation;
		Vector2 posOnStart = piku.bodyRb.position;
		for (float i = 0f; i < 0.2f; i += Time.fixedDeltaTime)
		{
			piku.bodyRb.rotation = Mathf.LerpAngle(rotOnStart, 0f, EasingFunction.EaseOutBack(0f, 1f, 5f));
			// For 0.2 s the player rises with ease-out to 1.5 units above the seat; the rotation
			// is set exactly upright once the loop ends.
			piku.bodyRb.position = Vector2.Lerp(posOnStart, (Vector2)transform_pikuSeat.position + Vector2.up * 1.5f, EasingFunction.EaseOutQuad(0f, 1f, i / 0.2f));
			yield return Yields.WaitForFixedUpdate;
		}
		piku.bodyRb.rotation = 0f;
		posOnStart = piku.bodyRb.position;
		piku.SetDepth(transform_pikuSeat.position.z);
		// A second 0.2 s phase drops the player onto the seat with MovePosition, and the
		// MovePosition after the loop lands it exactly on the seat.
		for (float i = 0f; i <= 0.2f; i += Time.fixedDeltaTime)
		{
			piku.bodyRb.MovePosition(Vector2.Lerp(posOnStart, transform_pikuSeat.position, EasingFunction.EaseInQuad(0f, 1f, i / 0.2f)));
			yield return Yields.WaitForFixedUpdate;
		}
		GameManager.SoundSystem.PlayW_SFX(SFX_OnEnter, piku.bodyTransform.position);
		piku.bodyRb.MovePosition(transform_pikuSeat.position);
		particles.Play();
		wagon_autoJuicer.Launch_Wiggle(0.2f, 0.1f, 1f, 0.3f);
		wagon_autoJuicer.Launch_Rotation(Vector3.forward * -7f, 1f, AutoJuicer.EasingTypes.ELASTIC_OUT);
		piku.autoJuicer.Launch_PosJump(Vector2.down * 0.3f, 0.2f);
		// Parenting to the seat makes the player move with the cart.
		piku.transform.parent = transform_pikuSeat;
		yield return Yields.WaitForFixedUpdate;
		// Both doors swing from their normal to their open angles over 0.5 s of frame time.
		for (float i = 0f; i < 0.5f; i += Time.deltaTime)
		{
			float lerpFactor = EasingFunction.EaseInOutSine(0f, 1f, i / 0.5f);
			transform_door1.localEulerAngles = Vector3.LerpUnclamped(angle_door1_norm, angle_door1_open, lerpFactor);
			transform_door2.localEulerAngles = Vector3.LerpUnclamped(angle_door2_norm, angle_door2_open, lerpFactor);
			yield return null;
		}
		// The linked cart is parked at its en-route point with its doors open, ready to roll in
		// later.
		linkedWagon.rb_wagon.position = linkedWagon.pos_wagon_enRoute.position;
		linkedWagon.transform_door1.localEulerAngles = linkedWagon.angle_door1_open;
		linkedWagon.transform_door2.localEulerAngles = linkedWagon.angle_door2_open;
		GameManager.SoundSystem.PlayW_SFX(SFX_Travel);
		RumbleInstance RI = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_OnEnter);
		// The rumble starts silent, and its multiplier then follows the progress of the ride.
		RI.multiplier = 0f;
		bool hasLaunchedTransition = false;
		for (float i = 0f; i < duration_travel; i += Time.fixedDeltaTime)
		{
			// Past the halfway point the closing transition starts and lasts the remaining half,
			// e.g. with duration_travel 2 it closes over the final second.
			if (!hasLaunchedTransition && i / duration_travel > 0.5f)
			{
				hasLaunchedTransition = true;
				TransitionModule.S.Close(duration_travel * 0.5f, TransitionModule.S.GetTransition(transitionFX_OnEnter));
			}
			// Ease-in makes the cart start slowly and speed up as it leaves.
			rb_wagon.MovePosition(Vector2.Lerp(pos_wagon_normal.position, pos_wagon_enRoute.position, EasingFunction.EaseInQuad(0f, 1f, i / duration_travel)));
			RI.multiplier = i / duration_travel;
			yield return Yields.WaitForFixedUpdate;
		}
		yield return Yields.WaitForFixedUpdate;
		piku.legSystem.Regroup();
		// The player is teleported and reparented to the linked cart's seat, and the camera jumps
		// there with confinement applied at once.
		piku.transform.position = linkedWagon.transform_pikuSeat.position;
		piku.SetDepth(linkedWagon.transform_pikuSeat.position.z);
		piku.transform.parent = linkedWagon.transform_pikuSeat;
		LevelSpecific.S.PikuCam.InstantMove(linkedWagon.transform_pikuSeat.position, true);
		yield return Yields.WaitForAQuarterSec;
		// This cart is reset to its normal position with the doors shut, ready for the next ride.
		rb_wagon.position = pos_wagon_normal.position;
		transform_door1.localEulerAngles = angle_door1_norm;
		transform_door2.localEulerAngles = angle_door2_norm;
		// The opening transition lasts three quarters of the travel time, so it ends before the
		// linked cart stops.
		TransitionModule.S.Open(duration_travel * 0.75f, TransitionModule.S.GetTransition(transitionFX_OnExit));
		for (float i = 0f; i < duration_travel; i += Time.fixedDeltaTime)
		{
			float lerpFactor2 = i / duration_travel;
			linkedWagon.rb_wagon.MovePosition(Vector2.Lerp(linkedWagon.pos_wagon_enRoute.position, linkedWagon.pos_wagon_normal.position, EasingFunction.EaseOutCubic(0f, 1f, lerpFactor2)));
			// The linked cart's doors close only in the second half: t maps progress 0.5–1 onto
			// 0–1, so progress 0.75 gives t 0.5.
			if (lerpFactor2 > 0.5f)
			{
				float t = (lerpFactor2 - 0.5f) * 2f;
				linkedWagon.transform_door1.localEulerAngles = Vector3.Lerp(linkedWagon.angle_door1_open, linkedWagon.angle_door1_norm, EasingFunction.EaseInOutSine(0f, 1f, t));
				linkedWagon.transform_door2.localEulerAngles = Vector3.Lerp(linkedWagon.angle_door2_open, linkedWagon.angle_door2_norm, EasingFunction.EaseInOutSine(0f, 1f, t));
			}
			// Rumble fades as the linked cart arrives, reaching near zero before Stop.
			RI.multiplier = 1f - lerpFactor2;
			yield return Yields.WaitForFixedUpdate;
		}
		RI.Stop();
		linkedWagon.wagon_autoJuicer.Launch_Position(Vector2.up * 0.15f, 0.3f, AutoJuicer.EasingTypes.CUBIC_OUT);
		linkedWagon.wagon_autoJuicer.Launch_Scale(new Vector2(-0.3f, 0.4f), 0.4f, AutoJuicer.EasingTypes.CUBIC_OUT);
		linkedWagon.wagon_autoJuicer.Launch_Rotation(Vector3.forward * -7f, 1f, AutoJuicer.EasingTypes.ELASTIC_OUT);
		// The player is unparented, made dynamic again and given back its input, then pushed out
		// with a jump.
		piku.transform.parent = null;
		piku.legSystem.TuckIn(tuck: false);
		piku.bodyRb.bodyType = RigidbodyType2D.Dynamic;
		piku.SetDepth(0f);
		piku.PlayerInput();
		piku.Jump(2f, false);
		piku.ForceRoll = false;
		yield return Yields.WaitForASemiSec;
		// The action modules come back only after this half-second wait, not at the moment of the
		// jump.
		am.Enable();
		linkedWagon.am.Enable();
	}
}
