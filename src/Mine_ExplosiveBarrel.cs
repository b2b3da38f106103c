/*
 * Barrel that explodes when its button fires, either at once or after a fuse burns out. Its
 * exploded state can be saved under a puzzle ID and restored without effects. The component is
 * enabled only while the fuse burns and for a camera cooldown afterwards. Update first waits for
 * fuse.isDone and calls Explode. It then waits until camDeleteTargetTime to drop the barrel as a
 * camera target and disable itself.
 */
using Pikuniku.Persistence;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class Mine_ExplosiveBarrel : ActivableByButton
{
	[ReadOnly]
	public bool hasExploded;

	[Space]
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;

	public Mesh mesh_intact;
	public Mesh mesh_exploded;

	public Collider2D collido;
	public ParticleSystem particles_explosion;
	public ParticleSystem particles_smoke;

	public bool fullyDisappear;

	[Space]
	public bool withFuse;
	[ShowIf("withFuse",true)]
	public Fuse fuse;

	[Space]
	public SFX_Object SFX_Explosion;

	[Space]
	public bool ShouldBeSaved;
	[ShowIf("ShouldBeSaved",true)]
	[ReadOnly]
	public int PuzzleID;
	
	[Button(ButtonSizes.Small)]
	[ShowIf("ShouldBeSaved",true)]
	public void SetNewID()
	{
		// Editor button that assigns a fresh ID, so each saved barrel stores its state under its
		// own key.
		PuzzleID = BelmeLia.GetRandomID();
	}

	void Start()
	{
		if (button)
		{
			button.Event_ON += SetupExplosion;
		}

		// A saved explosion overrides the inspector value before the check below.
		if (ShouldBeSaved)
		{
			hasExploded = DataManager.GetPuzzle(PuzzleID);
		}

		if (hasExploded)
		{
			// InstantExplode plays no effects and writes no save, since it only restores a state
			// that already happened.
			InstantExplode();
		}
		else
		{
			this.enabled = false;
		}
	}
	
	public void LaunchFuse()
	{
		// In single-player the camera also frames the barrel while the fuse burns; Update removes
		// it after the explosion.
		if (GameManager.CurrentPlayMode == PlayMode.SinglePlayer)
		{
			PikuCamera_SinglePlayer.S.AddTarget(this.transform);
		}

		fuse.Launch();

		this.enabled = true;
	}

	private float camDeleteTargetTime;
	public float camCooldownAfterExplosion = 1.5f;

	void Update()
	{
		if (!hasExploded)
		{
			if (fuse.isDone)
			{
				Explode();
			}
		}
		else
		{
			if (Time.time >= camDeleteTargetTime)
			{
				if (GameManager.CurrentPlayMode == PlayMode.SinglePlayer)
				{
					PikuCamera_SinglePlayer.S.RemoveTarget(this.transform);
				}

				this.enabled = false;
			}
		}
	}

	public void SetupExplosion(bool instant)
	{
		if (hasExploded) return;
		// An enabled barrel already has a fuse burning, so repeated button presses cannot relaunch
		// it.
		if (this.enabled) return;

		if (withFuse)
		{
			LaunchFuse();
		}
		else
		{
			Explode();
		}
	}

	public RumbleAsset rumble_onExplode;
	public UnityEvent callback;
	[ButtonAttribute(ButtonSizes.Medium)]
	public void Explode()
	{
		// With fullyDisappear the mesh is hidden and no particles play; otherwise the mesh swaps
		// to the exploded version with explosion and smoke particles.
		if (fullyDisappear)
		{
			meshRenderer.enabled = false;
		}
		else
		{
			meshFilter.sharedMesh = mesh_exploded;
			particles_explosion.Play();
			particles_smoke.Play();
		}
		
		collido.enabled = false;
		hasExploded = true;

		PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_onExplode,0.15f);

		LevelSpecific.S.PikuCam.Shake(1,2);

		if (SFX_Explosion)
		{
			GameManager.SoundSystem.PlayW_SFX(SFX_Explosion, transform.position);
		}

		if (callback != null)
		{
			callback.Invoke();
		}

		if (ShouldBeSaved)
		{
			DataManager.SetPuzzle(PuzzleID, hasExploded);
		}

		// With the default 1.5 s cooldown, an explosion at Time.time 10 drops the camera target at
		// 11.5.
		camDeleteTargetTime = Time.time + camCooldownAfterExplosion;
	}

	public UnityEvent callback_instant;
	public void InstantExplode()
	{
		// Unlike Explode, this hides the mesh whatever fullyDisappear says, and runs
		// callback_instant instead of callback.
		meshRenderer.enabled = false;
		collido.enabled = false;

		if (callback_instant != null)
		{
			callback_instant.Invoke();
		}

		if (withFuse)
		{
			fuse.InstantEnd();
		}
	}
}
