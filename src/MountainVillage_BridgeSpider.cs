/*
 * Stages the broken-bridge scene according to story progress. Awake picks one of three setups:
 * before segment 3 only a panel can drop from the tree, at segment 3 the spider must be kicked off
 * the tree to rebuild the bridge, and after it the bridge is already repaired. Tree and kick
 * events are wired in the setups and unhooked once used, and the _SpiderJump coroutine animates
 * the spider carrying the new rope across.
 */
using System.Collections;
using UnityEngine;

public class MountainVillage_BridgeSpider : MonoBehaviour
{
	public bool Spider_FallenFromTree;

	public SpecialPlatform Tree_SpecialPlatform;
	public PhysicLine Line_SpiderRope;
	public Spider NPC_Spider;
	public Transform Bridge_PinPos1;
	public Transform Bridge_PinPos2;
	public PhysicLine Line_SpiderBridge;
	public float jump_Duration;
	public Transform jump_LandingPos;
	public ParticleSystem jump_fartParticles;
	public Transform jump_bezierPoint;
	public SFX_Object jump_fartSFX;
	public bool hasBeenRepaired;
	public Transform flyTarget;
	public bool showSpider;

	public GameObject Wrapper_Spider;
	public GameObject Wrapper_Panel;

	public PhysicLine Line_NormalBridge;
	public PhysicLine Line_PanelRope;
	public ActionModule Panel_actionModule;

	public SFX_Object SFX_SpiderKicked;

	public TreeAutoWobble autoWobble;

	private int SpiderKickCount;

	public void Awake()
	{
		if (MainStory_Manager.S.CurrentSegment == 3)
			Setup_HasToRepairBridge();

		else if (MainStory_Manager.S.CurrentSegment < 3)
			Setup_OnlyShowPanel();

		else Setup_HasRepairedBridge();
	}

	#region Events
	/// <summary>
	/// Skips the fall animation by calling SpiderFallFromTree directly with null, and gives the
	/// normal bridge the spider rope's material.
	/// </summary>
	public void Setup_HasRepairedBridge()
	{
		this.Wrapper_Spider.SetActive(true);
		this.Wrapper_Panel.SetActive(false);

		this.Line_SpiderRope.startFolded = false;
		this.SpiderFallFromTree(null);

		this.NPC_Spider.canTalk = true;
		this.NPC_Spider.SetDialogues(new[] { Spider_SecondEncounter });
		this.NPC_Spider.kickModule.Event_Kicked += OnSpiderKicked;

		this.Line_NormalBridge.SetMaterial(Line_SpiderRope.material);
		this.hasBeenRepaired = true;
	}

	public void Setup_OnlyShowPanel()
	{
		this.Wrapper_Spider.SetActive(false);
		this.Wrapper_Panel.SetActive(true);

		this.Tree_SpecialPlatform.ActivationEvent += PanelFallFromTree;
	}

	public void Setup_HasToRepairBridge()
	{
		this.Wrapper_Spider.SetActive(true);
		this.Wrapper_Panel.SetActive(false);

		this.Tree_SpecialPlatform.ActivationEvent += SpiderFallFromTree;
		this.NPC_Spider.kickModule.Event_Kicked += KickSpiderBridge;
		this.NPC_Spider.SetDialogues(new[] { Spider_Encounter });

		this.NPC_Spider.canTalk = false;

		this.autoWobble.enabled = true;

		// The normal bridge starts broken, silently, so it looks damaged without playing a break
		// effect.
		this.Line_NormalBridge.Break(silent: true);
	}

	public void SpiderFallFromTree(NPC npc)
	{
		this.Line_SpiderRope.Unfold();
		this.NPC_Spider.canTalk = true;
		this.NPC_Spider.kickModule.enabled = true;

		// Unsubscribing makes the fall happen once, even if the tree platform fires again.
		this.Tree_SpecialPlatform.ActivationEvent -= SpiderFallFromTree;
		this.autoWobble.enabled = false;
	}

	public void PanelFallFromTree(NPC npc)
	{
		this.Line_PanelRope.Unfold();
		this.Panel_actionModule.enabled = true;
		this.Tree_SpecialPlatform.ActivationEvent -= PanelFallFromTree;
	}

	public void KickSpiderBridge(NPC npc, Vector2 position, Vector2 direction)
	{
		//Check we don't kick from the spider side
		if (npc.bodyRb.position.x > this.NPC_Spider.bodyTransform.position.x)
			return;

		this.Line_SpiderRope.Break(false);
		this.NPC_Spider.kickModule.enabled = false;
		this.NPC_Spider.bodyRb.velocity = Vector2.zero;
		this.NPC_Spider.bodyRb.angularVelocity = 0;
		// The spider is made kinematic and the bridge segments lose their colliders, so the
		// coroutine can drive both by MovePosition without physics pushing back.
		this.NPC_Spider.bodyRb.isKinematic = true;
		this.NPC_Spider.Act(expressionEnum.surprised);
		this.Line_SpiderBridge.transform.position = this.NPC_Spider.bodyTransform.position;
		for (int i = 0; i < this.Line_SpiderBridge.segments.Length; i++)
		{
			this.Line_SpiderBridge.segments[i].collider.enabled = false;
		}
		this.Line_SpiderBridge.Unfold();

		StartCoroutine(_SpiderJump());
	}

