/*
 * Runs a hide-and-seek quest with a talking rock as one coroutine whose path depends on the
 * quest's stored state. With no quest yet it plays the intro: wait for the breakable rock to be
 * destroyed, wait for an NPC on the table, break the table, talk, then create and start the quest.
 * It then works through three FindRock tasks in order, each hiding the rock at its own position
 * and waiting for a kick before the matching dialogue; the last gives an apple and the trophy. A
 * quest already complete just restores the finished scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pikuniku.Quest;

public class MountainVillage_PlayRock : Pikuniku.Event.EventScript
{
	public QuestObject questObj;

	private Quest quest;

	public BreakableRock breakRock;

	public TalkingRock talkingRock;

	public SpecialPlatform tablePlatform;

	public ActionModule door;

	private Task task_FR1;

	private Task task_FR2;

	private Task task_FR3;

	public Transform HidePosition1;

	public Transform HidePosition2;

	public Transform HidePosition3;

	public GameObject GoodTable;

	public GameObject BrokenTable;

	public ParticleSystem tableParticles;

	public Inventory_Object Apple;

	public SFX_Object sfx_tableBreak;

	public SFX_Object SFX_RockDisappear;

	public GameObject gameobject_trophy;

	private static readonly dialogueSegment dial_firstEncounter = new dialogueSegment("playRock_firstEncounter", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_FirstFound = new dialogueSegment("playRock_Found1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_SecondFound = new dialogueSegment("playRock_Found2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_ThirdFound = new dialogueSegment("playRock_Found3", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_isDone = new dialogueSegment("playRock_isDone", dialogueType.SceneSpecific);

	public RumbleAsset rumble_OnTableDestroyed;

	private bool hasBeenKicked;

	public override IEnumerator EventsCoroutine()
	{
		// Tracks whether the broken-table scene is in place in this run; only the intro or the
		// first unfinished task sets it, so a resumed quest builds the scene once.
		bool hasBeenSetup = false;
		quest = QuestManager.S[questObj];
		if (quest == null)
		{
			if (!hasBeenSetup)
			{
				// The door stays off until the breakable rock is destroyed.
				door.enabled = false;
				talkingRock.Face.eyes.Disappear();
				hasBeenSetup = true;
			}
			while (!breakRock.isDestroyed)
			{
				yield return null;
			}
			door.enabled = true;
			while (!tablePlatform.hasNPCOnIt)
			{
				yield return null;
			}
			// Piku is held facing right while the table breaks and the dialogue plays, and handed
			// back to player input afterwards.
			LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.right);
			GameManager.SoundSystem.PlayW_SFX(sfx_tableBreak, GoodTable.transform.position);
			PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_OnTableDestroyed, 0.25f);
			tableParticles.Play();
			GoodTable.SetActive(value: false);
			BrokenTable.SetActive(value: true);
			talkingRock.Face.eyes.Appear();
			yield return Yields.WaitForASec;
			yield return talkingRock._WaitForDialogue(dial_firstEncounter, LevelSpecific.S.Piku);
			LevelSpecific.S.Piku.PlayerInput();
			ScreenEffects.S.LaunchPuffParticle(talkingRock.bodyTransform.position);
			GameManager.SoundSystem.PlayW_SFX(SFX_RockDisappear, talkingRock.bodyTransform.position);
			// The quest only exists from here on, so a run that finds no quest replays the whole
			// intro.
			quest = questObj.InstantiateQuest();
			QuestManager.S.StartQuest(quest);
		}
		if (!QuestManager.S.IsQuestComplete(quest))
		{
			// Tasks are looked up by name, so these keys must match the task names of the quest
			// object.
			task_FR1 = quest["FindRock1"];
			task_FR2 = quest["FindRock2"];
			task_FR3 = quest["FindRock3"];
			// A task already launched on an earlier run is not launched again.
			if (!task_FR1.Launched)
			{
				task_FR1.Launch(addMarker: true, showUI: true);
			}
			if (!task_FR1.IsComplete())
			{
				// isFirstTime is true only when this task had to build the broken-table scene;
				// otherwise the rock was just on screen in this run, so its disappearance is
				// voiced and Piku's walk is stopped and regrouped.
				bool isFirstTime = false;
				if (!hasBeenSetup)
				{
					GoodTable.SetActive(value: false);
					BrokenTable.SetActive(value: true);
					breakRock.DisableObject();
					isFirstTime = true;
					hasBeenSetup = true;
				}
				if (!isFirstTime)
				{
					GameManager.SoundSystem.PlayW_SFX(SFX_RockDisappear, talkingRock.bodyTransform.position);
					LevelSpecific.S.Piku.legSystem.KillWalk();
					LevelSpecific.S.Piku.legSystem.Regroup();
				}
				// Both the transform, keeping the rock's own z, and the rigidbody position are set
				// so the rock is placed on the hide point at once.
				talkingRock.bodyRb.transform.position = new Vector3(HidePosition1.position.x, HidePosition1.position.y, talkingRock.bodyRb.transform.position.z);
				talkingRock.bodyRb.position = HidePosition1.position;
				// Reset before subscribing so a kick from before this task cannot count.
				hasBeenKicked = false;
				talkingRock.Face.eyes.Disappear();
				talkingRock.kickModule.Event_Kicked += new System.Action<NPC, Vector2, Vector2>(HasBeenKicked);
				while (!hasBeenKicked)
				{
					yield return null;
				}
				// Removing a freshly built delegate works because delegates for the same method
				// and target compare equal.
				talkingRock.kickModule.Event_Kicked -= new System.Action<NPC, Vector2, Vector2>(HasBeenKicked);
				hasBeenKicked = false;
				talkingRock.Face.eyes.Appear();
				yield return talkingRock._WaitForDialogue(dial_FirstFound, LevelSpecific.S.Piku);
				ScreenEffects.S.LaunchPuffParticle(talkingRock.bodyTransform.position);
				task_FR1.Complete();
			}
			if (!task_FR2.Launched)
			{
				task_FR2.Launch(addMarker: true, showUI: true);
			}
			if (!task_FR2.IsComplete())
			{
				bool isFirstTime = false;
				if (!hasBeenSetup)
				{
					GoodTable.SetActive(value: false);
					BrokenTable.SetActive(value: true);
					breakRock.DisableObject();
					isFirstTime = true;
					hasBeenSetup = true;
				}
				if (!isFirstTime)
				{
					GameManager.SoundSystem.PlayW_SFX(SFX_RockDisappear, talkingRock.bodyTransform.position);
					LevelSpecific.S.Piku.legSystem.KillWalk();
					LevelSpecific.S.Piku.legSystem.Regroup();
				}
				talkingRock.Face.eyes.Disappear();
				talkingRock.bodyRb.transform.position = new Vector3(HidePosition2.position.x, HidePosition2.position.y, talkingRock.bodyRb.transform.position.z);
				talkingRock.bodyRb.position = HidePosition2.position;
				hasBeenKicked = false;
				talkingRock.kickModule.Event_Kicked += new System.Action<NPC, Vector2, Vector2>(HasBeenKicked);
				while (!hasBeenKicked)
				{
					yield return null;
				}
				talkingRock.kickModule.Event_Kicked -= new System.Action<NPC, Vector2, Vector2>(HasBeenKicked);
				hasBeenKicked = false;
				talkingRock.Face.eyes.Appear();
				yield return talkingRock._WaitForDialogue(dial_SecondFound, LevelSpecific.S.Piku);
				ScreenEffects.S.LaunchPuffParticle(talkingRock.bodyTransform.position);
				task_FR2.Complete();
			}
			if (!task_FR3.Launched)
			{
				task_FR3.Launch(addMarker: true, showUI: true);
			}
			if (!task_FR3.IsComplete())
			{
				bool isFirstTime = false;
				if (!hasBeenSetup)
				{
					GoodTable.SetActive(value: false);
					BrokenTable.SetActive(value: true);
					hasBeenSetup = true;
					isFirstTime = true;
					breakRock.DisableObject();
				}
				// The third task plays no disappear sound, unlike the first two.
				if (!isFirstTime)
				{
					LevelSpecific.S.Piku.legSystem.KillWalk();
					LevelSpecific.S.Piku.legSystem.Regroup();
				}
				talkingRock.Face.eyes.Disappear();
				talkingRock.bodyRb.transform.position = new Vector3(HidePosition3.position.x, HidePosition3.position.y, talkingRock.bodyRb.transform.position.z);
				talkingRock.bodyRb.position = HidePosition3.position;
				// Wakes the moved body so physics treats it as active again.
				talkingRock.bodyRb.WakeUp();
				hasBeenKicked = false;
				talkingRock.kickModule.Event_Kicked += new System.Action<NPC, Vector2, Vector2>(HasBeenKicked);
				while (!hasBeenKicked)
				{
					yield return null;
				}
				talkingRock.kickModule.Event_Kicked -= new System.Action<NPC, Vector2, Vector2>(HasBeenKicked);
				hasBeenKicked = false;
				talkingRock.Face.eyes.Appear();
				yield return talkingRock._WaitForDialogue(dial_ThirdFound, LevelSpecific.S.Piku);
				// The apple is granted before the task and quest are marked complete.
				yield return InventoryManager.S._AddObjectWithAnimation(Apple, "playRock_Apple");
				talkingRock.SetDialogues(dial_isDone);
				talkingRock.canTalk = true;
				task_FR3.Complete();
				gameobject_trophy.SetActive(value: true);
				QuestManager.S.MarkQuestAsComplete(quest);
			}
		}
		else
		{
			// A completed quest skips all waiting and shows only the end state: trophy, closing
			// dialogue, broken table and no breakable rock.
			gameobject_trophy.SetActive(value: true);
			talkingRock.SetDialogues(dial_isDone);
			talkingRock.canTalk = true;
			GoodTable.SetActive(value: false);
			BrokenTable.SetActive(value: true);
			hasBeenSetup = true;
			breakRock.DisableObject();
		}
	}

	/// <summary>
	/// Only sets the flag the waiting loops poll; the kick's NPC, position and direction are
	/// ignored.
	/// </summary>
	private void HasBeenKicked(NPC npc, Vector2 pos, Vector2 dir)
	{
		hasBeenKicked = true;
	}
}
