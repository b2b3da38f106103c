/*
 * Plays the lake scene's story beats as one coroutine that branches on the main story segment.
 * Segment 30 plays the arrival and advances to 31, 31 plays the robot meeting and advances to 32,
 * and 32 runs the dig launch and advances to 33. Because each block reads CurrentSegment after the
 * block before it may have advanced it, one run can flow from 30 through 33 in order. The local
 * flag hasBeenSetup records whether an earlier block already placed the villagers, so each later
 * block only teleports them when entered directly at its segment. SpawnAroundPiku is the placement
 * helper for segment 33.
 */
using System;
using System.Collections;
using UnityEngine;
using Pikuniku.Event;

public class Event_Lake_BeforeMine : EventScript
{
	public override IEnumerator EventsCoroutine()
	{
		// True once some block has positioned the villagers in this run. Later blocks test it to
		// tell a fall-through from an earlier beat apart from a direct start at their own segment.
		bool hasBeenSetup = false;
		if (MainStory_Manager.S.CurrentSegment == 30)
		{
			// Polls once per frame until the screen transition ends, so the arrival lines start
			// only after it.
			while (TransitionModule.S.isPlaying)
			{
				yield return null;
			}
			LookingHelpers.MakeThemAllLookIntensely(this.piku, new NPC[]
			{
				this.Villager_Leader,
				this.Villager_Clumsy,
				this.Villager_Wise
			});
			yield return this.Villager_Wise._WaitForDialogue(Event_Lake_BeforeMine.dial_arrival1, this.piku, DialMove.None);
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_arrival2, this.piku, DialMove.None);
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_arrival3, this.piku, DialMove.None);
			// Clears the villagers' intense look set up before the three arrival lines.
			this.Villager_Wise.LookStopIntense();
			this.Villager_Clumsy.LookStopIntense();
			this.Villager_Leader.LookStopIntense();
			// Each villager gets its reminder line but canTalk stays false, so none can be spoken
			// to while the player walks to the lake.
			this.Villager_Wise.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_arrivalReminder1
			});
			this.Villager_Wise.canTalk = false;
			this.Villager_Leader.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_arrivalReminder2
			});
			this.Villager_Leader.canTalk = false;
			this.Villager_Clumsy.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_arrivalReminder3
			});
			this.Villager_Clumsy.canTalk = false;
			// Returns control to the player for the walk toward the follow point.
			this.piku.PlayerInput();
			// Only the x coordinate is compared: the loop ends once the player's body reaches
			// pos_startFollow horizontally, whatever its height.
			while (this.piku.bodyRb.position.x < this.pos_startFollow.position.x)
			{
				yield return null;
			}
			// From here the three villagers trail the player until the group is killed after the
			// lake dialogue.
			FollowersManager.FollowersGroup tempGroup = FollowersManager.S.StartFollowing(this.piku, new NPC[]
			{
				this.Villager_Wise,
				this.Villager_Clumsy,
				this.Villager_Leader
			});
			yield return this.trigger_lake.WaitUntilInside(this.piku);
			// Puts the player into the stick-to-right behaviour on entering the lake trigger,
			// before the group catches up.
			this.piku.BehaviorStart_StickTo(direction.right);
			// Waits for the followers to report ready, so the next line's speaker is chosen from
			// settled positions.
			while (!tempGroup.isReadyToTalk())
			{
				yield return null;
			}
			// The speaker of arrival4 is whichever follower is closest, so it can be any of the
			// three.
			yield return tempGroup.GetClosestFollower()._WaitForDialogue(Event_Lake_BeforeMine.dial_arrival4, this.piku, DialMove.None);
			yield return Yields.WaitForASec;
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_arrival5, this.piku, DialMove.None);
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_arrival6, this.piku, DialMove.None);
			// Same reminder setup as before the walk, with talking still disabled.
			this.Villager_Wise.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_arrivalReminder1
			});
			this.Villager_Wise.canTalk = false;
			this.Villager_Leader.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_arrivalReminder2
			});
			this.Villager_Leader.canTalk = false;
			this.Villager_Clumsy.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_arrivalReminder3
			});
			this.Villager_Clumsy.canTalk = false;
			// The group is killed before the segment changes, so the 31 block's new group is the
			// only one following.
			tempGroup.Kill();
			this.piku.PlayerInput();
			MainStory_Manager.S.StartNewSegment(31, true);
			// Marks the villagers as already placed, so the segment 31 block skips its teleports.
			hasBeenSetup = true;
		}
		// Reached either by falling through from segment 30 or by starting directly at 31.
		if (MainStory_Manager.S.CurrentSegment == 31)
		{
			// Direct entry only: villagers go to the inspect points and, unlike the fall-through
			// path, can be talked to for their reminder lines.
			if (!hasBeenSetup)
			{
				this.Villager_Leader.Teleport(this.pos_inspect_leader, true, true);
				this.Villager_Wise.Teleport(this.pos_inspect_wise, true, true);
				this.Villager_Clumsy.Teleport(this.pos_inspect_goofy, true, true);
				this.Villager_Wise.SetDialogues(new dialogueSegment[]
				{
					Event_Lake_BeforeMine.dial_arrivalReminder1
				});
				this.Villager_Wise.canTalk = true;
				this.Villager_Leader.SetDialogues(new dialogueSegment[]
				{
					Event_Lake_BeforeMine.dial_arrivalReminder2
				});
				this.Villager_Leader.canTalk = true;
				this.Villager_Clumsy.SetDialogues(new dialogueSegment[]
				{
					Event_Lake_BeforeMine.dial_arrivalReminder3
				});
				this.Villager_Clumsy.canTalk = true;
				hasBeenSetup = true;
			}
			// A fresh follow group is made on both paths, since the segment 30 group was killed.
			FollowersManager.FollowersGroup tempGroup = FollowersManager.S.StartFollowing(this.piku, new NPC[]
			{
				this.Villager_Wise,
				this.Villager_Clumsy,
				this.Villager_Leader
			});
			yield return this.trigger_robot.WaitUntilInside(this.piku);
			this.piku.BehaviorStart_StickTo(direction.right);
			// The player and every follower turn to the robot look target before the followers are
			// polled for readiness.
			this.piku.LookIntenselyAt(this.transform_robotLookTarget);
			tempGroup.MakeThemAllLook(this.transform_robotLookTarget);
			while (!tempGroup.isReadyToTalk())
			{
				yield return null;
			}
			yield return tempGroup.GetClosestFollower()._WaitForDialogue(Event_Lake_BeforeMine.dial_robot1, this.piku, DialMove.None);
			// The camera bounds are registered first, then their Influence ramps linearly from 0
			// to 1 over camTransitionDuration seconds.
			this.camBounds_giantRobot.ForceRegister();
			float camTransitionDuration = 1f;
			for (float i = 0f; i < camTransitionDuration; i += Time.deltaTime)
			{
				// Example: with a deltaTime of 0.25, Influence steps 0, 0.25, 0.5, 0.75 and the
				// loop exits at i = 1 without writing 1.
				this.camBounds_giantRobot.Influence = i / camTransitionDuration;
				yield return null;
			}
			// Sets the exact end value the loop never reaches.
			this.camBounds_giantRobot.Influence = 1f;
			yield return Yields.WaitForASec;
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_robot2, this.piku, DialMove.NoneAndNoDirection);
			// Reverse ramp from 1 toward 0 over the same duration, after the leader's line.
			for (float i = 0f; i < camTransitionDuration; i += Time.deltaTime)
			{
				this.camBounds_giantRobot.Influence = 1f - i / camTransitionDuration;
				yield return null;
			}
			// Influence is zeroed before the bounds are unregistered, so they are removed at no
			// influence.
			this.camBounds_giantRobot.Influence = 0f;
			this.camBounds_giantRobot.ForceUnregister();
			// Ends following so each villager and the player can be held in the stick-to-right
			// behaviour for the worm scene.
			tempGroup.Kill();
			this.Villager_Leader.BehaviorStart_StickTo(direction.right);
			this.Villager_Wise.BehaviorStart_StickTo(direction.right);
			this.Villager_Clumsy.BehaviorStart_StickTo(direction.right);
			this.piku.BehaviorStart_StickTo(direction.right);
			yield return this.Villager_Wise._WaitForDialogue(Event_Lake_BeforeMine.dial_robot3, this.piku, DialMove.None);
			// The worm rises and the four others turn to it.
			this.Worm_Cone.GetUp();
			this.Worm_Cone.LookIntenselyAt(this.piku);
			LookingHelpers.MakeThemAllLookIntensely(this.Worm_Cone, new NPC[]
			{
				this.piku,
				this.Villager_Leader,
				this.Villager_Wise,
				this.Villager_Clumsy
			});
			// All four jump and show a surprised face for 0.5 at the same moment.
			this.piku.Jump(1f, false, NPC.movementEnum.None);
			this.Villager_Clumsy.Jump(1f, false, NPC.movementEnum.None);
			this.Villager_Leader.Jump(1f, false, NPC.movementEnum.None);
			this.Villager_Wise.Jump(1f, false, NPC.movementEnum.None);
			this.Villager_Leader.Act(expressionEnum.surprised, 0.5f, true);
			this.Villager_Wise.Act(expressionEnum.surprised, 0.5f, true);
			this.Villager_Clumsy.Act(expressionEnum.surprised, 0.5f, true);
			this.piku.Act(expressionEnum.surprised, 0.5f, true);
			// In this exchange the second argument is the character being addressed, switching as
			// the talk passes between the worm and each villager.
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot4, this.piku, DialMove.None);
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_robot5, this.Worm_Cone, DialMove.None);
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot6, this.Villager_Leader, DialMove.None);
			yield return this.Villager_Wise._WaitForDialogue(Event_Lake_BeforeMine.dial_robot7, this.Worm_Cone, DialMove.None);
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot8, this.Villager_Wise, DialMove.None);
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_robot9, this.Worm_Cone, DialMove.None);
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot10, this.Villager_Clumsy, DialMove.None);
			yield return Yields.WaitForASec;
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_robot11, this.Worm_Cone, DialMove.None);
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_robot12, this.Worm_Cone, DialMove.None);
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot13, this.Villager_Leader, DialMove.None);
			yield return Yields.WaitForASec;
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot14, this.Villager_Leader, DialMove.None);
			// The worm drops for two seconds and rises again before continuing.
			this.Worm_Cone.GetDown();
			yield return Yields.WaitFor2Secs;
			this.Worm_Cone.GetUp();
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot15, this.piku, DialMove.None);
			yield return this.Villager_Wise._WaitForDialogue(Event_Lake_BeforeMine.dial_robot16, this.Worm_Cone, DialMove.None);
			yield return this.Worm_Cone._WaitForDialogue(Event_Lake_BeforeMine.dial_robot17, this.Villager_Wise, DialMove.None);
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_robot18, this.piku, DialMove.None);
			// Advancing here lets the segment 32 block below run in the same pass.
			MainStory_Manager.S.StartNewSegment(32, true);
		}
		// Reached by falling through from 31 or by starting directly at 32.
		if (MainStory_Manager.S.CurrentSegment == 32)
		{
			// Direct entry only: villagers are placed at the pre-dig points and all three share
			// the dig launch line.
			if (!hasBeenSetup)
			{
				hasBeenSetup = true;
				this.Villager_Wise.WalkTo(this.pos_beforeDig_wise, direction.none);
				this.Villager_Clumsy.WalkTo(this.pos_beforeDig_goofy, direction.none);
				this.Villager_Leader.WalkTo(this.pos_beforeDig_leader, direction.none);
				this.Villager_Wise.Teleport(this.pos_beforeDig_wise, true, true);
				this.Villager_Clumsy.Teleport(this.pos_beforeDig_goofy, true, true);
				this.Villager_Leader.Teleport(this.pos_beforeDig_leader, true, true);
				this.Villager_Wise.SetDialogues(new dialogueSegment[]
				{
					Event_Lake_BeforeMine.dial_digLaunch
				});
				this.Villager_Leader.SetDialogues(new dialogueSegment[]
				{
					Event_Lake_BeforeMine.dial_digLaunch
				});
				this.Villager_Clumsy.SetDialogues(new dialogueSegment[]
				{
					Event_Lake_BeforeMine.dial_digLaunch
				});
				this.Villager_Wise.canTalk = true;
				this.Villager_Clumsy.canTalk = true;
				this.Villager_Leader.canTalk = true;
				// The loop ends as soon as any one of the three villagers has been talked to, not
				// all of them.
				while (!this.Villager_Wise.hasAlreadyTalked && !this.Villager_Clumsy.hasAlreadyTalked && !this.Villager_Leader.hasAlreadyTalked)
				{
					yield return null;
				}
			}
			// Waits for the whole dig launch sequence to finish before the worm object is
			// destroyed.
			yield return this.pikDug._Launch(this.piku);
			UnityEngine.Object.Destroy(this.Worm_Cone.gameObject);
			LookingHelpers.MakeThemAllLookIntensely(this.piku, new NPC[]
			{
				this.Villager_Leader,
				this.Villager_Wise,
				this.Villager_Clumsy
			});
			// Opens a circle transition over one second and waits for it before the closing lines.
			TransitionModule.S.Open(1f, TransitionModule.S.GetTransition(TransitionType.CIRCLE), null, null);
			while (TransitionModule.S.isPlaying)
			{
				yield return null;
			}
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_robot19, this.piku, DialMove.None);
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_robot20, this.piku, DialMove.None);
			yield return this.Villager_Wise._WaitForDialogue(Event_Lake_BeforeMine.dial_robot21, this.piku, DialMove.None);
			yield return this.Villager_Clumsy._WaitForDialogue(Event_Lake_BeforeMine.dial_robot22, this.piku, DialMove.None);
			yield return this.Villager_Leader._WaitForDialogue(Event_Lake_BeforeMine.dial_robot23, this.piku, DialMove.None);
			this.piku.PlayerInput();
			// Moving to segment 33 makes the next blocks run for it in this pass, then world music
			// resumes.
			MainStory_Manager.S.StartNewSegment(33, true);
			GameManager.SoundSystem.WorldMusic.Resume(0f);
		}
		// Holds for every segment past 32, including the 33 just set above.
		if (MainStory_Manager.S.CurrentSegment > 32)
		{
			this.gameobject_trophy.SetActive(true);
		}
		// On a fall-through from 32 the villagers stay where the dig scene left them; on a direct
		// start they are spawned near the player.
		if (MainStory_Manager.S.CurrentSegment == 33)
		{
			if (!hasBeenSetup)
			{
				this.SpawnAroundPiku();
				hasBeenSetup = true;
			}
			// Each villager gets its cabin reminder, can be talked to, and joins a new follow
			// group.
			this.Villager_Leader.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_cabinReminder1
			});
			this.Villager_Leader.canTalk = true;
			this.Villager_Wise.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_cabinReminder2
			});
			this.Villager_Wise.canTalk = true;
			this.Villager_Clumsy.SetDialogues(new dialogueSegment[]
			{
				Event_Lake_BeforeMine.dial_cabinReminder3
			});
			this.Villager_Clumsy.canTalk = true;
			FollowersManager.FollowersGroup c = FollowersManager.S.StartFollowing(this.piku, new NPC[]
			{
				this.Villager_Leader,
				this.Villager_Wise,
				this.Villager_Clumsy
			});
		}
		// Only on a direct start past 33: the three villagers are disabled. This block does not
		// set hasBeenSetup.
		if (MainStory_Manager.S.CurrentSegment > 33 && !hasBeenSetup)
		{
			this.Villager_Leader.Disable();
			this.Villager_Clumsy.Disable();
			this.Villager_Wise.Disable();
		}
		// Because the block above leaves the flag false, at segment 39 the villagers are disabled
		// and the worms wrapper is shown in the same pass.
		if (MainStory_Manager.S.CurrentSegment == 39 && !hasBeenSetup)
		{
			this.wrapper_wormsBeforeBoss.SetActive(true);
			hasBeenSetup = true;
		}
		// No flag check here: every segment from 47 on starts the after-end event, after the
		// disables above.
		if (MainStory_Manager.S.CurrentSegment >= 47)
		{
			this.event_afterEnd.StartEvent();
		}
		yield break;
	}

	/// <summary>
	/// Places the three villagers for segment 33. Inside the cabin house they go to fixed points;
	/// elsewhere each is offset horizontally from the player and clamped into spawnBounds.
	/// </summary>
	private void SpawnAroundPiku()
	{
		if (this.piku.CurrentHouse == this.house_cabin)
		{
			this.Villager_Leader.Teleport(this.pos_nearCabin_leader, true, true);
			this.Villager_Wise.Teleport(this.pos_nearCabin_wise, true, true);
			this.Villager_Clumsy.Teleport(this.pos_nearCabin_clumsy, true, true);
			return;
		}
		// Example: with the player at x = 10, the leader goes to 13, the wise villager to 16 and
		// the clumsy one to 7, each before clamping.
		Vector2 position = this.piku.bodyTransform.position;
		position.x += 3f;
		this.spawnBounds.ClampPosition(ref position);
		this.Villager_Leader.Teleport(position, true, true);
		// The position is reread from the player each time, so the offsets do not add up.
		position = this.piku.bodyTransform.position;
		position.x += 6f;
		this.spawnBounds.ClampPosition(ref position);
		this.Villager_Wise.Teleport(position, true, true);
		position = this.piku.bodyTransform.position;
		position.x -= 3f;
		this.spawnBounds.ClampPosition(ref position);
		this.Villager_Clumsy.Teleport(position, true, true);
	}

	public Piku piku;

	public Villager Villager_Leader;

	public Villager Villager_Wise;

	public Villager Villager_Clumsy;

	/// <summary>
	/// Destroyed after the dig launch, so blocks for later segments never touch it.
	/// </summary>
	public Worm Worm_Cone;

	/// <summary>
	/// Only its x coordinate is read, as the point where following starts.
	/// </summary>
	public Transform pos_startFollow;

	/// <summary>
	/// Activated only when the scene starts directly at segment 39.
	/// </summary>
	public GameObject wrapper_wormsBeforeBoss;

	/// <summary>
	/// Teleport targets used only when segment 31 is entered directly.
	/// </summary>
	[Space]
	public Transform pos_inspect_leader;

	public Transform pos_inspect_wise;

	public Transform pos_inspect_goofy;

	/// <summary>
	/// Teleport targets used only when segment 32 is entered directly.
	/// </summary>
	[Space]
	public Transform pos_beforeDig_leader;

	public Transform pos_beforeDig_wise;

	public Transform pos_beforeDig_goofy;

	/// <summary>
	/// The player entering it ends the arrival walk and triggers the closest follower's line.
	/// </summary>
	public EventTrigger trigger_lake;

	public EventTrigger trigger_pipe;

	/// <summary>
	/// The player entering it starts the robot meeting.
	/// </summary>
	public EventTrigger trigger_robot;

	/// <summary>
	/// Registered and ramped in, then ramped out and unregistered around the leader's robot line.
	/// </summary>
	public CamBounds camBounds_giantRobot;

	public Transform transform_smallPipe;

	/// <summary>
	/// Look target for the player and followers when the robot comes into view.
	/// </summary>
	public Transform transform_robotLookTarget;

	/// <summary>
	/// Its launch coroutine is awaited in the segment 32 block.
	/// </summary>
	public PikDug_Manager pikDug;

	public CamBounds camBounds_PikDug;

	/// <summary>
	/// Started for every segment from 47 on.
	/// </summary>
	public Event_Lake_AfterEnd event_afterEnd;

	/// <summary>
	/// Shown for every segment past 32.
	/// </summary>
	public GameObject gameobject_trophy;

	/// <summary>
	/// Clamps the spawn points outside the cabin so offset positions stay inside its limits.
	/// </summary>
	public WorldBounds spawnBounds;

	/// <summary>
	/// Fixed spawn points used when the player is in house_cabin.
	/// </summary>
	public Transform pos_nearCabin_leader;

	public Transform pos_nearCabin_wise;

	public Transform pos_nearCabin_clumsy;

	/// <summary>
	/// Compared with the player's current house to choose between fixed and offset spawn points.
	/// </summary>
	public House house_cabin;

	/// <summary>
	/// Dialogue keys are built once as static scene-specific segments shared by every instance.
	/// </summary>
	private static readonly dialogueSegment dial_arrival1 = new dialogueSegment("arrival1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrival2 = new dialogueSegment("arrival2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrival3 = new dialogueSegment("arrival3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrival4 = new dialogueSegment("arrival4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrival5 = new dialogueSegment("arrival5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrival6 = new dialogueSegment("arrival6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrivalReminder1 = new dialogueSegment("arrivalReminder1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrivalReminder2 = new dialogueSegment("arrivalReminder2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_arrivalReminder3 = new dialogueSegment("arrivalReminder3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_pipe1 = new dialogueSegment("smallPipe1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_pipe2 = new dialogueSegment("smallPipe2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot1 = new dialogueSegment("seeRobot1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot2 = new dialogueSegment("seeRobot2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot3 = new dialogueSegment("seeRobot3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot4 = new dialogueSegment("seeRobot4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot5 = new dialogueSegment("seeRobot5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot6 = new dialogueSegment("seeRobot6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot7 = new dialogueSegment("seeRobot7", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot8 = new dialogueSegment("seeRobot8", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot9 = new dialogueSegment("seeRobot9", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot10 = new dialogueSegment("seeRobot10", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot11 = new dialogueSegment("seeRobot11", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot12 = new dialogueSegment("seeRobot12", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot13 = new dialogueSegment("seeRobot13", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot14 = new dialogueSegment("seeRobot14", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot15 = new dialogueSegment("seeRobot15", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot16 = new dialogueSegment("seeRobot16", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot17 = new dialogueSegment("seeRobot17", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot18 = new dialogueSegment("seeRobot18", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot19 = new dialogueSegment("seeRobot19", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot20 = new dialogueSegment("seeRobot20", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot21 = new dialogueSegment("seeRobot21", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot22 = new dialogueSegment("seeRobot22", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_robot23 = new dialogueSegment("seeRobot23", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_digLaunch = new dialogueSegment("digLaunch", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_cabinReminder1 = new dialogueSegment("cabinReminder1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_cabinReminder2 = new dialogueSegment("cabinReminder2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_cabinReminder3 = new dialogueSegment("cabinReminder3", dialogueType.SceneSpecific);
}
