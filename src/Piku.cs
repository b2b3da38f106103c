/*
 * Runs a player character with a 2D rigidbody body and a separate leg system. Each Update clears
 * the inputs and resets speedMultiplier. It then runs the current behaviour delegate (player
 * input, walk-to, follow, wander, pursue or a multi-node path), which fills the axis and button
 * fields. Next it runs the current movement-state delegate (walk, jump, fall, swim and their
 * rolling variants), which reads those inputs and switches states through the MoveStart_ methods.
 * FixedUpdate turns the shared axisHorizontal, speedMultiplier, angVelocity, bodyRay[0] and
 * toFollow into forces and torque. Coroutines drive the timed sequences: hooking, dabbing, shaking
 * off water, and the kill and respawn.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using AnimatorParams;
using DitzelGames.FastIK;
using Sirenix.OdinInspector;

using System.Collections.Generic;

/// <summary>
/// SelectionBase makes a click on any child in the Unity scene view select this object instead.
/// </summary>
[SelectionBase]
public class Piku : TwoLeggedNPC
{
	/// <summary>
	/// Shader property ID for "_PikuPosition", resolved in Start; Update writes the body position
	/// to it as a global vector every frame.
	/// </summary>
	private int _PikuPositionID;

	/// <summary>
	/// Index passed to GameManager.players for input and to PlayerManager for rumble, so it must
	/// match a configured player.
	/// </summary>
	[FoldoutGroup("Piku Specific", -1)]
	public int PlayerID = 0;

	[Space]
	[FoldoutGroup("Body references")]
	public Transform tige;
	[FoldoutGroup("Body references")]
	public Transform plante;

	/// <summary>
	/// Gain that turns an angle error in degrees into a target angular velocity. For example, a 10
	/// degree tilt on the ground with a gain of 5 gives angVelocity -50.
	/// </summary>
	[FoldoutGroup("Legs & Body")]
	public float stabiPower = 5;
	/// <summary>
	/// Target angular velocity written by the state updates and read by Movement. It keeps its last
	/// value until a state update overwrites it, so torque keeps being applied while it is nonzero.
	/// </summary>
	private float angVelocity;

	[FoldoutGroup("Legs & Body")]
	public float anticipation = 1.3f;

	[FoldoutGroup("Behavior & Movement")]
	[VerticalGroup("Behavior & Movement/Movement")]
	public float Acceleration = 100;

	[FoldoutGroup("Behavior & Movement")]
	[VerticalGroup("Behavior & Movement/Movement")]
	public float FallDrag = 75;

	[FoldoutGroup("Behavior & Movement")]
	[VerticalGroup("Behavior & Movement/Movement")]
	public float hoverDamping = 1000;

	[FoldoutGroup("Behavior & Movement")]
	[VerticalGroup("Behavior & Movement/Movement")]
	public float hoverForce = 10000;

	[FoldoutGroup("Legs & Body")]
	public float loopTime = 0.4f;

	[FoldoutGroup("Behavior & Movement")]
	[VerticalGroup("Behavior & Movement/Movement")]
	public float RollSpeedMultiplier = 1.8f;
	[FoldoutGroup("Behavior & Movement")]
	[VerticalGroup("Behavior & Movement/Movement")]
	public float AirSpeedMultiplier = 1.3f;

	/// <summary>
	/// Scale of the counter-velocity force Movement applies while below the speed cap.
	/// </summary>
	private float horizontalDrag = 1000;

	/// <summary>
	/// Set back to 1 at the start of every Update and raised by the state updates. FixedUpdate
	/// reads whatever value the last Update left.
	/// </summary>
	private float speedMultiplier = 1;
	[HideInInspector]
	public float externalSpeedMultiplier = 1f;

	#region vibration
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_Kicked;
	[FoldoutGroup("Vibrations")]
	public float Rumble_KickedDuration;
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_Land;
	[FoldoutGroup("Vibrations")]
	public float Rumble_LandDuration;
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_Jump;
	[FoldoutGroup("Vibrations")]
	public float Rumble_JumpDuration;
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_Kick;
	[FoldoutGroup("Vibrations")]
	public float Rumble_KickDuration;
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_Death;
	[FoldoutGroup("Vibrations")]
	public float Rumble_DeathDuration;
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_OnHooked;
	[FoldoutGroup("Vibrations")]
	public float Rumble_OnHookedDuration;
	[FoldoutGroup("Vibrations")]
	public RumbleAsset Rumble_OnRoll;
	[FoldoutGroup("Vibrations")]
	public float Rumble_OnRollDuration;
	/// <summary>
	/// Gates every one-shot rumble this class sends.
	/// </summary>
	[FoldoutGroup("Vibrations")]
	public bool allowVibrations = true;

	#endregion

	[FoldoutGroup("Modules")]
	[AutoFind(typeof(HookDetector), true)]
	public HookDetector hookDetector;

	[ReadOnly]
	[HideInInspector]
	public bool isIdle;

	/// <summary>
	/// Held in the inspector-hidden state with the other runtime flags; this class never reads it.
	/// </summary>
	[HideInInspector]
	public int lastBumper;

	/// <summary>
	/// Count of water volumes currently overlapped, kept by AddToWater and RemoveWater. Entering
	/// swim needs it above zero and the body touching the water layer.
	/// </summary>
	[HideInInspector]
	public int waterCount;

	/// <summary>
	/// True while the _Hook coroutine runs. Movement skips horizontal drag, acceleration and fall
	/// drag meanwhile, because the coroutine applies its own drag.
	/// </summary>
	[HideInInspector]
	public bool isHooked;

	/// <summary>
	/// Filled by reference through hookDetector.GetBestHook, then handed to the _Hook coroutine.
	/// </summary>
	private Leg tmpHookLeg;
	private Hook tmpHook;

	/// <summary>
	/// Edge flag, so the rolling sound and rumble fire once each time the rolling body touches
	/// ground, not every frame.
	/// </summary>
	private bool rollRotationGround = false;

	#region visualSleep
	/// <summary>
	/// Refreshed on any input and on every movement-state start; the sleep logic compares it with
	/// visualSleep_delay.
	/// </summary>
	private float timeOfLastInput;
	private bool visualSleep_isSleeping;
	/// <summary>
	/// Seconds without input before the character may fall asleep visually.
	/// </summary>
	private float visualSleep_delay = 60;
	public ParticleSystem particles_visualSleep;
	/// <summary>
	/// Next time the sleep check may run, spacing the check one second apart.
	/// </summary>
	private float visualSleep_nextTick;
	/// <summary>
	/// Expression captured at the moment of falling asleep.
	/// </summary>
	private expressionEnum visualSleep_expressionBeforeSleep;
	#endregion

	#region kill
	public ParticleSystem KillParticles;
	public Material KillMaterial;
	[HideInInspector]
	public bool isDead;
	[HideInInspector]
	public bool isBeingKilled;
	private Timer wanderTimer;
	#endregion

	/// <summary>
	/// One-slot buffer for the downward ray that snaps a respawn point onto walkable ground.
	/// </summary>
	private RaycastHit2D[] KillTeleportationRayHit = new RaycastHit2D[1];
	private bool Kill_HasTeleportPoint = false;
	/// <summary>
	/// Seconds the body takes to glide back to the respawn point, stepped in fixed-step increments.
	/// </summary>
	private float Kill_TravelDuration = 1;
	/// <summary>
	/// Real-time seconds the game stays frozen at timeScale 0 when killed.
	/// </summary>
	private float Kill_PauseDuration = 0.5f;
	/// <summary>
	/// Invoked once each time a dab actually starts.
	/// </summary>
	public System.Action Event_OnDab;
	/// <summary>
	/// Set in Start, as is custom_bodyMaterial, so Fading_SetLerp only works after Start has run.
	/// </summary>
	private int _FadeProperty_INT;

	/// <summary>
	/// Horizontal drag force computed each physics step; it is also reused in the acceleration line
	/// to cancel itself.
	/// </summary>
	private float clampedDrag;
	private float difference;
	/// <summary>
	/// Fastest horizontal speed at which MoveUpdate_Walk still counts as walking. It is recomputed
	/// every physics step and includes the platform speed when following one.
	/// </summary>
	private float topWalkSpeed;

	/// <summary>
	/// Earliest time MultiPathUpdate may force a jump because the character seems stuck. It is
	/// pushed 2 seconds ahead on start and after each such jump.
	/// </summary>
	private float stickToPos_NextRefresh;

	[HideInInspector]
	public Collider2D CurrentPlatform;

	[ReadOnly]
	[HideInInspector]
	public PikuCamera PersonnalCamera;

	[HideInInspector]
	public Vector2 LastWalkHit = Vector2.zero;

	/// <summary>
	/// Queue of path nodes for MultiWalkTo; index 0 is the current target and is removed when
	/// reached.
	/// </summary>
	public List<Transform> multiPoints = new List<Transform>(32);

	/// <summary>
	/// Swim leg phase in degrees; it is passed straight to the legs, with the second leg offset by
	/// 180.
	/// </summary>
	private float swimAnimationTime;
	private float swimAnimationSpeed = 7;
	/// <summary>
	/// Smoothed swim speed factor, eased toward |axisHorizontal| + 1.
	/// </summary>
	public float swimAnimationSpeedLerp;

	/// <summary>
	/// Extra swim-stroke speed after entering water from a jump. It starts at 1 and loses one unit
	/// per second of fixed time.
	/// </summary>
	public float swimAnimation_jumpLerp;
	public bool swimAnimation_jumpDone = false;

	/// <summary>
	/// Captured from the inspector values in SetDefaultProperties; the Reset_ methods restore
	/// height and mass from these.
	/// </summary>
	private float default_height = 1;
	private float default_bodyMass = 1;

	/// <summary>
	/// Three-slot buffer for the rolling body's up and down ground checks, kept apart from bodyRay.
	/// </summary>
	private RaycastHit2D[] ray_walkRoll = new RaycastHit2D[3];
	private Collider2D[] hookResult = new Collider2D[3];

	#region sfxClasses

	[Space]
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_Kicked;

	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_GetHooked;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_RollOn;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_RollOff;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_Rolling;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_RollFallBump;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_FeetKickWoosh;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_OutOfWater;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_Kill_Part1;
	[FoldoutGroup("Audio & SFX")]
	public SFX_Object SFX_Kill_Part2;

	#endregion


	#region DanceAndDab

	/// <summary>
	/// Stop request set by Dance(false) and consumed by DanceUpdate on the next grounded walk
	/// frame.
	/// </summary>
	private bool ShouldStopDancing;

	#endregion

	#region Material

	/// <summary>
	/// Colour of the instanced material at Start, restored by Reset_BodyColor.
	/// </summary>
	private Color default_bodyColor;

	/// <summary>
	/// Per-instance copy of the body material, shared with the legs, so colour and fade changes
	/// only affect this character. The kill sequence swaps in KillMaterial and later puts this
	/// back.
	/// </summary>
	private Material custom_bodyMaterial;

	#endregion


	/// <summary>
	/// In walk it is signed (negative when the ground normal leans right), in walk-roll it is
	/// unsigned, and it is zeroed on entering fall, jump or swim.
	/// </summary>
	private float slopeAngle;
	/// <summary>
	/// Remembers that the previous walk frame had no horizontal input, so the first frame with
	/// input forces an immediate step.
	/// </summary>
	private bool WalkNoInput;

	public void AddToWater()
	{
		// Pairs with RemoveWater; the two calls must balance for swim detection to end.
		waterCount++;
	}

	public void RemoveWater()
	{
		// Clamped at zero so an unmatched exit cannot leave the count negative and block later
		// swim entries.
		waterCount--;
		if (waterCount < 0)
		{
			waterCount = 0;
		}
	}

	// Use this for initialization
	public override void Start() {
		// The defaults are captured and the material instanced before base.Start runs, so the
		// values recorded are the inspector ones.
		_PikuPositionID = Shader.PropertyToID("_PikuPosition");
		SetDefaultProperties();
		zOnStart = bodyTransform.position.z;
		base.Start();

		// Seeds both facing trackers from startOrientation, so the sign comparisons in Update
		// start from the configured side.
		velocityDirection = (int)startOrientation;
		lastAxisHorizontal = velocityDirection;

		if (currentMovementState == movementEnum.Walk)
		{
			// Fills bodyRay, so bodyRay[0] already holds the ground hit when the first walk frame
			// or jump particle reads it.
			bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk, walkLayer);
		}

		legSystem.Detach();

		// One-time hover push at startup, using the same spring-damper as Movement. It applies
		// only when not rolling, walkable ground is within rayWalk below, and horizontal speed is
		// under the air cap.
		if (!isRolling && bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk, walkLayer) > 0)
		{

			if (Mathf.Abs(bodyRb.velocity.x) < maxSpeed * AirSpeedMultiplier)
			{
				float dist = Mathf.Abs(bodyRay[0].point.y - bodyBounds.max.y);
				// Crouching lowers the target by 1.75 per unit of downward stick; axisVertical -1
				// gives height - 1.75.
				float targetHeight = axisVertical >= 0 ? height : height - 1.75f * -axisVertical;
				// Example: dist 1.2 with target 1 gives dif = 1 + 0.3 - 1.2 = 0.1; |0.1 - 0.3| is
				// 0.2, so isStandingUp is false.
				float dif = targetHeight + 0.3f - dist;

				if (Mathf.Abs(dif - 0.3f) < 0.1f)
				{
					isStandingUp = true;
				}
				else
				{
					isStandingUp = false;
				}

				// Spring force minus damping, scaled by the fixed step as in Movement.
				bodyRb.AddForce(new Vector2(0, (hoverForce * dif - bodyRb.velocity.y * hoverDamping) * Time.fixedDeltaTime));
			}
		}

		// Resolved after base.Start; Fading_SetLerp needs this ID.
		_FadeProperty_INT = Shader.PropertyToID(_FadeProperty_STRING);
	}

	/// <summary>
	/// Name of the shader float that Fading_SetLerp drives.
	/// </summary>
	static string _FadeProperty_STRING = "_FadingTime";

	public void Fading_SetLerp(float value)
	{
		// Writes to the shared instanced material, so the legs fade with the body.
		custom_bodyMaterial.SetFloat(_FadeProperty_INT, value);
	}


	void Movement()
	{

		// Consumes the teleport flag and skips this whole physics step, so no drag, hover or
		// torque is applied on the step right after a teleport.
		if (hasTeleported)
		{
			hasTeleported = false;
			return;
		}

		float dtime = Time.fixedDeltaTime;

		float absBodyVelocityX = Mathf.Abs(bodyRb.velocity.x);



		// Free movement when not standing on a followed rigidbody. Otherwise the branch below
		// matches the platform's horizontal velocity.
		if (toFollow == null)
		{
			// Example cap: maxSpeed 5 with both multipliers at 1 gives 5. For |vx| up to 7, the
			// drag is clamp(-vx, -5, 5) * 1000, so at vx 3 it is -3000, or -60 after dtime 0.02.
			// Faster than that, a steeper -vx * 100 brake applies, eased by 25 per unit of input.
			if (absBodyVelocityX - 2 <= maxSpeed * speedMultiplier * externalSpeedMultiplier)
			{
				clampedDrag = Mathf.Clamp(-bodyRb.velocity.x, -maxSpeed * speedMultiplier * externalSpeedMultiplier, maxSpeed * speedMultiplier * externalSpeedMultiplier) * horizontalDrag;
			}
			else
			{
				clampedDrag = -bodyRb.velocity.x * 100 + 25 * axisHorizontal;
			}


			// No horizontal drag while hooked; the hook coroutine applies its own.
			if (isHooked == false)
			{
				bodyRb.AddForce(new Vector2(clampedDrag * dtime, 0));
			}

			if (axisHorizontal != 0 && isHooked == false && absBodyVelocityX < maxSpeed * speedMultiplier * externalSpeedMultiplier)
			{
				// The velocity fraction of the cap, negated below for leftward input, so it
				// measures progress in the input direction. Pushing against the motion makes it
				// negative and the push stronger.
				difference = (bodyRb.velocity.x) / (maxSpeed * speedMultiplier * externalSpeedMultiplier);

				if (axisHorizontal < 0)
				{
					difference = -difference;
				}


				//Drag
				bodyRb.AddForce(new Vector2(Acceleration * axisHorizontal * (1 - difference) - clampedDrag * dtime, 0));
			}

			// Grounded walking stays valid up to the air cap, so walking into a slightly faster
			// air speed does not drop straight into fall.
			topWalkSpeed = maxSpeed * AirSpeedMultiplier * externalSpeedMultiplier;
		}
		else
		{
			// Velocity change needed to match the platform plus the input speed. Dividing by the
			// fixed step makes a 1-mass body reach it in one step. Example: platform 3, body 2, no
			// input gives force 1 / 0.02 = 50.
			float force = toFollow.velocity.x - bodyRb.velocity.x + axisHorizontal * maxSpeed * speedMultiplier * externalSpeedMultiplier;
			bodyRb.AddForce(Vector2.right * (force / Time.fixedDeltaTime));
			// Platform speed is added to the limit, so riding a fast platform is still counted as
			// walking.
			topWalkSpeed = Mathf.Abs(toFollow.velocity.x) + maxSpeed + maxSpeed * AirSpeedMultiplier * externalSpeedMultiplier;
		}

		//Fall Drag
		float localFallGravity = 0;

		// Example: vy -10, FallDrag 75, dtime 0.02 gives +15 upward. The drag grows with fall
		// speed, which limits terminal velocity. It is skipped while hooked.
		if (bodyRb.velocity.y < 0 && isHooked == false)
		{
			localFallGravity = dtime * -bodyRb.velocity.y * FallDrag;
			bodyRb.AddForce(new Vector2(0, localFallGravity));
		}




		switch (currentMovementState)
		{
			// bodyRay[0] was filled by the MoveUpdate_Walk raycast of the latest Update.
			case movementEnum.Walk:
				if (!isRolling)
				{
					float dist = Mathf.Abs(bodyRay[0].point.y - bodyBounds.max.y);
					// Crouch only starts past -0.5 on the stick. At -1, the target drops by 0.85 *
					// ((1 - 0.5) * 2) = 0.85; at -0.75, it drops by 0.425.
					float targetHeight = axisVertical >= -0.5f ? height : height - 0.85f * (-(axisVertical + 0.5f) * 2);

					if (visualSleep_isSleeping)
					{
						// Sleeping sinks the body 0.55 below its normal height.
						targetHeight = height - 0.55f;
					}

					// Positive when the body sits lower than the target, so the spring pushes up.
					float dif = targetHeight - dist;

					if (Mathf.Abs(dif) < 0.1f)
					{
						isStandingUp = true;
					}
					else
					{
						isStandingUp = false;
					}

					// On a followed platform, a tenth of the platform's vertical speed is added to
					// the spring error, so the body keeps pace with a rising or sinking platform.
					if (toFollow)
					{
						bodyRb.AddForce(new Vector2(0, (hoverForce * ((toFollow.velocity.y * 0.1f) + (dif + 0.18f)) - bodyRb.velocity.y * hoverDamping) * dtime));
					}
					else
					{
						// Because 0.18 is added to the error, with zero vertical speed the spring
						// force vanishes only when the body sits 0.18 above targetHeight.
						bodyRb.AddForce(new Vector2(0, (hoverForce * (dif + 0.18f) - bodyRb.velocity.y * hoverDamping) * dtime));
					}

					// Pushes the ground rigidbody at the contact point with a force equal to this
					// body's weight. The ground therefore reacts to the hovering character as if
					// it were standing on it.
					if (bodyRay[0].collider && bodyRay[0].collider.attachedRigidbody)
					{
						bodyRay[0].collider.attachedRigidbody.AddForceAtPosition(-Vector2.up * -Physics2D.gravity.y * bodyRb.mass, bodyRay[0].point);
					}
				}
				else
				{
					// Rolling on ground spins with speed: vx 5 gives -5 * 72 = -360 degrees per
					// second, plus a tenth of slopeAngle. With no input the target spin is zero.
					if (axisHorizontal != 0)
					{
						angVelocity = -bodyRb.velocity.x * 90 * 0.8f * 1 + slopeAngle * 0.1f;
					}
					else
					{
						angVelocity = 0;
					}
				}
				break;
			case movementEnum.Swim:
				// Swim leg animation and body tilt run in the physics step, not in
				// MoveUpdate_Swim.
				UpdateLegsSwim();
				break;
			case movementEnum.Jump:
			case movementEnum.Fall:
				if (isRolling)
				{
					if (axisHorizontal != 0)
					{
						// Same speed-linked spin as ground rolling, without the slope term.
						angVelocity = -bodyRb.velocity.x * 90 * 0.8f;
					}
					else
					{
						angVelocity = 0;
					}
				}
				break;
			default:
				break;
		}

		// Replaces the height-tolerance result above with plain "is walking"; _OutOfWater reads
		// this value.
		isStandingUp = currentMovementState == movementEnum.Walk;

		if (angVelocity != 0)
		{
			// Torque proportional to the angular-velocity error, times 2 and the fixed step. A
			// zero target skips torque entirely, so the body then spins freely.
			bodyRb.AddTorque((angVelocity - bodyRb.angularVelocity) * 2 * dtime);
		}
	}

	private void UpdateLegsSwim()
	{
		// The jump boost decays by the fixed step until it reaches zero, and only then is it
		// marked done.
		if (swimAnimation_jumpDone == false)
		{
			if (swimAnimation_jumpLerp > 0)
			{
				swimAnimation_jumpLerp -= Time.fixedDeltaTime;
			}
			else
			{
				swimAnimation_jumpDone = true;
				swimAnimation_jumpLerp = 0;
			}
		}

		// Eases toward 1 when idle and toward 2 at full input, closing a share of about twice the
		// fixed step each step.
		swimAnimationSpeedLerp = Mathf.Lerp(swimAnimationSpeedLerp, Mathf.Abs(axisHorizontal) + 1, Time.fixedDeltaTime * 2);

		// Example: speedLerp 1, jumpLerp 0.5, step 0.02 advances the phase by 0.02 * 7 * 1 * 1.5 =
		// 0.21 degrees.
		swimAnimationTime += Time.fixedDeltaTime * (swimAnimationSpeed * (swimAnimationSpeedLerp) * (1 + swimAnimation_jumpLerp));

		var legAngle = swimAnimationTime;

		legSystem.legs[0].Update_Swim(this, legAngle);
		// Opposite phase for the second leg, so the strokes alternate.
		legSystem.legs[1].Update_Swim(this, legAngle + (180));

		// The body leans toward -40 degrees per unit of input (left input tilts it to +40).
		// Movement turns that into torque through angVelocity.
		var deltAngle = Mathf.DeltaAngle(bodyRb.rotation, -40f * axisHorizontal);
		angVelocity = deltAngle * stabiPower;
	}

	private void FixedUpdate()
	{
		// All physics-rate movement goes through Movement; the per-frame state logic lives in
		// Update.
		Movement();
	}

	public override void ResetInputs()
	{
		// After the base reset, a forced roll stays pressed, so rolling states never see the
		// button released.
		base.ResetInputs();
		if (ForceRoll)
		{
			buttonRoll = true;
		}
	}

	/// <summary>
	/// When set, buttonRoll is held true every frame, both here and in PlayerInputUpdate.
	/// </summary>
	public bool ForceRoll = false;


	// Update is called once per frame
	private void Update()
	{
		// Order matters: inputs are cleared and speedMultiplier reset, then the behaviour fills
		// inputs, then the movement state reads them. Facing is updated last, with
		// forceOrientation taking priority over stick direction.
		Shader.SetGlobalVector(_PikuPositionID, bodyRb.transform.position);
		ResetInputs();

		speedMultiplier = 1;

		if (BehaviorUpdate != null)
		{
			BehaviorUpdate();
		}

		if (MovementUpdate != null)
		{
			MovementUpdate();
		}

		//1er cas : Override d'orientation
		if ((int)forceOrientation != 0 && lastAxisHorizontal != (int)forceOrientation)
		{
			//Change orientation
			lastAxisHorizontal = (int)forceOrientation;
		}
		//2eme cas : L'orientation du Axis
		else if (axisHorizontal != 0)
		{
			//Is last Axis orientation is different than Axis
			if (System.Convert.ToInt32(axisHorizontal < 0 ? -1 : 1) != lastAxisHorizontal)
			{
				//Change Axis orientation
				lastAxisHorizontal = (int)Mathf.Sign(axisHorizontal);
			}
		}

		//velocityDirection
		if (System.Convert.ToInt32(bodyRb.velocity.x < 0 ? -1 : 1) != velocityDirection)
		{
			// velocityDirection only flips once the speed exceeds 0.01, so a body at rest keeps
			// its last direction.
			if ((bodyRb.velocity.x < 0 ? -bodyRb.velocity.x : bodyRb.velocity.x) > 0.01f)
			{
				velocityDirection = (int)Mathf.Sign(bodyRb.velocity.x);
			}
		}
	}

	public override void OnKicked(NPC kicker, Vector2 kickPosition, Vector2 kickDirection)
	{
		// Kicks are ignored while angry. Otherwise the character stops dead and enters a surprised
		// jump of height 0, which MoveStart_Jump's default branch applies. It also counts the kick
		// and plays the face, wiggle, sound, camera and rumble feedback.
		if (isAngry == false)
		{
			bodyRb.velocity = Vector2.zero;
			temp_jumpHeight = 0;
			temp_surprisedJump = true;
			MoveStart_Jump(movementEnum.None);
			kickCount += 1;
			Act(expressionEnum.surprised, 0.5f, false);
			autoJuicer.Launch_Wiggle(0.2f, 0.2f, 1, 0.5f);
			GameManager.SoundSystem.PlayW_SFX(SFX_Kicked, bodyRb.position, 1);

			PersonnalCamera.Shake(0.2f, 1);

			if (allowVibrations)
			{
				PlayerManager.S.GetPlayer(PlayerID).Vibrate_OneShot(Rumble_Kicked, Rumble_KickedDuration);
			}
		}

	}

	public override void Dance(bool ShouldDance = false, int tempBPM = 144)
	{
		// Starting takes effect at once through isDancing. Stopping only sets a request that
		// DanceUpdate handles on the next grounded walk frame.
		if (ShouldDance == true)
		{
			isDancing = true;
		}
		else
		{
			ShouldStopDancing = true;
		}
	}

	public override void Dab()
	{
		// Refused while dancing, while already dabbing, or when height differs from the default,
		// for example mid-dance or while another height override is active. This is an exact float
		// comparison, but Reset_BodyHeight restores the exact stored value.
		if (isDancing == false && isDabbing == false && height == Get_DefaultBodyHeight())
		{
			isDabbing = true;
			if (Event_OnDab != null)
			{
				Event_OnDab();
			}
			StartCoroutine(_Dab());
		}
	}

	public void DanceUpdate()
	{
		// Consumes the stop request by restoring default height.
		if (ShouldStopDancing)
		{
			height = Get_DefaultBodyHeight();
			ShouldStopDancing = false;
			isDancing = false;
		}
		else
		{
			// Example: default height 1 and body bounds 0.6 tall give a range of (1 - 0.6) * 0.5 =
			// 0.2, so height bobs between 0.8 and 1 at speed 1.5.
			height = Get_DefaultBodyHeight() - Mathf.PingPong(Time.time * 1.5f, (Get_DefaultBodyHeight() - bodyBounds.size.y) * 0.5f);
		}
	}

	private IEnumerator _Dab()
	{
		// Halves the hover target to dip the body, then restores it. isDabbing stays true through
		// a further wait, which blocks a new dab until it ends.
		height = Get_DefaultBodyHeight() * 0.5f;
		yield return Yields.WaitFor0_1Sec;
		Reset_BodyHeight();
		yield return Yields.WaitFor0_2Sec;
		isDabbing = false;
	}

	private void SetDefaultProperties()
	{
		// Reads the inspector height and mass before anything can change them.
		default_height = height;
		default_bodyMass = bodyRb.mass;

		// Renderer.material returns a per-renderer copy. Assigning that copy back as
		// sharedMaterial and giving it to the legs makes all parts use one instance.
		custom_bodyMaterial = bodyRenderer.material;
		bodyRenderer.sharedMaterial = custom_bodyMaterial;
		default_bodyColor = custom_bodyMaterial.color;

		legSystem.SetMaterial(custom_bodyMaterial);
	}

	public void Set_BodyColor(Color color)
	{
		custom_bodyMaterial.color = color;
	}

	public Color Get_DefaultBodyColor()
	{
		return default_bodyColor;
	}

	public void Reset_BodyColor()
	{
		custom_bodyMaterial.color = Get_DefaultBodyColor();
	}

	public void Set_BodyMass(float mass)
	{
		bodyRb.mass = mass;
	}

	public float Get_DefaultBodyMass()
	{
		return default_bodyMass;
	}

	public void Reset_RigidbodyMass()
	{
		// Only writes when different; the swim and roll paths that set mass to 3 rely on this to
		// go back.
		if (bodyRb.mass != Get_DefaultBodyMass())
		{
			bodyRb.mass = Get_DefaultBodyMass();
		}
	}

	public void Set_BodyHeight(float height)
	{
		this.height = height;
	}

	public float Get_DefaultBodyHeight()
	{
		return default_height;
	}

	public void Reset_BodyHeight()
	{
		height = Get_DefaultBodyHeight();
	}

	private bool cooldown_graceJump_isDone
	{
		get
		{
			// True once Time.time passes the stored time; the stored time starts at zero.
			return Time.time > cooldown_graceJump;
		}
	}

	private bool cooldown_switchRoll_isDone
	{
		get
		{
			return Time.time > cooldown_switchRoll;
		}
	}

	private bool cooldown_switchJump_isDone
	{
		get
		{
			// Uses cooldown_swimJump, set on swim entry and after each swim jump.
			return Time.time > cooldown_swimJump;
		}
	}

	private bool fall_isPanicking;

	/// <summary>
	/// Starts the surprised face and a continuous shake. Stop_FallPanick must be called to end the
	/// shake; the state starters do this.
	/// </summary>
	private void Start_FallPanick()
	{
		fall_isPanicking = true;
		Act(expressionEnum.surprised, 0, false);
		autoJuicer.Launch_ConstantShake(0.05f, 0.05f);
	}

	private void Stop_FallPanick()
	{
		fall_isPanicking = false;
		autoJuicer.Kill_ConstantShake();
		Act(expressionEnum.none, 0, false);
	}

	/// <summary>
	/// Window after walking off an edge in which a jump is still allowed, 0.1 seconds long. A jump
	/// sets it to zero, which closes it.
	/// </summary>
	private float cooldown_graceJump;
	/// <summary>
	/// End of the 0.17 second lockout after each roll toggle.
	/// </summary>
	private float cooldown_switchRoll;
	/// <summary>
	/// End of the lockout on swim jumps: 0.25 seconds after entering water, 0.5 seconds after a
	/// swim jump.
	/// </summary>
	private float cooldown_swimJump;

	public override void MoveStart_Walk(movementEnum prevState)
	{
		timeOfLastInput = Time.time;
		currentMovementState = movementEnum.Walk;
		MovementUpdate = MoveUpdate_Walk;

		if (fall_isPanicking == true)
		{
			Stop_FallPanick();
		}

		// A surprised jump only lasts until landing; the next jump or fall uses the normal leg
		// flip.
		temp_surprisedJump = false;

		// Walking legs restart only for a non-rolling body; a rolling body keeps its tucked legs.
		if (isRolling == false)
		{
			legSystem.SetBend(true);
			legSystem.Regroup();
			legSystem.ForceNextStep();
			legSystem.SetCycleWhenFall(false);


			// The landing wiggle needs a fall faster than 5 downward. The landing sound and rumble
			// play on every landing from Fall.
			if (prevState == movementEnum.Fall)
			{
				if (bodyRb.velocity.y < -5)
				{
					if (isRolling == false)
					{
						autoJuicer.Launch_Wiggle(0.2f, 0.25f, 1.5f, 0.25f);
					}
					else
					{
						autoJuicer.Launch_Wiggle(-0.1f, 0.1f, 1.25f, 0.25f);
					}
				}


				GameManager.SoundSystem.PlayW_SFX(SFX_FallBump, 1);

				if (allowVibrations)
				{
					PlayerManager.S.GetPlayer(PlayerID).Vibrate_OneShot(Rumble_Land, Rumble_LandDuration);
				}
			}
		}
	}

	public override void MoveStart_Fall(movementEnum prevState)
	{
		timeOfLastInput = Time.time;
		currentMovementState = movementEnum.Fall;
		MovementUpdate = MoveUpdate_Fall;
		// Leaving the ground always unregisters the platform and stops platform following.
		ResetPlatform();
		toFollow = null;
		slopeAngle = 0;
		// Fall legs face the last input direction; a surprised jump flips them the opposite way.
		fallSign = lastAxisHorizontal;

		if (temp_surprisedJump == false)
		{
			legSystem.Flip(fallSign);
		}
		else
		{
			legSystem.Flip_Opposite();
		}

		if (isRolling == false)
		{
			legSystem.KillWalk();
		}

		legSystem.SetBend(true, temp_surprisedJump);

		switch (prevState)
		{
			case movementEnum.Walk:
				// Opens the 0.1 second window in which MoveUpdate_Fall still accepts a jump after
				// walking off an edge.
				cooldown_graceJump = Time.time + 0.1f;
				legSystem.SetCycleWhenFall(true);
				break;
			case movementEnum.Swim:
				// Starts the watcher that plays the shake-off reaction on the next landing.
				StartCoroutine(_OutOfWater());
				break;
			case movementEnum.Jump:
				legSystem.SetCycleWhenFall(true);
				break;
			default:
				break;
		}
	}

	public override void MoveStart_Jump(movementEnum prevState)
	{
		timeOfLastInput = Time.time;
		currentMovementState = movementEnum.Jump;
		MovementUpdate = MoveUpdate_Jump;
		toFollow = null;
		slopeAngle = 0;
		fallSign = lastAxisHorizontal;
		ResetPlatform();

		// Closes any grace window, so this jump cannot be repeated in the fall that follows.
		cooldown_graceJump = 0;

		if (fall_isPanicking == true)
		{
			Stop_FallPanick();
		}

		GameManager.SoundSystem.PlayW_SFX(SFX_Jump);


		if (allowVibrations)
		{
			PlayerManager.S.GetPlayer(PlayerID).Vibrate_OneShot(Rumble_Jump, Rumble_JumpDuration);
		}

		if (temp_surprisedJump == false)
		{
			legSystem.Flip((int)Mathf.Sign(lastAxisHorizontal));
		}
		else
		{
			legSystem.Flip_Opposite();
		}
		legSystem.SetBend(true, temp_surprisedJump);

		if (isRolling == false)
		{
			legSystem.KillWalk();

			// Switches the legs to dynamic bodies for the airborne pose; rolling bodies keep their
			// tucked legs.
			legSystem.ForceBodyType(RigidbodyType2D.Dynamic, true);

			autoJuicer.Launch_Wiggle(-0.3f, 0.4f, 1.25f, 0.25f);
		}

		legSystem.SetCycleWhenFall(false);

		switch (prevState)
		{
			case movementEnum.Walk:
				// Every branch applies temp_jumpHeight; callers set it before entering, and
				// OnKicked sets it to 0. From Walk, the dust effect uses the last ground hit in
				// bodyRay[0].
				ApplyJumpVelocity(temp_jumpHeight);

				ScreenEffects.S.LaunchJumpParticle(bodyRay[0].point, bodyRay[0].normal, bodyTransform.position.z);
				break;
			case movementEnum.Swim:
				ApplyJumpVelocity(temp_jumpHeight);
				StartCoroutine(_OutOfWater());
				break;
			default:
				ApplyJumpVelocity(temp_jumpHeight);
				break;
		}
	}

	public override void Jump(float jumpHeight, bool surprisedJump = false, movementEnum forcedPrevState = movementEnum.None)
	{
		// Defers entirely to the base jump; no extra behaviour is added here.
		base.Jump(jumpHeight, surprisedJump, forcedPrevState);
	}





	public override void MoveStart_Swim(movementEnum prevState)
	{
		timeOfLastInput = Time.time;
		currentMovementState = movementEnum.Swim;
		MovementUpdate = MoveUpdate_Swim;

		swimAnimationSpeedLerp = 0;

		// Blocks swim jumps for 0.25 seconds after entering water.
		cooldown_swimJump = Time.time + 0.25f;
		slopeAngle = 0;
		toFollow = null;
		ResetPlatform();

		GameManager.SoundSystem.PlayW_SFX(SFX_WaterSplash, bodyRb.position, 1);

		// A rolling body gets mass 3 in water. Reset_RigidbodyMass restores the default when
		// leaving water or ending the roll.
		if (isRolling)
		{

			bodyRb.mass = 3;
		}
		else
		{
			legSystem.SetBend(false, false);
		}

		// Arriving from a jump starts strokes at full speed with the decaying jump boost. Any
		// other entry starts still and eases in.
		if (prevState == movementEnum.Jump)
		{
			swimAnimationSpeedLerp = 1;
			swimAnimation_jumpDone = false;
			swimAnimation_jumpLerp = 1;
		}
		else
		{
			swimAnimationSpeedLerp = 0;
			swimAnimation_jumpDone = true;
			swimAnimation_jumpLerp = 0;
		}
	}

	public override void MoveStart_Custom(movementEnum prevState)
	{
		// The platform is released before control passes elsewhere. With MovementUpdate null,
		// Movement still applies physics, but no state update changes states.
		ResetPlatform();
		currentMovementState = movementEnum.Custom;
		MovementUpdate = null;
	}

	//--------------------------------------------------------------------------------
	//									BASICS
	//--------------------------------------------------------------------------------


	#region Movement Update

	private void MoveUpdate_Walk()
	{
		// Rolling on ground has its own update; the rest of this method is for upright walking.
		if (isRolling)
		{
			MoveUpdate_WalkRoll();
			return;
		}

		Debug.DrawLine(bodyCollider.bounds.center, (Vector2)bodyCollider.bounds.center - Vector2.up * rayWalk, Color.blue);

		// Water takes priority over ground. Both the counter and an actual water-layer contact are
		// required.
		if (waterCount > 0 && bodyRb.IsTouchingLayers(Layers.Bitwise.Water))
		{
			MoveStart_Swim(movementEnum.Walk);
		}
		else
		{
			// Casts against all obstacles but accepts only a first hit on a walkable layer. A
			// non-walkable obstacle directly below therefore ends walking.
			if (bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk, GameManager.Layer_AllObstacles) > 0 && ((PribezaHelpers.IsInLayerMask(bodyRay[0].transform.gameObject.layer, walkLayer))))
			{
				// Moving faster than topWalkSpeed + 0.1 falls through to Fall even while over
				// ground.
				if (Mathf.Abs(bodyRb.velocity.x) < topWalkSpeed + 0.1f)
				{
					if (isDancing)
					{
						DanceUpdate();
					}

					if (Mathf.Approximately(axisHorizontal, 0))
					{
						WalkNoInput = true;
					}
					else
					{
						if (WalkNoInput == true)
						{
							legSystem.ForceNextStep();
						}
						WalkNoInput = false;
					}

					LastWalkHit = bodyRay[0].point;

					SwitchCurrentPlatform(bodyRay[0].collider);

					// Angle of the ground normal from vertical; flat ground gives 0.
					slopeAngle = Mathf.Abs(Mathf.Atan2(bodyRay[0].normal.x, bodyRay[0].normal.y) * Mathf.Rad2Deg);

					// The z component of the cross product equals normal.x. Example: normal (0.5,
					// 0.866) gives 30 degrees, negated to -30 because it leans right.
					if (Vector3.Cross(bodyRay[0].normal, Vector2.up).z > 0) //Right of the angle
					{
						slopeAngle = -slopeAngle;
					}

					if (legSystem.isWalking == false)
					{
						legSystem.wl_StartLoop();
					}

					// Only rigidbodies tagged "ShouldFollow" are followed. Standing on an untagged
					// rigidbody keeps any earlier toFollow; only a hit without a rigidbody clears
					// it.
					if (bodyRay[0].rigidbody)
					{
						if (toFollow != bodyRay[0].rigidbody)
						{
							if (bodyRay[0].rigidbody.CompareTag("ShouldFollow"))
							{
								toFollow = bodyRay[0].rigidbody;

							}
						}
					}
					else if (toFollow)
					{
						toFollow = null;
					}

					float bodyAngle = Mathf.DeltaAngle(bodyRb.rotation, 0);
					// Example: body rotated 10 degrees with stabiPower 5 gives DeltaAngle -10, so
					// angVelocity is -50, rotating it back upright.
					angVelocity = bodyAngle * stabiPower;

					// At most one input is handled per frame, in priority order: action, roll,
					// jump, dialogue.
					if (isKicking == false && buttonAction)
					{
						// A nearby interaction takes precedence over kicking.
						if (actionDetector.ScanForAction(this))
						{
							actionDetector.LaunchAction();
						}
						else
						{
							Kick();
						}
					}
					else if (buttonRoll && cooldown_switchRoll_isDone)
					{
						SwitchRoll(!isRolling);
					}
					else if (buttonJump)
					{
						float jumpHeight = jumpPower;

						Jump(jumpHeight, false);
					}
					else if (isKicking == false && buttonDialogue)
					{
						// If no one is close enough to talk to, the dialogue input triggers a dab
						// instead.
						if (actionDetector.ScanForDialogue(this)) //Detect speak close to other characters
						{
							actionDetector.LaunchDialogue();
						}
						else
						{
							Dab();
						}
					}

					// Returning keeps the walk state; reaching the code below means no walkable
					// ground or too much speed.
					return;
				}
			}

			//Close fall
			MoveStart_Fall(movementEnum.Walk);
		}

	}

	public override void CustomMove(System.Action updateAction = null)
	{

		// Ends any fall panic before handing control to a custom move, so the shake does not keep
		// running.
		if (fall_isPanicking == true)
		{
			Stop_FallPanick();
		}

		timeOfLastInput = Time.time;
		base.CustomMove(updateAction);
	}

	private void MoveUpdate_Jump()
	{
		// A rolling jump uses the rolling fall logic.
		if (isRolling)
		{
			MoveUpdate_FallRoll();
			return;
		}

		if (isHooked == false)
		{
			if (axisHorizontal != 0)
			{
				speedMultiplier = AirSpeedMultiplier;
			}
		}

		// The body leans with horizontal speed: vx 2 gives -180 degrees per second.
		angVelocity = -bodyRb.velocity.x * 90;

		if (isRolling == false)
		{
			legSystem.SetFootRotation(bodyRb.rotation);
		}

		if (waterCount > 0 && bodyRb.IsTouchingLayers(Layers.Bitwise.Water))
		{
			MoveStart_Swim(movementEnum.Jump);
		}
		else if (buttonAction && !isRolling)
		{
			// Action priority in the air: an interaction first, then grabbing a hook, and only
			// then a kick.
			if (actionDetector.ScanForAction(this))
			{
				actionDetector.LaunchAction();
			}
			else if (!CheckHook())
			{
				Kick();
			}
		}
		else if (buttonRoll && cooldown_switchRoll_isDone)
		{
			SwitchRoll(!isRolling);
		}

		// Checked after the input branches, so the state becomes Fall as soon as vertical speed
		// turns negative.
		if (bodyRb.velocity.y < 0)
		{
			MoveStart_Fall(movementEnum.Jump);
		}
	}

	private void MoveUpdate_Fall()
	{
		if (isRolling)
		{
			// Clears the panic face and shake but leaves fall_isPanicking set.
			// MoveUpdate_FallRoll's thresholds then decide when Stop_FallPanick runs.
			if (fall_isPanicking == true)
			{
				Act(expressionEnum.none, 0, false);
				autoJuicer.Kill_ConstantShake();
			}

			MoveUpdate_FallRoll();
			return;
		}

		angVelocity = -bodyRb.velocity.x * 90;

		if (isHooked == false)
		{
			if (axisHorizontal != 0)
			{
				speedMultiplier = AirSpeedMultiplier;
			}
		}

		if (isHooked == false)
		{
			legSystem.ForceBodyType(RigidbodyType2D.Dynamic, true);
		}


		legSystem.SetFootRotation(bodyRb.rotation);

		// Hysteresis: panic starts below -17 and ends above -16.75, so a speed hovering near one
		// value does not toggle it every frame.
		if (!fall_isPanicking)
		{
			if (bodyRb.velocity.y < -17)
			{
				Start_FallPanick();
			}
		}

		if (fall_isPanicking)
		{
			if (bodyRb.velocity.y > -16.75f)
			{
				Stop_FallPanick();
			}
		}

		// The grace window lets a jump still work within 0.1 seconds of walking off an edge. The
		// dust effect uses the last ground hit.
		if (cooldown_graceJump_isDone == false && buttonJump)
		{
			if (fall_isPanicking == true)
			{
				Act(expressionEnum.none, 0, false);
				autoJuicer.Kill_ConstantShake();
			}

			Jump(jumpPower, false);
			ScreenEffects.S.LaunchJumpParticle(bodyRay[0].point, bodyRay[0].normal, bodyTransform.position.z);
		}
		else if (buttonAction && isRolling == false)
		{
			if (actionDetector.ScanForAction(this))
			{
				actionDetector.LaunchAction();
			}
			else if (!CheckHook())
			{
				Kick();
			}
		}
		else if (buttonRoll && cooldown_switchRoll_isDone)
		{
			SwitchRoll(!isRolling);
		}
		else if (waterCount > 0 && bodyRb.IsTouchingLayers(Layers.Bitwise.Water))
		{
			if (fall_isPanicking == true)
			{
				Stop_FallPanick();
			}
			MoveStart_Swim(movementEnum.Fall);
		}
		else if (Mathf.Abs(bodyRb.velocity.x * 0.75f) < (maxSpeed * AirSpeedMultiplier) + 0.5f)
		{
			if (bodyCollider.Raycast(-Vector2.up, bodyRay, bodyBounds.extents.y + 0.3f, walkLayer) > 0)
			{
				// Trampolines are never landed on, so the fall state persists while bouncing.
				if (bodyRay[0].transform.gameObject.layer != Layers.Integer.Trampoline)
				{
					if (fall_isPanicking == true)
					{
						Stop_FallPanick();
					}
					MoveStart_Walk(movementEnum.Fall);
				}
			}
		}
	}

	private void MoveUpdate_Swim()
	{
		if (isRolling)
		{

			MoveUpdate_SwimRoll();
			return;
		}

		// Swimming continues only while touching water; losing contact drops to Fall, which starts
		// the _OutOfWater watcher.
		if (bodyRb.IsTouchingLayers(Layers.Bitwise.Water))
		{

			angVelocity = -bodyRb.velocity.x * 90;

			if (axisHorizontal != 0)
			{
				if (isHooked == false)
				{
					speedMultiplier = AirSpeedMultiplier;
				}
			}



			// Keeps the legs dynamic every frame for the stroke animation.
			legSystem.ForceBodyType(RigidbodyType2D.Dynamic, true);

			if (cooldown_switchJump_isDone && buttonJump)
			{
				// Blocks another swim jump for 0.5 seconds.
				cooldown_swimJump = Time.time + 0.5f;

				Jump(jumpPower, false, movementEnum.Swim);


			}
			else if (buttonAction)
			{
				if (actionDetector.ScanForAction(this))
				{
					actionDetector.LaunchAction();
				}
				else
				{
					Kick();
				}
			}
			else if (buttonRoll && cooldown_switchRoll_isDone)
			{
				SwitchRoll(!isRolling);
			}
		}
		else
		{
			MoveStart_Fall(movementEnum.Swim);
		}
	}

	private void MoveUpdate_WalkRoll()
	{
		// The ground probe is shorter than in upright walking, by the body's half height.
		if (bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk - bodyBounds.extents.y, walkLayer) > 0)
		{
			slopeAngle = Vector2.Angle(bodyRay[0].normal, Vector2.up);

			angVelocity = 0;
			speedMultiplier = RollSpeedMultiplier;

			// Same platform-follow rule as walking: tagged rigidbodies only, cleared only by a hit
			// without a rigidbody.
			if (bodyRay[0].rigidbody)
			{
				if (toFollow != bodyRay[0].rigidbody)
				{
					if (bodyRay[0].rigidbody.CompareTag("ShouldFollow"))
					{
						toFollow = bodyRay[0].rigidbody;

					}
				}
			}
			else if (toFollow)
			{
				toFollow = null;
			}

			// Checks along the body's own up and down axes for ground touching the rolling body's
			// side. The first cast that hits supplies ray_walkRoll[0].
			if (bodyCollider.Raycast(bodyTransform.up, ray_walkRoll, bodyMesh.mesh.bounds.extents.y + 0.3f, walkLayer) > 0 || bodyCollider.Raycast(-bodyTransform.up, ray_walkRoll, bodyMesh.mesh.bounds.extents.y + 0.3f, walkLayer) > 0)
			{
				SwitchCurrentPlatform(ray_walkRoll[0].collider);

				if (rollRotationGround == false)
				{
					rollRotationGround = true;
					GameManager.SoundSystem.PlayW_SFX(SFX_Rolling, Mathf.Clamp01(Mathf.Abs(bodyRb.velocity.x / maxSpeed)));
					if (allowVibrations)
					{
						PlayerManager.S.GetPlayer(PlayerID).Vibrate_OneShot(Rumble_OnRoll, Rumble_OnRollDuration);
					}
				}
			}
			else if (rollRotationGround)
			{
				rollRotationGround = false;
			}

			// The roll ends when the button is released, once the toggle cooldown allows it.
			if (buttonRoll == false && cooldown_switchRoll_isDone)
			{
				SwitchRoll(!isRolling);
			}
		}
		else
		{
			MoveStart_Fall(movementEnum.Walk);
		}
	}

	private void MoveUpdate_SwimRoll()
	{
		speedMultiplier = RollSpeedMultiplier;

		// Releasing the roll button in water ends the roll. Otherwise leaving the water restores
		// the mass and drops to Fall.
		if (buttonRoll == false && cooldown_switchRoll_isDone)
		{
			SwitchRoll(!isRolling);
		}
		else if (bodyRb.IsTouchingLayers(Layers.Bitwise.Water) == false)
		{
			Reset_RigidbodyMass();
			MoveStart_Fall(movementEnum.Swim);
		}
	}

	private void MoveUpdate_FallRoll()
	{

		// Fixed airborne roll speed multiplier.
		speedMultiplier = 1.2f;

		if (!fall_isPanicking)
		{
			if (bodyRb.velocity.y < -17)
			{
				Start_FallPanick();
			}
		}

		if (fall_isPanicking)
		{
			if (bodyRb.velocity.y > -16.75f)
			{
				Stop_FallPanick();
			}
		}


		if (buttonRoll == false && cooldown_switchRoll_isDone)
		{
			SwitchRoll(!isRolling);
		}
		else if (bodyRb.IsTouchingLayers(Layers.Bitwise.Water))
		{
			if (fall_isPanicking == true)
			{
				Stop_FallPanick();
			}
			MoveStart_SwimRoll();
		}
		else if (bodyCollider.IsTouchingLayers(walkLayer))
		{
			// Lands only on a non-trampoline hit within the body height plus 0.1 below.
			// MoveUpdate_Walk then routes to the rolling walk update.
			if (bodyCollider.Raycast(-Vector2.up, bodyRay, bodyBounds.size.y + 0.1f, walkLayer) > 0)
			{
				if (bodyRay[0].collider.gameObject.layer != Layers.Integer.Trampoline)
				{
					if (fall_isPanicking == true)
					{
						Stop_FallPanick();
					}

					MoveStart_Walk(movementEnum.Fall);
				}
			}
		}
	}

	#endregion


	/// <summary>
	/// Enters the swim state for a rolling body without the stroke setup or jump cooldown.
	/// MoveUpdate_Swim sends it to MoveUpdate_SwimRoll while isRolling holds.
	/// </summary>
	private void MoveStart_SwimRoll()
	{
		toFollow = null;
		ResetPlatform();
		bodyRb.mass = 3;
		MovementUpdate = MoveUpdate_Swim;
		currentMovementState = movementEnum.Swim;
		GameManager.SoundSystem.PlayW_SFX(SFX_WaterSplash, bodyRb.position, 1);
	}

	private void MoveStart_WalkRoll()
	{

	}

	private void MoveStart_FallRoll()
	{

	}

	public void SwitchRoll(bool ShouldRoll)
	{
		// Every toggle, whether from input or code, is subject to the 0.17 second lockout.
		if (!cooldown_switchRoll_isDone)
			return;

		if (ShouldRoll)
		{
			isRolling = true;
			legSystem.TuckIn(true);

			// Rolling always starts in Fall. MoveUpdate_FallRoll then lands into walk-roll if
			// ground is close.
			MoveStart_Fall(movementEnum.Walk);

			autoJuicer.Launch_Wiggle(-0.1f, 0.2f, 1.25f, 0.25f);
			// Spins a full turn in the direction of travel over half a second.
			autoJuicer.Launch_Rotation(Vector3.forward * 360 * velocityDirection, 0.5f, AutoJuicer.EasingTypes.QUAD_OUT);

			GameManager.SoundSystem.PlayW_SFX(SFX_RollOn);
		}
		else
		{
			isRolling = false;
			legSystem.TuckIn(false);

			// Unrolling on dry ground pops the character up with a surprised half-height jump. In
			// water or in the air it falls instead.
			if (currentMovementState == movementEnum.Walk && !bodyRb.IsTouchingLayers(Layers.Bitwise.Water))
			{
				Jump(jumpPower * 0.5f, true, movementEnum.None);

				// The dust effect plays only if the state is still Walk after Jump.
				if (currentMovementState == movementEnum.Walk)
				{
					ScreenEffects.S.LaunchJumpParticle(bodyRay[0].point, bodyRay[0].normal, bodyTransform.position.z);
				}
			}
			else
			{
				MoveStart_Fall(movementEnum.None);
				autoJuicer.Launch_Wiggle(-0.3f, 0.4f, 1.25f, 0.25f);
			}

			GameManager.SoundSystem.PlayW_SFX(SFX_RollOff);

			Reset_RigidbodyMass();
		}

		// Keeps the roll input held for the rest of this frame and starts the lockout, so one
		// press or release does not toggle twice.
		buttonRoll = true;
		cooldown_switchRoll = Time.time + 0.17f;
	}



	//--------------------------------------------------------------------------------
	//									HOOKS
	//--------------------------------------------------------------------------------


	public bool CheckHook()
	{
		// Starts the hook coroutine when the detector finds a hook and a free leg. It returns
		// whether it did, so callers can fall back to a kick.
		if (hookDetector.GetBestHook(ref tmpHook, ref tmpHookLeg))
		{
			StartCoroutine(_Hook(tmpHook, tmpHookLeg));
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// PlayerInputUpdate reads the roll button only while this is true, unless ForceRoll is set.
	/// </summary>
	public bool canSwitchRoll = true;
	private RaycastHit2D[] hook_rayHit = new RaycastHit2D[1];

	private IEnumerator _Hook(Hook hook, Leg legTemp)
	{


		// Closes the detector and stops walking before one leg is taken over for the grab.
		hookDetector.Close();
		legSystem.KillWalk();


		legTemp.isUsedForAction = true;
		// The grabbing foot becomes kinematic and is unparented, so it can be moved to the hook
		// independently of the body.
		legTemp.footRb.isKinematic = true;
		legTemp.footRb.velocity = Vector2.zero;

		legTemp.footTransform.parent = null;

		GameManager.SoundSystem.PlayW_SFX(SFX_GetHooked, bodyRb.position, 1f);

		if (allowVibrations)
		{
			PlayerManager.S.GetPlayer(PlayerID).Vibrate_OneShot(Rumble_OnHooked, Rumble_OnHookedDuration);
		}
		isHooked = true;



		// The hook's spring joint is attached to the body at the current distance, then shortened
		// each step.
		SpringJoint2D springJoint = hook.GetBestJoint(this);
		springJoint.connectedBody = bodyRb;
		float jointDistance = Vector2.Distance(hook.selfT.position, bodyRb.position);
		springJoint.distance = jointDistance;
		springJoint.enabled = true;





		GameManager.SoundSystem.PlayW_SFX(hook.SFX_CacthingHook, 1);

		Vector2 perpendicularDirection = Vector2.zero;

		hook.HookAdd();



		// Runs once per fixed step until a release condition clears isHooked.
		while (isHooked == true)
		{
			if (springJoint.distance != hook.pikuRadius)
			{
				// Shortens the rope toward pikuRadius at 10 units per second. Example: from 4 to 2
				// with a 0.02 step takes 10 steps.
				springJoint.distance = Mathf.MoveTowards(springJoint.distance, hook.pikuRadius, Time.fixedDeltaTime * 10);
			}

			legTemp.footRb.MovePosition(Vector2.MoveTowards(legTemp.footRb.position, hook.selfT.position, Time.fixedDeltaTime * 50));

			//Drag Force
			Vector2 dragForce = -bodyRb.velocity * 15 * Time.fixedDeltaTime;
			bodyRb.AddForce(dragForce);

			Vector2 playerToHookDirection = ((Vector2)(hook.selfT.position - bodyTransform.position).normalized);

			// Rotates the direction to the hook by 90 degrees. With the hook straight above, this
			// is leftward; right input negates it, so the character swings toward the input.
			perpendicularDirection.x = -playerToHookDirection.y;
			perpendicularDirection.y = playerToHookDirection.x;

			if (axisHorizontal > 0.1f || axisHorizontal < -0.1f)
			{
				if (axisHorizontal > 0)
				{
					perpendicularDirection = -perpendicularDirection;
				}

				Debug.DrawRay(bodyTransform.position, perpendicularDirection * 10, Color.blue);
				Vector2 force = perpendicularDirection * 2000 * Time.fixedDeltaTime;
				bodyRb.AddForce(force);

				// Upward speed is capped at 20 only while pushing the swing.
				if (bodyRb.velocity.y > 20)
				{
					bodyRb.velocity = new Vector2(bodyRb.velocity.x, 20);
				}
			}


			// Released when ground blocks the line to the hook, when walking, when the grab button
			// is no longer held, when rolling, or when more than 1.5 above the hook.
			int rayHit = Physics2D.LinecastNonAlloc(bodyTransform.position, hook.selfT.position, hook_rayHit, Layers.Bitwise.Ground);
			Debug.DrawLine(bodyTransform.position, hook.selfT.position, Color.blue);

			if (rayHit > 0 || currentMovementState == movementEnum.Walk || GameManager.players(PlayerID).GetButton(3) == false || isRolling || bodyRb.position.y > hook.selfT.position.y + 1.5f)
			{
				isHooked = false;
			}

			yield return Yields.WaitForFixedUpdate;
		}

		// Cleanup after release: the hook count drops, the joint is disabled, and the leg is
		// freed. The leg returns to a dynamic body unless rolling, where the tuck handles it.
		hook.HookRemove();

		springJoint.enabled = false;

		if (isRolling == false)
		{
			legTemp.SetBodytype(RigidbodyType2D.Dynamic);
		}

		legTemp.isUsedForAction = false;
	}

	//--------------------------------------------------------------------------------
	//									KICKS
	//--------------------------------------------------------------------------------


	private RaycastHit2D[] AIRaycast = new RaycastHit2D[1];

	public KickModule FindKickableObject()
	{
		// Delegates to the kick detector without starting a kick.
		return kickDetector.GetBestKick();
	}

	public override void Kick(KickModule kickM = null)
	{
		// A kick in progress blocks new ones, so repeated presses do nothing.
		if (isKicking)
		{
			return;
		}

		if (!kickM)
		{
			// With no module given, the detector's best candidate is used, and that may be null.
			// The leg coroutine does the kick itself.
			kickM = kickDetector.GetBestKick();
		}

		StartCoroutine(legSystem._Kick(kickM));
	}


	//--------------------------------------------------------------------------------
	//									PLAYER & BEHAVIORS
	//--------------------------------------------------------------------------------


	public override void PlayerInput()
	{
		// Hands control to the player. LastBehaviorAction lets other code restore this behaviour
		// later.
		forceOrientation = direction.none;
		behaviourState = behaviourEnum.PlayerInput;
		BehaviorUpdate = PlayerInputUpdate;
		LastBehaviorAction = PlayerInput;

		timeOfLastInput = Time.time;
	}

	public void PlayerInputUpdate()
	{

		// Pause, an open menu or a screen transition skips input reading. The fields then keep
		// what ResetInputs left this frame.
		if (GameManager.isPausing)
		{
			return;
		}

		if (GameManager.OpenedMenu > 0)
		{
			return;
		}

		if (TransitionModule.S.isPlaying)
		{
			return;
		}

		// Jump, action and dialogue use press-this-frame reads, while roll uses the held state.
		// The rolling updates end a roll as soon as that held state goes false.
		axisHorizontal = GameManager.players(PlayerID).GetAxis(0);
		axisVertical = GameManager.players(PlayerID).GetAxis(33);
		buttonDialogue = GameManager.players(PlayerID).GetButtonDown(5);
		buttonJump = GameManager.players(PlayerID).GetButtonDown(1);
		buttonAction = GameManager.players(PlayerID).GetButtonDown(3);

		if (ForceRoll)
		{
			buttonRoll = true;
		}
		else if (canSwitchRoll)
		{
			buttonRoll = GameManager.players(PlayerID).GetButton(4);
		}

		// Any input keeps the sleep timer fresh.
		if (axisHorizontal != 0 || axisVertical != 0 || buttonDialogue || buttonJump || buttonAction || buttonRoll)
		{
			timeOfLastInput = Time.time;
		}

		VisualSleep_Update();
	}

	void VisualSleep_Update()
	{
		if (visualSleep_isSleeping == true)
		{
			// While asleep, new input or any face look target wakes the character on the same
			// frame.
			if (timeOfLastInput > Time.time - visualSleep_delay || Face.LookIntense_TargetTransform != null || Face.LookPassive_TargetTransform != null)
			{
				VisualSleep_WakeUp();
			}
		}
		else
		{
			// While awake, sleep is checked once per second. It needs visualSleep_delay seconds
			// without input and no look target.
			if (visualSleep_nextTick < Time.time)
			{
				visualSleep_nextTick = Time.time + 1;

				if (timeOfLastInput > Time.time - visualSleep_delay)
				{
					return;
				}

				if (Face.LookIntense_TargetTransform != null)
				{
					return;
				}

				if (Face.LookPassive_TargetTransform != null)
				{
					return;
				}
				VisualSleep_Sleep();
			}
		}

	}

	void VisualSleep_Sleep()
	{
		visualSleep_isSleeping = true;
		visualSleep_expressionBeforeSleep = CurrentExpression;
		// Closed eyes with blinking disabled, and the sleep particles start. VisualSleep_WakeUp
		// reverses these.
		Act(expressionEnum.closed, 0, false);
		Face.eyes.CanBlink = false;
		particles_visualSleep.Play();
	}

	void VisualSleep_WakeUp(bool isOrganic = true)
	{
		// Calling it while awake does nothing; every behaviour starter relies on this.
		if (visualSleep_isSleeping == false)
		{
			return;
		}

		visualSleep_isSleeping = false;
		timeOfLastInput = Time.time;
		Face.eyes.CanBlink = true;

		autoJuicer.Launch_Wiggle(0.2f, 0.2f, 1, 0.5f);

		// The surprised reaction and particle stop only run while the face still shows the closed
		// expression.
		if (CurrentExpression == expressionEnum.closed)
		{
			Act(expressionEnum.none, 0, false);
			Act(expressionEnum.surprised, 0.5f, false);
			particles_visualSleep.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}
	}

	public override void BehaviorStart_StickTo( direction forceDirection = direction.none)
	{
		// Holds the current position as target. The restore action re-enters as WalkTo to that
		// spot with the same facing.
		onTarget = false;
		targetPos = bodyRb.position;
		forceOrientation = forceDirection;
		behaviourState = behaviourEnum.StickToPos;
		BehaviorUpdate = StickToPosUpdate;
		LastBehaviorAction = () => WalkTo((Vector2)targetPos, forceDirection);

		if (actionDetector)
		{
			actionDetector.Refresh();
		}


		VisualSleep_WakeUp(false);
	}

	public override void WalkTo(Vector2 position, direction forceDirection = direction.none)
	{
		// Uses StickToPosUpdate, which steers until within 0.3 horizontally and then holds there.
		onTarget = false;
		targetPos = position;
		forceOrientation = forceDirection;

		behaviourState = behaviourEnum.StickToPos;
		BehaviorUpdate = StickToPosUpdate;
		LastBehaviorAction = () => WalkTo((Vector2)targetPos, forceDirection);

		VisualSleep_WakeUp(false);
	}



	//--------------------------------------------------------------------------------
	//									Death
	//--------------------------------------------------------------------------------



	public override void Ragdoll()
	{
		// Ends rolling, kicking and walking before the legs go limp. With the state Custom and no
		// MovementUpdate, only the physics step in Movement keeps acting.
		if (isRolling)
		{
			isRolling = false;
		}

		legSystem.KillKick();
		legSystem.KillWalk();
		legSystem.Ragdoll();

		currentMovementState = movementEnum.Custom;
		MovementUpdate = null;

		bodyRb.bodyType = RigidbodyType2D.Dynamic;

		isWalking = false;
		isKicking = false;


		meshTransform.localScale = Vector3.one;

		VisualSleep_WakeUp(false);
	}

	public void Kill()
	{
		// Without a respawn point the sequence stops after the freeze, with isDead still true.
		// ResetAfterKill brings the character back.
		StartCoroutine(_KillCoroutine(false, Vector2.zero));
	}

	public void Kill(Transform SpawnPosition)
	{
		Kill((Vector2)SpawnPosition.position);
	}

	public void Kill(Vector2 SpawnPosition)
	{

		// Snaps the respawn point onto walkable ground up to 15 units below, raised to hover
		// height. Example: ground at y 0, height 1 and half-height 0.4 give y 0.6. With no ground
		// found, the point is kept as given.
		SpawnPosition = Physics2D.RaycastNonAlloc(SpawnPosition, Vector2.down, KillTeleportationRayHit, 15, walkLayer) > 0 ? KillTeleportationRayHit[0].point + Vector2.up * (height - bodyBounds.extents.y) : SpawnPosition;
		StartCoroutine(_KillCoroutine(true, SpawnPosition));

	}

	private IEnumerator _KillCoroutine(bool hasRespawnPos, Vector2 respawnPos)
	{
		VisualSleep_WakeUp(false);
		// All behaviour and movement updates stop, so nothing steers the body during the sequence.
		currentMovementState = movementEnum.None;
		behaviourState = behaviourEnum.None;
		BehaviorUpdate = null;
		MovementUpdate = null;

		isDead = true;
		isBeingKilled = true;

		Act(expressionEnum.surprised, 0, false);
		GameManager.SoundSystem.PlayW_SFX(SFX_Kill_Part1);

		if (allowVibrations)
		{
			PlayerManager.S.GetPlayer(PlayerID).Vibrate_OneShot(Rumble_Death, Rumble_DeathDuration);
		}

		KillParticles.Play();

		bodyRenderer.sharedMaterial = KillMaterial;
		legSystem.SetMaterial(KillMaterial);

		// Moves the collider to a layer the ground raycasts here do not use, and makes the body
		// kinematic, so it can be placed directly.
		bodyCollider.gameObject.layer = Layers.Integer.OnlyIgnoreRaycast;

		bodyRb.mass = 1;
		bodyRb.bodyType = RigidbodyType2D.Kinematic;
		bodyRb.velocity = Vector2.zero;
		bodyRb.angularVelocity = 0;
		angVelocity = 0;

		isRolling = false;

		legSystem.KillWalk();
		legSystem.KillKick();
		legSystem.TuckIn(true);

		LevelSpecific.S.PikuCam.DeathScreenshake(0.4f, 0.5f);

		GameManager.dialogueIsPlaying = true;

		// Freezes the game and waits in real time, because scaled time does not advance at
		// timeScale 0.
		Time.timeScale = 0;
		float previewTime = Time.realtimeSinceStartup + Kill_PauseDuration;
		while (Time.realtimeSinceStartup < previewTime)
		{
			yield return 0;
		}
		Time.timeScale = 1;

		if (hasRespawnPos == false)
		{
			isBeingKilled = false;
			GameManager.dialogueIsPlaying = false;
			yield break;
		}

		// Wrapping the rotation keeps the lerp to 0 short. Example: 730 becomes 10, so it unwinds
		// 10 degrees instead of 730; C# keeps the sign, so -370 becomes -10.
		float rotationMod = bodyRb.rotation % 360;

		bodyRb.rotation = rotationMod;

		float rotationOnStart = rotationMod;
		Vector2 positionOnStart = bodyRb.position;



		GameManager.SoundSystem.PlayW_SFX(SFX_Kill_Part2);

		// About Kill_TravelDuration divided by the fixed step frames, for example 50 at a 0.02
		// step, eased in and out.
		for (float t = 0; t < Kill_TravelDuration; t += Time.fixedDeltaTime)
		{
			bodyRb.position = Vector2.Lerp(positionOnStart, respawnPos, EasingFunction.EaseInOutQuad(0, 1, t / Kill_TravelDuration));
			bodyRb.rotation = Mathf.Lerp(rotationOnStart, 0, EasingFunction.EaseInOutQuad(0, 1, t / Kill_TravelDuration));

			yield return Yields.WaitForFixedUpdate;
		}

		bodyRb.position = respawnPos;
		bodyRb.rotation = 0;

		// One more fixed step with the body exactly at the respawn point before its layer and
		// dynamics return.
		yield return Yields.WaitForFixedUpdate;

		legSystem.SetMaterial(custom_bodyMaterial);
		bodyRenderer.sharedMaterial = custom_bodyMaterial;

		bodyCollider.gameObject.layer = Layers.Integer.Player;

		bodyRb.bodyType = RigidbodyType2D.Dynamic;

		autoJuicer.Kill_ConstantShake();
		if (fall_isPanicking == true)
		{
			fall_isPanicking = false;
		}

		Act(expressionEnum.none, 0, false);
		Act(expressionEnum.surprised, 0.2f, false);

		ScreenEffects.S.LaunchPuffParticle(bodyRb.position);

		legSystem.TuckIn(false);
		// Always returns to player control in Fall, whichever behaviour was active before the
		// kill.
		PlayerInput();
		MoveStart_Fall(movementEnum.None);
		isDead = false;
		isBeingKilled = false;
		GameManager.dialogueIsPlaying = false;
		yield break;
	}

	public void ResetAfterKill(Transform pos)
	{
		ResetAfterKill((Vector2)pos.position);
	}

	public void ResetAfterKill(Vector2 pos)
	{
		// Only acts on a dead character, for example after Kill() without a respawn point.
		if (isDead == false)
		{
			return;
		}

		bodyRb.velocity = Vector2.zero;
		bodyRb.angularVelocity = 0;

		// Teleports through the transform with zeroed velocity and rotation.
		bodyRb.transform.position = new Vector3(pos.x, pos.y, bodyRb.transform.position.z);
		bodyRb.transform.localEulerAngles = Vector3.zero;

		legSystem.SetMaterial(custom_bodyMaterial);
		bodyRenderer.sharedMaterial = custom_bodyMaterial;

		bodyCollider.gameObject.layer = Layers.Integer.Player;

		bodyRb.bodyType = RigidbodyType2D.Dynamic;

		Act(expressionEnum.none, 0, false);

		legSystem.TuckIn(false);
		// Enters Fall with the current state as previous; after a kill that state is None.
		MoveStart_Fall(currentMovementState);
		isDead = false;
		isBeingKilled = false;
		timeOfLastInput = Time.time;
	}



	//--------------------------------------------------------------------------------
	//									AI & MULTIWALK
	//--------------------------------------------------------------------------------


	//--------------------------------------------------------------------------------
	//									PURSUE

	public override void BehaviorStart_Pursue(NPC target, float time = 15, System.Action ActionBeforePursuit = null)
	{
		// Unlike the other behaviour starters, this one leaves LastBehaviorAction unchanged.
		// PursuitUpdate requires wanderRect to be set.
		AITarget = target;
		behaviourState = behaviourEnum.Pursuit;
		BehaviorUpdate = PursuitUpdate;

		VisualSleep_WakeUp(false);
	}

	//--------------------------------------------------------------------------------
	//									WANDER

	void RandomUpdate()
	{
		// When the timer expires, there is a 1 in 20 chance each of a jump (only while walking)
		// and a kick. The next roll is 0.5 to 7 seconds later.
		if (wanderTimer.IsDone())
		{
			switch (Random.Range(0, 20))
			{
				case 0:
					if (currentMovementState == movementEnum.Walk)
					{
						Jump(jumpPower);
					}
					break;

				case 1:
					if (isKicking == false)
					{
						Kick();
					}
					break;
			}

			wanderTimer.duration = Random.Range(0.5f, 7f);
			wanderTimer.Start();
		}
	}

	public override void BehaviorStart_Wander()
	{
		// The wander height stays at the start position's y. The timer starts with duration zero,
		// so the first target is picked right away.
		originTemp = bodyRb.position;
		behaviourState = behaviourEnum.Wander;
		forceOrientation = direction.none;
		BehaviorUpdate = WanderUpdate;
		LastBehaviorAction = BehaviorStart_Wander;

		wanderTimer.duration = 0;
		wanderTimer.Start(false);

		VisualSleep_WakeUp(false);
	}

	void WanderUpdate()
	{
		if (wanderTimer.IsDone())
		{
			wanderTimer.duration = Random.Range(0.5f, 7f);
			wanderTimer.Start();

			// The new x is random within wanderRect, inset by half the body width. Without a
			// wanderRect, the target stays where it was.
			if (wanderRect)
				targetPos = new Vector2(Random.Range(wanderRect.bounds.min.x + bodyBounds.extents.x, wanderRect.bounds.max.x - bodyBounds.extents.x), originTemp.y);
		}

		float differenceX = (targetPos.x) - (bodyTransform.position.x);



		if (Mathf.Abs(differenceX) > 0.3f)
		{
			// Example: 0.9 units away gives an axis of 0.6, so the character slows to a stop
			// within 0.3.
			axisHorizontal = Mathf.Clamp((differenceX) / 1.5f, -1, 1);

			if (Mathf.Abs(axisHorizontal) > 0.3f)
			{
				if (currentMovementState != movementEnum.Jump)
				{
					// Jumps when an avoidance-layer collider lies within one body width ahead in
					// the direction of travel.
					if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyBounds.size.x, GameManager.Common.AvoidanceLayer) > 0)
					{
						buttonJump = true;
					}
				}
			}
		}
	}

	private RaycastHit2D[] rayStickToPos = new RaycastHit2D[1];

	void PursuitUpdate()
	{
		float absoluteTargetX;

		if (AITarget.bodyRb.position.x < bodyRb.position.x)
		{
			forceOrientation = direction.left;
			// Aims for a spot 0.2 beyond the target's edge on the near side, clamped inside
			// wanderRect, and faces the target.
			absoluteTargetX = Mathf.Clamp(AITarget.bodyRb.position.x + (AITarget.bodyBounds.extents.x + 0.2f) + bodyBounds.extents.x, wanderRect.bounds.min.x + bodyBounds.extents.x, wanderRect.bounds.max.x - bodyBounds.extents.x);
		}
		else
		{
			forceOrientation = direction.right;
			absoluteTargetX = Mathf.Clamp(AITarget.bodyRb.position.x - (AITarget.bodyBounds.extents.x + 0.2f) - bodyBounds.extents.x, wanderRect.bounds.min.x + bodyBounds.extents.x, wanderRect.bounds.max.x - bodyBounds.extents.x);
		}

		if (Mathf.Abs(AITarget.bodyRb.position.x - bodyRb.position.x) > 0.1f)
		{
			// Full speed except in the last unit, where the axis shrinks with the remaining
			// distance.
			axisHorizontal = Mathf.Clamp(absoluteTargetX - bodyRb.position.x, -1, 1);

		}
		else
		{
			axisHorizontal = 0;
		}

		if (isKicking == false)
		{
			Vector2 direction = (AITarget.bodyRb.position - bodyRb.position).normalized;

			if (bodyCollider.Raycast(direction, AIRaycast, bodyCollider.bounds.size.x + 2f, 1 << AITarget.bodyCollider.gameObject.layer) > 0)
			{
				if (AIRaycast[0].collider == AITarget.bodyCollider)
				{
				}
			}
		}
	}

	void StickToPosUpdate()
	{
		float differenceX = (targetPos.x) - (bodyRb.position.x);

		// Arrival tolerance is 0.3 horizontally; vertical distance is ignored.
		if (Mathf.Abs(differenceX) > 0.3f)
		{
			axisHorizontal = Mathf.Clamp((differenceX) / 1.5f, -1, 1);
			onTarget = false;

			// No avoidance jumps while going through a door.
			if (goingThroughDoor == false)
			{
				if (Mathf.Abs(axisHorizontal) > 0.5f)
				{
					if (currentMovementState != movementEnum.Jump)
					{
						Debug.DrawRay(bodyBounds.center, (velocityDirection == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * velocityDirection * bodyRenderer.bounds.size.x, Color.black);
						// The probe length scales with input strength, so slow approaches only
						// react to close obstacles.
						if (bodyCollider.Raycast((velocityDirection == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x * Mathf.Abs(axisHorizontal), GameManager.Common.AvoidanceLayer) > 0)
						{
							buttonJump = true;
						}
					}
				}
			}
		}
		else
		{
			onTarget = true;
		}
	}

	public override void BehaviorStart_Follow(NPC target)
	{
		onTarget = false;
		AITarget = target;
		// Follows at a distance without a time limit; the restore action re-follows the same
		// target.
		behaviourState = behaviourEnum.Follow;
		BehaviorUpdate = FollowUpdate;
		LastBehaviorAction = () => BehaviorStart_Follow(target);

		VisualSleep_WakeUp(false);
	}

	void FollowUpdate()
	{
		float absoluteTargetX;

		if (AITarget.bodyRb.position.x < bodyRb.position.x)
		{
			forceOrientation = direction.left;
			// The rest spot is one unit plus the target's width beyond the target's centre, on
			// this character's side.
			absoluteTargetX = AITarget.bodyRb.position.x + (AITarget.bodyBounds.size.x + 1) + bodyBounds.extents.x;
		}
		else
		{
			forceOrientation = direction.right;
			absoluteTargetX = AITarget.bodyRb.position.x - (AITarget.bodyBounds.size.x + 1) - bodyBounds.extents.x;
		}

		// Stays put while the horizontal gap is within both body widths combined.
		if (Mathf.Abs(AITarget.bodyRb.position.x - bodyRb.position.x) > bodyBounds.size.x + AITarget.bodyBounds.size.x)
		{
			// Gentler steering than WalkTo: 3 units from the rest spot gives an axis of 0.5.
			axisHorizontal = Mathf.Clamp((absoluteTargetX - bodyRb.position.x) / 6, -1, 1);

			Debug.DrawRay(bodyBounds.center, (velocityDirection == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * velocityDirection * bodyRenderer.bounds.size.x, Color.black);
			if (Mathf.Abs(axisHorizontal) > 0.3f)
			{

				if (currentMovementState != movementEnum.Jump)
				{
					if (bodyCollider.Raycast((velocityDirection == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0)
					{
						// Hits on its own collider or the followed target's collider never trigger
						// a jump.
						if (rayStickToPos[0].collider != bodyCollider && rayStickToPos[0].collider != AITarget.bodyCollider)
						{
							buttonJump = true;
						}
					}
				}
			}

			onTarget = false;
		}
		else
		{
			onTarget = true;
		}
	}



	/// <summary>
	/// Expects at least one node. A single node is the same as WalkTo.
	/// </summary>
	public void MultiWalkTo(params Transform[] nodes)
	{


		if (nodes.Length == 1)
		{
			WalkTo((Vector2)nodes[0].position);

			return;
		}

		multiPoints.Clear();

		for (int i = 0; i < nodes.Length; i++)
		{
			multiPoints.Add(nodes[i]);
		}

		targetPos = nodes[0].position;
		LastBehaviorAction = () => MultiWalkTo(nodes);
		BehaviorUpdate = MultiPathUpdate;
		behaviourState = behaviourEnum.WalkTo;
		onTarget = false;
		// Gives 2 seconds before a stall can count as being stuck.
		stickToPos_NextRefresh = Time.time + 2;

		forceOrientation = direction.none;

		VisualSleep_WakeUp(false);
	}

	void MultiPathUpdate()
	{
		float differenceX = (targetPos.x) - (bodyRb.position.x);
		float differenceY = (targetPos.y) - (bodyRb.position.y);

		if (Mathf.Abs(differenceX) > 0.3f)
		{
			axisHorizontal = Mathf.Clamp((differenceX) / 1.5f, -1, 1);
			onTarget = false;


			bool requireJump = false;

			if (Mathf.Abs(axisHorizontal) > 0.5f)
			{
				if (currentMovementState == movementEnum.Walk)
				{
					// A stalled character, under 0.1 horizontal speed once the refresh time has
					// passed, jumps. Otherwise it jumps when a straight or angled probe ahead hits
					// the avoidance layer.
					if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_NextRefresh < Time.time)
					{
						requireJump = true;
					}

					if (requireJump == false)
					{
						if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0 || bodyCollider.Raycast((velocityDirection == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0)
						{
							requireJump = true;
						}
					}

					if (requireJump)
					{
						buttonJump = true;

						stickToPos_NextRefresh = Time.time + 2;
					}
				}
			}
		}
		else
		{
			// A node more than 6 units below is not counted as reached, which keeps the character
			// waiting above it.
			if (differenceY < -6)
			{
				return;
			}


			if (multiPoints.Count == 0)
			{
				onTarget = true;
			}
			else
			{
				// Advances the queue. The restore action then points only at the new head node,
				// not at the rest of the path.
				multiPoints.RemoveAt(0);

				if (multiPoints.Count == 0)
				{
					onTarget = true;
				}
				else
				{
					targetPos = multiPoints[0].position;
					LastBehaviorAction = () => WalkTo(targetPos, direction.none);
				}
			}
		}

		if (legSystem.isKicking == false && canKick == true)
		{

			// Probes one unit forward from the front-bottom corner, on the facing side, for
			// anything with a KickModule on its rigidbody.
			Vector2 kickerStart = new Vector2(bodyBounds.center.x + bodyBounds.extents.x * lastAxisHorizontal, bodyBounds.min.y);

			if (Physics2D.RaycastNonAlloc(kickerStart, bodyTransform.right * lastAxisHorizontal, AIRaycast, 1, 8192) > 0 && AIRaycast[0].collider.attachedRigidbody != null)
			{
				KickModule kickable = AIRaycast[0].collider.attachedRigidbody.GetComponent<KickModule>();
				if (kickable != null)
				{
					StartCoroutine(legSystem._Kick(kickable));
				}
			}
		}
	}

	private IEnumerator _OutOfWater()
	{
		// First phase: waits up to 1 second of fixed time, ending early on re-entering water,
		// whatever the state.
		float timeOnStart = Time.fixedTime;
		while (Time.fixedTime < timeOnStart + 1 && currentMovementState != movementEnum.Swim)
		{
			yield return null;
		}

		timeOnStart = Time.fixedTime;
		// Second phase: up to 4 more seconds, ending on re-entering water or rolling. The reaction
		// plays once, on the first frame that is walking and standing.
		while (Time.fixedTime < timeOnStart + 4 && currentMovementState != movementEnum.Swim && !isRolling)
		{
			yield return null;

			if (currentMovementState == movementEnum.Walk && isStandingUp)
			{
				Act(expressionEnum.closed, 0.3f, false);
				GameManager.SoundSystem.PlayW_SFX(SFX_OutOfWater, bodyRb.position, 1);
				FX_Shake(0.075f, 0.075f, 0.2f);
				ScreenEffects.S.LaunchWaterParticle(bodyBounds.center);
				yield return Yields.WaitForASemiSec;
				// After the shake, the mesh rotation is reset to upright.
				meshTransform.localEulerAngles = Vector3.zero;
				break;
			}
		}
	}

	public void ResetPlatform()
	{
		// Exit is only reported for a real platform; the field is cleared either way.
		if (CurrentPlatform)
		{
			LevelSpecific.S.ExitSpecialPlatform(this, CurrentPlatform);
		}
		CurrentPlatform = null;
	}

	public void SwitchCurrentPlatform(Collider2D collider)
	{
		// The same collider again does nothing, so standing still does not resend enter events.
		if (CurrentPlatform == collider)
		{
			return;
		}

		// The old platform exits before the new one enters. Passing null only exits.
		if (CurrentPlatform)
		{
			LevelSpecific.S.ExitSpecialPlatform(this, CurrentPlatform);
		}

		CurrentPlatform = collider;

		if (collider)
		{
			LevelSpecific.S.EnterSpecialPlatform(this, CurrentPlatform);
		}
	}
}
