/*
 * Makes a flower that opens once a hat action targets it. Start subscribes to the action module,
 * and OnHatAction hands hatTarget to the hat pool with Open as the callback. Open swaps in the
 * open mesh and material, disables the module and sets isOpen, which event scripts poll.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Flower_ToWater : MonoBehaviour
{
	public ActionModule am;
	public AutoJuicer autoJuicer;
	public Transform hatTarget;

	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Mesh mesh_open;
	public Mesh mesh_closed;

	public Material material_open;
	public Material material_closed;

	public SFX_Object SFX_OnOpen;

	[ReadOnly]
	public bool isOpen;

	public void Start()
	{
		am.OnHatAction += OnHatAction;
	}

	void OnHatAction(NPC npc, int param)
	{
		InventoryManager.S.hatPool.LaunchHatAction(npc, hatTarget, Open);
	}

	void Open(NPC npc, int param)
	{
		isOpen = true;
		autoJuicer.Launch_Wiggle(0.1f, 0.1f, 1, 0.5f, AutoJuicer.EasingTypes.LINEAR);
		meshRenderer.sharedMaterial = material_open;
		meshFilter.sharedMesh = mesh_open;
		am.Disable();
		GameManager.SoundSystem.PlayW_SFX(SFX_OnOpen, meshFilter.transform.position, 0.65f);
	}

	/// <summary>
	/// Inspector buttons that set the same end states without the wiggle or the sound.
	/// </summary>
	[Button]
	void InstantOpen()
	{
		isOpen = true;
		meshRenderer.sharedMaterial = material_open;
		meshFilter.sharedMesh = mesh_open;
		am.Disable();
	}

	[Button]
	void InstantClose()
	{
		isOpen = false;
		meshRenderer.sharedMaterial = material_closed;
		meshFilter.sharedMesh = mesh_closed;
		am.Enable();
	}
}
