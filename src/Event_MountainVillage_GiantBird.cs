/*
 * Runs the giant bird quest as a sequence that can resume from a saved point. If no quest exists
 * yet, it waits for both eggs to break, sends the chicks away, plays the mother's arrival with
 * camera shake, looping sound and controller rumble, and then starts the quest. It then goes
 * through the FindBird1, FindBird2 and GoBack tasks in order. Each task is launched if it is not
 * yet launched, and if it is incomplete the scene is staged for that point and the coroutine
 * waits. The found flags are shared with the two chick dialogue coroutines and kept in
 * DataManager, and hasBeenSetup keeps the scene from being staged twice in one run. The run ends
 * by giving the watermelon, completing the quest and setting isDone.
 */
using System.Collections;
using Pikuniku.Event;
using Pikuniku.Persistence;
using Pikuniku.Quest;
using Pikuniku.Rumble;
using UnityEngine;

public class Event_MountainVillage_GiantBird : EventScript
{
	private static readonly dialogueSegment dial_FirstBird = new dialogueSegment("giantBird_little1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_SecondBird = new dialogueSegment("giantBird_little2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_momAngry = new dialogueSegment("giantBird1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_momReminder = new dialogueSegment("giantBird_Reminder", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_momBack = new dialogueSegment("giantBird_FoundAll", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_momDone = new dialogueSegment("giantBird_Done", dialogueType.SceneSpecific);

	private Quest quest;

	public QuestObject questObject;

	public Bird Mom;

	public Bird LilBird1;

	public Bird LilBird2;

	public BirdEgg Egg1;

	public BirdEgg Egg2;

	public Transform Hide_FirstPos;

	public Transform Hide_SecondPos;

	public Transform Position_MomFlyStart;

	public Transform Position_MomNormalPos;

	public Transform Position_LilFound1;

	public Transform Position_LilFound2;

	public Piku piku;

	public Inventory_Object Watermelon;

	public SFX_Object SFX_Rumble;

	public RumbleAsset Rumble_OnMotherComes;

	public bool isDone;

	private bool FoundBird1;

	private bool FoundBird2;

	public override IEnumerator EventsCoroutine()
	{
		bool hasBeenSetup = false;
		// Reloading both flags lets a resumed quest know which chicks were already found.
		FoundBird1 = DataManager.Get<bool>("MOUNTAIN_FoundBird1", false);
		FoundBird2 = DataManager.Get<bool>("MOUNTAIN_FoundBird2", false);
		Mom.MouthOpen = false;
		Mom.SetMouthAngle(Mom.MouthOpen);
		quest = QuestManager.S[questObject];
		// A null quest means the quest never started, so the egg and arrival intro plays.
		if (quest == null)
		{
			hasBeenSetup = true;
			Mom.gameObject.SetActive(value: false);
			LilBird1.gameObject.SetActive(value: false);
			LilBird2.gameObject.SetActive(value: false);
			bool FirstEgg_Destroyed = false;
			bool SecondEgg_Destroyed = false;
			// Polls each frame; each egg is handled once and they can break in either order.
			while (!FirstEgg_Destroyed || !SecondEgg_Destroyed)
			{
				if (!FirstEgg_Destroyed && Egg1.isDestroyed)
				{
					Vector3 a = Egg1.selfTransform.position;
					// The chick takes the egg's x and y but keeps its own depth.
					a.z = LilBird1.transform.position.z;
					LilBird1.transform.position = a;
					LilBird1.gameObject.SetActive(value: true);
					// The first chick gets -1 here and the second chick gets 1.
					LilBird1.FlyAway(-1);
					FirstEgg_Destroyed = true;
				}
				if (!SecondEgg_Destroyed && Egg2.isDestroyed)
				{
					Vector3 a = Egg2.selfTransform.position;
					a.z = LilBird2.transform.position.z;
					LilBird2.transform.position = a;
					LilBird2.gameObject.SetActive(value: true);
					LilBird2.FlyAway(1);
					SecondEgg_Destroyed = true;
				}
				yield return null;
			}
			piku.BehaviorStart_StickTo(direction.none);
			// The mother only arrives once both chicks are off screen.
			while (LilBird1.vd.isVisible || LilBird2.vd.isVisible)
			{
				yield return null;
			}
			piku.BehaviorStart_StickToWithOrientation(Mom.bodyTransform);
			piku.LookIntenselyAt(Mom.Mouth_Down);
			Mom.bodyTransform.position = Position_MomFlyStart.position;
			Mom.gameObject.SetActive(value: true);
			Mom.ManualFly(1, false);
			LevelSpecific.S.PikuCam.StartShake(1f);
			// The looping sound and rumble handles are kept so they can be faded and stopped after
			// the flight.
			SoundSystem_SFXPlayer SP_Rumble = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Rumble, 1f);
			RumbleInstance RI_MotherComes = PlayerManager.S.GetPlayer(0).Vibrate_Loop(Rumble_OnMotherComes);
			yield return null;
			float flyDuration = 1f;
			// Steps by fixedDeltaTime and waits for each fixed update, so the flight lasts about
			// flyDuration seconds of physics time. For example, with a 0.02 step, i runs from 0 to
			// about 1 in roughly 50 steps. Position uses ease-out, and the volume multiplier 1
			// minus an ease-in quart stays high until late, then falls to 0.
			for (float i = 0f; i <= flyDuration; i += Time.fixedDeltaTime)
			{
				Mom.bodyTransform.position = Vector2.Lerp(Position_MomFlyStart.position, Position_MomNormalPos.position, EasingFunction.EaseOutQuad(0f, 1f, i / flyDuration));
				SP_Rumble.SetMultiplier(1f - EasingFunction.EaseInQuart(0f, 1f, i / flyDuration));
				yield return new WaitForFixedUpdate();
			}
			// Snaps to the end point, because the loop can stop just short of t = 1.
			Mom.bodyTransform.position = Position_MomNormalPos.position;
			Mom.BehaviorStart_StickTo(direction.right);
			SP_Rumble.Stop();
			RI_MotherComes.Stop();
			LevelSpecific.S.PikuCam.StopShake(false);
			yield return null;
			Mom.SetWingAngle(false);
			yield return Yields.WaitForASemiSec;
			yield return Mom._WaitForDialogue(dial_momAngry, piku, DialMove.None);
			piku.LookStopIntense(Mom.Mouth_Down);
			piku.PlayerInput();
			Mom.SetDialogues(dial_momReminder);
			Mom.canTalk = true;
			// The quest is only created after the dialogue, so leaving before this point replays
			// the intro.
			quest = questObject.InstantiateQuest();
			QuestManager.S.StartQuest(quest);
		}
		Task Task_FindBird1 = quest["FindBird1"];
		Task Task_FindBird2 = quest["FindBird2"];
		Task Task_GoBack = quest["GoBack"];
		// The Launched checks keep a resumed quest from launching a task again.
		if (!Task_FindBird1.Launched)
		{
			Task_FindBird1.Launch(true, true);
		}
		if (!Task_FindBird1.IsComplete())
		{
			// A false value here means the quest was resumed from a save, so the mother and the
			// state without eggs are staged directly.
			if (!hasBeenSetup)
			{
				Egg1.gameObject.SetActive(value: false);
				Egg2.gameObject.SetActive(value: false);
				LilBird1.wander_canMove = (LilBird2.wander_canMove = false);
				LilBird1.canSleep = (LilBird2.canSleep = false);
				Mom.gameObject.SetActive(value: true);
				Mom.Teleport(Position_MomNormalPos, true, true);
				Mom.SetDialogues(dial_momReminder);
				Mom.canTalk = true;
				hasBeenSetup = true;
			}
			LilBird1.gameObject.SetActive(value: true);
			LilBird2.gameObject.SetActive(value: true);
			LilBird1.Teleport((Vector2)Hide_FirstPos.position, true, true);
			LilBird2.Teleport((Vector2)Hide_SecondPos.position, true, true);
			LilBird1.dialogueModule.customCoroutineDial = _FindBird1;
			LilBird2.dialogueModule.customCoroutineDial = _FindBird2;
			LilBird1.actionModule.isEnabled = true;
			LilBird2.actionModule.isEnabled = true;
			LilBird1.canTalk = (LilBird2.canTalk = true);
			LilBird1.BehaviorStart_Wander();
			LilBird2.BehaviorStart_Wander();
			// Exits as soon as either chick is found; for example, finding chick 2 first also
			// completes FindBird1.
			while (!FoundBird1 && !FoundBird2)
			{
				yield return null;
			}
			Task_FindBird1.Complete();
		}
		if (!Task_FindBird2.Launched)
		{
			Task_FindBird2.Launch(true, true);
		}
		if (!Task_FindBird2.IsComplete())
		{
			if (!hasBeenSetup)
			{
				Egg1.gameObject.SetActive(value: false);
				Egg2.gameObject.SetActive(value: false);
				Mom.SetDialogues(dial_momReminder);
				Mom.canTalk = true;
				Mom.gameObject.SetActive(value: true);
				Mom.Teleport(Position_MomNormalPos, true, true);
				Mom.SetDialogues(dial_momReminder);
				Mom.canTalk = true;
				LilBird1.wander_canMove = (LilBird2.wander_canMove = false);
				LilBird1.canSleep = (LilBird2.canSleep = false);
				LilBird1.actionModule.isEnabled = true;
				LilBird2.actionModule.isEnabled = true;
				// On resume, the chick already found is placed at its found spot and cannot talk,
				// and the other is hidden with its find dialogue attached.
				if (FoundBird1)
				{
					LilBird1.gameObject.SetActive(value: true);
					LilBird1.Teleport(Position_LilFound1, true, true);
					LilBird1.BehaviorStart_Wander();
					LilBird1.canTalk = false;
					LilBird2.Teleport((Vector2)Hide_SecondPos.position, true, true);
					LilBird2.dialogueModule.customCoroutineDial = _FindBird2;
					LilBird2.canTalk = true;
					LilBird2.BehaviorStart_Wander();
				}
				else if (FoundBird2)
				{
					LilBird2.gameObject.SetActive(value: true);
					LilBird2.Teleport(Position_LilFound2, true, true);
					LilBird2.BehaviorStart_Wander();
					LilBird2.canTalk = false;
					LilBird1.Teleport((Vector2)Hide_FirstPos.position, true, true);
					LilBird1.dialogueModule.customCoroutineDial = _FindBird1;
					LilBird1.canTalk = true;
					LilBird1.BehaviorStart_Wander();
				}
				hasBeenSetup = true;
			}
			// Waits until both chicks are found.
			while (!FoundBird1 || !FoundBird2)
			{
				yield return null;
			}
			Task_FindBird2.Complete();
		}
		if (!Task_GoBack.Launched)
		{
			Task_GoBack.Launch(true, true);
		}
		if (!Task_GoBack.IsComplete())
		{
			if (!hasBeenSetup)
			{
				Egg1.gameObject.SetActive(value: false);
				Egg2.gameObject.SetActive(value: false);
				Mom.gameObject.SetActive(value: true);
				Mom.Teleport(Position_MomNormalPos, true, true);
				LilBird1.gameObject.SetActive(value: true);
				LilBird1.Teleport(Position_LilFound1, true, true);
				LilBird1.BehaviorStart_Wander();
				LilBird1.canTalk = false;
				LilBird2.gameObject.SetActive(value: true);
				LilBird2.Teleport(Position_LilFound2, true, true);
				LilBird2.BehaviorStart_Wander();
				LilBird2.canTalk = false;
				hasBeenSetup = true;
			}
			Mom.SetDialogues(dial_momBack);
			Mom.canTalk = true;
			// Waits until the player has talked to the mother with the found-all dialogue.
			while (!Mom.hasAlreadyTalked)
			{
				yield return null;
			}
			Mom.SetDialogues(dial_momDone);
			Mom.canTalk = true;
			// The reward animation finishes before the task and quest are marked complete.
			yield return InventoryManager.S._AddObjectWithAnimation(Watermelon, "giantBird_Watermelon", false);
			Task_GoBack.Complete();
			QuestManager.S.MarkQuestAsComplete(quest, false);
		}
		// Reached without staging only when every task was already complete on load, so the
		// finished scene is built directly.
		if (!hasBeenSetup)
		{
			Egg1.gameObject.SetActive(value: false);
			Egg2.gameObject.SetActive(value: false);
			Mom.gameObject.SetActive(value: true);
			Mom.Teleport(Position_MomNormalPos, true, true);
			Mom.SetDialogues(dial_momDone);
			Mom.canTalk = true;
			LilBird1.gameObject.SetActive(value: true);
			LilBird1.Teleport(Position_LilFound1, true, true);
			LilBird1.BehaviorStart_Wander();
			LilBird1.canTalk = false;
			LilBird2.gameObject.SetActive(value: true);
			LilBird2.Teleport(Position_LilFound2, true, true);
			LilBird2.BehaviorStart_Wander();
			LilBird2.canTalk = false;
			hasBeenSetup = true;
		}
		else
		{
			// The scene is already staged, so only the mother's dialogue changes.
			Mom.SetDialogues(dial_momDone);
			Mom.canTalk = true;
		}
		isDone = true;
	}

	private IEnumerator _FindBird1(NPC listener)
	{
		bool success = false;
		piku.BehaviorStart_StickToWithOrientation(LilBird1.Head);
		yield return LilBird1._WaitForDialogue(dial_FirstBird, piku, DialMove.None);
		// Only the first choice counts as finding the chick; other choices leave it hidden so it
		// can be talked to again.
		success = DialogueManager.S.LastChoice == 0;
		if (success)
		{
			LilBird1.FlyAway(-1);
			// The teleport waits until the chick is off screen, so the jump is not seen.
			while (LilBird1.vd.isVisible)
			{
				yield return null;
			}
			LilBird1.gameObject.SetActive(value: true);
			LilBird1.Teleport(Position_LilFound1, true, true);
			LilBird1.BehaviorStart_Wander();
			// Clearing the custom dialogue and turning off talking stops the chick from being
			// found twice.
			LilBird1.dialogueModule.customCoroutineDial = null;
			LilBird1.canTalk = false;
			FoundBird1 = true;
			// The flag is stored at once, so the find survives a reload before the quest moves on.
			DataManager.Set<bool>("MOUNTAIN_FoundBird1", true);
		}
		// Input returns to the player whatever the answer was.
		piku.PlayerInput();
		yield return null;
	}

	private IEnumerator _FindBird2(NPC listener)
	{
		// Does the same as _FindBird1 for the second chick, using its own found position, flag and
		// key.
		bool success = false;
		piku.BehaviorStart_StickToWithOrientation(LilBird2.Head);
		yield return LilBird2._WaitForDialogue(dial_SecondBird, piku, DialMove.None);
		success = DialogueManager.S.LastChoice == 0;
		if (success)
		{
			LilBird2.FlyAway(-1);
			while (LilBird2.vd.isVisible)
			{
				yield return null;
			}
			LilBird2.gameObject.SetActive(value: true);
			LilBird2.Teleport(Position_LilFound2, true, true);
			LilBird2.BehaviorStart_Wander();
			LilBird2.dialogueModule.customCoroutineDial = null;
			LilBird2.canTalk = false;
			FoundBird2 = true;
			DataManager.Set<bool>("MOUNTAIN_FoundBird2", true);
		}
		piku.PlayerInput();
		yield return null;
	}
}
