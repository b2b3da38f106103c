/*
 * When a collider passing IsPiku enters, this kills LevelSpecific.S.lastAskedPiku, optionally with
 * a sound and a respawn at teleportPoint. Teleport is a separate entry point that only moves Piku
 * with a puff effect, and does nothing without a teleport point.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class KillTrigger : MonoBehaviour
{
	public bool ShouldTeleport = true;

	[ShowIf("ShouldTeleport", true)]
	public Transform teleportPoint;

	[ShowIf("ShouldTeleport", true)]
	public bool ForceGround;

	[Space]
	public bool WithSFX;

	[ShowIf("WithSFX", true)]
	public SFX_Object SFX_OnKill;

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.IsPiku())
		{
			Kill(LevelSpecific.S.lastAskedPiku);
		}
	}

	public void Kill(Piku piku)
	{
		if (WithSFX)
		{
			GameManager.SoundSystem.PlayW_SFX((SFX)SFX_OnKill, piku.bodyTransform.position, 1f);
		}
		if (ShouldTeleport)
		{
			piku.Kill(teleportPoint);
		}
		else
		{
			piku.Kill();
		}
	}

	public void Teleport(Piku piku)
	{
		if (!(teleportPoint == null))
		{
			ScreenEffects.S.LaunchPuffParticle(piku.bodyTransform.position);
			piku.Teleport(teleportPoint.position, ForceGround, true);
		}
	}
}
