/*
 * Runs a mine level's story sequence as one coroutine that branches on the story manager's current
 * segment: 33 to 39, plus a post-ending state for 47 and above. Each segment block plays its
 * cutscenes and puzzle waits, then calls StartNewSegment. Because the next block re-reads
 * CurrentSegment, one run can flow through several segments in a row. The local flag hasBeenSetup
 * records whether an earlier block in the same run already placed the characters; a block entered
 * straight from a saved segment runs its own setup branch instead. Two handlers hooked to
 * RbFollowPath.OnLateUpdate keep the elevator rope line renderers attached to moving pins, and
 * SetupLinerenderers gives those ropes their fixed ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Rumble;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// The public fields are the scene objects the coroutine moves, waits on and enables. The dialogue
/// segments are static readonly keys of type SceneSpecific, so all instances share them.
/// </summary>
public class Event_Mine_FindMotherWorm : EventScript
{
	/// <summary>
	/// Turns off the story manager's show-notification-on-start flag when the current segment is
	/// 33, and leaves it alone for every other segment. The Unity boolean check on the singleton
	/// returns early when no story manager exists or it has been destroyed, so the scene can wake
	/// without one.
	/// </summary>
	private void Awake()
	{
		if (!MainStory_Manager.S)
		{
			return;
		}
		if (MainStory_Manager.S.CurrentSegment == 33)
		{
			MainStory_Manager.S.ShowNotificationOnStart = false;
		}
	}

	/// <summary>
	/// The blocks run in ascending segment order, and each block starts by re-checking
	/// MainStory_Manager.S.CurrentSegment. A segment that ends with StartNewSegment(n) therefore
	/// falls straight into the block for n during the same run. The "&gt;=" blocks put persistent
	/// world state in place for every later segment, and the final else-if handles a save loaded at
	/// 47 or higher.
	/// </summary>
	public override IEnumerator EventsCoroutine()
	{
		// Becomes true once any block has placed the actors. A block reached by falling through
		// from the previous segment sees true and skips its setup branch. A block entered
		// directly, as at the start of the run, sees false and must build the scene from saved
		// state itself.
		bool hasBeenSetup = false;
		if (MainStory_Manager.S.CurrentSegment == 33)
		{
			// Opening of segment 33: resets the rock fall to its pre-fall state, puts the three
			// villagers at their start points, and turns each of them to face Piku's body. These
			// same steps are repeated in the segment 34 setup branch so that a save loaded into 34
			// looks identical.
			rockFall.Set_Prefall();
			npc_clumsy.Teleport(pos_start_clumsy, flipRenderer_X: true, resetPath: true);
			npc_leader.Teleport(pos_start_leader, flipRenderer_X: true, resetPath: true);
			npc_wise.Teleport(pos_start_wise, flipRenderer_X: true, resetPath: true);
			npc_clumsy.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
			npc_leader.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
			// A chained assignment that sets canSleep to false on all three villagers. Segment 36
			// and later set it back to true in the ">= 36" block.
			npc_clumsy.canSleep = (npc_leader.canSleep = (npc_wise.canSleep = false));
			// Holds the cutscene until the scene transition finishes, checking once per frame, so
			// that nothing plays behind the transition.
			while (TransitionModule.S.isPlaying)
			{
				yield return null;
			}
			// Piku stops following the player and sticks in place. Every actor then stares at the
			// entrance worm while it rises, says its line and sinks again.
			piku.BehaviorStart_StickTo(direction.none);
			LookingHelpers.MakeThemAllLookIntensely(worm_entrance, new NPC[]
			{
				piku,
				npc_clumsy,
				npc_leader,
				npc_wise
			});
			worm_entrance.GetUp();
			yield return worm_entrance._WaitForDialogue(dial_wormEncounter1, piku, DialMove.None);
			worm_entrance.GetDown();
			yield return Yields.WaitFor2Secs;
			// A turn-taking pattern that repeats through the file. Everyone who is not speaking
			// looks intensely at the speaker and is oriented toward the speaker's body, and then
			// the speaker's dialogue is awaited before the focus moves to the next speaker.
			LookingHelpers.MakeThemAllLookIntensely(npc_clumsy, new NPC[]
			{
				piku,
				npc_leader,
				npc_wise
			});
			piku.BehaviorStart_StickToWithOrientation(npc_clumsy.bodyTransform);
			npc_leader.BehaviorStart_StickToWithOrientation(npc_clumsy.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(npc_clumsy.bodyTransform);
			yield return npc_clumsy._WaitForDialogue(dial_wormEncounter2, piku, DialMove.None);
			LookingHelpers.MakeThemAllLookIntensely(npc_leader, new NPC[]
			{
				piku,
				npc_wise,
				npc_clumsy
			});
			piku.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			npc_clumsy.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			yield return npc_leader._WaitForDialogue(dial_wormEncounter3, piku, DialMove.None);
			// Gives control back to the player and clears every stare before the story moves on to
			// segment 34.
			piku.PlayerInput();
			LookingHelpers.StopLookingIntensely(new NPC[]
			{
				piku,
				npc_clumsy,
				npc_leader,
				npc_wise
			});
			// Advances to segment 34 with an autosave. Setting hasBeenSetup to true makes the
			// segment 34 block skip its teleport and setup, because the actors are already in
			// place.
			MainStory_Manager.S.StartNewSegment(34, autosave: true);
			hasBeenSetup = true;
		}
		if (MainStory_Manager.S.CurrentSegment == 34)
		{
			// Used only when the save was loaded at segment 34. It rebuilds the opening positions
			// of segment 33 without the cutscene, and it sets hasBeenSetup before waiting for the
			// transition, unlike the segment 33 path.
			if (!hasBeenSetup)
			{
				rockFall.Set_Prefall();
				npc_clumsy.Teleport(pos_start_clumsy, flipRenderer_X: true, resetPath: true);
				npc_leader.Teleport(pos_start_leader, flipRenderer_X: true, resetPath: true);
				npc_wise.Teleport(pos_start_wise, flipRenderer_X: true, resetPath: true);
				npc_clumsy.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
				npc_leader.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
				npc_wise.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
				npc_clumsy.canSleep = (npc_leader.canSleep = (npc_wise.canSleep = false));
				hasBeenSetup = true;
				while (TransitionModule.S.isPlaying)
				{
					yield return null;
				}
			}
			// The villagers follow Piku as a group. The handle is kept because the group is
			// paused, killed and rebuilt several times in this segment.
			FollowersManager.FollowersGroup followGroup = FollowersManager.S.StartFollowing(piku, new NPC[]
			{
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			LookingHelpers.MakeThemAllLookIntensely(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			// Each villager gets a "follow" reminder line and becomes talkable, so the player can
			// chat with them while the group walks.
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder1
			});
			npc_leader.canTalk = true;
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder2
			});
			npc_wise.canTalk = true;
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder3
			});
			npc_clumsy.canTalk = true;
			// The rock-fall scene starts only once Piku and all three villagers are inside the
			// trigger at the same time, so the player cannot leave anyone behind.
			yield return trigger_startBlocker.WaitUntilInside(new NPC[]
			{
				piku,
				npc_leader,
				npc_clumsy,
				npc_wise
			});
			// Pauses the following, freezes all four in place, and makes each one jump and show a
			// surprised expression with a mark before the rocks come down.
			followGroup.Pause();
			piku.BehaviorStart_StickTo(direction.none);
			npc_leader.BehaviorStart_StickTo(direction.none);
			npc_wise.BehaviorStart_StickTo(direction.none);
			npc_clumsy.BehaviorStart_StickTo(direction.none);
			piku.Jump(1f);
			npc_leader.Jump(1f);
			npc_wise.Jump(1f);
			npc_clumsy.Jump(1f);
			piku.Act(expressionEnum.surprised, 0.5f, showMark: true);
			npc_leader.Act(expressionEnum.surprised, 0.5f, showMark: true);
			npc_clumsy.Act(expressionEnum.surprised, 0.5f, showMark: true);
			npc_wise.Act(expressionEnum.surprised, 0.5f, showMark: true);
			// Starts a camera shake, a looping rumble sound and a looping controller vibration on
			// player 0. The sound and vibration handles are kept so the loop below can fade them
			// and then stop them.
			LevelSpecific.S.PikuCam.StartShake(0.5f);
			SoundSystem_SFXPlayer SP_RumbleRocks = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Rumble);
			RumbleInstance RI_rocksFall = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_mineRockFall);
			yield return Yields.WaitForASec;
			LookingHelpers.MakeThemAllLookIntensely(rockFall.lookTarget, new NPC[]
			{
				piku,
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			piku.BehaviorStart_StickToWithOrientation(rockFall.lookTarget);
			npc_leader.BehaviorStart_StickToWithOrientation(rockFall.lookTarget);
			npc_clumsy.BehaviorStart_StickToWithOrientation(rockFall.lookTarget);
			npc_wise.BehaviorStart_StickToWithOrientation(rockFall.lookTarget);
			// Adds the rock fall's look target to the single-player camera so both the group and
			// the falling rocks stay in frame. The target is removed after the closing dialogue.
			PikuCamera_SinglePlayer.S.AddTarget(rockFall.lookTarget);
			yield return Yields.WaitForASec;
			rockFall.Set_Fall();
			yield return Yields.WaitForASemiSec;
			// Fades the sound and the vibration together over one second: multiplier = 1 -
			// Timer/1. For example, with Timer at 0.25 the multiplier is 0.75, and after about one
			// second of frame time it reaches 0 before both are stopped.
			for (float Timer = 0f; Timer < 1f; Timer += Time.deltaTime)
			{
				float multiplier = 1f - Timer / 1f;
				SP_RumbleRocks.SetMultiplier(multiplier);
				RI_rocksFall.multiplier = multiplier;
				yield return null;
			}
			SP_RumbleRocks.Stop();
			RI_rocksFall.Stop();
			LevelSpecific.S.PikuCam.StopShake(false);
			yield return Yields.WaitForASec;
			// The follower that FollowersManager reports as closest to Piku delivers the line
			// about the rock fall, so which villager speaks depends on their positions at that
			// moment.
			yield return followGroup.GetClosestFollower()._WaitForDialogue(dial_afterRockFall, piku, DialMove.NoneAndNoDirection);
			PikuCamera_SinglePlayer.S.RemoveTarget(rockFall.lookTarget);
			piku.PlayerInput();
			LookingHelpers.MakeThemAllLookIntensely(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			piku.LookStopIntense();
			// Changes who leads: the Piku-led group is killed, and a new group is led by the
			// villager that NPCHelpers.GetEndNPC picks with argument 1. That leader walks to a
			// waypoint and the others follow it. This kill-then-restart step is needed each time
			// the leader changes.
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(NPCHelpers.GetEndNPC(1, new NPC[]
			{
				npc_wise,
				npc_clumsy,
				npc_leader
			}), new NPC[]
			{
				npc_wise,
				npc_clumsy,
				npc_leader
			});
			followGroup.Leader.WalkTo(pos_beforeFirstBlocker, direction.none);
			// While the group waits at the blocker, each villager gets a blocker hint. All three
			// segments use the same key, beforeFirstBlocker1.
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_beforeFirstBlocker1
			});
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_beforeFirstBlocker2
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_beforeFirstBlocker3
			});
			// Polls once per frame until the player opens the first blocker, then waits for Piku
			// alone to pass the next trigger.
			while (!firstBlocker.isOpen)
			{
				yield return null;
			}
			yield return trigger_afterFirstBlocker.WaitUntilInside(piku);
			// After the blocker, the villagers go back to watching Piku and offering the follow
			// reminders, and the next trigger returns leadership to Piku.
			LookingHelpers.MakeThemAllLookIntensely(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder1
			});
			npc_leader.canTalk = true;
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder2
			});
			npc_wise.canTalk = true;
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder3
			});
			npc_clumsy.canTalk = true;
			yield return trigger_followAfterFirstBlocker.WaitUntilInside(piku);
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(piku, new NPC[]
			{
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			// All four must reach the area before the elevator. Leadership then switches back to a
			// villager, who walks to the elevator waypoint with the others in tow.
			yield return trigger_beforeElevator.WaitUntilInside(new NPC[]
			{
				piku,
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(NPCHelpers.GetEndNPC(1, new NPC[]
			{
				npc_wise,
				npc_clumsy,
				npc_leader
			}), new NPC[]
			{
				npc_wise,
				npc_clumsy,
				npc_leader
			});
			followGroup.Leader.WalkTo(pos_beforeElevator, direction.none);
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_beforeElevator1
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_beforeElevator2
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_beforeElevator3
			});
			// Side scene: when Piku enters the destroyed-town trigger, that worm rises and the two
			// trade stares before it speaks. Afterwards it stays talkable with a follow-up line.
			yield return trigger_destroyedTown.WaitUntilInside(piku);
			piku.BehaviorStart_StickToWithOrientation(worm_destroyedTown.bodyTransform);
			worm_destroyedTown.GetUp();
			worm_destroyedTown.LookIntenselyAt(piku);
			piku.LookIntenselyAt(worm_destroyedTown);
			yield return Yields.WaitForASemiSec;
			yield return worm_destroyedTown._WaitForDialogue(dial_destroyedTown, piku, DialMove.None);
			worm_destroyedTown.canTalk = true;
			worm_destroyedTown.SetDialogues(new dialogueSegment[]
			{
				dial_afterDestroyedTown
			});
			piku.LookStopIntense(worm_destroyedTown);
			worm_destroyedTown.LookStopIntense();
			piku.PlayerInput();
			// Holds until the barrel before the elevator has exploded. The destroyed-town worm
			// then sinks and the villagers stop being talkable while the group boards.
			while (!barrel_beforeElevator.hasExploded)
			{
				yield return null;
			}
			worm_destroyedTown.GetDown();
			npc_clumsy.canTalk = (npc_wise.canTalk = (npc_leader.canTalk = false));
			yield return Yields.WaitForASemiSec;
			// The group leader walks onto the elevator, and nothing proceeds until all four actors
			// are inside the elevator trigger.
			followGroup.Leader.WalkTo(pos_onElevator, direction.none);
			yield return trigger_onElevator.WaitUntilInside(new NPC[]
			{
				piku,
				npc_leader,
				npc_clumsy,
				npc_wise
			});
			// Ends the follow group, freezes Piku and disables the barrel room's camera bounds
			// before the elevator sequence plays.
			followGroup.Kill();
			piku.BehaviorStart_StickTo(direction.none);
			camBounds_barrelRoom.enabled = false;
			yield return npc_leader._WaitForDialogue(dial_onElevator1, piku, DialMove.None);
			npc_leader.BehaviorStart_StickToWithOrientation(worm_elevator.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(worm_elevator.bodyTransform);
			npc_clumsy.BehaviorStart_StickToWithOrientation(worm_elevator.bodyTransform);
			piku.BehaviorStart_StickToWithOrientation(worm_elevator.bodyTransform);
			yield return Yields.WaitForASemiSec;
			worm_elevator.GetUp();
			// Both elevator safe colliders are switched on as the elevator worm rises, which is
			// before the elevator is enabled and starts moving.
			elevator_safeCollider1.enabled = true;
			elevator_safeCollider2.enabled = true;
			LookingHelpers.MakeThemAllLookIntensely(worm_elevator, new NPC[]
			{
				piku,
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			yield return Yields.WaitForASemiSec;
			// The elevator worm speaks with a null listener and the NoneAndNoDirection move mode,
			// unlike most lines, which name Piku as the listener.
			yield return worm_elevator._WaitForDialogue(dial_onElevator2, null, DialMove.NoneAndNoDirection);
			yield return Yields.WaitForASemiSec;
			// The worm looks at the button and then presses it itself: OnPushed is called with the
			// worm as the pusher and zero vectors, without any player input.
			worm_elevator.LookIntenselyAt(elevatorButton.transform);
			yield return Yields.WaitForAQuarterSec;
			elevatorButton.OnPushed(worm_elevator, Vector2.zero, Vector2.zero);
			worm_elevator.LookStopIntense();
			yield return Yields.WaitForASec;
			// World music track 0 stops. The elevator path is then enabled, and UpdateElevator is
			// attached to its late update so the ropes follow the moving car on every frame it
			// moves.
			GameManager.SoundSystem.WorldMusic.StopTrack(0);
			elevator.Enable(true);
			elevator.OnLateUpdate += this.UpdateElevator;
			yield return Yields.WaitForThreeThirdSec;
			LookingHelpers.StopLookingIntensely(new NPC[]
			{
				piku,
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			worm_elevator.GetDown();
			yield return Yields.WaitForASemiSec;
			LookingHelpers.MakeThemAllLookIntensely(npc_clumsy, new NPC[]
			{
				piku,
				npc_leader,
				npc_wise
			});
			// While the elevator rides, the clumsy villager and the leader trade four lines, each
			// naming the other as listener. The stare target switches before each line.
			yield return npc_clumsy._WaitForDialogue(dial_onElevator3, npc_leader, DialMove.None);
			LookingHelpers.MakeThemAllLookIntensely(npc_leader, new NPC[]
			{
				piku,
				npc_clumsy,
				npc_wise
			});
			yield return npc_leader._WaitForDialogue(dial_onElevator4, npc_clumsy, DialMove.None);
			LookingHelpers.MakeThemAllLookIntensely(npc_clumsy, new NPC[]
			{
				piku,
				npc_leader,
				npc_wise
			});
			yield return npc_clumsy._WaitForDialogue(dial_onElevator5, npc_leader, DialMove.None);
			LookingHelpers.MakeThemAllLookIntensely(npc_leader, new NPC[]
			{
				piku,
				npc_clumsy,
				npc_wise
			});
			yield return npc_leader._WaitForDialogue(dial_onElevator6, npc_clumsy, DialMove.None);
			LookingHelpers.StopLookingIntensely(new NPC[]
			{
				piku,
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			// Waits for the elevator's path to report done before the worm at the bottom appears.
			while (!elevator.isDone)
			{
				yield return null;
			}
			yield return Yields.WaitForASemiSec;
			// The camera gains the worm at the bottom as a target until its line is done, then
			// drops it again.
			PikuCamera_SinglePlayer.S.AddTarget(worm_elevatorEnd.transform);
			worm_elevatorEnd.LookIntenselyAt(piku);
			yield return Yields.WaitForASemiSec;
			worm_elevatorEnd.GetUp();
			LookingHelpers.MakeThemAllLookIntensely(worm_elevatorEnd, new NPC[]
			{
				piku,
				npc_clumsy,
				npc_leader,
				npc_wise
			});
			piku.BehaviorStart_StickToWithOrientation(worm_elevatorEnd.bodyTransform);
			npc_clumsy.BehaviorStart_StickToWithOrientation(worm_elevatorEnd.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(worm_elevatorEnd.bodyTransform);
			npc_leader.BehaviorStart_StickToWithOrientation(worm_elevatorEnd.bodyTransform);
			yield return Yields.WaitForASemiSec;
			yield return worm_elevatorEnd._WaitForDialogue(dial_elevatorEnd1, piku, DialMove.None);
			yield return Yields.WaitForASemiSec;
			worm_elevatorEnd.GetDown();
			yield return Yields.WaitForASemiSec;
			PikuCamera_SinglePlayer.S.RemoveTarget(worm_elevatorEnd.transform);
			piku.LookIntenselyAt(npc_leader);
			LookingHelpers.MakeThemAllLookIntensely(piku, new NPC[]
			{
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			yield return npc_leader._WaitForDialogue(dial_elevatorEnd2, piku, DialMove.None);
			piku.PlayerInput();
			piku.LookStopIntense();
			// Starts music track 1 and advances to segment 35 without an autosave, unlike the
			// other segment changes in this coroutine, which pass autosave: true.
			GameManager.SoundSystem.WorldMusic.PlayTrack(1);
			MainStory_Manager.S.StartNewSegment(35, autosave: false);
		}
		if (MainStory_Manager.S.CurrentSegment == 35)
		{
			if (!hasBeenSetup)
			{
				// Setup for a save loaded at segment 35. The elevator is switched to its end point
				// and the ropes are redrawn there; the actors and the camera are placed at the
				// bottom of the elevator without a camera transition.
				elevator.SwitchEnd();
				this.SetupLinerenderers();
				npc_leader.Teleport(pos_elevatorEnd_leader, flipRenderer_X: true, resetPath: true);
				npc_wise.Teleport(pos_elevatorEnd_wise, flipRenderer_X: true, resetPath: true);
				npc_clumsy.Teleport(pos_elevatorEnd_clumsy, flipRenderer_X: true, resetPath: true);
				piku.Teleport(pos_elevatorEnd_piku, flipRenderer_X: true, resetPath: true);
				npc_clumsy.canSleep = (npc_leader.canSleep = (npc_wise.canSleep = false));
				LevelSpecific.S.PikuCam.InstantMove(pos_elevatorEnd_piku.position, true);
				hasBeenSetup = true;
				// The detonator pickup is reactivated and marked not collected only when the
				// inventory does not hold at least one detonator, so a player who already has one
				// does not see it again.
				if (!InventoryManager.S.Object_CheckForTypePossession(obj_detonator, 1))
				{
					objectCatch_detonator.gameObject.SetActive(true);
					objectCatch_detonator.Collected = false;
				}
			}
			// The random worms are told not to sink when they lose sight of Piku. The mother-worm
			// scene later sets this back to true just before they all rise.
			for (int i = 0; i < this.randomWorms.Length; i++)
			{
				this.randomWorms[i].GetDownWhenUndetected = false;
			}
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder4
			});
			npc_leader.canTalk = true;
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder5
			});
			npc_wise.canTalk = true;
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder6
			});
			npc_clumsy.canTalk = true;
			// The villagers follow Piku again, and the rest of this segment moves through the
			// detonator, barrel, blocker and last-puzzle areas.
			FollowersManager.FollowersGroup followGroup = FollowersManager.S.StartFollowing(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			// Every wait in this block up to the final worm-town wait either is skipped or ends
			// early once Piku is inside trigger_inWormTown. A player who runs ahead therefore
			// collapses the guided walk and goes straight to the mother-worm scene.
			if (!this.trigger_inWormTown.IsInside(piku))
			{
				yield return this.trigger_beforeDetonator1.WaitUntilInside(piku);
			}
			// Before the villagers walk ahead on their own, the group is ended and they are made
			// untalkable. They are also made immune to anger and to being annoyed by kicks.
			followGroup.Kill();
			npc_clumsy.canTalk = (npc_wise.canTalk = (npc_leader.canTalk = false));
			npc_leader.canAnger = (npc_leader.canAnnoyedByKick = (npc_wise.canAnger = (npc_wise.canAnnoyedByKick = (npc_clumsy.canAnger = (npc_clumsy.canAnnoyedByKick = false)))));
			// Each villager walks through the same two shared waypoints and then to its own spot
			// before the detonator area.
			npc_leader.MultiWalkTo(new Transform[]
			{
				this.pos_beforeDetonator_common1,
				this.pos_beforeDetonator_common2,
				this.pos_beforeDetonator_leader
			});
			npc_wise.MultiWalkTo(new Transform[]
			{
				this.pos_beforeDetonator_common1,
				this.pos_beforeDetonator_common2,
				this.pos_beforeDetonator_wise
			});
			npc_clumsy.MultiWalkTo(new Transform[]
			{
				this.pos_beforeDetonator_common1,
				this.pos_beforeDetonator_common2,
				this.pos_beforeDetonator_clumsy
			});
			// Waits for the leader, then the wise one, then the clumsy one to reach their targets
			// in turn. Each loop also ends as soon as Piku reaches worm town.
			while (!npc_leader.onTarget && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			while (!npc_wise.onTarget && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			while (!npc_clumsy.onTarget && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			// A villager-led group heads to the barrel. Talking is re-enabled, but canAnger is not
			// reset here, so it stays false from the step above.
			followGroup = FollowersManager.S.StartFollowing(NPCHelpers.GetEndNPC(1, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			}), new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			followGroup.Leader.WalkTo(this.pos_beforeBarrel, direction.none);
			npc_clumsy.canTalk = (npc_wise.canTalk = (npc_leader.canTalk = true));
			npc_leader.canAnnoyedByKick = (npc_wise.canAnnoyedByKick = (npc_clumsy.canAnnoyedByKick = false));
			while (!followGroup.Leader.onTarget && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_beforeBarrel1
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_beforeBarrel2
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_beforeBarrel3
			});
			// The barrel hints stay until the barrel that needs the detonator explodes, and then
			// the reminders return.
			while (!barrel_missingDetonator.hasExploded && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder4
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder5
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder6
			});
			followGroup.Kill();
			// Piku leads again until the barrel-blocker trigger. The leader switch below then
			// sends the group to wait in front of the blocker.
			followGroup = FollowersManager.S.StartFollowing(piku, new NPC[]
			{
				npc_leader,
				npc_clumsy,
				npc_wise
			});
			if (!this.trigger_inWormTown.IsInside(piku))
			{
				yield return this.trigger_beforeBarrelBlocker.WaitUntilInside(piku);
			}
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(NPCHelpers.GetEndNPC(1, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			}), new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			followGroup.Leader.WalkTo(this.pos_beforeBarrelBlocker, direction.none);
			while (!followGroup.Leader.onTarget && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_beforeBlocker1
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_beforeBlocker2
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_beforeBlocker3
			});
			// Waits for the blocker button to be on, unless Piku is already in worm town.
			while (!this.button_blocker.isOn && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder4
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder5
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder6
			});
			// After the blocker, Piku leads, and the reminders move on to the seventh to ninth
			// set.
			if (!this.trigger_inWormTown.IsInside(piku))
			{
				yield return this.trigger_afterBarrelBlocker.WaitUntilInside(piku);
			}
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder7
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder8
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder9
			});
			// This wait requires all four actors inside the trigger, not only Piku, before a
			// villager leads the group to the last puzzle.
			if (!this.trigger_inWormTown.IsInside(piku))
			{
				yield return this.trigger_beforeLastPuzzle.WaitUntilInside(new NPC[]
				{
					piku,
					npc_leader,
					npc_wise,
					npc_clumsy
				});
			}
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(NPCHelpers.GetEndNPC(1, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			}), new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			followGroup.Leader.WalkTo(this.pos_beforeLastPuzzle, direction.none);
			while (!followGroup.Leader.onTarget && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_beforeLastPuzzle1
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_beforeLastPuzzle2
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_beforeLastPuzzle3
			});
			// Keeps waiting while anyone stands on the special platform or the last-puzzle button
			// is off. For example, with the button on and onIt at 1 it still waits; it continues
			// once onIt drops to 0 with the button on, or once Piku reaches worm town.
			while ((this.specialPlatform_lastPuzzle.onIt > 0 || !this.button_lastPuzzle.isOn) && !this.trigger_inWormTown.IsInside(piku))
			{
				yield return null;
			}
			followGroup.Kill();
			followGroup = FollowersManager.S.StartFollowing(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder7
			});
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder8
			});
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_followReminder9
			});
			// This wait has no worm-town shortcut: it is the point that every path through the
			// segment reaches. Music track 1 stops and the group ends.
			yield return this.trigger_inWormTown.WaitUntilInside(piku);
			GameManager.SoundSystem.WorldMusic.StopTrack(1);
			followGroup.Kill();
			// All four, including Piku, walk through the shared point before the mother's fall to
			// their own spots in front of her.
			npc_clumsy.MultiWalkTo(new Transform[]
			{
				this.pos_beforeMotherFall,
				this.pos_inFrontOfMother_clumsy
			});
			npc_leader.MultiWalkTo(new Transform[]
			{
				this.pos_beforeMotherFall,
				this.pos_inFrontOfMother_leader
			});
			npc_wise.MultiWalkTo(new Transform[]
			{
				this.pos_beforeMotherFall,
				this.pos_inFrontOfMother_wise
			});
			piku.MultiWalkTo(new Transform[]
			{
				this.pos_beforeMotherFall,
				this.pos_inFrontOfMother_piku
			});
			while (!piku.onTarget)
			{
				yield return null;
			}
			// If a villager is still more than 30 units from Piku once Piku arrives, it is
			// teleported to its safe spot with a puff and sent along the path again. For example,
			// a villager 45 units behind is moved, while one 20 units away just keeps walking.
			if (Vector2.Distance(piku.bodyTransform.position, npc_clumsy.bodyTransform.position) > 30f)
			{
				npc_clumsy.Teleport(this.pos_safeBeforeMother_Clumsy.position, true, false);
				ScreenEffects.S.LaunchPuffParticle(npc_clumsy.bodyTransform.position);
				npc_clumsy.MultiWalkTo(new Transform[]
				{
					this.pos_beforeMotherFall,
					this.pos_inFrontOfMother_clumsy
				});
			}
			if (Vector2.Distance(piku.bodyTransform.position, npc_leader.bodyTransform.position) > 30f)
			{
				npc_leader.Teleport(this.pos_safeBeforeMother_Leader.position, true, false);
				ScreenEffects.S.LaunchPuffParticle(npc_leader.bodyTransform.position);
				npc_leader.MultiWalkTo(new Transform[]
				{
					this.pos_beforeMotherFall,
					this.pos_inFrontOfMother_leader
				});
			}
			if (Vector2.Distance(piku.bodyTransform.position, npc_wise.bodyTransform.position) > 30f)
			{
				npc_wise.Teleport(this.pos_safeBeforeMother_Wise.position, true, false);
				ScreenEffects.S.LaunchPuffParticle(npc_wise.bodyTransform.position);
				npc_wise.MultiWalkTo(new Transform[]
				{
					this.pos_beforeMotherFall,
					this.pos_inFrontOfMother_wise
				});
			}
			// Waits for the three villagers one after another, with no worm-town shortcut, so a
			// villager that never reaches its target would hold the scene here.
			while (!npc_clumsy.onTarget)
			{
				yield return null;
			}
			while (!npc_leader.onTarget)
			{
				yield return null;
			}
			while (!npc_wise.onTarget)
			{
				yield return null;
			}
			// The villager that GetEndNPC picks with -1 opens the mother-worm conversation.
			yield return NPCHelpers.GetEndNPC(-1, new NPC[]
			{
				npc_wise,
				npc_leader,
				npc_clumsy
			})._WaitForDialogue(dial_motherEncounter1, piku, DialMove.None);
			LookingHelpers.MakeThemAllLookIntensely(worm_onMother, new NPC[]
			{
				piku,
				npc_clumsy,
				npc_leader,
				npc_wise
			});
			worm_onMother.LookIntenselyAt(piku);
			yield return Yields.WaitForASec;
			yield return worm_onMother._WaitForDialogue(dial_motherEncounter2, piku, DialMove.None);
			// The worm on the mother sinks. Then every random worm is set to sink when it loses
			// sight of Piku, rises and stares at Piku.
			worm_onMother.GetDown();
			yield return Yields.WaitForASec;
			for (int j = 0; j < this.randomWorms.Length; j++)
			{
				this.randomWorms[j].GetDownWhenUndetected = true;
				this.randomWorms[j].GetUp();
				this.randomWorms[j].LookIntenselyAt(piku);
			}
			// Roof particles, a light camera shake and a looping rumble sound are started; this
			// time no controller vibration loop is used. The sound handle is faded below.
			this.roofParticles.Play();
			LevelSpecific.S.PikuCam.StartShake(0.2f);
			SoundSystem_SFXPlayer SP_Rumble = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Rumble);
			yield return Yields.WaitForThreeThirdSec;
			piku.Jump(1f);
			npc_leader.Jump(1f);
			npc_wise.Jump(1f);
			npc_clumsy.Jump(1f);
			piku.Act(expressionEnum.surprised, 0.3f, showMark: true);
			npc_clumsy.Act(expressionEnum.surprised, 0.3f, showMark: true);
			npc_leader.Act(expressionEnum.surprised, 0.3f, showMark: true);
			npc_wise.Act(expressionEnum.surprised, 0.3f, showMark: true);
			yield return Yields.WaitForAQuarterSec;
			// A one-shot emerge sound plays at the mother's position, and a 0.2 one-shot vibration
			// runs on player 0 as the mother starts to rise.
			GameManager.SoundSystem.PlayW_SFX(SFX_MotherWormEmerge, worm_mother.bodyTransform.position, 1f);
			PlayerManager.S.GetPlayer(0).Vibrate_OneShot(this.rumble_motherEmerge, 0.2f);
			worm_mother.GetUp();
			// Fades the rumble over 0.2 seconds: multiplier = 1 - Timer/0.2. For example, at Timer
			// 0.1 the volume multiplier is 0.5, and the sound is stopped after the fade.
			for (float Timer = 0f; Timer < 0.2f; Timer += Time.deltaTime)
			{
				float multiplier = 1f - Timer / 0.2f;
				SP_Rumble.SetMultiplier(multiplier);
				yield return null;
			}
			SP_Rumble.Stop();
			// Particles and shake continue until the mother reports that she is fully up, and only
			// then does the dialogue begin.
			while (!worm_mother.isFullyUp)
			{
				yield return null;
			}
			this.roofParticles.Stop();
			LevelSpecific.S.PikuCam.StopShake(false);
			LookingHelpers.MakeThemAllLookIntensely(worm_mother, new NPC[]
			{
				piku,
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			worm_mother.LookIntenselyAt(piku);
			yield return Yields.WaitForASec;
			GameManager.SoundSystem.WorldMusic.PlayTrack(2);
			// The mother's stare moves to whichever villager she is answering before each of her
			// lines, and music track 2 starts before the first one.
			yield return worm_mother._WaitForDialogue(dial_motherEncounter3, piku, DialMove.None);
			worm_mother.LookIntenselyAt(npc_clumsy);
			yield return npc_clumsy._WaitForDialogue(dial_motherEncounter4, worm_mother, DialMove.None);
			yield return worm_mother._WaitForDialogue(dial_motherEncounter5, npc_clumsy, DialMove.None);
			worm_mother.LookIntenselyAt(npc_leader);
			yield return npc_leader._WaitForDialogue(dial_motherEncounter6, worm_mother, DialMove.None);
			worm_mother.LookIntenselyAt(npc_clumsy);
			yield return npc_clumsy._WaitForDialogue(dial_motherEncounter7, worm_mother, DialMove.None);
			worm_mother.LookIntenselyAt(npc_wise);
			yield return npc_wise._WaitForDialogue(dial_motherEncounter8, worm_mother, DialMove.None);
			yield return worm_mother._WaitForDialogue(dial_motherEncounter9, npc_wise, DialMove.None);
			worm_mother.LookIntenselyAt(piku);
			yield return Yields.WaitForASec;
			yield return worm_mother._WaitForDialogue(dial_motherEncounter10, piku, DialMove.None);
			worm_mother.LookIntenselyAt(npc_leader);
			yield return npc_leader._WaitForDialogue(dial_motherEncounter11, worm_mother, DialMove.None);
			yield return worm_mother._WaitForDialogue(dial_motherEncounter12, npc_leader, DialMove.None);
			worm_mother.LookIntenselyAt(npc_wise);
			yield return npc_wise._WaitForDialogue(dial_motherEncounter13, worm_mother, DialMove.None);
			yield return worm_mother._WaitForDialogue(dial_motherEncounter14, npc_wise, DialMove.None);
			yield return npc_leader._WaitForDialogue(dial_motherEncounter15, worm_mother, DialMove.None);
			yield return Yields.WaitFor2Secs;
			// Turn-taking again: Piku and the other two turn to the clumsy villager, then to the
			// leader, then to the wise one, for each of their lines.
			piku.BehaviorStart_StickToWithOrientation(npc_clumsy.bodyTransform);
			npc_leader.BehaviorStart_StickToWithOrientation(npc_clumsy.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(npc_clumsy.bodyTransform);
			LookingHelpers.MakeThemAllLookIntensely(npc_clumsy, new NPC[]
			{
				piku,
				npc_wise,
				npc_leader
			});
			yield return npc_clumsy._WaitForDialogue(dial_motherEncounter16, piku, DialMove.None);
			npc_wise.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			npc_clumsy.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			piku.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			LookingHelpers.MakeThemAllLookIntensely(npc_leader, new NPC[]
			{
				piku,
				npc_wise,
				npc_clumsy
			});
			yield return npc_leader._WaitForDialogue(dial_motherEncounter17, npc_clumsy, DialMove.None);
			piku.BehaviorStart_StickToWithOrientation(npc_wise.bodyTransform);
			npc_leader.BehaviorStart_StickToWithOrientation(npc_wise.bodyTransform);
			npc_clumsy.BehaviorStart_StickToWithOrientation(npc_wise.bodyTransform);
			LookingHelpers.MakeThemAllLookIntensely(npc_wise, new NPC[]
			{
				piku,
				npc_leader,
				npc_clumsy
			});
			yield return npc_wise._WaitForDialogue(dial_motherEncounter18, npc_leader, DialMove.None);
			// For the closing lines, the villagers all face Piku, Piku faces the leader, and the
			// mother keeps staring at Piku.
			piku.BehaviorStart_StickToWithOrientation(npc_leader.bodyTransform);
			npc_leader.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
			npc_wise.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
			npc_clumsy.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
			piku.LookIntenselyAt(npc_leader);
			worm_mother.LookIntenselyAt(piku);
			LookingHelpers.MakeThemAllLookIntensely(piku, new NPC[]
			{
				npc_leader,
				npc_wise,
				npc_clumsy
			});
			yield return npc_leader._WaitForDialogue(dial_motherEncounter19, piku, DialMove.None);
			yield return npc_wise._WaitForDialogue(dial_motherEncounter20, piku, DialMove.None);
			yield return npc_clumsy._WaitForDialogue(dial_motherEncounter21, piku, DialMove.None);
			piku.PlayerInput();
			// The story advances to segment 36 with an autosave, and the segment 36 block sees
			// hasBeenSetup true.
			MainStory_Manager.S.StartNewSegment(36, autosave: true);
			hasBeenSetup = true;
		}
		// Applies to every segment from 36 on. When the run started at 36 or later, the mother is
		// raised and the worm on the mother is lowered and has its action module disabled. The
		// villagers may sleep again in every case.
		if (MainStory_Manager.S.CurrentSegment >= 36)
		{
			if (!hasBeenSetup)
			{
				for (int j = 0; j < this.randomWorms.Length; j++)
				{
					this.randomWorms[j].GetDownWhenUndetected = true;
				}
				worm_mother.GetUp();
				worm_mother.GetDownWhenUndetected = false;
				worm_onMother.GetDown();
				worm_onMother.GetDownWhenUndetected = false;
				worm_onMother.actionModule.Disable();
			}
			npc_clumsy.canSleep = (npc_leader.canSleep = (npc_wise.canSleep = true));
		}
		if (MainStory_Manager.S.CurrentSegment == 36)
		{
			if (!hasBeenSetup)
			{
				// On a save loaded at segment 36, each villager is placed at the position of its
				// own wander bounds' transform.
				npc_wise.Teleport(this.wanderBounds_wise.transform.position, true, true);
				npc_leader.Teleport(this.wanderBounds_leader.transform.position, true, true);
				npc_clumsy.Teleport(this.wanderBounds_clumsy.transform.position, true, true);
				hasBeenSetup = true;
			}
			// Ernie is activated, the random worms stop staring, and the villagers wander inside
			// their bounds with lines reminding the player about Ernie.
			this.ernie.gameObject.SetActive(true);
			for (int j = 0; j < this.randomWorms.Length; j++)
			{
				this.randomWorms[j].LookStopIntense();
			}
			npc_wise.wanderRect = this.wanderBounds_wise;
			npc_leader.wanderRect = this.wanderBounds_leader;
			npc_clumsy.wanderRect = this.wanderBounds_clumsy;
			npc_wise.BehaviorStart_Wander();
			npc_leader.BehaviorStart_Wander();
			npc_clumsy.BehaviorStart_Wander();
			npc_leader.SetDialogues(new dialogueSegment[]
			{
				dial_ernieReminder1
			});
			npc_leader.canTalk = true;
			npc_wise.SetDialogues(new dialogueSegment[]
			{
				dial_ernieReminder2
			});
			npc_wise.canTalk = true;
			npc_clumsy.SetDialogues(new dialogueSegment[]
			{
				dial_ernieReminder3
			});
			npc_clumsy.canTalk = true;
			// The mother stays up even when she cannot see Piku and becomes talkable. The three
			// talking worms get their water lines and sink when Piku is out of sight.
			worm_mother.GetDownWhenUndetected = false;
			worm_mother.SetDialogues(new dialogueSegment[]
			{
				dial_ernieReminder_mother
			});
			worm_mother.canTalk = true;
			this.talkingWorm1.SetDialogues(new dialogueSegment[]
			{
				dial_waterWorm1
			});
			this.talkingWorm1.canTalk = true;
			this.talkingWorm2.SetDialogues(new dialogueSegment[]
			{
				dial_waterWorm2
			});
			this.talkingWorm2.canTalk = true;
			this.talkingWorm3.SetDialogues(new dialogueSegment[]
			{
				dial_waterWorm3
			});
			this.talkingWorm3.canTalk = true;
			this.talkingWorm3.canTalk = true;
			Worm worm = this.talkingWorm1;
			Worm worm2 = this.talkingWorm2;
			Worm worm3 = this.talkingWorm3;
			worm3.GetDownWhenUndetected = (worm2.GetDownWhenUndetected = (worm.GetDownWhenUndetected = true));
			// Entering the first Ernie trigger stops music track 2 with a second argument of 3
			// before Ernie's first line. The second trigger starts track 3.
			yield return this.trigger_ernie1.WaitUntilInside(piku);
			GameManager.SoundSystem.WorldMusic.StopTrack(2, 3f);
			yield return this.ernie._WaitForDialogue(dial_ernieEncounter1, piku, DialMove.None);
			yield return this.trigger_ernie2.WaitUntilInside(piku);
			GameManager.SoundSystem.WorldMusic.PlayTrack(3);
			yield return this.ernie._WaitForDialogue(dial_ernieEncounter2, piku, DialMove.None);
			// Piku walks to the nearer side of Ernie's renderer bounds with a 2-unit gap and faces
			// Ernie. For example, with Ernie's bounds spanning x 10 to 14 and Piku at x 20, the
			// target x is 16, facing left; with Piku at x 5, the target x is 8, facing right.
			if (piku.bodyRb.position.x > this.ernie.bodyRb.position.x)
			{
				piku.WalkTo(this.ernie.bodyRenderer.bounds.max + Vector3.right * 2f, direction.left);
			}
			else
			{
				piku.WalkTo(this.ernie.bodyRenderer.bounds.min + Vector3.left * 2f, direction.right);
			}
			piku.LookIntenselyAt(this.ernie);
			// Waits for Piku to arrive before Ernie's third line, then returns control and
			// advances to segment 37 with an autosave.
			while (!piku.onTarget)
			{
				yield return null;
			}
			yield return this.ernie._WaitForDialogue(dial_ernieEncounter3, piku, DialMove.None);
			piku.PlayerInput();
			piku.LookStopIntense();
			MainStory_Manager.S.StartNewSegment(37, autosave: true);
		}
		// From segment 37 on, the barrier after Ernie is active.
		if (MainStory_Manager.S.CurrentSegment >= 37)
		{
			this.go_barrierAfterErnie.SetActive(true);
		}
		if (MainStory_Manager.S.CurrentSegment == 37)
		{
			if (!hasBeenSetup)
			{
				this.ernie.gameObject.SetActive(true);
				hasBeenSetup = true;
			}
			// The villagers are teleported to their after-Ernie spots and given walk targets at
			// those same spots facing right. The inflatable worm rises and the camera adds Ernie
			// as a target.
			npc_wise.Teleport(this.pos_afterErnie_wise, true, true);
			npc_leader.Teleport(this.pos_afterErnie_leader, true, true);
			npc_clumsy.Teleport(this.pos_afterErnie_clumsy, true, true);
			npc_wise.WalkTo(this.pos_afterErnie_wise, direction.right);
			npc_clumsy.WalkTo(this.pos_afterErnie_clumsy, direction.right);
			npc_leader.WalkTo(this.pos_afterErnie_leader, direction.right);
			worm_inflatable.GetUp();
			PikuCamera_SinglePlayer.S.AddTarget(this.ernie.bodyTransform);
			// Waits for the Ernie elevator button. The rope handler is attached before the path is
			// enabled, so the rope follows from the first frame of motion.
			while (!this.button_ernieElevator.isOn)
			{
				yield return null;
			}
			this.followPath_ernieElevator.OnLateUpdate += this.UpdateErnieElevator;
			this.followPath_ernieElevator.Enable(true);
			// Piku is frozen and turned toward Ernie once the elevator blocker is open. The wait
			// continues until the blocker component itself is disabled.
			while (!this.blocker_ernieElevator.isOpen)
			{
				yield return null;
			}
			piku.BehaviorStart_StickTo(direction.none);
			piku.LookIntenselyAt(this.ernie);
			while (this.blocker_ernieElevator.enabled)
			{
				yield return null;
			}
			yield return this.ernie._WaitForDialogue(dial_ernieEnd1, this.worm_mother, DialMove.None);
			// Ernie starts walking toward the mother. The loop holds until Ernie's x is at or left
			// of 2 units left of Piku; for example, with Piku at x 50 it ends once Ernie is at x
			// 48 or less.
			this.ernie.MoveStart_Walk(this.ernie.state_Movement);
			this.ernie.WalkTo(this.pos_ernieInFrontOfMother, direction.none);
			while (this.ernie.bodyTransform.position.x > piku.bodyTransform.position.x - 2f)
			{
				yield return null;
			}
			PikuCamera_SinglePlayer.S.RemoveTarget(this.ernie.bodyTransform);
			piku.PlayerInput();
			// Ernie's object is destroyed only after its body renderer is no longer visible. The
			// after-quest Ernie then takes its place, given a walk target at its own position
			// while the mother watches it.
			while (this.ernie.bodyRenderer.isVisible)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(this.ernie.gameObject);
			this.ernie_afterQuest.gameObject.SetActive(true);
			this.ernie_afterQuest.MoveStart_Walk(NPC.movementEnum.None);
			this.ernie_afterQuest.WalkTo(this.ernie_afterQuest.transform.position, direction.none);
			this.worm_mother.LookIntenselyAt(this.ernie_afterQuest);
			// At the end trigger, Piku walks to the spot next to Ernie, and the mother and
			// after-quest Ernie talk before both turn to Piku.
			yield return this.trigger_ernieEnd.WaitUntilInside(piku);
			piku.WalkTo(this.pos_nextToErnie, direction.left);
			piku.LookIntenselyAt(this.worm_mother);
			this.ernie_afterQuest.LookIntenselyAt(this.worm_mother);
			yield return this.worm_mother._WaitForDialogue(dial_ernieEnd2, this.ernie_afterQuest, DialMove.None);
			yield return this.ernie_afterQuest._WaitForDialogue(dial_ernieEnd3, this.worm_mother, DialMove.None);
			yield return this.worm_mother._WaitForDialogue(dial_ernieEnd4, this.ernie_afterQuest, DialMove.None);
			this.worm_mother.LookIntenselyAt(piku);
			this.ernie_afterQuest.LookIntenselyAt(piku);
			piku.LookIntenselyAt(this.ernie_afterQuest);
			yield return this.ernie_afterQuest._WaitForDialogue(dial_ernieEnd5, piku, DialMove.None);
			piku.LookIntenselyAt(this.worm_mother);
			yield return this.worm_mother._WaitForDialogue(dial_ernieEnd6, piku, DialMove.None);
			piku.PlayerInput();
			MainStory_Manager.S.StartNewSegment(38, autosave: true);
		}
		// From segment 38 on, the Ernie trophy object is active.
		if (MainStory_Manager.S.CurrentSegment >= 38)
		{
			this.gameobject_trophyErnie.SetActive(true);
		}
		if (MainStory_Manager.S.CurrentSegment == 38)
		{
			// On a save loaded at segment 38, this setup recreates the after-Ernie layout:
			// villagers at their spots, inflatable worm up and the after-quest Ernie active.
			if (!hasBeenSetup)
			{
				npc_wise.Teleport(this.pos_afterErnie_wise, true, true);
				npc_leader.Teleport(this.pos_afterErnie_leader, true, true);
				npc_clumsy.Teleport(this.pos_afterErnie_clumsy, true, true);
				npc_wise.WalkTo(this.pos_afterErnie_wise, direction.right);
				npc_clumsy.WalkTo(this.pos_afterErnie_clumsy, direction.right);
				npc_leader.WalkTo(this.pos_afterErnie_leader, direction.right);
				worm_inflatable.GetUp();
				this.ernie_afterQuest.gameObject.SetActive(true);
				this.ernie_afterQuest.MoveStart_Walk(NPC.movementEnum.None);
				this.ernie_afterQuest.WalkTo(this.ernie_afterQuest.transform.position, direction.none);
				UnityEngine.Object.Destroy(this.ernie);
				hasBeenSetup = true;
			}
			// In this segment, the talking worms, the mother and the after-quest Ernie all get
			// end-of-quest reminder lines.
			this.talkingWorm1.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_wormReminder1
			});
			this.talkingWorm1.canTalk = true;
			this.talkingWorm2.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_wormReminder2
			});
			this.talkingWorm2.canTalk = true;
			this.talkingWorm3.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_wormReminder3
			});
			this.talkingWorm3.canTalk = true;
			Worm worm4 = this.talkingWorm1;
			Worm worm5 = this.talkingWorm2;
			Worm worm6 = this.talkingWorm3;
			worm6.GetDownWhenUndetected = (worm5.GetDownWhenUndetected = (worm4.GetDownWhenUndetected = true));
			this.worm_mother.SetDialogues(new dialogueSegment[]
			{
				dial_ernie_endReminder_Mother
			});
			this.worm_mother.canTalk = true;
			this.ernie_afterQuest.SetDialogues(new dialogueSegment[]
			{
				dial_ernie_endReminder_Ernie
			});
			this.ernie_afterQuest.canTalk = true;
			// Once Piku reaches the after-Ernie trigger, Piku turns to each villager as they
			// speak.
			yield return this.trigger_afterErnie.WaitUntilInside(piku);
			LookingHelpers.MakeThemAllLookIntensely(piku, new NPC[]
			{
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			piku.BehaviorStart_StickToWithOrientation(npc_wise.bodyTransform);
			piku.LookIntenselyAt(npc_leader);
			yield return npc_leader._WaitForDialogue(dial_afterErnie1, piku, DialMove.None);
			piku.LookIntenselyAt(npc_wise);
			yield return npc_wise._WaitForDialogue(dial_afterErnie2, piku, DialMove.None);
			piku.LookIntenselyAt(npc_clumsy);
			yield return npc_clumsy._WaitForDialogue(dial_afterErnie3, piku, DialMove.None);
			piku.LookIntenselyAt(npc_wise);
			yield return npc_wise._WaitForDialogue(dial_afterErnie4, piku, DialMove.None);
			// Everyone stares at the inflatable worm. The leash is shown, the worm is pumped up,
			// and Piku shakes and looks surprised without a mark, before the closing line and the
			// autosave to segment 39.
			LookingHelpers.MakeThemAllLookIntensely(worm_inflatable, new NPC[]
			{
				piku,
				npc_wise,
				npc_leader,
				npc_clumsy
			});
			yield return Yields.WaitForASec;
			this.inflatableWorm_leash.SetActive(true);
			worm_inflatable.PumpItUp();
			piku.FX_Shake(0.075f, 0.075f, 0.5f);
			piku.Act(expressionEnum.surprised, 0.5f, showMark: false);
			yield return Yields.WaitFor2Secs;
			yield return npc_wise._WaitForDialogue(dial_afterErnie5, piku, DialMove.None);
			piku.PlayerInput();
			MainStory_Manager.S.StartNewSegment(39, autosave: true);
		}
		if (MainStory_Manager.S.CurrentSegment == 39)
		{
			// Setup for a save loaded at segment 39: the villagers are disabled and the inflated,
			// leashed worm, the after-quest Ernie and the talking worms' lines are restored.
			if (!hasBeenSetup)
			{
				npc_wise.Disable();
				npc_leader.Disable();
				npc_clumsy.Disable();
				worm_inflatable.GetUp();
				worm_inflatable.PumpItUp();
				this.inflatableWorm_leash.SetActive(true);
				this.ernie_afterQuest.gameObject.SetActive(true);
				this.ernie_afterQuest.MoveStart_Walk(NPC.movementEnum.None);
				this.ernie_afterQuest.WalkTo(this.ernie_afterQuest.transform.position, direction.none);
				UnityEngine.Object.Destroy(this.ernie);
				this.talkingWorm1.SetDialogues(new dialogueSegment[]
				{
					dial_afterErnie_wormReminder1
				});
				this.talkingWorm1.canTalk = true;
				this.talkingWorm2.SetDialogues(new dialogueSegment[]
				{
					dial_afterErnie_wormReminder2
				});
				this.talkingWorm2.canTalk = true;
				this.talkingWorm3.SetDialogues(new dialogueSegment[]
				{
					dial_afterErnie_wormReminder3
				});
				this.talkingWorm3.canTalk = true;
				Worm worm7 = this.talkingWorm1;
				Worm worm8 = this.talkingWorm2;
				Worm worm9 = this.talkingWorm3;
				worm9.GetDownWhenUndetected = (worm8.GetDownWhenUndetected = (worm7.GetDownWhenUndetected = true));
				hasBeenSetup = true;
			}
			else
			{
				// Reached when segment 38 fell through in this run. In that case the villagers are
				// not disabled; they stay and get after-Ernie reminder lines.
				npc_wise.SetDialogues(new dialogueSegment[]
				{
					dial_afterErnieReminder1
				});
				npc_leader.SetDialogues(new dialogueSegment[]
				{
					dial_afterErnieReminder2
				});
				npc_clumsy.SetDialogues(new dialogueSegment[]
				{
					dial_afterErnieReminder3
				});
				npc_wise.canTalk = true;
				npc_leader.canTalk = true;
				npc_clumsy.canTalk = true;
			}
			// Both paths into segment 39 then give the leashed worm, the after-quest Ernie and the
			// mother their lines.
			worm_inflatable.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_onLeash
			});
			worm_inflatable.canTalk = true;
			this.ernie_afterQuest.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_ernieReminder
			});
			this.ernie_afterQuest.canTalk = true;
			this.worm_mother.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_motherReminder
			});
			this.worm_mother.canTalk = true;
		}
		else if (MainStory_Manager.S.CurrentSegment >= 47 && !hasBeenSetup)
		{
			// Runs when the segment is not 39, is 47 or higher and no earlier block set things up
			// in this run. Segments 40 to 46 get only the state from the ">=" blocks above. This
			// branch rebuilds the post-ending world: villagers off, worms and Ernie with after-end
			// lines, the extra villager enabled and the water wrapper shown.
			npc_wise.Disable();
			npc_leader.Disable();
			npc_clumsy.Disable();
			worm_inflatable.GetUp();
			worm_inflatable.PumpItUp();
			this.inflatableWorm_leash.SetActive(true);
			worm_inflatable.SetDialogues(new dialogueSegment[]
			{
				dial_afterErnie_onLeash
			});
			worm_inflatable.canTalk = true;
			this.ernie_afterQuest.gameObject.SetActive(true);
			this.ernie_afterQuest.MoveStart_Walk(NPC.movementEnum.None);
			this.ernie_afterQuest.WalkTo(this.ernie_afterQuest.transform.position, direction.none);
			UnityEngine.Object.Destroy(this.ernie);
			this.ernie_afterQuest.SetDialogues(new dialogueSegment[]
			{
				dial_afterEnd_Ernie
			});
			this.ernie_afterQuest.canTalk = true;
			this.worm_mother.SetDialogues(new dialogueSegment[]
			{
				dial_afterEnd_motherWorm
			});
			this.worm_mother.canTalk = true;
			this.worm_mother.GetUp();
			this.worm_mother.GetDownWhenUndetected = false;
			this.talkingWorm1.SetDialogues(new dialogueSegment[]
			{
				dial_afterEnd_worm1
			});
			this.talkingWorm1.canTalk = true;
			this.talkingWorm2.SetDialogues(new dialogueSegment[]
			{
				dial_afterEnd_worm2
			});
			this.talkingWorm2.canTalk = true;
			this.talkingWorm3.SetDialogues(new dialogueSegment[]
			{
				dial_afterEnd_worm3
			});
			this.talkingWorm3.canTalk = true;
			this.villager_afterEnd.Enable();
			this.villager_afterEnd.SetDialogues(new dialogueSegment[]
			{
				dial_afterEnd_forestVillager
			});
			this.villager_afterEnd.canTalk = true;
			this.wrapper_water.SetActive(true);
		}
		yield break;
	}

	/// <summary>
	/// Called through elevator.OnLateUpdate and from SetupLinerenderers. It moves the second point
	/// of each elevator rope to its lower pin, while point 0 stays at the upper pin that
	/// SetupLinerenderers set.
	/// </summary>
	private void UpdateElevator(float t, bool goingForward)
	{
		this.lr_elevatorL.SetPosition(1, this.elevator_pinDown_L.position);
		this.lr_elevatorR.SetPosition(1, this.elevator_pinDown_R.position);
	}

	/// <summary>
	/// Exposed as a medium Odin Inspector button, and also called when a save is loaded at segment
	/// 35. It switches the ropes to world space with two points, anchors point 0 of each, and calls
	/// both update handlers so that point 1 is placed at once.
	/// </summary>
	[Button(ButtonSizes.Medium)]
	private void SetupLinerenderers()
	{
		this.lr_elevatorL.useWorldSpace = (this.lr_elevatorR.useWorldSpace = true);
		this.lr_elevatorL.positionCount = (this.lr_elevatorR.positionCount = 2);
		this.lr_elevatorL.SetPosition(0, this.elevator_pinUp_L.position);
		this.lr_elevatorR.SetPosition(0, this.elevator_pinUp_R.position);
		this.UpdateElevator(0f, false);
		this.ernieElevator_lr.useWorldSpace = true;
		this.ernieElevator_lr.positionCount = 2;
		this.ernieElevator_lr.SetPosition(0, this.ernieElevator_lineDown.position);
		this.UpdateErnieElevator(0f, false);
	}

	/// <summary>
	/// Called through followPath_ernieElevator.OnLateUpdate and from SetupLinerenderers. It keeps
	/// the Ernie elevator line's second point on its upper anchor, while point 0 stays on the lower
	/// anchor.
	/// </summary>
	private void UpdateErnieElevator(float t, bool goingForward)
	{
		this.ernieElevator_lr.SetPosition(1, this.ernieElevator_lineUP.position);
	}

	/// <summary>
	/// The player character. The coroutine switches Piku between player input and scripted
	/// sticking, walking and staring.
	/// </summary>
	public Piku piku;

	/// <summary>
	/// The three villagers who travel with Piku. They take turns as followers, group leaders and
	/// speakers throughout the segments.
	/// </summary>
	public Villager npc_clumsy;

	public Villager npc_wise;

	public Villager npc_leader;

	/// <summary>
	/// Worms that each appear in one scene: at the entrance, on the elevator, at the elevator's
	/// end, the mother, and the one on the mother.
	/// </summary>
	public Worm worm_entrance;

	public Worm worm_elevator;

	public Worm worm_elevatorEnd;

	public Worm worm_mother;

	public Worm worm_onMother;

	/// <summary>
	/// Waypoints and teleport targets. Positions named per villager are paired with the matching
	/// villager in teleports and multi-point walks.
	/// </summary>
	[Space]
	public Transform pos_start_wise;

	public Transform pos_start_leader;

	public Transform pos_start_clumsy;

	public Transform pos_beforeFirstBlocker;

	public Transform pos_beforeElevator;

	public Transform pos_onElevator;

	public Transform pos_elevatorEnd_leader;

	public Transform pos_elevatorEnd_wise;

	public Transform pos_elevatorEnd_clumsy;

	public Transform pos_elevatorEnd_piku;

	public Transform pos_beforeDetonator1;

	public Transform pos_beforeDetonator2;

	public Transform pos_beforeDetonator_common1;

	public Transform pos_beforeDetonator_common2;

	public Transform pos_beforeDetonator_leader;

	public Transform pos_beforeDetonator_wise;

	public Transform pos_beforeDetonator_clumsy;

	public Transform pos_beforeBarrel;

	public Transform pos_beforeBarrelBlocker;

	public Transform pos_beforeLastPuzzle;

	public Transform pos_beforeMotherFall;

	public Transform pos_motherFallTarget;

	public Transform pos_inFrontOfMother_piku;

	public Transform pos_inFrontOfMother_leader;

	public Transform pos_inFrontOfMother_wise;

	public Transform pos_inFrontOfMother_clumsy;

	public Transform pos_ernieInFrontOfMother;

	public Transform pos_afterErnie_leader;

	public Transform pos_afterErnie_wise;

	public Transform pos_afterErnie_clumsy;

	public Transform pos_nextToErnie;

	public Worm worm_inflatable;

	public GameObject inflatableWorm_leash;

	/// <summary>
	/// Areas whose WaitUntilInside or IsInside checks gate each step of the sequence.
	/// </summary>
	[Space]
	public EventTrigger trigger_startBlocker;

	public EventTrigger trigger_afterFirstBlocker;

	public EventTrigger trigger_followAfterFirstBlocker;

	public EventTrigger trigger_beforeElevator;

	public EventTrigger trigger_onElevator;

	public EventTrigger trigger_beforeDetonator1;

	public EventTrigger trigger_beforeDetonator2;

	public EventTrigger trigger_beforeBarrelBlocker;

	public EventTrigger trigger_afterBarrelBlocker;

	public EventTrigger trigger_beforeLastPuzzle;

	/// <summary>
	/// Checked in nearly every segment 35 wait. Once Piku is inside it, the guided walk is cut
	/// short.
	/// </summary>
	public EventTrigger trigger_inWormTown;

	public EventTrigger trigger_ernie1;

	public EventTrigger trigger_ernie2;

	public EventTrigger trigger_ernieEnd;

	public EventTrigger trigger_afterErnie;

	public EventTrigger trigger_destroyedTown;

	[Space]
	public ObjectCatch objectCatch_detonator;

	public Inventory_Object obj_detonator;

	/// <summary>
	/// Reset to its pre-fall state during setup and triggered during segment 34. Its look target is
	/// also used as a camera target.
	/// </summary>
	public Mine_RockFall rockFall;

	public Mine_Blocker firstBlocker;

	public Mine_ExplosiveBarrel barrel_beforeElevator;

	public SingleUseButton elevatorButton;

	public CamBounds camBounds_barrelRoom;

	/// <summary>
	/// The elevator's path follower. Its late update drives the rope drawing, and isDone ends the
	/// ride wait.
	/// </summary>
	public RbFollowPath elevator;

	/// <summary>
	/// Enabled when the elevator worm rises, just before the elevator is enabled.
	/// </summary>
	public Collider2D elevator_safeCollider1;

	public Collider2D elevator_safeCollider2;

	/// <summary>
	/// Rope renderers with two points each: point 0 at an upper pin and point 1 following a lower
	/// pin.
	/// </summary>
	public LineRenderer lr_elevatorL;

	public LineRenderer lr_elevatorR;

	public Transform elevator_pinUp_L;

	public Transform elevator_pinUp_R;

	public Transform elevator_pinDown_L;

	public Transform elevator_pinDown_R;

	public Mine_ExplosiveBarrel barrel_missingDetonator;

	public BaseButton button_blocker;

	public BaseButton button_lastPuzzle;

	/// <summary>
	/// Its onIt count must fall to 0, with the last-puzzle button on, before the last puzzle counts
	/// as solved.
	/// </summary>
	public SpecialPlatform specialPlatform_lastPuzzle;

	public ParticleSystem roofParticles;

	/// <summary>
	/// Background worms. Their sink-when-unseen flag is turned off for segment 35 and on again when
	/// they rise around the mother.
	/// </summary>
	public Worm[] randomWorms;

	/// <summary>
	/// Rectangles that the villagers wander inside from segment 36. Their transforms are also the
	/// villagers' start points when a save is loaded there.
	/// </summary>
	public WorldBounds wanderBounds_wise;

	public WorldBounds wanderBounds_leader;

	public WorldBounds wanderBounds_clumsy;

	public Worm talkingWorm1;

	public Worm talkingWorm2;

	public Worm talkingWorm3;

	/// <summary>
	/// The Ernie who walks away in segment 37; its object is destroyed once it is offscreen.
	/// ernie_afterQuest is the separate object activated in its place.
	/// </summary>
	public Worm_Ernie ernie;

	public Worm_Ernie ernie_afterQuest;

	/// <summary>
	/// Anchors for the Ernie elevator line: lineDown is point 0 and lineUP is point 1.
	/// </summary>
	public Transform ernieElevator_lineUP;

	public Transform ernieElevator_lineDown;

	public LineRenderer ernieElevator_lr;

	public RbFollowPath followPath_ernieElevator;

	public SingleUseButton button_ernieElevator;

	public Mine_Blocker blocker_ernieElevator;

	public Worm worm_destroyedTown;

	public GameObject go_barrierAfterErnie;

	public GameObject wrapper_water;

	public RumbleAsset rumble_motherEmerge;

	[Header("Audio")]
	public SFX_Object SFX_Elevator_Start;

	public SFX_Object SFX_Elevator_End;

	public SFX_Object SFX_Elevator_Loop;

	public SFX_Object SFX_RockFall;

	public SFX_Object SFX_MotherWormEmerge;

	/// <summary>
	/// A single looping rumble sound used for both the rock fall and the mother's emergence, faded
	/// through the handle returned by each play.
	/// </summary>
	public SFX_Object SFX_Rumble;

	public RumbleAsset rumble_mineRockFall;

	/// <summary>
	/// Fallback positions used when a villager is more than 30 units from Piku before the mother
	/// scene.
	/// </summary>
	public Transform pos_safeBeforeMother_Leader;

	public Transform pos_safeBeforeMother_Wise;

	public Transform pos_safeBeforeMother_Clumsy;

	public Villager villager_afterEnd;

	[Space]
	public GameObject gameobject_trophyErnie;

	/// <summary>
	/// Keys into SceneSpecific dialogue, built once per type and passed to the _WaitForDialogue and
	/// SetDialogues calls above.
	/// </summary>
	private static readonly dialogueSegment dial_wormEncounter1 = new dialogueSegment("wormEncounter1_1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_wormEncounter2 = new dialogueSegment("wormEncounter1_2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_wormEncounter3 = new dialogueSegment("wormEncounter1_3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder1 = new dialogueSegment("followReminder1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder2 = new dialogueSegment("followReminder2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder3 = new dialogueSegment("followReminder3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterRockFall = new dialogueSegment("afterRockFall", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeFirstBlocker1 = new dialogueSegment("beforeFirstBlocker1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeFirstBlocker2 = new dialogueSegment("beforeFirstBlocker1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeFirstBlocker3 = new dialogueSegment("beforeFirstBlocker1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeElevator1 = new dialogueSegment("beforeElevator1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeElevator2 = new dialogueSegment("beforeElevator2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeElevator3 = new dialogueSegment("beforeElevator3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_onElevator1 = new dialogueSegment("onElevator1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_onElevator2 = new dialogueSegment("onElevator2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_onElevator3 = new dialogueSegment("onElevator3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_onElevator4 = new dialogueSegment("onElevator4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_onElevator5 = new dialogueSegment("onElevator5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_onElevator6 = new dialogueSegment("onElevator6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_elevatorEnd1 = new dialogueSegment("elevatorEnd1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_elevatorEnd2 = new dialogueSegment("elevatorEnd2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder4 = new dialogueSegment("followReminder4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder5 = new dialogueSegment("followReminder5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder6 = new dialogueSegment("followReminder6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeBarrel1 = new dialogueSegment("beforeBarrel1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeBarrel2 = new dialogueSegment("beforeBarrel2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeBarrel3 = new dialogueSegment("beforeBarrel3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeBlocker1 = new dialogueSegment("beforeBlocker1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeBlocker2 = new dialogueSegment("beforeBlocker2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeBlocker3 = new dialogueSegment("beforeBlocker3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder7 = new dialogueSegment("followReminder7", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder8 = new dialogueSegment("followReminder8", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_followReminder9 = new dialogueSegment("followReminder9", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeLastPuzzle1 = new dialogueSegment("beforeLastPuzzle1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeLastPuzzle2 = new dialogueSegment("beforeLastPuzzle2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_beforeLastPuzzle3 = new dialogueSegment("beforeLastPuzzle3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter1 = new dialogueSegment("mother_encounter1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter2 = new dialogueSegment("mother_encounter2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter3 = new dialogueSegment("mother_encounter3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter4 = new dialogueSegment("mother_encounter4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter5 = new dialogueSegment("mother_encounter5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter6 = new dialogueSegment("mother_encounter6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter7 = new dialogueSegment("mother_encounter7", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter8 = new dialogueSegment("mother_encounter8", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter9 = new dialogueSegment("mother_encounter9", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter10 = new dialogueSegment("mother_encounter10", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter11 = new dialogueSegment("mother_encounter11", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter12 = new dialogueSegment("mother_encounter12", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter13 = new dialogueSegment("mother_encounter13", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter14 = new dialogueSegment("mother_encounter14", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter15 = new dialogueSegment("mother_encounter15", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter16 = new dialogueSegment("mother_encounter16", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter17 = new dialogueSegment("mother_encounter17", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter18 = new dialogueSegment("mother_encounter18", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter19 = new dialogueSegment("mother_encounter19", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter20 = new dialogueSegment("mother_encounter20", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_motherEncounter21 = new dialogueSegment("mother_encounter21", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieReminder_mother = new dialogueSegment("ernieReminder_mother", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieReminder1 = new dialogueSegment("ernieReminder1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieReminder2 = new dialogueSegment("ernieReminder2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieReminder3 = new dialogueSegment("ernieReminder3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEncounter1 = new dialogueSegment("ernieEncounter1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEncounter2 = new dialogueSegment("ernieEncounter2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEncounter3 = new dialogueSegment("ernieEncounter3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_waterWorm1 = new dialogueSegment("waterWorm1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_waterWorm2 = new dialogueSegment("waterWorm2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_waterWorm3 = new dialogueSegment("waterWorm3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEnd1 = new dialogueSegment("ernie_end1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEnd2 = new dialogueSegment("ernie_end2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEnd3 = new dialogueSegment("ernie_end3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEnd4 = new dialogueSegment("ernie_end4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEnd5 = new dialogueSegment("ernie_end5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernieEnd6 = new dialogueSegment("ernie_end6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernie_endReminder_Ernie = new dialogueSegment("ernie_endReminder_ernie", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ernie_endReminder_Mother = new dialogueSegment("ernie_endReminder_mother", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie1 = new dialogueSegment("afterErnie1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie2 = new dialogueSegment("afterErnie2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie3 = new dialogueSegment("afterErnie3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie4 = new dialogueSegment("afterErnie4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie5 = new dialogueSegment("afterErnie5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnieReminder1 = new dialogueSegment("afterErnie_Reminder1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnieReminder2 = new dialogueSegment("afterErnie_Reminder2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnieReminder3 = new dialogueSegment("afterErnie_Reminder3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie_motherReminder = new dialogueSegment("afterErnie_motherReminder", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie_ernieReminder = new dialogueSegment("afterErnie_ernieReminder", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie_wormReminder1 = new dialogueSegment("afterErnie_wormReminder1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie_wormReminder2 = new dialogueSegment("afterErnie_wormReminder2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie_wormReminder3 = new dialogueSegment("afterErnie_wormReminder3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterErnie_onLeash = new dialogueSegment("afterErnie_onLeash", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_destroyedTown = new dialogueSegment("destroyedTown1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterDestroyedTown = new dialogueSegment("destroyedTown_after", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterEnd_motherWorm = new dialogueSegment("afterEnd_motherWorm", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterEnd_worm1 = new dialogueSegment("afterEnd_worm1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterEnd_worm2 = new dialogueSegment("afterEnd_worm2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterEnd_worm3 = new dialogueSegment("afterEnd_worm3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_aferENd_worm4 = new dialogueSegment("afterEnd_worm4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterEnd_Ernie = new dialogueSegment("afterEnd_Ernie", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_afterEnd_forestVillager = new dialogueSegment("afterEnd_forestVillager", dialogueType.SceneSpecific);
}
