/*
 * Watches a room for detection of the player character, but only while that character is inside
 * the room's trigger. When a detection case fires, it can play a robot alarm and dialogue, closes
 * a screen transition, resets every configured object and moves the character back to
 * StartPosition. It then reopens the transition and gives back player input. Update polls no more
 * often than every updateInterval seconds and skips polling while isDetected is set. _ResetRoom
 * clears that flag only at its very end, so a single reset sequence runs at a time.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using Sirenix.OdinInspector;

public class HQ_Room : MonoBehaviour {

    /// <summary>
    /// conditionID must be a valid index into DetectionCases. When the case has a speaking robot,
    /// its robots array must not be empty, because GetClosestRobot returns an element by index.
    /// </summary>
    public System.Collections.IEnumerator _ResetRoom(int conditionID)
    {
        SoundSystem_SFXPlayer SP_Alarm = null;
        if (DetectionCases[conditionID].hasRobotSpeaking)
        {
            LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);
            LevelSpecific.S.Piku.Act(expressionEnum.surprised, 0f);
            LevelSpecific.S.Piku.FX_Shake(0.075f, 0.075f, 0f);

            // Alarm SFX
            MayorRobot robot = DetectionCases[conditionID].GetClosestRobot(LevelSpecific.S.Piku.bodyTransform);
            // The looping alarm is kept in a local variable so it can be stopped once the
            // transition has fully closed, out of the player's view.
            SP_Alarm = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_RobotAlarm, robot.bodyTransform);
            robot.Alarm_Show(false);

            yield return Yields.WaitForThreeThirdSec;
            yield return robot._WaitForDialogue(DetectionCases[conditionID].dialogue, LevelSpecific.S.Piku, DialMove.Talker);

            robot.BehaviorStart_StickTo(direction.none);
        }

        yield return Yields.WaitForASec;
        TransitionModule.S.Close(0.3f, TransitionModule.S.TFX_PrettyLittleCircles, null);

        // The resets and the teleport wait until the closing transition finishes, so they happen
        // while the screen is covered.
        while (TransitionModule.S.isPlaying)
            yield return null;

        if(SP_Alarm != null)
            SP_Alarm.Stop();

        ResetRoom();

        yield return Yields.WaitForAQuarterSec;
        TransitionModule.S.Open(0.3f, TransitionModule.S.TFX_PrettyLittleCircles, null);

        while (TransitionModule.S.isPlaying)
            yield return null;

        // The flag is cleared only after the transition has reopened, so Update cannot start a
        // second detection during the sequence.
        isDetected = false;
        LevelSpecific.S.Piku.PlayerInput();
    }

    /// <summary>
    /// At 0.15 seconds, the room is polled at most about six to seven times per second.
    /// </summary>
    private float updateInterval = 0.15f;

	[System.Serializable]
	public class HQ_Room_DetectedCondition {
		[System.Serializable]
		public class Condition {
			public enum ConditionTypes {LASER, TRIGGER, DOOR}
			public ConditionTypes condition;
			[ShowIf("condition",ConditionTypes.LASER)] public HQ_LaserFeedback_Piku laser;
			[ShowIf("condition", ConditionTypes.DOOR)] public SwipeDoor door;
			[ShowIf("condition", ConditionTypes.DOOR)] public SwipeDoor.SwipeDoorState door_state = SwipeDoor.SwipeDoorState.OPEN;
			[ShowIf("condition",ConditionTypes.TRIGGER)] public TriggerWithPiku trigger;

            /// <summary>
            /// A condition type not covered by the switch counts as not detected.
            /// </summary>
            public bool IsDetected()
			{
				switch (condition) {
				case ConditionTypes.LASER:
					return laser.isHit;
				case ConditionTypes.TRIGGER:
					return trigger.isInside;
				case ConditionTypes.DOOR:
					return door.CurrentState == door_state;
				}

				return false;
			}
		}

		[Space]	public bool RobotsExplodedOverride = false;
		[ShowIf("RobotsExplodedOverride")] public MayorRobot[] explodedRobot;

		[Space]	public bool hasRobotSpeaking = false;
		[ShowIf("hasRobotSpeaking")] public MayorRobot[] robots;
		[ShowIf("hasRobotSpeaking")] public dialogueSegment dialogue;

		public Condition[] Conditions;

		/// <summary>
		/// An empty explodedRobot array returns true. With the override enabled, that disables the
		/// case.
		/// </summary>
		public bool AreRobotsExploded() {
			for (int i = 0; i < explodedRobot.Length; i++) {
				if (explodedRobot [i].hasExploded == false) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Squared distance gives the same ordering as true distance without a square root. The
		/// Vector2 conversion ignores z. Because the comparison is strict, a tie keeps the earlier
		/// robot.
		/// </summary>
		public MayorRobot GetClosestRobot(Transform target) {
			int minID = 0;
			float minDist = Mathf.Infinity;
			for (int i = 0; i < robots.Length; i++) {
				float dist = Vector2.SqrMagnitude (robots [i].bodyTransform.position - target.position);
				if (dist < minDist) {
					minDist = dist;
					minID = i;
				}
			}

			return robots [minID];
		}

		/// <summary>
		/// An empty Conditions array counts as detected.
		/// </summary>
		public bool IsDetected() {
			if (RobotsExplodedOverride) {
				if (AreRobotsExploded ()) {
					return false;
				}
			}

			for (int i = 0; i < Conditions.Length; i++) {
				if (Conditions [i].IsDetected () == false) {
					return false;
				}
			}

			return true;
		}
	}

    #region RESETS

    [System.Serializable]
	public class HQ_Room_Resettable {

		public enum ResettableTypes {ROBOT, DOOR, LASER, TERMINAL, AIR_BLOWER}
		public ResettableTypes type;

		[ShowIf("type",ResettableTypes.ROBOT, true)] public HQ_Room_Resettable_Robot robot;
		[ShowIf("type",ResettableTypes.LASER, true)] public HQ_Room_Resettable_Laser laser;
		[ShowIf("type",ResettableTypes.DOOR, true)] public HQ_Room_Resettable_Door door;
		[ShowIf("type",ResettableTypes.TERMINAL, true)] public HQ_Room_Resettable_Terminal terminal;
		[ShowIf("type",ResettableTypes.AIR_BLOWER, true)] public HQ_Room_Resettable_AirBlower airBlower;

		public void Reset() {
			switch (type) {
			case ResettableTypes.ROBOT:
				robot.Reset ();
				break;
			case ResettableTypes.LASER:
				laser.Reset ();
				break;
			case ResettableTypes.DOOR:
				door.Reset ();
				break;
			case ResettableTypes.TERMINAL:
				terminal.Reset ();
				break;
			case ResettableTypes.AIR_BLOWER:
				airBlower.Reset ();
				break;
			}
		}

		[System.Serializable]
		public class HQ_Room_Resettable_Robot {
			public MayorRobot robot;
			public Transform startPosition;
			public enum HQ_Robot_State {WANDER, STICK_TO}
			public HQ_Robot_State behavior;
            public WorldBounds wanderBounds;

			/// <summary>
			/// The explosion state is cleared before the teleport. Velocities are zeroed last, so
			/// the robot does not keep momentum from before the reset.
			/// </summary>
			public void Reset() {
				robot.ResetAfterExplosion ();
				robot.Teleport (startPosition);
				switch (behavior) {
				case HQ_Robot_State.STICK_TO:
					robot.WalkTo (startPosition, direction.none);
					break;
				case HQ_Robot_State.WANDER:
                        // The wander bounds are assigned before wandering starts, so the new
                        // behavior uses them.
                        robot.wanderRect = wanderBounds;
					robot.BehaviorStart_Wander ();
					break;
				}

				robot.bodyRb.velocity = Vector2.zero;
				robot.bodyRb.angularVelocity = 0f;
			}
		}

		[System.Serializable]
		public class HQ_Room_Resettable_Door {
			public SwipeDoor door;
			public SwipeDoor.SwipeDoorState state;

			/// <summary>
			/// The door is set to the configured state, opened or closed.
			/// </summary>
			public void Reset() {
				if (state == SwipeDoor.SwipeDoorState.OPEN) {
					door.Open (true);
				} else {
					door.Close (true);
				}
			}
		}

		[System.Serializable]
		public class HQ_Room_Resettable_Terminal {
			public HQ_Terminal terminal;
			public bool shouldBeOn;

			public void Reset() {
				if (shouldBeOn) {
					terminal.Reset (shouldBeOn);
				} else {
					terminal.Reset (shouldBeOn);
				}
			}
		}

		[System.Serializable]
		public class HQ_Room_Resettable_Laser {
			public HQ_Laser laser;
			public bool shouldBeOn;

			/// <summary>
			/// The laser is opened when it should be on and closed otherwise.
			/// </summary>
			public void Reset() {
				if (shouldBeOn) {
					laser.Open (true);
				} else {
					laser.Close (true);
				}
			}
		}

		[System.Serializable]
		public class HQ_Room_Resettable_AirBlower {
			public AirBlower airBlower;
			public bool shouldBeOn;

			public void Reset() {
				airBlower.Reset (shouldBeOn);
			}
		}
	}

	#endregion

	[ReadOnly] public bool isDetected = false;
	[Space] public HQ_Room_DetectedCondition[] DetectionCases;
	[Space] public HQ_Room_Resettable[] resettables;
	[Space] public Transform StartPosition;

	public HQ_AirVent_CameraManager airVentManager;
	public HQ_LaserFeedback_Piku laserFeedback_Piku;

	float nextUpdate = 0f;

	/// <summary>
	/// The first matching case in array order wins. If nothing matches, conditionID is left
	/// unchanged.
	/// </summary>
	public bool PollForDetection(ref int conditionID) {
		for (int i = 0; i < DetectionCases.Length; i++) {
			if (DetectionCases[i].IsDetected()) {
				conditionID = i;
				return true;
			}
		}

		return false;
	}

	public SFX_Object SFX_RobotAlarm;
	SoundSystem_SFXPlayer SP_Alarm;
	void Update () {
		// Polling stops while the air-vent manager says the character can't be detected, while a
		// reset is running, and until the next poll time.
		if (airVentManager.canPikuBeDetected == false) {
			return;
		}

		if (isDetected)
			return;

		if (Time.time < nextUpdate) {
			return;
		}

		int conditionID = -1;
        if (PollForDetection(ref conditionID)) {
			isDetected = true;
			StartCoroutine(_ResetRoom(conditionID));
        }
        else {
			// The next poll time is set only when nothing was found. After a detection, isDetected
			// blocks polling instead.
			nextUpdate = Time.time + updateInterval;
		}
	}

	/// <summary>
	/// Entering and leaving the room trigger switch this component on and off, and therefore switch
	/// Update polling on and off.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.IsPiku() == false) {
			return;
		}

		this.enabled = true;
	}

	private void OnTriggerExit2D(Collider2D collision) {
        if (collision.IsPiku() == false) {
			return;
		}

		this.enabled = false;
	}

    public void ResetRoom() {
		for (int i = 0; i < resettables.Length; i++) {
			resettables [i].Reset ();
		}

		// The character's position is recorded before the move so the camera rig can be shifted by
		// the same amount and keep its offset. For example, moving from (10,2) to (0,2) shifts the
		// camera by (-10,0).
		Vector3 bodyMovedVector = LevelSpecific.S.Piku.bodyTransform.position;
		// A dead character is revived at StartPosition, while a living one is simply teleported
		// there.
		if (LevelSpecific.S.Piku.isDead) {
			LevelSpecific.S.Piku.ResetAfterKill (StartPosition);
		} else {
			LevelSpecific.S.Piku.Teleport (StartPosition);
		}

		LevelSpecific.S.Piku.FX_KillShake ();
		LevelSpecific.S.Piku.Act (expressionEnum.none, 0f);

		bodyMovedVector = LevelSpecific.S.Piku.bodyTransform.position - bodyMovedVector;
		LevelSpecific.S.PikuCam.InstantMove (LevelSpecific.S.PikuCam.camRig.position + bodyMovedVector);

		if (laserFeedback_Piku != null) {
			laserFeedback_Piku.Reset ();
		}
	}
}
