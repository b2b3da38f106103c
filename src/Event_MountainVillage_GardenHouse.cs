/*
 * Runs the garden-house villager scene as one coroutine: before story segment 26 it only sets the
 * first dialogue, and afterwards it branches on the persisted MOUNTAIN_GiantPlant flag. If the
 * flag is set, the finished state is restored at once. Otherwise the villager asks the question
 * and the coroutine waits until the Flower_ToWater flower reports isOpen. It then plays the
 * plant's growth and the dialogue, sets the flag and saves the slot.
 */
using Pikuniku;
using Pikuniku.Event;
using UnityEngine;

// STORY /////////////////////////////////

public class Event_MountainVillage_GardenHouse : EventScript
{
	private static readonly dialogueSegment dial_normal= new dialogueSegment(
		"plantHouse1",
		dialogueType.SceneSpecific
	);
	private static readonly dialogueSegment dial_question = new dialogueSegment(
		"plantHouse2",
		dialogueType.SceneSpecific
	);
	private static readonly dialogueSegment dial_nice= new dialogueSegment(
		"plantHouse3",
		dialogueType.SceneSpecific
	);
	private static readonly dialogueSegment dial_done = new dialogueSegment(
		"plantHouse4",
		dialogueType.SceneSpecific
	);

	// ATTRIBUTES
	public Piku piku;
	public Villager villager;

	public GameObject wrapper_giantPlant;
	public Rigidbody2D rb_giantPlant;
	public Transform pos_giantPlant_hidden;
	public Transform pos_giantPlant_show;
	public Flower_ToWater flower;

	public SimpleAudioSource as_rumble;
	public SFX_Object SFX_PlantGrow;
	public RumbleAsset rumble_grow;

	// EVENT

	public override System.Collections.IEnumerator EventsCoroutine()
	{
		// GIANT PLANT
		if(MainStory_Manager.S.CurrentSegment < 26)
		{
			villager.SetDialogues(new dialogueSegment[] { dial_normal });
			villager.canTalk = true;
			yield break;
		}

		// Defaults to false when the key was never stored, so a fresh save takes the growth
		// branch.
		bool hasDonePlant = Pikuniku.Persistence.DataManager.Get<bool>("MOUNTAIN_GiantPlant", false);
		if (hasDonePlant)
		{
			// Disables the flower's action module as Open would, but leaves its mesh and material
			// as they are.
			flower.am.Disable();
			rb_giantPlant.position = pos_giantPlant_show.position;
			wrapper_giantPlant.SetActive(true);
			villager.SetDialogues(new dialogueSegment[]{dial_done});
			villager.canTalk = true;
		}
		else
		{
			villager.SetDialogues(new dialogueSegment[]{dial_question});
			villager.canTalk = true;
			// Polls once per frame; Flower_ToWater sets isOpen when a hat action opens the flower.
			while (!flower.isOpen)
			{
				yield return null;
			}

			// BEHAVIORS
			piku.BehaviorStart_StickToWithOrientation(flower.autoJuicer.animatedTransform);
			piku.LookIntenselyAt(flower.autoJuicer.animatedTransform);
			yield return Yields.WaitForASec;
			piku.Act(expressionEnum.surprised,0.5f);
			piku.Jump(1.5f);
			piku.LookIntenselyAt(flower.autoJuicer.animatedTransform);
			villager.LookIntenselyAt(flower.autoJuicer.animatedTransform);
			villager.BehaviorStart_StickToWithOrientation(flower.autoJuicer.animatedTransform);


			// PLANT
			as_rumble.Play(3);
			var rumbleI = PlayerManager.S.GetPlayer().Vibrate_Loop(rumble_grow);
			GameManager.SoundSystem.PlayW_SFX(SFX_PlantGrow);
			LevelSpecific.S.PikuCam.StartShake(2);

			yield return Yields.WaitForASec;
			// i advances by the fixed timestep once per physics step, so the rise lasts about five
			// seconds. i / 5 feeds the cubic ease: i = 2.5 gives t = 0.5, which puts the plant
			// halfway between the hidden and shown points.
			for (float i = 0; i <= 5; i += Time.fixedDeltaTime)
			{
				rb_giantPlant.position = Vector2.Lerp(pos_giantPlant_hidden.position, pos_giantPlant_show.position, EasingFunction.EaseInOutCubic(0, 1f, i / 5));
				yield return Yields.WaitForFixedUpdate;
			}

			as_rumble.Stop(1);
			rumbleI.Stop();
			// Snaps to the exact end point, since the last loop step may stop just short of 5.
			rb_giantPlant.position = pos_giantPlant_show.position;
			LevelSpecific.S.PikuCam.StopShake(false);
			
			// DIALOGUE
			yield return Yields.WaitForASec;
			yield return villager._WaitForDialogue(dial_nice, piku);
				
			piku.LookStopIntense();
			villager.LookStopIntense();

			// Written only after the dialogue, so a run interrupted before this point takes the
			// growth branch again next time.
			Pikuniku.Persistence.DataManager.Set<bool>("MOUNTAIN_GiantPlant", true);
			wrapper_giantPlant.SetActive(true);
			villager.SetDialogues(new dialogueSegment[]{dial_done});
			villager.canTalk = true;
			villager.BehaviorStart_Wander();
			Pikuniku.Persistence.SlotManager.S.Save(LevelSpecific.S.Save_AtRuntime);

			piku.PlayerInput();
		}
	}
}
