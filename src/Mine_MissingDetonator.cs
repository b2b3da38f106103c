/*
 * Fades a line marker in while an action module detects someone and out when they leave, until the
 * detonator is placed. Activation removes the item from the inventory, shows the detonator object
 * and shuts the action module down, so the puzzle resolves once.
 */
using Pikuniku;
using UnityEngine;

public class Mine_MissingDetonator : MonoBehaviour
{
	public Inventory_Object obj_detonator;
	public ActionModule am;
	public LineRenderer lr;
	public GameObject go_detonator;
	private Material mat;
	private Color color;
	private bool shouldShow;
	public bool isResolved;
	private float lerp;
	private float speed = 10.0f;

	public SFX_Object SFX_OnPlaced;

	private void Start()
	{
		// Reading .material gives this renderer its own copy, so changing its alpha does not touch
		// other objects using the original material.
		mat = lr.material;
		lr.sharedMaterial = mat;
		color = mat.color;
		color.a = 0;
		mat.color = color;

		am.Event_OnDetection += Show;
		am.Event_OnUndetection += Hide;
		am.Event_Activation += Resolve;
	}

	private void Resolve(NPC npc,int param)
	{
		// Unsubscribing first keeps later detection events from restarting the fade after the
		// marker is hidden.
		am.Event_OnDetection -= Show;
		am.Event_OnUndetection -= Hide;
		am.Event_Activation -= Resolve;
		Hide(null, 0);
		isResolved = true;
		
		ScreenEffects.S.LaunchPuffParticle(lr.transform.position);
		go_detonator.SetActive(true);
		InventoryManager.S.Object_Remove(obj_detonator);
		am.Disable();

		GameManager.SoundSystem.PlayW_SFX(SFX_OnPlaced,go_detonator.transform.position);
	}

	private void Update()
	{
		if (shouldShow)
		{
			// At speed 10 a full fade takes 0.1 seconds; the component disables itself at either
			// end.
			lerp += Time.deltaTime * speed;
			if (lerp >= 1)
			{
				lerp = 1;
				this.enabled = false;
			}
		}
		else
		{
			lerp -= Time.deltaTime * speed;
			if (lerp <= 0)
			{
				lerp = 0;
				this.enabled = false;
			}
		}

		color.a = lerp;
		mat.color = color;
	}

	private void Show(NPC npc, int param)
	{
		shouldShow = true;
		this.enabled = true;
	}

	private void Hide(NPC npc, int param)
	{
		shouldShow = false;
		this.enabled = true;
	}
}