	/// <summary>
	/// Steps in fixed-time increments for jump_Duration. The spider follows Bezier.GetPoint from
	/// its start, via jump_bezierPoint, to jump_LandingPos, while the left pin slides from the
	/// start to Bridge_PinPos1.
	/// </summary>
	private System.Collections.IEnumerator _SpiderJump()
	{
		// Player input is held until the jump ends and is restored near the bottom.
		LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.right);
		this.NPC_Spider.dialogueModule.isEnabled = false;
		this.Line_SpiderRope.SnapLine2.enabled = false;
		this.jump_fartParticles.Play();
		GameManager.SoundSystem.PlayW_SFX(this.jump_fartSFX, this.NPC_Spider.bodyTransform);
		GameManager.SoundSystem.PlayW_SFX(this.SFX_SpiderKicked, this.NPC_Spider.bodyTransform);

		Vector3 positionOnStart = this.NPC_Spider.bodyRb.position;
		Vector3 middlePos = Vector3.zero;
		float angleOnStart = this.NPC_Spider.bodyRb.rotation;
		bool hasBeenSet = false;
		for (int i = 0; i < this.Line_SpiderBridge.segments.Length; i++)
		{
			this.Line_SpiderBridge.segments[i].rb.isKinematic = true;
		}
		for (float i = 0; i < jump_Duration; i += Time.fixedDeltaTime)
		{
			float lerpFactor = i / jump_Duration;
			this.NPC_Spider.bodyRb.rotation = Mathf.LerpAngle(angleOnStart, 0, lerpFactor);
			Vector3 posSpider = Bezier.GetPoint(positionOnStart, this.jump_bezierPoint.position, this.jump_LandingPos.position, i / jump_Duration);
			posSpider.z = this.NPC_Spider.bodyTransform.position.z;
			Vector3 posPinLeft = Vector3.Lerp(positionOnStart, this.Bridge_PinPos1.position, lerpFactor);
			Vector3 posPinRight;
			//Two part
			if (lerpFactor < 0.5f)
			{
				posPinRight = posSpider;
				for (int a = 0; a < this.Line_SpiderBridge.segments.Length; a++)
				{
					this.Line_SpiderBridge.segments[a].rb.MovePosition(Vector3.Lerp(posPinLeft, posPinRight, (float)a / (float)this.Line_SpiderBridge.segments.Length));
				}
			}
			else
			{
				// At the halfway frame the segments are handed back to physics once. The spider's
				// position is saved as the starting point for the right pin.
				if (!hasBeenSet)
				{
					hasBeenSet = true;
					middlePos = posSpider;
					for (int a = 0; a < this.Line_SpiderBridge.segments.Length; a++)
					{
						this.Line_SpiderBridge.segments[a].rb.isKinematic = false;
					}
				}

				// Maps the second half of the jump onto 0..1; for example, lerpFactor 0.75 gives
				// 0.5, halfway from middlePos to Bridge_PinPos2.
				posPinRight = Vector3.Lerp(middlePos, this.Bridge_PinPos2.position, (lerpFactor - 0.5f) * 2f);
			}

			this.Line_SpiderBridge.pinPoint1.MovePosition(posPinLeft);
			this.Line_SpiderBridge.pinPoint2.MovePosition(posPinRight);
			this.NPC_Spider.bodyRb.MovePosition(posSpider);
			yield return Yields.WaitForFixedUpdate;
		}

		for (int i = 0; i < this.Line_SpiderBridge.segments.Length; i++)
		{
			this.Line_SpiderBridge.segments[i].collider.enabled = true;
		}
		this.jump_fartParticles.Stop();
		LevelSpecific.S.Piku.PlayerInput();
		this.NPC_Spider.StartDialogue(Spider_AfterJump, LevelSpecific.S.Piku, DialMove.None);
		// The spider's body collider is switched off so it no longer blocks the repaired bridge.
		this.NPC_Spider.bodyCollider.enabled = false;
		this.NPC_Spider.SetDialogues(new[] { Spider_AfterJump });
		this.NPC_Spider.canTalk = true;
		this.hasBeenRepaired = true;
	}

	private void OnSpiderKicked(NPC npc, Vector2 position, Vector2 direction)
	{
		// Every third kick plays the kick-again line, then the count restarts.
		this.SpiderKickCount++;
		if (this.SpiderKickCount == 3)
		{
			DialogueManager.S.LaunchDialogue(Spider_SecondEncounter_Kick, NPC_Spider.dialogueModule, npc);
			SpiderKickCount = 0;
		}
	}
	#endregion

	static readonly dialogueSegment Spider_Encounter = new dialogueSegment("spiderHello", dialogueType.SceneSpecific);
	static readonly dialogueSegment Spider_AfterJump = new dialogueSegment("spider_DoneBridge", dialogueType.SceneSpecific);
	static readonly dialogueSegment Spider_SecondEncounter = new dialogueSegment("spider_TaskDone", dialogueType.SceneSpecific);
	static readonly dialogueSegment Spider_SecondEncounter_Kick = new dialogueSegment("spider_KickAgain", dialogueType.SceneSpecific);
}
