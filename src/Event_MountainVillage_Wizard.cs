/*
 * Drives the wizard's tooth quest as one coroutine that picks up from whatever state QuestManager
 * holds. With no quest yet, it waits for the first talk, switches to the reminder and starts the
 * quest. The FindTooth task is then completed once the tooth is in the inventory; otherwise the
 * coroutine stops with the reminder dialogue. For GiveTooth, the wizard's talk is handed to
 * _customDial_GiveTooth, and the coroutine waits for that routine's wizard_isDone flag before
 * granting the arms hat, the achievement and the done dialogue. hasBeenSetup stops a fresh setup
 * from re-setting the dialogue it has just assigned.
 */
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Quest;
using UnityEngine;

public class Event_MountainVillage_Wizard : EventScript
{
	private dialogueSegment dial_wizard1 = new dialogueSegment(
		"wizard1",
		dialogueType.SceneSpecific
	);
	private dialogueSegment dial_wizardReminder = new dialogueSegment(
		"wizardReminder",
		dialogueType.SceneSpecific
	);
	private dialogueSegment dial_wizard2 = new dialogueSegment(
		"wizard2",
		dialogueType.SceneSpecific
	);
	private dialogueSegment dial_wizard3 = new dialogueSegment(
		"wizard3",
		dialogueType.SceneSpecific
	);
	private dialogueSegment dial_wizard4 = new dialogueSegment(
		"wizard4",
		dialogueType.SceneSpecific
	);
	private dialogueSegment dial_wizard5 = new dialogueSegment(
		"wizard5",
		dialogueType.SceneSpecific
	);
	private dialogueSegment dial_wizardDone = new dialogueSegment(
		"wizardDone",
		dialogueType.SceneSpecific
	);

	// ATTRIBUTES
	public Piku piku;
	// QUEST
	public Quest quest;
	public QuestObject questObj; 		// Quest
	public Inventory_Object obj_tooth;	// Tooth
	// ARMS
	public HatSO hat_arms;				// Arms
	// WIZARD
	public Villager wizard;
	/// <summary>
	/// Set only at the end of _customDial_GiveTooth; the main coroutine polls it to learn that the
	/// hand-over scene has finished.
	/// </summary>
	private bool wizard_isDone;

	public override System.Collections.IEnumerator EventsCoroutine()
	{
		bool hasBeenSetup = false;
		// A null result means the quest was never started, which selects the first-meeting branch.
		quest = QuestManager.S[questObj];
		if (quest == null)
		{
			wizard.SetDialogues(new dialogueSegment[]{dial_wizard1});
			wizard.canTalk = true;
			// The quest is created only after this first conversation has happened.
			while (!wizard.hasAlreadyTalked)
			{
				yield return null;
			}
			
			wizard.SetDialogues(new dialogueSegment[]{dial_wizardReminder});
			wizard.canTalk = true;

			quest = questObj.InstantiateQuest();
			QuestManager.S.StartQuest(quest);
			hasBeenSetup = true;
		}
		
		if(!quest.IsComplete()) // Si la quête n'a pas encore été effectuée
		{
			Task Task_FindTooth = quest["FindTooth"];
			Task Task_GiveTooth = quest["GiveTooth"];

			// If the player already holds a tooth when the task first launches, it is launched
			// with false and completed at once.
			if (!Task_FindTooth.Launched) 
			{
				if(InventoryManager.S.Object_CheckForTypePossession(obj_tooth))
				{
					Task_FindTooth.Launch(false);
					Task_FindTooth.Complete();
				}
				else
				{
					Task_FindTooth.Launch();
				}
			}
			// The inventory is rechecked on every run; without a tooth the coroutine ends here,
			// and a later run tries again.
			if (!Task_FindTooth.IsComplete())
			{
				if(InventoryManager.S.Object_CheckForTypePossession(obj_tooth))
				{
					Task_FindTooth.Complete();
				}
				else
				{
					if(!hasBeenSetup)
					{
						wizard.SetDialogues(new dialogueSegment[]{dial_wizardReminder});
						wizard.canTalk = true;
					}
					yield break;
				}
			}

			if (!Task_GiveTooth.Launched)
			{
				Task_GiveTooth.Launch();
			}
			if (!Task_GiveTooth.IsComplete())
			{
				wizard.hasAlreadyTalked = false;
				// Talking to the wizard now runs _customDial_GiveTooth instead of a plain dialogue
				// list; this is cleared again after the reward.
				wizard.dialogueModule.customCoroutineDial = _customDial_GiveTooth;
				wizard.canTalk = true;
				while (!wizard_isDone)
				{
					yield return null;
				}

				// ARMS
				yield return InventoryManager.S._AddHatWithAnimation(hat_arms);
				
				// WIZARD DIAL
				yield return wizard._WaitForDialogue(dial_wizard5, piku);

				Pikuniku.Achievements.AchievementManager.S.FoundArms();

				
				piku.PlayerInput();

				wizard.dialogueModule.customCoroutineDial = null;
				wizard.SetDialogues(new dialogueSegment[]{dial_wizardDone});
				wizard.canTalk = true;
				
				// The task and quest are marked complete only after the reward and every dialogue
				// have run, as the final steps.
				Task_GiveTooth.Complete();
				QuestManager.S.MarkQuestAsComplete(quest);
			}
		}
		else
		{
			if (!hasBeenSetup)
			{
				wizard.SetDialogues(new dialogueSegment[]{dial_wizardDone});
				wizard.canTalk = true;
			}
			yield break;
		}
	}

	/// <summary>
	/// Plays the hand-over: the tooth is removed from the inventory before the give animation
	/// carries it from Piku to the wizard's face. Three dialogue lines follow, separated by pauses
	/// and shakes, with the last shake stronger (0.2 instead of 0.1).
	/// </summary>
	System.Collections.IEnumerator _customDial_GiveTooth(NPC listener)
	{
		piku.BehaviorStart_StickToWithOrientation(wizard.bodyTransform);
		piku.LookIntenselyAt(wizard);
		wizard.LookIntenselyAt(piku);
		InventoryManager.S.Object_Remove(obj_tooth);
		yield return InventoryManager.S.GiveObject._GiveObject(obj_tooth, piku.bodyTransform.position, wizard.Face.wrapper.position);
		yield return wizard._WaitForDialogue(dial_wizard2, piku, DialMove.Listener);
		wizard.LookStopIntense(piku);
		yield return Yields.WaitForASec;
		wizard.autoJuicer.Launch_Shake(0.1f,0.1f,0.3f,AutoJuicer.EasingTypes.CUBIC_OUT);
		yield return Yields.WaitForASemiSec;
		yield return wizard._WaitForDialogue(dial_wizard3, piku, DialMove.NoneAndNoDirection);
		yield return Yields.WaitForASec;
		wizard.autoJuicer.Launch_Shake(0.1f,0.1f,0.3f,AutoJuicer.EasingTypes.CUBIC_OUT);
		yield return Yields.WaitForASemiSec;
		wizard.LookIntenselyAt(piku);
		wizard.autoJuicer.Launch_Shake(0.2f,0.2f,0.3f,AutoJuicer.EasingTypes.CUBIC_OUT);
		yield return wizard._WaitForDialogue(dial_wizard4, piku, DialMove.Listener);
		piku.LookStopIntense(wizard);
		wizard.LookStopIntense(piku);
		wizard_isDone = true;
	}
}
