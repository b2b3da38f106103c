/*
 * Drives a physics-based two-legged villager. Each frame, Update clears the inputs, runs the
 * current behaviour delegate and then the current movement-state delegate, which fill
 * axisHorizontal, buttonJump and buttonAction. FixedUpdate then turns those values into forces on
 * bodyRb. The MoveStart_* methods swap MovementUpdate between walk, jump, fall and swim, and each
 * update decides when to switch. The behaviour starters swap BehaviorUpdate and store
 * LastBehaviorAction so a behaviour can be replayed, including into the state saved for sleep.
 * Being kicked cycles through kick sounds and can lead to dialogue or a timed angry chase, and an
 * offscreen villager far from the camera is put to sleep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

[SelectionBase]
public class Villager : TwoLeggedNPC {
	/// <summary>
	/// Target angular velocity written by the movement states. Movement applies a torque toward it
	/// whenever it is non-zero, so the last value keeps acting until a state overwrites it.
	/// </summary>
	private float                   angVelocity;
	/// <summary>
	/// Horizontal drag computed in each physics step and kept in a field so the acceleration force
	/// in the same step can subtract it.
	/// </summary>
	private float                   clampedDrag;
	/// <summary>
	/// Current horizontal speed as a fraction of the allowed max, signed so it is positive when
	/// moving in the input direction.
	/// </summary>
	private float                   difference;
	/// <summary>
	/// Reset to 1 at the start of every Update. Air, swim and slope logic change it afterwards, and
	/// the next Movement step uses it to scale maxSpeed.
	/// </summary>
	[HideInInspector] public float  speedMultiplier = 1;
	private float                   swimAnimationSpeed = 7;
	/// <summary>
	/// Accumulated swim stroke phase, passed to both legs with one of them offset.
	/// </summary>
	private float                   swimAnimationTime;
	public  float                   swimAnimationSpeedLerp;
	/// <summary>
	/// Counts down from 1 to 0 after entering water from a jump, which speeds up the strokes for
	/// about a second.
	/// </summary>
	public  float                   swimAnimation_jumpLerp;
	public  bool                    swimAnimation_jumpDone;

	[Space]
	public float colliderTolerance = 0.03f;

	[FoldoutGroup("Legs & Body")] public float anticipation = 1.3f;
	[FoldoutGroup("Legs & Body")] public float loopTime     = 0.4f;

	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")] public float acceleration       = 100;
	/// <summary>
	/// Multiplies the clamped negative horizontal velocity, so drag grows with speed up to the
	/// max-speed limit.
	/// </summary>
	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")] public float horizontalDrag     = 1000;
	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")] public float AirSpeedMultiplier = 1.3f;
	/// <summary>
	/// Damping and force of the vertical spring that holds the body at its walking height above the
	/// ground hit.
	/// </summary>
	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")] public float hoverDamping       = 1000;
	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")] public float hoverForce         = 10000;
	
	/// <summary>
	/// Cycles 1, 2, 3 to pick the kick sound and returns to 0 after the third, so only every third
	/// kick can annoy.
	/// </summary>
	private int kickSFXCount;
	
	[Space, FoldoutGroup("Audio & SFX")] public SFX_Object SFX_Kick1;
	[FoldoutGroup("Audio & SFX")] public  SFX_Object SFX_Kick2;
	[FoldoutGroup("Audio & SFX")] public  SFX_Object SFX_Kick3;


	/// <summary>
	/// Filled by _GetAngry before the chase and restored after it.
	/// </summary>
	private NPC.StatePack statePackBeforeAngry;
	/// <summary>
	/// Set by Dance(false) and consumed by the next DanceUpdate, which ends the dance on a walk
	/// update.
	/// </summary>
	private bool          ShouldStopDancing;

	/// <summary>
	/// Placeholder values that SetDefaultProperties overwrites in Start with the inspector height
	/// and the rigidbody mass.
	/// </summary>
	private float default_height = 1;
	private float default_bodyMass = 1;

	private Color    default_bodyColor;
	/// <summary>
	/// Per-villager material instance, so color changes affect only this villager.
	/// </summary>
	private Material custom_bodyMaterial;

	#region Core Methods

	/// <summary>
	/// SetDefaultProperties runs before anything reads the default height. The event subscriptions
	/// and the initial ground ray rely on base.Start having set up the modules and colliders.
	/// </summary>
	public override void Start() {
		base.Start();
		zOnStart = bodyTransform.position.z;

		SetDefaultProperties();

		//Register to the Level's Villager list
		if (LevelSpecific.S) {
			LevelSpecific.S.VillagersInScene.Add(this);
		}

		originTemp             = originPos;
		// With no start orientation the villager faces right (1). Otherwise the enum's integer
		// value is used as the direction sign.
		velocityDirection      = startOrientation == direction.none ? 1 : (int) startOrientation;
		lastAxisHorizontal     = velocityDirection;
		legSystem.Flip((int) startOrientation);

		dialogueModule.actionModule.Event_OnTargeted   += OnDetected;
		dialogueModule.actionModule.Event_OnUntargeted += OnUndetection;

		//JUST FOR THE START
		if (currentMovementState == movementEnum.Walk) {
			// Fills bodyRay with the ground hit so the hover step below and the first Movement
			// step have a valid point.
			bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk, walkLayer);
			legSystem.Detach();
		}

		// Applies one hover impulse at spawn. The body counts as standing when hoverDelta is
		// within 0.1 of 0.3, that is when the ground-to-top distance is within 0.1 of top.
		if (currentMovementState == movementEnum.Walk && bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk, walkLayer) > 0) {
			if (Mathf.Abs(bodyRb.velocity.x) < maxSpeed * AirSpeedMultiplier) {
				var ratio = Mathf.Abs(bodyRay[0].point.y - bodyBounds.max.y);
				// A negative vertical axis lowers the hover target by 1.75 per unit; for example,
				// axisVertical -0.5 gives height - 0.875.
				var top = axisVertical >= 0 ? height : height - 1.75f * -axisVertical;
				var hoverDelta = top + 0.3f - ratio;

				if (Mathf.Abs(hoverDelta - 0.3f) < 0.1f) {
					isStandingUp = true;
				} else {
					isStandingUp = false;
				}

				// Apply the hover force
				bodyRb.AddForce(new Vector2(0, (hoverForce * hoverDelta - bodyRb.velocity.y * hoverDamping) * Time.fixedDeltaTime));
			}
		}
	}

	/// <summary>
	/// Skipped outside play mode and when no level object exists, since the list lives on
	/// LevelSpecific.S.
	/// </summary>
	private void OnDestroy() {
		if (!Application.isPlaying) {
			return;
		}

		if (!LevelSpecific.S) {
			return;
		}

		LevelSpecific.S.VillagersInScene.Remove(this);
	}

	private void OnDetected(NPC npc, int param) {
		LookIntenselyAt(npc);
	}

	private void OnUndetection(NPC npc, int param) {
		LookStopIntense(npc);
	}
	#endregion

	#region Movement Methods

	/// <summary>
	/// Physics step driven by FixedUpdate. It reads the axis values and movement state set in
	/// Update and applies drag, acceleration, hover, fall damping and stabilising torque.
	/// </summary>
	private void Movement() {
		// A teleport skips exactly one physics step, so the stale velocity and ground ray are not
		// turned into forces at the new position.
		if (hasTeleported) {
			hasTeleported = false;
			return;
		}

		if (isSleeping || bodyRb.isKinematic) {
			return;
		}

		//Simple move physics
		float timeStep = Time.fixedDeltaTime;
		var absHor = Mathf.Abs(bodyRb.velocity.x);

		// Free movement. Within max speed (with 2 units of slack), drag opposes velocity clamped
		// to ±max; for example, max 5 and velocity 6 give clamp(-6) = -5, times 1000, giving
		// -5000. Above that, drag becomes a steep -100 × velocity plus a small push from input.
		if (!toFollow) {
			if (Mathf.Abs(bodyRb.velocity.x) - 2 <= maxSpeed * speedMultiplier) {
				clampedDrag = Mathf.Clamp(-bodyRb.velocity.x, -maxSpeed * speedMultiplier, maxSpeed * speedMultiplier) * horizontalDrag;
			} else {
				clampedDrag = -bodyRb.velocity.x * 100 + 25 * axisHorizontal;
			}

			bodyRb.AddForce(new Vector2(clampedDrag * timeStep, 0));

			if (axisHorizontal != 0) {
				if (Mathf.Abs(bodyRb.velocity.x) < maxSpeed * speedMultiplier) {
					// Acceleration tapers as speed nears the max in the input direction. With max
					// 5 and velocity 2.5 moving with the input, difference is 0.5 and half the
					// acceleration is applied. Moving against the input makes difference negative
					// and gives more than full acceleration.
					difference = bodyRb.velocity.x / (maxSpeed * speedMultiplier);

					if (axisHorizontal < 0) difference = -difference;

					bodyRb.AddForce(new Vector2(acceleration * axisHorizontal * (1 - difference) - clampedDrag * timeStep, 0));
				}
			}

			// Caches the speed limit that MoveUpdate_Walk and MoveUpdate_Fall use to decide
			// whether the body is still walkable.
			topWalkSpeed = maxSpeed * AirSpeedMultiplier;
		} else {
			// On a followed rigidbody, the force v / timeStep changes velocity by v / mass in one
			// step. With mass 1, the body matches the platform speed plus the input speed at once.
			float v = toFollow.velocity.x - bodyRb.velocity.x + axisHorizontal * maxSpeed * speedMultiplier;
			bodyRb.AddForce(Vector2.right * (v / timeStep));

			// Raises the walk-speed limit by the platform's speed so riding a fast platform does
			// not count as losing ground.
			topWalkSpeed = Mathf.Abs(toFollow.velocity.x) + maxSpeed + maxSpeed * AirSpeedMultiplier;
		}

		//Gravity Drag
		if (bodyRb.velocity.y < 0) {
			bodyRb.AddForce(new Vector2(0, timeStep * -bodyRb.velocity.y * 75));
		}

		// Hover spring. ratio is the distance from the ground hit to the top of the body, and the
		// spring pushes toward ratio = height + 0.18 while damping vertical velocity. The body
		// counts as standing within 0.1 of ratio = height.
		if (currentMovementState == movementEnum.Walk) {
			var rayPoint  = bodyRay[0].point.y;
			var ratio     = Mathf.Abs(rayPoint - bodyBounds.max.y);
			var top       = height;
			var hoverDelta = top - ratio;

			if (Mathf.Abs(hoverDelta) < 0.1f) {
				isStandingUp = true;
			} else {
				isStandingUp = false;
			}

			// Apply the hover force
			if (toFollow) {
				// Adds a tenth of the platform's vertical velocity to the target so the body keeps
				// up with rising or sinking platforms.
				bodyRb.AddForce(new Vector2(0, (hoverForce * (toFollow.velocity.y * .1f + (hoverDelta + 0.18f)) - bodyRb.velocity.y * hoverDamping) * timeStep));
			} else {
				bodyRb.AddForce(new Vector2(0, (hoverForce * (hoverDelta + 0.18f) - bodyRb.velocity.y * hoverDamping) * timeStep));
			}

			// Pushes the supporting rigidbody up by this body's weight at the contact point, which
			// cancels the hover reaction that would otherwise drive it down.
			if (bodyRay[0].collider && bodyRay[0].collider.attachedRigidbody) {
				// Avoid pushing platforms down
				bodyRay[0].collider.attachedRigidbody.AddForceAtPosition(-Vector2.up * -Physics2D.gravity.y * bodyRb.mass, bodyRay[0].point);
			}
		} else {
			isStandingUp = false;

			if (currentMovementState == movementEnum.Jump || currentMovementState == movementEnum.Fall) {
				legSystem.Update_BendKnees();
			}
		}

		if (currentMovementState == movementEnum.Swim) {
			UpdateLegsSwim(Time.fixedDeltaTime);
		}

		if (angVelocity != 0) {
			bodyRb.AddTorque((angVelocity - bodyRb.angularVelocity) * 0.2f);
		}
	}

	/// <summary>
	/// Advances the swim animation. The stroke rate eases toward 1 + |axis| (1 when idle, 2 at full
	/// input), so an idle swimmer with no jump boost gains 7 phase units per second. The method
	/// also sets a tilt target.
	/// </summary>
	private void UpdateLegsSwim(float timeStep) {
		if (!swimAnimation_jumpDone) {
			if (swimAnimation_jumpLerp > 0) {
				swimAnimation_jumpLerp -= timeStep;
			} else {
				swimAnimation_jumpDone = true;
				swimAnimation_jumpLerp = 0;
			}
		}

		swimAnimationSpeedLerp = Mathf.Lerp(swimAnimationSpeedLerp, Mathf.Abs(axisHorizontal) + 1, timeStep * 2f);
		swimAnimationTime      += timeStep * (swimAnimationSpeed * swimAnimationSpeedLerp * (1 + swimAnimation_jumpLerp));

		var   tempTime   = swimAnimationTime;
		legSystem.legs[0].Update_Swim(this, tempTime);
		// The second leg gets the same phase plus 180, so the legs stroke in alternation.
		legSystem.legs[1].Update_Swim(this, tempTime + 180);

		// Tilts toward -40 degrees per unit of input. With axis 1 and rotation 0, the angle is -40
		// and angVelocity is -200 at stabiPower 5.
		var angle = Mathf.DeltaAngle(bodyRb.rotation, -40 * axisHorizontal);
		angVelocity = angle * stabiPower;
	}

	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")]
	public float stabiPower = 5;
	#endregion

	#region Update Methods

	private void FixedUpdate() {
		Movement();
	}
	/// <summary>
	/// The order matters. Inputs are cleared, then the behaviour writes the desired axis and
	/// buttons, then the movement state reads them. The facing is updated from the results last.
	/// </summary>
	private void Update() {
		ResetInputs();

		speedMultiplier = 1;

		//Behaviors (AI)
		if (BehaviorUpdate != null)
			BehaviorUpdate();

		//Move depend on Behavior/States (CPU)
		if (MovementUpdate != null)
			MovementUpdate();
		
		// Velocity direction changes only above 0.01 speed, so a resting body keeps its last
		// direction instead of flipping (Mathf.Sign of 0 is 1).
		if (Mathf.Sign(bodyRb.velocity.x) != velocityDirection) {
			if (Mathf.Abs(bodyRb.velocity.x) > 0.01f) {
				velocityDirection = (int) Mathf.Sign(bodyRb.velocity.x);
			}
		}

		// A forced orientation wins over input, and a zero axis leaves the last facing unchanged.
		if (forceOrientation != direction.none && lastAxisHorizontal != (int) forceOrientation) {
			lastAxisHorizontal = (int) forceOrientation;
		} else if (Mathf.Sign(axisHorizontal) != lastAxisHorizontal && axisHorizontal != 0) {
			lastAxisHorizontal = (int) Mathf.Sign(axisHorizontal);
		}

		CheckForSleep();
	}
	#endregion

	#region Action Methods

	/// <summary>
	/// Every kick knocks the villager into the fall state. Kicks taken while angry only wiggle it,
	/// and do not count or play sounds.
	/// </summary>
	public override void OnKicked(NPC kicker, Vector2 kickPosition, Vector2 kickDirection)
	{
		MoveStart_Fall(currentMovementState);

		if (autoJuicer) {
			autoJuicer.Launch_Wiggle(.3f, .3f, 1.2f, 0.4f, AutoJuicer.EasingTypes.LINEAR);
		}
		
		if (!isAngry) {
			kickCount++;
			kickSFXCount++;
			switch (kickSFXCount)
			{
				case 1:
					
					GameManager.SoundSystem.PlayW_SFX(SFX_Kick1, bodyTransform.position);
				break;
				case 2:
					GameManager.SoundSystem.PlayW_SFX(SFX_Kick2, bodyTransform.position);
					break;
				
				case 3:
					GameManager.SoundSystem.PlayW_SFX(SFX_Kick3, bodyTransform.position);
					// Only the third kick of a cycle from LevelSpecific.S.Piku counts as
					// annoyance. Annoyances 1 and 2 launch the "kick" dialogue and the third
					// starts the angry chase, so with all flags set the 9th such kick triggers it.
					// When anger is not allowed, the dialogue is used instead.
					if (kicker == LevelSpecific.S.Piku && canAnnoyedByKick) {
						angerCount++;
						if (angerCount % 3 != 0) {
							DialogueManager.S.LaunchDialogue("kick", dialogueType.Common, dialogueModule, kicker);
						} else {
							if (canAnger && LevelSpecific.S.AllowInteraction)
								StartCoroutine(_GetAngry(kicker));
							else
								DialogueManager.S.LaunchDialogue("kick", dialogueType.Common, dialogueModule, kicker);
						}
					}
					kickSFXCount = 0;
					break;
			}

			expressionModule.ActWithTimer(expressionEnum.surprised, .5f);
		}
	}

	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Behavior")]
	public bool canAnnoyedByKick = true;
	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Behavior")]
	public bool canAnger         = true;
	/// <summary>
	/// Angry chase. It saves the state, plays the "angry" dialogue, then for 10 seconds steers
	/// toward npc with the same stuck and obstacle jump rules as StickToPosUpdate, kicking when
	/// within 4.5. Afterward it teleports back to where the chase began and restores the saved
	/// state and flags.
	/// </summary>
	private IEnumerator _GetAngry(NPC npc)
	{
		GetStatePack(ref statePackBeforeAngry);
		yield return _WaitForDialogue("angry", dialogueType.Common, npc, DialMove.None);
		
		bool wasAbleToAnnoy = canAnnoyedByKick;
		bool wasAbleToAnger = canAnger;
		canAnnoyedByKick = false;
		canAnger         = false;
		
		// With no behaviour delegate, this coroutine alone sets the steering values each frame.
		BehaviorUpdate = null;
		
		//Start to Pursue Piku for some time before start to act normal again
		behaviourState = behaviourEnum.Pursuit;
		Vector2 positionBeforePursuit = bodyRb.position;
		float timePursuitStarted = Time.time;
		
		
		bool wasAbleToSleep = canSleep; canSleep = false;
		bool wasAbleToTalk = canTalk; canTalk = false;
		canAnger = false;
		Act(expressionEnum.mad);
		autoJuicer.Launch_ConstantShake(0.1f, 0.1f);
		while (timePursuitStarted + 10 > Time.time)
		{
			float diffX = npc.bodyRb.position.x - bodyRb.position.x;
			// Dead zone of 0.3. Otherwise the axis is the distance divided by 1.5 and clamped; for
			// example, 0.9 gives 0.6 and 3 gives 1.
			if (Mathf.Abs(diffX) > 0.3f) {
				axisHorizontal = Mathf.Clamp(diffX / 1.5f, -1, 1);
				onTarget       = false;

				bool doJump = false;
				if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) {
					// Nearly stopped while pushing hard, with the refresh time passed, counts as
					// stuck and triggers a jump. stickToPos_NextRefresh then blocks the next stuck
					// jump for 2 seconds.
					if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_NextRefresh < Time.time) {
						doJump = true;
					}

					if (!doJump) {
						if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0
						   || bodyCollider.Raycast((velocityDirection == 1 ? NPC.rayAvoidanceAngleRight : NPC.rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0) {
							doJump = true;
						}
					}
				}
				if (doJump) {
					buttonJump                 = true;
					stickToPos_NextRefresh = Time.time + 2;
				}
			}
			
			if (legSystem.isKicking == false)
			{
				if (Mathf.Abs(diffX) < 4.5f)
				{
					Kick(npc.kickModule);
				}
			}
			
			yield return null;
		}
		autoJuicer.Kill_ConstantShake();

		ScreenEffects.S.LaunchPuffParticle(bodyTransform.position);
		
		// Returns to the start position, with a puff at both the old and the new position.
		Teleport(positionBeforePursuit, true, true);

		ScreenEffects.S.LaunchPuffParticle(bodyTransform.position);

		SetStatePack(statePackBeforeAngry);

		canAnger         = wasAbleToAnger;
		canAnnoyedByKick = wasAbleToAnnoy;

		canAnger = true;
		canSleep = wasAbleToSleep;
		canTalk = wasAbleToTalk;
		yield return null;
	}

	public override void OnSpeechStart() {
		// Impulse torque opposite to the forced orientation's sign; with no orientation,
		// Mathf.Sign(0) gives 1, so the torque is -6.
		bodyRb.AddTorque(6 * -Mathf.Sign((int)forceOrientation),ForceMode2D.Impulse);
		expressionModule.StartTalking();
	}

	public override void OnSpeechEnd() {
		expressionModule.StopTalking();
	}

	/// <summary>
	/// True starts dancing at once. False only sets ShouldStopDancing, so the stop happens on the
	/// next DanceUpdate.
	/// </summary>
	public override void Dance(bool ShouldDance = false, int tempBPM = 144) {
		if (ShouldDance) {
			isDancing = true;
		} else {
			ShouldStopDancing = true;
		}
	}

	public override void Dab() {
		// Dabs only when not already dancing or dabbing and the height is within 1.5% of
		// legsHeight of the default, which rules out bobbing mid-dance.
		if (!isDancing && !isDabbing && Mathf.Abs(height - Get_DefaultBodyHeight()) <= legSystem.legsHeight * 0.015f) {
			isDabbing = true;
			StartCoroutine(_Dab());
		}
	}

	/// <summary>
	/// Bobs the height down from the default by up to half the gap between the default height and
	/// the body size. With a default of 1 and a size of 0.6, the height swings between 1 and 0.8.
	/// </summary>
	public void DanceUpdate() {
		if (ShouldStopDancing) {
			height            = Get_DefaultBodyHeight();
			ShouldStopDancing = false;
			isDancing         = false;
		} else {
			height = Get_DefaultBodyHeight() - Mathf.PingPong(Time.time * 1.5f, (Get_DefaultBodyHeight() - bodyBounds.size.y) * 0.5f);
		}
	}

	/// <summary>
	/// Crouches to half height, restores the default, then waits again before allowing another dab.
	/// </summary>
	private IEnumerator _Dab() {
		height = Get_DefaultBodyHeight() * 0.5f;
		yield return Yields.WaitFor0_1Sec;
		Reset_BodyHeight();
		yield return Yields.WaitFor0_2Sec;
		isDabbing = false;

	}
	#endregion

	#region Villager Specific

	#region Properties

	

	/// <summary>
	/// Must run before any Get_Default* call. Reading material gives this renderer its own
	/// instance. Assigning it back as sharedMaterial keeps later color changes on that one
	/// instance.
	/// </summary>
	private void SetDefaultProperties() {
		default_height   = height;
		default_bodyMass = bodyRb.mass;

		custom_bodyMaterial = bodyRenderer.material;
		bodyRenderer.sharedMaterial = custom_bodyMaterial;
		default_bodyColor   = custom_bodyMaterial.color;
	}

	public void Set_BodyColor(Color color) {
		custom_bodyMaterial.color = color;
	}

	public Color Get_DefaultBodyColor() {
		return default_bodyColor;
	}

	public void Reset_BodyColor() {
		custom_bodyMaterial.color = Get_DefaultBodyColor();
	}

	public void Set_BodyMass(float mass) {
		bodyRb.mass = mass;
	}

	public float Get_DefaultBodyMass() {
		return default_bodyMass;
	}

	public void Reset_RigidbodyMass() {
		bodyRb.mass = Get_DefaultBodyMass();
	}

	public void Set_BodyHeight(float height) {
		this.height = height;
	}

	public float Get_DefaultBodyHeight() {
		return default_height;
	}

	public void Reset_BodyHeight() {
		height = Get_DefaultBodyHeight();
	}
	#endregion

	#region Movement

	private float angle;
	private float slopeAngle;
	
	/// <summary>
	/// Enters walking. The legs are re-bent, regrouped and forced into a step. Landing from a fall
	/// always plays the bump sound, and adds a wiggle when the landing speed was faster than 5
	/// downward.
	/// </summary>
	public override void MoveStart_Walk(movementEnum prevState) {
		currentMovementState = movementEnum.Walk;
		MovementUpdate    = MoveUpdate_Walk;
		temp_surprisedJump = false;

		legSystem.SetBend(true, false);
		legSystem.Regroup();
		legSystem.ForceNextStep();

		if (prevState != movementEnum.Fall) {
		} else {
			if (bodyRb.velocity.y < -5) {
				autoJuicer.Launch_Wiggle(.2f, .25f, 1.5f, .25f, AutoJuicer.EasingTypes.LINEAR);
			}

			GameManager.SoundSystem.PlayW_SFX(SFX_FallBump, bodyTransform.position);
		}
	}

	/// <summary>
	/// Walk state per frame: switches to swim on water, sets the body height (dance or idle bob),
	/// and checks the ground below. It then handles platform following, the steep-slope speed
	/// limit, staying upright, and jump or kick. If there is no ground or the body is too fast, it
	/// falls.
	/// </summary>
	private void MoveUpdate_Walk() {
		if (bodyRb.IsTouchingLayers(Layers.Bitwise.Water)) {
			MoveStart_Swim(movementEnum.Walk);
			return;
		}

		if (isDancing) {
			DanceUpdate();
		} else {
			// Idle bob sits 0.5% of legsHeight below the default and swings by ±1% of legsHeight.
			// randomValue varies both the rate and the phase per villager.
			height = (Get_DefaultBodyHeight() - legSystem.legsHeight * 0.005f) + Mathf.Sin(Time.time * (2 + randomValue) + randomValue * 5) * (legSystem.legsHeight * 0.01f);
		}

		bool stillWalking = false;
		if (bodyCollider.Raycast(-Vector2.up, bodyRay, rayWalk, walkLayer) > 0) {
			if (Mathf.Abs(bodyRb.velocity.x) < topWalkSpeed + 0.1f) {
				// Slope angle from the ground normal, 0 on flat ground. The cross product gives it
				// a sign so slopes facing opposite ways differ in sign.
				slopeAngle = Mathf.Abs(Mathf.Atan2(bodyRay[0].normal.x, bodyRay[0].normal.y) * Mathf.Rad2Deg);

				if (Vector3.Cross(bodyRay[0].normal, Vector2.up).z > 0)
					slopeAngle = -slopeAngle;

				if (!legSystem.isWalking)
					legSystem.wl_StartLoop();

				if (bodyRay[0].rigidbody) {
					// Only rigidbodies tagged "ShouldFollow" become platforms to ride. Ground
					// without a rigidbody releases any platform.
					if (toFollow != bodyRay[0].rigidbody) {
						if (bodyRay[0].rigidbody.CompareTag("ShouldFollow"))
							toFollow = bodyRay[0].rigidbody;
					}
				} else if (toFollow) {
					toFollow = null;
				}

				// On slopes of 40 degrees or more, when the facing sign matches the slope sign,
				// the speed multiplier follows an ease-out curve from 0 at 40 degrees to 1 at 80
				// degrees.
				if ((slopeAngle >= 0 ? slopeAngle : -slopeAngle) >= 40 && Mathf.Sign(lastAxisHorizontal) == Mathf.Sign(slopeAngle)) {
					speedMultiplier = EasingFunction.EaseOutQuart(0, 1, Mathf.InverseLerp(40, 80, slopeAngle >= 0 ? slopeAngle : -slopeAngle));
				}

				// Upright stabilisation, which drives the rotation back toward 0 through
				// angVelocity.
				angle       = Mathf.DeltaAngle(bodyRb.rotation, 0);
				angVelocity = angle * stabiPower;

				if (buttonJump) {
					Jump(jumpPower);
				} else if (buttonAction) {
					Kick();
				}
				stillWalking = true;
			}
		}

		if (!stillWalking) {
			//Lose Ground
			MoveStart_Fall(movementEnum.Walk);
		}
	}

	/// <summary>
	/// Enters the jump state. A jump velocity is applied only when coming from walk or swim, so a
	/// jump entered from any other state gets no upward push.
	/// </summary>
	public override void MoveStart_Jump(movementEnum prevState)
	{
		currentMovementState = movementEnum.Jump;
		MovementUpdate    = MoveUpdate_Jump;

		toFollow  = null;
		slopeAngle = 0;
		fallSign   = lastAxisHorizontal;

		GameManager.SoundSystem.PlayW_SFX(SFX_Jump, bodyTransform.position);

		// A surprised jump faces the legs the opposite way; otherwise they face the last input
		// direction.
		if (temp_surprisedJump) {
			legSystem.Flip_Opposite();
		} else {
			legSystem.Flip((int)Mathf.Sign(lastAxisHorizontal));
		}

		legSystem.KillWalk();

		autoJuicer.Launch_Wiggle(-.3f, .4f, 1.25f, .25f, AutoJuicer.EasingTypes.LINEAR);

		legSystem.Ragdoll();
		legSystem.SetBend(true, false);

		switch (prevState) {
			case movementEnum.Walk: ApplyJumpVelocity(temp_jumpHeight); break;
			case movementEnum.Swim: ApplyJumpVelocity(temp_jumpHeight); break;
		}
	}

	
	
	/// <summary>
	/// Gives air control by using AirSpeedMultiplier while there is input. The body spins against
	/// its horizontal motion, and the state switches to fall once vertical velocity turns negative.
	/// </summary>
	private void MoveUpdate_Jump() {

		if(axisHorizontal != 0)
		{
			speedMultiplier = AirSpeedMultiplier;
		}

		// The spin target is -60 per unit of horizontal velocity; for example, vx 2 aims at -120,
		// eased in at a rate of 10 per second.
		angVelocity = Mathf.Lerp(bodyRb.angularVelocity, -bodyRb.velocity.x * 60, Time.deltaTime * 10);
		legSystem.SetFootRotation(bodyRb.rotation);
		if (buttonAction) {
			Kick();
		}
		
		if (bodyRb.velocity.y < 0) {
			MoveStart_Fall(movementEnum.Jump);
		}
	}

	/// <summary>
	/// Enters the fall state, releasing any platform and flattening the slope. The legs face the
	/// last input direction unless the jump was a surprised one.
	/// </summary>
	public override void MoveStart_Fall(movementEnum prevState)
	{
		currentMovementState = movementEnum.Fall;
		MovementUpdate       = MoveUpdate_Fall;

		toFollow   = null;
		slopeAngle = 0;
		fallSign   = lastAxisHorizontal;

		if (temp_surprisedJump) {
			legSystem.Flip_Opposite();
		} else {
			legSystem.Flip(fallSign);
		}

		legSystem.KillWalk();
		legSystem.SetBend(true, false);
	}
	
	/// <summary>
	/// Fall state. It lands only when horizontal speed is within topWalkSpeed and ground lies
	/// within half the body height plus 0.3. Trampoline ground never counts as landing.
	/// </summary>
	private void MoveUpdate_Fall() {
		angVelocity = Mathf.Lerp(bodyRb.angularVelocity, -bodyRb.velocity.x * 60, Time.deltaTime * 10);

		if(axisHorizontal != 0)
		{
			speedMultiplier = AirSpeedMultiplier;
		}
		
		legSystem.ForceBodyType(RigidbodyType2D.Dynamic);
		legSystem.SetFootRotation(bodyRb.rotation);
		
		if (buttonAction) {
			Kick();
		}
		
		if (bodyRb.IsTouchingLayers(16)) {
			MoveStart_Swim(movementEnum.Fall);
		} else if (Mathf.Abs(bodyRb.velocity.x) <= topWalkSpeed) {
			if (bodyCollider.Raycast(-Vector2.up, bodyRay, bodyBounds.extents.y + 0.3f, walkLayer) > 0 && bodyRay[0].transform.gameObject.layer != Layers.Integer.Trampoline)
			{
				MoveStart_Walk(movementEnum.Fall);
			}
		}
	}

	private float cooldown_swimJump;
	/// <summary>
	/// True once the time stored in cooldown_swimJump has passed.
	/// </summary>
	private bool cooldown_switchJump_isDone => Time.time > cooldown_swimJump;
	/// <summary>
	/// Enters the swim state. A swim jump is blocked for 0.25 seconds. Arriving from a jump starts
	/// the strokes at full speed with the jump boost, and other entries start them from rest.
	/// </summary>
	public override void MoveStart_Swim(movementEnum prevState) {
		currentMovementState = movementEnum.Swim;
		MovementUpdate    = MoveUpdate_Swim;
		swimAnimationSpeedLerp = 0;

		cooldown_swimJump = Time.time + 0.25f;

		slopeAngle = 0;
		toFollow    = null;

		GameManager.SoundSystem.PlayW_SFX(SFX_WaterSplash, bodyRb.position);

		legSystem.SetBend(false, false);

		if (prevState == movementEnum.Jump) {
			swimAnimationSpeedLerp = 1;
			swimAnimation_jumpDone = false;
			swimAnimation_jumpLerp = 1;
		} else {
			swimAnimationSpeedLerp = 0;
			swimAnimation_jumpDone = true;
			swimAnimation_jumpLerp = 0;
		}
	}

	/// <summary>
	/// Swim state. It keeps the body spinning against horizontal motion and allows jumps at most
	/// every 0.5 seconds; leaving the water switches to fall.
	/// </summary>
	private void MoveUpdate_Swim() {
		if (bodyRb.IsTouchingLayers(Layers.Bitwise.Water)) {
			angVelocity = -bodyRb.velocity.x * 90;

			if (axisHorizontal != 0)
			{
				speedMultiplier = AirSpeedMultiplier;
			}

			legSystem.ForceBodyType(RigidbodyType2D.Dynamic);
			if (cooldown_switchJump_isDone && buttonJump) {
				cooldown_swimJump = Time.time + 0.5f;
				
				Jump(jumpPower, false, movementEnum.Swim);
			} else if (buttonAction) {
				Kick();
			}
		} else {
			MoveStart_Fall(movementEnum.Swim);
		}
	}

	/// <summary>
	/// Stops kicks and walking and clears MovementUpdate. The villager stays ragdolled until a
	/// MoveStart_* method is called again.
	/// </summary>
	public override void Ragdoll() {
		legSystem.KillKick();
		legSystem.KillWalk();

		legSystem.Ragdoll();
		currentMovementState = movementEnum.None;
		MovementUpdate    = null;
		bodyRb.bodyType      = RigidbodyType2D.Dynamic;
		isWalking            = false;
		isKicking            = false;
	}
	#endregion

	#region Kicking

	/// <summary>
	/// Reused buffers so the kick searches allocate nothing per call.
	/// </summary>
	Collider2D[] kickTargetAlloc = new Collider2D[10];


	RaycastHit2D[] AIRaycast = new RaycastHit2D[1];

	private KickModule tempKM;
	
	/// <summary>
	/// Searches a 3.5 radius circle for the first kickable collider in front. It skips colliders
	/// without a rigidbody, its own rigidbody, and colliders whose top is too low. The KickModule
	/// lookup is cached in kmInScene, and null is returned if nothing qualifies.
	/// </summary>
	public KickModule FindKickableObject()
	{
		tempKM = null;
		// Clearing matters because the loop stops at the first null slot, and stale colliders from
		// an earlier search would otherwise be considered.
		System.Array.Clear(kickTargetAlloc, 0, kickTargetAlloc.Length);
		if (Physics2D.OverlapCircleNonAlloc(bodyRb.position, 3.5f, kickTargetAlloc, kickLayer) > 0) {
			for (int i = 0; i < 10; i++) {
				if (kickTargetAlloc[i] == null)
					break;

				if (PribezaHelpers.IsInFront(bodyRb.position.x, kickTargetAlloc[i].bounds.center.x, lastAxisHorizontal, 0.25f)) {
					if (kickTargetAlloc[i].attachedRigidbody == null) continue;
					if (kickTargetAlloc[i].attachedRigidbody == bodyRb) continue;
					// Skips colliders whose top lies below the body top minus (default height -
					// 0.1).
					if(kickTargetAlloc[i].bounds.max.y < bodyBounds.max.y - (Get_DefaultBodyHeight() - 0.1f)) continue;
					

					if (!LevelSpecific.S.kmInScene.TryGetValue(kickTargetAlloc[i].attachedRigidbody, out tempKM)) {
						tempKM = kickTargetAlloc[i].attachedRigidbody.GetComponent<KickModule>();
						if (tempKM == null)
							continue;
						LevelSpecific.S.kmInScene.Add(kickTargetAlloc[i].attachedRigidbody, tempKM);
					}
					break;
				}
			}
		}

		return tempKM;
	}
	
	/// <summary>
	/// Without an explicit target, the nearest kickable object in front is used; the leg-system
	/// coroutine receives it even when it is null.
	/// </summary>
	public override void Kick(KickModule kickM = null) {

		if (kickM == null)
		{
			kickM = FindKickableObject();
		}

		StartCoroutine(legSystem._Kick(kickM));
	}
	#endregion

	#region Behavior

	/// <summary>
	/// Holds the current position. LastBehaviorAction replays as WalkTo(targetPos), reading the
	/// field at replay time. Updating the sleep pack lets a sleeping villager resume this
	/// behaviour.
	/// </summary>
	public override void BehaviorStart_StickTo(direction forceDirection = direction.none) {
		onTarget        = false;
		targetPos       = bodyRb.position;
		forceOrientation = forceDirection;
		behaviourState  = behaviourEnum.StickToPos;
		BehaviorUpdate  = StickToPosUpdate;
		stickToPos_NextRefresh = Time.time + 2;

		LastBehaviorAction = () => { WalkTo(targetPos, forceDirection); };
		if (isSleeping) statePackBeforeSleep.LastBehaviorAction = LastBehaviorAction;
	}

	
	public override void WalkTo(Vector2 position, direction forceDirection = direction.none) {
		onTarget         = false;
		targetPos        = position;
		forceOrientation = forceDirection;
		behaviourState   = behaviourEnum.StickToPos;
		BehaviorUpdate   = StickToPosUpdate;
		stickToPos_NextRefresh = Time.time + 2;
		LastBehaviorAction = () => { WalkTo(targetPos, forceDirection); };
		if (isSleeping) statePackBeforeSleep.LastBehaviorAction = LastBehaviorAction;
	}


	/// <summary>
	/// Random kick check while walking. It takes the first non-self collider ahead and ignores the
	/// same rigidbody twice in a row. It kicks only bodies listed in WhatToKick and clears the
	/// memory after a kick so that body can be chosen again.
	/// </summary>
	public bool CheckForKick() {
		if (currentMovementState != movementEnum.Walk) return false;
		if (WhatToKick.Length == 0) return false;
		if (legSystem.isKicking) return false;

		Vector2 startKickRay = Vector2.zero;
		startKickRay.y = bodyBounds.min.y;
		startKickRay.x = lastAxisHorizontal == 1 ? bodyBounds.max.x : bodyBounds.min.x;
		var touchCLD = GetRandomKickRayResult();
		if (!touchCLD)
			return false;

		if (!touchCLD.attachedRigidbody) {
			RandomKickPreviousRb = null;
			return false;
		}


		if (RandomKickPreviousRb == touchCLD.attachedRigidbody)
			return false;

		RandomKickPreviousRb = touchCLD.attachedRigidbody;

		for (int i = 0; i < WhatToKick.Length; i++) {
			if (WhatToKick[i].rb != RandomKickPreviousRb)
				continue;

			else {
				Kick(WhatToKick[i]);
				RandomKickPreviousRb = null;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Last rigidbody seen by CheckForKick, used to avoid re-checking the same body.
	/// </summary>
	Rigidbody2D RandomKickPreviousRb;
	RaycastHit2D[] RandomKickRayRes = new RaycastHit2D[2];
	

	/// <summary>
	/// Casts 3 units from the bottom front corner in the facing direction. The buffer of 2 lets one
	/// hit be this villager's own collider while still returning the next one.
	/// </summary>
	public Collider2D GetRandomKickRayResult() {
		Vector2 startKickRay = Vector2.zero;
		startKickRay.y = bodyBounds.min.y;
		startKickRay.x = lastAxisHorizontal == 1 ? bodyBounds.max.x : bodyBounds.min.x;
		int hits       = Physics2D.RaycastNonAlloc(startKickRay, Vector2.right * lastAxisHorizontal, RandomKickRayRes, 3f, kickLayer);
		if (hits == 0) return null;
		if (hits == 1 && RandomKickRayRes[0].collider == bodyCollider) return null;

		for (int i = 0; i < hits; i++) {
			if (RandomKickRayRes[i].collider == bodyCollider)
				continue;

			return RandomKickRayRes[i].collider;
		}

		return null;
	}

	/// <summary>
	/// True only when the collider's rigidbody matches the rb of a WhatToKick entry.
	/// </summary>
	public bool IsAWhatToKick(Collider2D collido) {
		if (WhatToKick.Length == 0) return false;
		if (collido.attachedRigidbody == null) return false;
		for (int i = 0; i < WhatToKick.Length; i++) {
			if (WhatToKick[i].rb == collido.attachedRigidbody) {
				return true;
			}
		}

		return false;
	}

	private NPC.movementEnum movementBeforeSleep;
	private NPC.StatePack    statePackBeforeSleep;
	private bool             wasKineBeforeSleep;

	RaycastHit2D[] rayStickToPos = new RaycastHit2D[1];
	/// <summary>
	/// Shared cooldown for stuck jumps across every walking behaviour and the angry chase.
	/// </summary>
	private float stickToPos_NextRefresh = 2;

	/// <summary>
	/// Steers toward targetPos with a 0.3 dead zone, jumping when stuck or when an obstacle lies
	/// ahead. It also kicks any kickable body within 1 unit ahead at foot level.
	/// </summary>
	private void StickToPosUpdate() {
		float xDifference = (targetPos.x - bodyRb.position.x);
		if (Mathf.Abs(xDifference) > 0.3f)
		{
			axisHorizontal = Mathf.Clamp(xDifference / 1.5f, -1, 1);
			onTarget       = false;

			bool doJump = false;
			if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) {
				if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_NextRefresh < Time.time) {
					doJump = true;
				}

				if (!doJump) {
					if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0
					   || bodyCollider.Raycast((velocityDirection == 1 ? NPC.rayAvoidanceAngleRight : NPC.rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0) {
						doJump = true;
					}
				}
			}
			if (doJump) {
				buttonJump                 = true;
				stickToPos_NextRefresh = Time.time + 2;
			}
		}
		else onTarget = true;

		if (!legSystem.isKicking && canKick) {
			Vector2 startRay    = new Vector2(bodyBounds.center.x + bodyBounds.extents.x * lastAxisHorizontal, bodyBounds.min.y);
			if (Physics2D.RaycastNonAlloc(startRay, bodyTransform.right * lastAxisHorizontal, AIRaycast, 1, 8192) > 0 && AIRaycast[0].collider.attachedRigidbody != null) {
				KickModule km = AIRaycast[0].collider.attachedRigidbody.GetComponent<KickModule>();
				if (km != null) StartCoroutine(legSystem._Kick(km));
			}
		}
	}
	
	#endregion
	/// <summary>
	/// Stopping all coroutines ends any chase or dab midway, so isDabbing is cleared here. Saving
	/// the movement state and state pack, then disabling physics, collider, legs and this
	/// component, lets Sleep_WakeUp restore everything.
	/// </summary>
	public override void Sleep_GoToSleep() {
		StopAllCoroutines();
		isDabbing = false;
		movementBeforeSleep = currentMovementState;
		statePackBeforeSleep = GetStatePack();
		wasKineBeforeSleep   = bodyRb.isKinematic;
		bodyRb.isKinematic   = true;
		currentMovementState = movementEnum.Sleep;
		behaviourState       = behaviourEnum.Sleep;

		isSleeping = true;
		isWalking  = false;
		isKicking  = false;
		FX_KillShake();
		bodyRb.simulated   = false;
		bodyRb.Sleep();
		bodyCollider.enabled = false;
		legSystem.Freeze();
		meshTransform.localScale = Vector3.one;
		legSystem.Sleep();
		if (autoJuicer) autoJuicer.KillAll();
		enabled = false;
		SleepersManager.S.RegisterSleeper(this);
	}

	/// <summary>
	/// Re-enables the component and physics first, then restores the saved state pack before the
	/// movement state.
	/// </summary>
	public override void Sleep_WakeUp() {
		enabled = true;
		legSystem.WakeUp();
		bodyCollider.enabled = true;
		bodyRb.simulated   = true;
		legSystem.UnFreeze();
		bodyRb.isKinematic &= wasKineBeforeSleep;
		meshTransform.localScale = Vector3.one;

		isSleeping = false;

		SetStatePack(statePackBeforeSleep);
		currentMovementState = movementBeforeSleep;
	}

	float panicWalkSpeed  = 10;
	float panicWalkOffset = 5;
	
	
	/// <summary>
	/// Time when wandering next picks a new random target, 0.5 to 7 seconds after the previous one.
	/// </summary>
	private float nextWanderRefresh;

	/// <summary>
	/// Wander step. While LevelSpecific.S.Piku has this villager as its dialogue target, it only
	/// turns to face it. Otherwise it moves between random x positions inside wanderRect at
	/// originTemp.y, tries random kicks, and jumps over obstacles ahead.
	/// </summary>
	private void WanderUpdate() {
		bool canJump = true;
		if (LevelSpecific.S.Piku.actionDetector.DialogueTarget == dialogueModule.actionModule) {
			forceOrientation = LevelSpecific.S.Piku.bodyRb.position.x - bodyRb.position.x < 0 ? direction.left : direction.right;
			return;
		}

		forceOrientation = direction.none;
		if (nextWanderRefresh < Time.time) {
			nextWanderRefresh = Time.time + Random.Range(.5f, 7f);
			if (wanderRect) {
				// The random range is shrunk by half the body width on each side so the target
				// keeps the whole body inside the rect.
				targetPos = new Vector2(Random.Range(wanderRect.bounds.min.x + bodyBounds.extents.x, wanderRect.bounds.max.x - bodyBounds.extents.x), originTemp.y);
			}
		}

		var xDifference = targetPos.x - bodyTransform.position.x;
		if (RandomKickTimer.IsDone()) {
			if (CheckForKick()) {
				// After a random kick this frame, no jump is attempted.
				canJump = false;
			}
			RandomKickTimer.Start(true);
		}

		if (Mathf.Abs(xDifference) > 0.3f) {
			axisHorizontal = Mathf.Clamp(xDifference / 1.5f, -1, 1);
			if (!canJump) return;
			if (Mathf.Abs(axisHorizontal) <= 0.3f) return;
			if (currentMovementState == movementEnum.Jump) return;
			if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyBounds.size.x, GameManager.Common.AvoidanceLayer) == 0) return;
			// An obstacle that is itself a kick target is not jumped over.
			if (IsAWhatToKick(rayStickToPos[0].collider)) return;
			buttonJump = true;
		}
	}
	
	
	#region Walk to Points
	
	/// <summary>
	/// A single node falls back to WalkTo. Otherwise the nodes are copied into multiPoints and the
	/// walk starts at the first one; replaying LastBehaviorAction restarts from the first node.
	/// </summary>
	public void MultiWalkTo(params Transform[] nodes)
	{
		if (nodes.Length == 1)
		{
			WalkTo(nodes[0].position);
			return;
		}
		
		multiPoints.Clear();
		for (var i = 0; i < nodes.Length; i++)
		{
			multiPoints.Add(nodes[i]);
		}
		
		targetPos            = nodes[0].position;
		LastBehaviorAction   = () => {MultiWalkTo(nodes);};
		BehaviorUpdate       = MultiPathUpdate;
		behaviourState       = behaviourEnum.WalkTo;
		onTarget             = false;
		stickToPos_NextRefresh = Time.time + 2;
		forceOrientation     = direction.none;
		if (isSleeping) statePackBeforeSleep.LastBehaviorAction = LastBehaviorAction;
	}
	
	/// <summary>
	/// Remaining nodes of a multi-point walk; index 0 is the current target.
	/// </summary>
	public List<Transform> multiPoints = new List<Transform>(32);

	/// <summary>
	/// Walks to each node in turn. When the x distance is within 0.3, it waits while the node lies
	/// more than 6 units below, then drops the reached node and targets the next. After the last
	/// node it marks onTarget.
	/// </summary>
	private void MultiPathUpdate() {
		float xDifference = (targetPos.x - bodyRb.position.x);
		float yDifference = (targetPos.y - bodyRb.position.y);
		if (Mathf.Abs(xDifference) > 0.3f)
		{
			axisHorizontal = Mathf.Clamp(xDifference / 1.5f, -1, 1);
			onTarget       = false;

			bool doJump = false;
			if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) {
				if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_NextRefresh < Time.time) {
					doJump = true;
				}

				if (!doJump) {
					if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0
					   || bodyCollider.Raycast((velocityDirection == 1 ? NPC.rayAvoidanceAngleRight : NPC.rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0) {
						doJump = true;
					}
				}
			}
			if (doJump) {
				buttonJump                 = true;
				stickToPos_NextRefresh = Time.time + 2;
			}
		}
		else
		{
			if (yDifference < -6)
				return;
			
			if (multiPoints.Count == 0) onTarget = true;
			else
			{
				multiPoints.RemoveAt(0);
				if (multiPoints.Count == 0) onTarget = true;
				else
				{
					targetPos = multiPoints[0].position;
					// Replay now resumes only the current node instead of the whole path.
					LastBehaviorAction   = () => {WalkTo(targetPos);};
				}
			}
		}

		if (!legSystem.isKicking && canKick) {
			Vector2 startRay    = new Vector2(bodyBounds.center.x + bodyBounds.extents.x * lastAxisHorizontal, bodyBounds.min.y);
			if (Physics2D.RaycastNonAlloc(startRay, bodyTransform.right * lastAxisHorizontal, AIRaycast, 1, 8192) > 0 && AIRaycast[0].collider.attachedRigidbody != null) {
				KickModule km = AIRaycast[0].collider.attachedRigidbody.GetComponent<KickModule>();
				if (km != null) StartCoroutine(legSystem._Kick(km));
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Switches to panic walking with a custom behaviour state. Replay repeats the call with the
	/// same argument.
	/// </summary>
	public void PanicWalk(Vector2 targetPos) {
		BehaviorUpdate = PanicWalkUpdate;
		LastBehaviorAction = () => { PanicWalk(targetPos); };
		forceOrientation = direction.none;
		behaviourState = behaviourEnum.Custom;

	}
	/// <summary>
	/// Sways the target x sinusoidally with amplitude topWalkSpeed and frequency half of
	/// topWalkSpeed. For example, with topWalkSpeed 6 the target moves ±6 units at 3 radians per
	/// second.
	/// </summary>
	private void PanicWalkUpdate() {
		var target = targetPos;
		target.x += Mathf.Sin(Time.time * topWalkSpeed * 0.5f ) * topWalkSpeed;
		var xDifference = (target.x - bodyRb.position.x);
		
		if (Mathf.Abs(xDifference) > 0.3f)
		{
			axisHorizontal = Mathf.Clamp(xDifference / 1.5f, -1, 1);
			onTarget       = false;

			bool doJump = false;
			if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) {
				// Unlike the other steering updates, a stuck jump here also requires isWalking.
				if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_NextRefresh < Time.time && isWalking) {
					doJump = true;
				}

				if (!doJump) {
					if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0
					   || bodyCollider.Raycast((velocityDirection == 1 ? NPC.rayAvoidanceAngleRight : NPC.rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0) {
						doJump = true;
					}
				}
			}
			if (doJump) {
				buttonJump                 = true;
				stickToPos_NextRefresh = Time.time + 2;
			}
		}
		else onTarget = true;

		if (!legSystem.isKicking && canKick) {
			Vector2 startRay    = new Vector2(bodyBounds.center.x + bodyBounds.extents.x * lastAxisHorizontal, bodyBounds.min.y);
			if (Physics2D.RaycastNonAlloc(startRay, bodyTransform.right * lastAxisHorizontal, AIRaycast, 1, 8192) > 0 && AIRaycast[0].collider.attachedRigidbody != null) {
				KickModule km = AIRaycast[0].collider.attachedRigidbody.GetComponent<KickModule>();
				if (km != null) StartCoroutine(legSystem._Kick(km));
			}
		}
	}

	/// <summary>
	/// Starts wandering around the current position. The first target is picked after a random 0.5
	/// to 7 second delay, and the random-kick timer is restarted.
	/// </summary>
	public override void BehaviorStart_Wander()
	{
		forceOrientation = direction.none;
		originTemp      = bodyRb.position;
		behaviourState  = behaviourEnum.Wander;
		BehaviorUpdate  = WanderUpdate;
		LastBehaviorAction = BehaviorStart_Wander;
		nextWanderRefresh = Time.time + Random.Range(.5f, 7f);
		RandomKickTimer.Start(true);
		
		if (isSleeping) statePackBeforeSleep.LastBehaviorAction = LastBehaviorAction;
	}

	/// <summary>
	/// Saves the current state pack for when the pursuit ends. It then chases target for time
	/// seconds while angry, and replay restarts the full pursuit.
	/// </summary>
	public override void BehaviorStart_Pursue(NPC target, float time = 15f, Action ActionBeforePursuit = null) {
		stateBeforePursue  = GetStatePack();
		
		LastBehaviorAction = () => { BehaviorStart_Pursue(target, time, ActionBeforePursuit); };
		BehaviorUpdate     = PursuitUpdate;
		
		forceOrientation = direction.none;
		PursuitTimer       = time;
		AITarget           = target;
		behaviourState     = behaviourEnum.Pursuit;
		isAngry            = true;
		wasAbleToTalkBeforePursue = false;
		Act(expressionEnum.mad, 0);
		if (isSleeping) statePackBeforeSleep.LastBehaviorAction = LastBehaviorAction;
	}

	
	private NPC.StatePack stateBeforePursue;
	private float PursuitTimer;
	private bool  wasAbleToTalkBeforePursue;
	/// <summary>
	/// Pauses while any dialogue plays. It aims beside the target on the near side, leaving a 0.2
	/// gap between the two bodies, kicks within 5 units, and shakes the mesh. When the timer runs
	/// out it restores talk, anger and the saved state pack.
	/// </summary>
	private void PursuitUpdate() {
		if (GameManager.dialogueIsPlaying)
			return;
		
		if (PursuitTimer > 0) {
			PursuitTimer -= Time.deltaTime;
			var diff = 0f;
			if (AITarget.bodyRb.position.x < bodyRb.position.x) {
				forceOrientation = direction.left;
				diff           = AITarget.bodyRb.position.x + (AITarget.bodyBounds.extents.x + 0.2f) + bodyBounds.extents.x;
			} else {
				forceOrientation = direction.right;
				diff           = AITarget.bodyRb.position.x - (AITarget.bodyBounds.extents.x + 0.2f) - bodyBounds.extents.x;
			}

			if (Mathf.Abs(AITarget.bodyRb.position.x - bodyRb.position.x) > 0.1f) {
				// The axis is the raw distance to the aim point clamped to ±1; for example, 3
				// units away gives full speed and 0.4 gives 0.4.
				axisHorizontal = Mathf.Clamp(diff - bodyRb.position.x, -1, 1);
			}

			if (!legSystem.isKicking && Vector2.Distance(bodyRb.position, AITarget.bodyRb.position) < 5) {
				Kick(AITarget.kickModule);
			}
			
			meshTransform.localPosition = Vector2.Lerp(meshTransform.localPosition, new Vector2(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f)), Time.fixedDeltaTime * 25);
		} else {
			canTalk = wasAbleToTalkBeforePursue;
			isAngry = false;

			meshTransform.localPosition = Vector3.zero;
			SetStatePack(stateBeforePursue);
		}
	}

	/// <summary>
	/// Every 0.5 to 7 seconds, rolls one number from 0 to 19: 0 presses jump if walking and 1
	/// presses action if not kicking.
	/// </summary>
	private void RandomUpdate() {
		if (nextWanderRefresh > Time.time) return;
		nextWanderRefresh = Time.time + Random.Range(.5f, 7f);
		switch (Random.Range(0, 20)) {
			case 0: buttonJump   |= currentMovementState == movementEnum.Walk; break;
			case 1: buttonAction |= isKicking == false;                         break;
        }
    }

	/// <summary>
	/// Paces random kick checks in WanderUpdate, restarted after each check.
	/// </summary>
	private Timer RandomKickTimer = new Timer() {duration = 0.5f, startTime = -500};

	[FoldoutGroup("Behavior & Movement"), VerticalGroup("Behavior & Movement/Movement")]
	public KickModule[] WhatToKick;


	#region Follow

	/// <summary>
	/// Follows target, keeping behind it on the near side. Replay restarts following the same
	/// target.
	/// </summary>
	public override void BehaviorStart_Follow(NPC target) {
		onTarget        = false;
		AITarget        = target;
		behaviourState  = behaviourEnum.Follow;
		BehaviorUpdate  = FollowUpdate;
		stickToPos_NextRefresh = Time.time + 2;
		LastBehaviorAction = () => { BehaviorStart_Follow(target); };
		if (isSleeping) statePackBeforeSleep.LastBehaviorAction = LastBehaviorAction;
	}

	/// <summary>
	/// Written by Movement each physics step and read by landing, walking and panic sway.
	/// </summary>
	private float topWalkSpeed;

	/// <summary>
	/// Stands off from the target by its width plus 1 plus half its own width. It gives up beyond
	/// 50 units and stops once closer than the two widths combined. Steering gain is 0.5; for
	/// example, 1 unit of gap gives an axis of 0.5.
	/// </summary>
	private void FollowUpdate() {
		targetPos.y = AITarget.bodyRb.position.y;

		if (AITarget.bodyRb.position.x < bodyRb.position.x) {
			forceOrientation = direction.left;
			targetPos.x    = AITarget.bodyRb.position.x + (AITarget.bodyBounds.size.x + 1) + bodyBounds.extents.x;
		} else {
			forceOrientation = direction.right;
			targetPos.x    = AITarget.bodyRb.position.x - (AITarget.bodyBounds.size.x + 1) - bodyBounds.extents.x;
		}

		var distance = Mathf.Abs(AITarget.bodyRb.position.x - bodyRb.position.x);

		if (distance > 50) return;
		if (distance > bodyBounds.size.x + AITarget.bodyBounds.size.x) {
			axisHorizontal = Mathf.Clamp((targetPos.x - bodyRb.position.x) * 0.5f, -1, 1);
			onTarget       = false;

			bool doJump = false;
			if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) {
				if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_NextRefresh < Time.time) {
					doJump = true;
				}

				if (!doJump) {
					if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0
					   || (bodyCollider.Raycast((velocityDirection == 1 ? NPC.rayAvoidanceAngleRight : NPC.rayAvoidanceAngleLeft) * Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0 && rayStickToPos[0].collider != AITarget.bodyCollider)) {
						doJump = true;
					}
				}
			}
			if (doJump) {
				buttonJump                 = true;
				stickToPos_NextRefresh = Time.time + 2;
			}
		}
		else onTarget = true;
	}

	/// <summary>
	/// True when the forward ray hits something other than noNeedToAvoid.
	/// </summary>
	private bool AI_CheckForJump(Collider2D noNeedToAvoid) {
		if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0 && rayStickToPos[0].collider != noNeedToAvoid) {
			return true;
		}

		if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0 && rayStickToPos[0].collider != noNeedToAvoid) {
			return true;
		}


		return false;
	}
	
	/// <summary>
	/// True when the forward ray hits anything on the avoidance layer.
	/// </summary>
	private bool AI_CheckForJump() {
		if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0) {
			return true;
		}

		if (bodyCollider.Raycast(Vector2.right * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0) {
			return true;
		}


		return false;
	}
	#endregion

	/// <summary>
	/// Sleeps only when allowed, when the renderer is off-screen, and when the villager is more
	/// than 30 units from the camera rig.
	/// </summary>
	private void CheckForSleep() {
		if (isSleeping) return;
		if (canSleep && !bodyRenderer.isVisible && Vector2.Distance((Vector2)bodyTransform.position, LevelSpecific.S.PikuCam.camRig.position) > 30) {
			Sleep_GoToSleep();
		}
	}
	#endregion
}
