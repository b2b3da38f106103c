/*
 * Lets the player put a face on a scarecrow, but only while the main story is at segment 9; later
 * segments show the half scarecrow instead. Using the action removes the face item from the
 * inventory, swaps the visible face and disables the action, so it happens once.
 */
using UnityEngine;

public class MountainVillage_Scarecrow : MonoBehaviour
{
	public ActionModule am;

	public GameObject NormalFace;

	public GameObject PlayerFace;

	public bool hasPlayerFace;

	public GameObject NormalScarecrow;

	public GameObject HalfScarecrow;

	public Inventory_Object ScarecrowFace;

	public SFX_Object SFX_OnPutFace;

	public void Start()
	{
		if (MainStory_Manager.S.CurrentSegment != 9)
		{
			am.Disable();
			if (MainStory_Manager.S.CurrentSegment > 9)
			{
				SwitchToHalf();
			}
		}
		else
		{
			am.Enable();
		}
		// Subscribed in every case, so EnableRuntime alone makes the action usable later.
		am.Event_Activation += new System.Action<NPC, int>(PutFaceRuntime);
	}

	public void DisableAction()
	{
		am.Disable();
	}

	public void EnableRuntime()
	{
		am.Enable();
	}

	private void PutFaceRuntime(NPC npc, int param)
	{
		InventoryManager.S.Object_Remove(ScarecrowFace);
		NormalFace.SetActive(value: false);
		PlayerFace.SetActive(value: true);
		ScreenEffects.S.LaunchPuffParticle(PlayerFace.transform.position);
		DisableAction();
		hasPlayerFace = true;
		GameManager.SoundSystem.PlayW_SFX(SFX_OnPutFace, PlayerFace.transform.position);
	}

	public void SwitchToHalf()
	{
		NormalScarecrow.SetActive(value: false);
		HalfScarecrow.SetActive(value: true);
	}
}
