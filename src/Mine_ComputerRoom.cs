/*
 * Sets up a worm's conversation on scene start, based on whether the player already owns the
 * cartridge item. Without it, the worm's custom dialogue coroutine runs the hand-over once:
 * dialogue, item animation, then a plain follow-up dialogue and a save. With it, only the
 * follow-up dialogue is set.
 */
using Pikuniku.Persistence;
using System.Collections;

public class Mine_ComputerRoom : Pikuniku.Event.EventScript
{
	public Inventory_Object obj_cartridge;
	public Worm worm;

	private static readonly dialogueSegment dial_giveCartridge = new dialogueSegment("computerRoom_videoGame", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_checkPlayed = new dialogueSegment("computerRoom_Default", dialogueType.SceneSpecific);

	public override void Start()
	{
		base.Start();

		bool playerHasCartridge = InventoryManager.S.Object_CheckForTypePossession(obj_cartridge);

		if (playerHasCartridge)
		{
			worm.SetDialogues(new dialogueSegment[] { dial_checkPlayed });
			worm.canTalk = true;
		}
		else
		{
			worm.dialogueModule.customCoroutineDial = _GiveCartridge;
			worm.canTalk = true;
		}
	}

	/// <summary>
	/// Runs in place of normal dialogue. It holds the player with BehaviorStart_StickTo before
	/// talking and gives input back with PlayerInput only at the very end.
	/// </summary>
	private IEnumerator _GiveCartridge(NPC listener)
	{
		LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);
		yield return worm._WaitForDialogue(dial_giveCartridge, listener);
		yield return InventoryManager.S._AddObjectWithAnimation(obj_cartridge, "mine_cartridge", false);

		// Clearing the custom coroutine here means later conversations use the plain dialogue, so
		// the cartridge is handed over only once.
		worm.dialogueModule.customCoroutineDial = null;

		worm.SetDialogues(new dialogueSegment[] { dial_checkPlayed });
		worm.canTalk = true;

		// Saving after the item is added keeps the cartridge if the player leaves the scene.
		SlotManager.S.Save(LevelSpecific.S.Save_AtRuntime, true);

		LevelSpecific.S.Piku.PlayerInput();
	}

	public override IEnumerator EventsCoroutine()
	{
		yield break;
	}
}
