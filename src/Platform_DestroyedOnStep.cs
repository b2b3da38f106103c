/*
 * A crumbling platform driven by a state machine that runs from Update. When a character steps on
 * it through SpecialPlatform's activation event, it shakes, breaks into physics pieces, fades them
 * out, waits, then grows them back. The component is disabled while resting and enabled again by a
 * step, so the machine only ticks during a cycle. All block renderers share one material instance,
 * so one color change fades every piece. Controller rumble is tracked per character and stopped
 * when that character steps off.
 */
using UnityEngine;

public class Platform_DestroyedOnStep : MonoBehaviour
{
	#region Variables
	public SpecialPlatform spm;
	public Transform selfTransform;
	public Collider2D collider;
	[ReadOnly]
	bool IsDestroyed;

	// Block
	public Rigidbody2D[] blockRb;
	public MeshRenderer[] blockRenderers;
	public Collider2D[] blockColliders;
	public Transform[] blockTransforms;
	private Material blockMat;
	/// <summary>
	/// Cached base color; only its alpha changes during the fade, and it is restored before the
	/// pieces return.
	/// </summary>
	private Color blockColor;

	[Header("Rumble")]
	public RumbleAsset Rumble_Shake;
	public RumbleAsset Rumble_Explode;
	public float Rumble_ExplodeDuration;

	// STATE MACHINE
	enum DestroyableBlockState
	{
		RESTING,
		TOBEDESTROYED,
		DESTROYED,
		FADING,
		WAITFORRETURN,
		RETURNING
	}
	private DestroyableBlockState CurrentState;
	private float CurrentTime;

	[Header("Durations")]
	public float Dur_BeforeDestroy = 0.5f;
	public float Dur_BeforeFade = 4f;
	public float Dur_Fade = 1f;
	public float Dur_BeforeReappearance = 0.5f;
	public float Dur_Respawn = 0.25f;
    public LayerMask NoPikuInside;
    /// <summary>
    /// One-slot buffer, because only whether anything overlaps matters.
    /// </summary>
    private Collider2D[] RaycastResults = new Collider2D[1];
	public SFX_Object SFX_Crumble, SFX_Break, SFX_Reappear;
    private bool Piku_ShouldRumble;
    private bool Niku_ShouldRumble;
    #endregion

