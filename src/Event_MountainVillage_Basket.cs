/*
 * Runs a villager's basket-kick minigame and a watermelon hand-in exchange with the same villager.
 * On Start it reads a persisted win flag and shows the trophy if it is set. The event coroutine
 * sets the poster's dialogue and routes talking to the villager into _DialDemo, which can start a
 * match through the basket manager. _CheckDial checks the inventory for the watermelon, hands it
 * over and then chains into the play offer in _DialPlay. OnGameEnd receives the match result; on a
 * first win it shows the trophy, persists the flag and saves the slot.
 */
using System.Collections;
using Pikuniku.Event;
using Pikuniku.Quest;
using UnityEngine;

public class Event_MountainVillage_Basket : EventScript
{
	public Villager villager;

	public MountainVillage_BasketManager basketManager;

	public Inventory_Object watermelonObject;

	public QuestObject QuestObj;

	private Quest quest;

	private Task Task_FindWatermelon;

	private Task Task_GiveBack;

	public Event_MountainVillage_GiantBird BirdEvent;

	public GameObject CanceledSign;

	public dialogueModule posterDm;

	public GameObject gameObject_trophy;

	private bool wonAtLeastOnce;

	private const string ID_playedAtLeastOnce = "baskick_wonAtLeastOnce";

	private int winRow;

	private int lossRow;

	private bool firstDialDone;

	private bool hasReturnedWatermelon;

	private bool hasPlayedOnce;

	private static readonly dialogueSegment dial_FirstEncounter = new dialogueSegment("vilBasketSearch", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_PikuFoundWatermelon = new dialogueSegment("vilBasketFound", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_AskForPlay = new dialogueSegment("vilBasket_PlayAsk", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_AskIfFound = new dialogueSegment("vilBasket_Ask", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_NotFound = new dialogueSegment("vilBasket_AskNotFound", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_Reminder = new dialogueSegment("vilBasket_Reminder", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_posterCanceled = new dialogueSegment("baskickPoster_cancelled", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_posterBackOn = new dialogueSegment("baskickPoster_backOn", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_demo = new dialogueSegment("vilBasketDemo", dialogueType.SceneSpecific);

	public override void Start()
	{
		base.Start();
		// Falls back to false when the key was never written, so a fresh save starts with the
		// trophy hidden.
		wonAtLeastOnce = Pikuniku.Persistence.DataManager.Get<bool>(ID_playedAtLeastOnce, false);
		if (wonAtLeastOnce)
		{
			gameObject_trophy.SetActive(value: true);
		}
	}

	public override IEnumerator EventsCoroutine()
	{
		posterDm.SetDialogues(dial_posterBackOn);
		// From here on, talking to the villager runs _DialDemo rather than a plain dialogue.
		villager.dialogueModule.customCoroutineDial = _DialDemo;
		villager.canTalk = true;
		yield break;
	}

	private IEnumerator _FirstDial(NPC npc)
	{
		yield return villager._WaitForDialogue(dial_FirstEncounter, npc, DialMove.Listener);
		// LastChoice 0 is the first option, and only that choice marks the first dialogue as done.
		if (DialogueManager.S.LastChoice == 0)
		{
			firstDialDone = true;
		}
	}

	private IEnumerator _CheckDial(NPC npc)
	{
		yield return villager._WaitForDialogue(dial_AskIfFound, npc, DialMove.Listener);
		// Any answer other than the first ends the exchange before the inventory is checked.
		if (DialogueManager.S.LastChoice != 0)
		{
			yield break;
		}
		// At least one watermelon is needed; otherwise only the not-found line plays and nothing
		// is removed.
		if (!InventoryManager.S.Object_CheckForTypePossession(watermelonObject, 1))
		{
			yield return villager._WaitForDialogue(dial_NotFound, npc, DialMove.Listener);
			yield break;
		}
		// Both characters stick facing each other while the hand-over plays, and the villager goes
		// back to wandering afterwards.
		LevelSpecific.S.Piku.BehaviorStart_StickToWithOrientation(villager.bodyTransform);
		villager.BehaviorStart_StickToWithOrientation(LevelSpecific.S.Piku.bodyTransform);
		villager.Act(expressionEnum.surprised, 0f);
		// The item leaves the inventory before the give animation starts.
		InventoryManager.S.Object_Remove(watermelonObject);
		yield return InventoryManager.S.GiveObject._GiveObject(watermelonObject, LevelSpecific.S.Piku.TopPoint, villager.TopPoint);
		villager.BehaviorStart_Wander();
		villager.Act(expressionEnum.none, 0f);
		yield return villager._WaitForDialogue(dial_PikuFoundWatermelon, npc, DialMove.Listener);
		// Input returns to the player before the play offer begins.
		LevelSpecific.S.Piku.PlayerInput();
		hasReturnedWatermelon = true;
		// Started as a separate coroutine, so _CheckDial ends here and the play offer runs on its
		// own.
		StartCoroutine(_DialPlay(npc));
	}

	private IEnumerator _DialPlay(NPC npc)
	{
		yield return villager._WaitForDialogue(dial_AskForPlay, npc, DialMove.Listener);
		if (DialogueManager.S.LastChoice == 0)
		{
			yield return basketManager._StartMatch();
		}
		// Set whatever the answer, whether or not a match was played.
		hasPlayedOnce = true;
	}

	private IEnumerator _DialDemo(NPC npc)
	{
		yield return villager._WaitForDialogue(dial_demo, npc, DialMove.Listener);
		if (DialogueManager.S.LastChoice == 0)
		{
			yield return basketManager._StartMatch();
		}
		hasPlayedOnce = true;
	}

	public void OnGameEnd(bool hasWon)
	{
		// Checks against the flag loaded in Start; a win with the flag unset shows the trophy,
		// stores the flag and saves the slot at runtime.
		if (hasWon && !wonAtLeastOnce)
		{
			gameObject_trophy.SetActive(value: true);
			Pikuniku.Persistence.DataManager.Set<bool>(ID_playedAtLeastOnce, true);
			Pikuniku.Persistence.SlotManager.S.Save(LevelSpecific.S.Save_AtRuntime, true);
		}
	}
}
