/*
 * Makes a rigidbody kickable by NPCs. Its trigger registers it with any KickDetector it overlaps,
 * and that detector asks it for a kick point and a distance while choosing a target.
 * CollisionWithKick then applies the kick's effects: Event_Kicked, sound, rumble, force or
 * velocity, torque and a juice animation. Start also adds the module to the level's map, keyed by
 * rb.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class KickModule : MonoBehaviour
{
	public enum KickForceModeEnum
	{
		Consistent,
		Vector
	}

	public Transform selfTransform;

	public CircleCollider2D moduleCollider;

	/// <summary>
	/// Incremented on every CollisionWithKick call.
	/// </summary>
	[HideInInspector]
	public int kickedCount;

	[TitleAttribute("References", null, TitleAlignments.Left, true, true)]
	[AutoFind(typeof(Rigidbody2D), false)]
	public Rigidbody2D rb;

	public Collider2D CustomKickCollider;

	public SFX_Object SFX_Kicked;

	[Space]
	[TitleAttribute("Parameters", null, TitleAlignments.Left, true, true)]
	public bool shouldBeKickedAtCenter;

	public bool IgnoreRigidbodyPosition;

	public bool destroyAfterKick;

	[EnumToggleButtons]
	[ShowIf("ShouldAddForce", true)]
	public KickForceModeEnum mode;

	[Space]
	public bool ShouldAddTorque;

	[Space]
	public bool UseAutoJuicer;

	[ShowIf("UseAutoJuicer", true)]
	public AutoJuicer autoJuicer;

	[Space]
	[TitleAttribute("Rumble", null, TitleAlignments.Left, true, true)]
	public RumbleAsset Rumble_OnKick;

	public float Rumble_OnKickDuration;

	private RaycastHit2D[] rayHitPotentialKick = new RaycastHit2D[3];

	[Space]
	[TitleAttribute("Force", null, TitleAlignments.Left, true, true)]
	public bool ShouldAddForce = true;

	[ShowIf("mode", KickForceModeEnum.Consistent, true)]
	[ShowIf("ShouldAddForce", true)]
	public float KickForce = 10f;

	[ShowIf("mode", KickForceModeEnum.Vector, true)]
	[ShowIf("ShouldAddForce", true)]
	public Vector2 KickForceV2 = new Vector2(5f, 5f);

	[ShowIf("ShouldAddTorque", true)]
	public float torqueForce = 1f;

	[ShowIf("UseAutoJuicer", true)]
	public AutoJuicer.AnimationTypes juiceType = AutoJuicer.AnimationTypes.WIGGLE;

	[ShowIf("UseAutoJuicer", true)]
	public Vector3 juiceMagnitude = new Vector3(0.05f, 0.05f, 0f);

	[ShowIf("UseAutoJuicer", true)]
	public float juiceDuration = 0.5f;

	[ShowIf("UseAutoJuicer", true)]
	[ShowIf("juiceType", AutoJuicer.AnimationTypes.WIGGLE, true)]
	public float juiceSpeedMultiplier = 1f;

	[ShowIf("UseAutoJuicer", true)]
	public AutoJuicer.EasingTypes juiceEasing = AutoJuicer.EasingTypes.LINEAR;

	/// <summary>
	/// Raised with the kicker, the impact point and the normalized direction from the leg's base to
	/// that point.
	/// </summary>
	public Action<NPC, Vector2, Vector2> Event_Kicked;

	public void Start()
	{
		if (rb == null)
		{
			rb = GetComponent<Rigidbody2D>();
		}
		// Runs after the fallback lookup, so the map key is the resolved rigidbody.
		LevelSpecific.S.kmInScene.Add(rb, this);
	}

	public ColliderDistance2D GetDistance(Collider2D kicker)
	{
		if ((bool)CustomKickCollider)
		{
			return CustomKickCollider.Distance(kicker);
		}
		return rb.Distance(kicker);
	}

	/// <summary>
	/// Returns the world point a kicker should aim for. With shouldBeKickedAtCenter, it casts from
	/// the kicker's nearest point toward this module's collider center on the rigidbody's layer. It
	/// returns the first hit that belongs to rb, or positive infinity if there is none. Otherwise
	/// it takes the closest point on the custom collider or the rigidbody and moves it 0.1 units
	/// along the separation normal, toward the kicker.
	/// </summary>
	public Vector2 GetPotentialKickPoint(Collider2D kicker)
	{
		if (shouldBeKickedAtCenter)
		{
			int num = Physics2D.LinecastNonAlloc(rb.Distance(kicker).pointB, moduleCollider.bounds.center, rayHitPotentialKick, 1 << rb.gameObject.layer);
			if (num == 0)
			{
				return Vector2.positiveInfinity;
			}
			for (int i = 0; i < num; i++)
			{
				if (!(rayHitPotentialKick[i].collider.attachedRigidbody != rb))
				{
					return rayHitPotentialKick[i].point;
				}
			}
			return Vector2.positiveInfinity;
		}
		if ((bool)CustomKickCollider)
		{
			return CustomKickCollider.Distance(kicker).pointA + CustomKickCollider.Distance(kicker).normal * 0.1f;
		}
		return rb.Distance(kicker).pointA + rb.Distance(kicker).normal * 0.1f;
	}

	public void CollisionWithKick(NPC kicker, Leg leg, Vector2 impactPoint = default)
	{
		kickedCount++;
		// Direction from the leg base to the impact point. The default impactPoint of zero makes
		// this point toward the world origin.
		Vector2 vector = (impactPoint - leg.baseRb.position).normalized;
		if (Event_Kicked != null)
		{
			Event_Kicked(kicker, impactPoint, vector);
		}
		if ((bool)SFX_Kicked)
		{
			GameManager.SoundSystem.PlayW_SFX((SFX)SFX_Kicked, rb.position, 1f);
		}
		if (Rumble_OnKickDuration > 0f)
		{
			if (kicker == LevelSpecific.S.Piku)
			{
				PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(Rumble_OnKick, Rumble_OnKickDuration);
			}
			else if (GameManager.CurrentPlayMode == PlayMode.COOP && kicker == LevelSpecific.S.Niku)
			{
				PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(Rumble_OnKick, Rumble_OnKickDuration);
			}
		}
		// Destroy is deferred to the end of the frame and removes only this component, so the
		// force, torque and juice below still run.
		if (destroyAfterKick)
		{
			UnityEngine.Object.Destroy(this);
		}
		if (ShouldAddForce)
		{
			// Consistent mode pushes along the kick direction at the impact point. A KickForce of
			// zero skips the push.
			if (mode == KickForceModeEnum.Consistent)
			{
				if (KickForce != 0f)
				{
					rb.AddForceAtPosition(vector * KickForce, impactPoint, ForceMode2D.Impulse);
				}
			}
			else
			{
				// Vector mode replaces the velocity outright and mirrors x away from the leg. With
				// KickForceV2 (5, 5) and the leg to the right of the body, the velocity becomes
				// (-5, 5).
				impactPoint = KickForceV2;
				impactPoint.x = ((!(leg.baseTransform.position.x > rb.position.x)) ? impactPoint.x : (0f - impactPoint.x));
				rb.velocity = impactPoint;
			}
		}
		if (ShouldAddTorque)
		{
			// The torque sign follows the leg's side. A leg to the right gives +torqueForce; a leg
			// to the left or level gives -torqueForce.
			rb.AddTorque((!(leg.baseTransform.position.x > selfTransform.position.x)) ? (0f - torqueForce) : torqueForce, ForceMode2D.Impulse);
		}
		if (UseAutoJuicer)
		{
			switch (juiceType)
			{
			case AutoJuicer.AnimationTypes.POSITION:
				autoJuicer.Launch_Position(juiceMagnitude, juiceDuration, juiceEasing);
				break;
			case AutoJuicer.AnimationTypes.ROTATION:
				autoJuicer.Launch_Rotation(juiceMagnitude, juiceDuration, juiceEasing);
				break;
			case AutoJuicer.AnimationTypes.SCALE:
				autoJuicer.Launch_Scale(juiceMagnitude, juiceDuration, juiceEasing);
				break;
			case AutoJuicer.AnimationTypes.SHAKE:
				autoJuicer.Launch_Shake(juiceMagnitude, juiceDuration, juiceEasing);
				break;
			case AutoJuicer.AnimationTypes.WIGGLE:
				autoJuicer.Launch_Wiggle(juiceMagnitude, juiceSpeedMultiplier, juiceDuration, juiceEasing);
				break;
			case AutoJuicer.AnimationTypes.JUMP_POS:
				autoJuicer.Launch_PosJump(juiceMagnitude, juiceDuration);
				break;
			case AutoJuicer.AnimationTypes.CONST_SHAKE:
				autoJuicer.Launch_ConstantShake(juiceMagnitude);
				break;
			default:
				// Any other animation type falls back to fixed wiggle values rather than the
				// configured ones.
				autoJuicer.Launch_Wiggle(0.05f, 0.05f, 1f, 0.5f, AutoJuicer.EasingTypes.LINEAR);
				break;
			}
		}
	}

	/// <summary>
	/// Enter and exit keep KickDetector pools in step with overlap. Colliders without a
	/// KickDetector are ignored.
	/// </summary>
	public void OnTriggerEnter2D(Collider2D collision)
	{
		KickDetector component = collision.GetComponent<KickDetector>();
		if (!(component == null))
		{
			component.RegisterKickModule(this);
		}
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		KickDetector component = collision.GetComponent<KickDetector>();
		if (!(component == null))
		{
			component.UnregisterKickModule(this);
		}
	}
}