    private void CustomUpdate()
	{
		switch(CurrentState)
		{
		 	case DestroyableBlockState.RESTING:
		 		// Resting disables the component, which stops Update until the next OnEnter.
		 		this.enabled = false;
		 		break;
			case DestroyableBlockState.TOBEDESTROYED:
				CurrentTime += Time.deltaTime;
				// With Dur_BeforeDestroy at 0.5, the block jitters for half a second before it
				// breaks.
				if (CurrentTime >= Dur_BeforeDestroy)
				{
					for (int i = 0; i < blockRb.Length; i++)
					{
						// Pieces are recentred from the jitter before physics takes over.
						blockTransforms[i].localPosition = Vector2.zero;
						blockRb[i].simulated = true;
						blockRb[i].bodyType = RigidbodyType2D.Dynamic;
						blockRb[i].AddForce(Random.insideUnitCircle * 1.2f, ForceMode2D.Impulse);
						blockRb[i].AddTorque(Random.Range(-10, 10), ForceMode2D.Impulse);
						blockColliders[i].enabled = true;
					}
					// CurrentTime is zeroed before the rumble calls, so the explode rumble lasts
					// the full Rumble_ExplodeDuration.
					CurrentTime = 0;
					IsDestroyed = true;
					// The solid platform collider goes off so characters fall through among the
					// pieces.
					collider.enabled = false;
					CurrentState = DestroyableBlockState.DESTROYED;
					if (Piku_ShouldRumble)
                        PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(Rumble_Explode, Rumble_ExplodeDuration - CurrentTime);
				    if (Niku_ShouldRumble)
                        PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(Rumble_Explode, Rumble_ExplodeDuration - CurrentTime);
				}
				else
				{
					for (int i = 0; i < blockTransforms.Length; i++)
					{
						blockTransforms[i].localPosition = Random.insideUnitCircle * 0.1f;
					}
				}
				break;
			case DestroyableBlockState.DESTROYED:
				CurrentTime += Time.deltaTime;
				if (CurrentTime >= Dur_BeforeFade)
				{
					CurrentState = DestroyableBlockState.FADING;
					CurrentTime = 0;
				}
				break;
			case DestroyableBlockState.FADING:
				// Alpha goes from 1 to 0 over Dur_Fade; t is read before it advances, so the last
				// frame writes alpha 0 exactly.
				float t = CurrentTime / Dur_Fade;
				if (t >= 1)
				{
					t = 1;
					CurrentTime = 0;
					CurrentState = DestroyableBlockState.WAITFORRETURN;
				}
				else
					CurrentTime += Time.deltaTime;
				
				blockColor.a = 1 - t;
				blockMat.color = blockColor;
				break;
			case DestroyableBlockState.WAITFORRETURN:
				CurrentTime += Time.deltaTime;
				if (CurrentTime >= Dur_BeforeReappearance)
				{
					CurrentTime = 0;
					CurrentState = DestroyableBlockState.RETURNING;
					GameManager.SoundSystem.PlayW_SFX(SFX_Reappear, selfTransform.position, 1.0f);
					blockColor.a = 1;
					blockMat.color = blockColor;
					for (int i = 0; i < blockRb.Length; i++)
					{
						blockColliders[i].enabled = false;
						// Pieces are frozen and shrunk to zero scale at their origin, ready to
						// grow back.
						blockRb[i].isKinematic = true;
						blockRb[i].simulated = false;
						blockTransforms[i].localEulerAngles = Vector3.zero;
						blockTransforms[i].localPosition = Vector3.zero;
						blockTransforms[i].localScale = Vector3.zero;
					}
				}
				break;
			case DestroyableBlockState.RETURNING:
				float t2 = CurrentTime / Dur_Respawn;
				if (t2 >= 1)
				{
					// If anything on the NoPikuInside layers is within 1 unit, the state is held
					// and checked again each frame before the collider is restored.
					if (Physics2D.OverlapCircleNonAlloc(selfTransform.position, 1.0f, RaycastResults, NoPikuInside) > 0)
                        return;

					IsDestroyed = false;
					CurrentTime = 0;
					collider.enabled = true;
					CurrentState = DestroyableBlockState.RESTING;
				}
				else
					CurrentTime += Time.deltaTime;

				for (int i = 0; i < blockTransforms.Length; i++)
				{
					// LerpUnclamped lets EaseOutBack overshoot past full scale before settling.
					blockTransforms[i].localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, t2));
				}
				break;
		}
	}

	public void Start()
	{
        spm.ActivationEvent += OnEnter;
        spm.DeactivationEvent += OnExit;

		this.enabled = false;
		// blockRenderers must be non-empty; the first renderer's instanced material becomes the
		// one all pieces share.
		blockMat = blockRenderers[0].material;
		blockColor = blockMat.color;
		for (int i = 0; i < blockRenderers.Length; i++)
		{
			blockRenderers[i].sharedMaterial = blockMat;
		}
	}

	public void Update()
	{
		CustomUpdate();
	}

	public void OnEnter(NPC piku)
	{
        // Niku's flag is raised only in co-op, and |= keeps it set if it already was.
        if (piku == LevelSpecific.S.Piku)
            Piku_ShouldRumble = true;
        else
            Niku_ShouldRumble |= GameManager.CurrentPlayMode == PlayMode.COOP && piku == LevelSpecific.S.Niku;

        // A second step during a running cycle doesn't restart it; only the rumble below is sent
        // again.
        if(!this.enabled)
        {
		    CurrentTime = 0;
		    CurrentState = DestroyableBlockState.TOBEDESTROYED;
			GameManager.SoundSystem.PlayW_SFX(SFX_Crumble, selfTransform, 1.0f);
		    this.enabled = true;
        }

        if (Piku_ShouldRumble)
			PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(Rumble_Shake, Dur_BeforeDestroy - CurrentTime);
		if (Niku_ShouldRumble)
			PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(Rumble_Shake, Dur_BeforeDestroy - CurrentTime);
    }

    public void OnExit(NPC piku)
    {
        // Rumble stops only for a character whose flag is set, and because of the else-if, Piku
        // stepping off never clears Niku's flag.
        if (piku == LevelSpecific.S.Piku && Piku_ShouldRumble)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).StopVibrate();
            Piku_ShouldRumble = false;
        }
        else if (piku == LevelSpecific.S.Niku && Niku_ShouldRumble)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).StopVibrate();
            Niku_ShouldRumble = false;
        }
    }
}
