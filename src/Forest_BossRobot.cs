/*
 * Drives the boss robot's animator and its audiovisual feedback. The manager starts strikes
 * through the LaunchAttack methods and reads back isAttacking, which each launch sets and only
 * FinishAttack clears. It also calls LaunchHit and Destroy. The remaining public methods cover saw
 * sounds and particles, ground impacts, clue sounds, explosions, screen shakes and controller
 * rumble, and they share the looping saw sound handle and two looping rumble instances.
 */
using Pikuniku.Rumble;
using UnityEngine;

public class Forest_BossRobot : MonoBehaviour
{
    public Animator animator;

    const string TriggerSaw_Left_STRING = "SAW_LEFT";
    const string TriggerSaw_Right_STRING = "SAW_RIGHT";
    const string TriggerSaw_LeftS_STRING = "SAWS_LEFT";
    const string TriggerSaw_RightS_STRING = "SAWS_RIGHT";
    const string TriggerHit_STRING = "HIT";
    const string TriggerDestroyed_STRING = "DESTROY";
    /// <summary>
    /// The trigger hashes are filled in Start, so attacks, hits and Destroy should only be called
    /// after Start has run.
    /// </summary>
    int TriggerDestroyed;

    int TriggerSaw_Left;
    int TriggerSaw_Right;
    int TriggerSaw_LeftS;
    int TriggerSaw_RightS;
    int TriggerHit;

    public PikuCamera pikuCam;
    public CircleCollider2D sawCollider;

    public RumbleAsset Rumble_SawHitGround;
    public RumbleAsset Rumble_FinalExplosion;
    public RumbleAsset Rumble_BeforeExplosion;
    public RumbleAsset Rumble_RobotHit;

    public SFX_Object SFX_MiniExplosion;
    public SFX_Object SFX_FinalExplosion;
    
    public SFX_Object SFX_SawHitGround;
    public SFX_Object SFX_SawLoop;

    public ParticleSystem Particles_Left;
    public ParticleSystem Particles_Right;

    public AutoJuicer autoJuicer;

    public Transform transform_SFXPos;
    public Transform transform_sawPos;

    public SFX_Object SFX_OnClue;
    public SFX_Object SFX_SawDescend;

    /// <summary>
    /// Holds the single looping saw sound, so that a later stop call can find it.
    /// </summary>
    SoundSystem_SFXPlayer SP_Saw;


    public void Launch_SawDescend() {
        GameManager.SoundSystem.PlayW_SFX(SFX_SawDescend, transform_sawPos);
    }
    public void Launch_SawLoop() {
        // Any loop still playing is stopped first, so saw sounds never stack.
        if (SP_Saw) SP_Saw.Stop();
        SP_Saw = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_SawLoop, transform_sawPos);
    }

    public void Stop_SawLoop() {
        if (!SP_Saw) return;
        SP_Saw.Stop();
        SP_Saw = null;
    }

    /// <summary>
    /// Each particle start or stop on either side is paired with starting or stopping the saw loop.
    /// </summary>
    public void LaunchParticles_Left() {
        Particles_Left.Play();
        Launch_SawLoop();
    }
    public void StopParticles_Left()
    {
        Particles_Left.Stop();
        Stop_SawLoop();
    }
    public void LaunchParticles_Right()
    {
        Launch_SawLoop();
        Particles_Right.Play();
    }
    public void StopParticles_Right()
    {
        Stop_SawLoop();
        Particles_Right.Stop();
    }
    public void Start()
    {
        TriggerSaw_Left = Animator.StringToHash(TriggerSaw_Left_STRING);
        TriggerSaw_Right = Animator.StringToHash(TriggerSaw_Right_STRING);

        TriggerSaw_LeftS = Animator.StringToHash(TriggerSaw_LeftS_STRING);
        TriggerSaw_RightS = Animator.StringToHash(TriggerSaw_RightS_STRING);

        TriggerHit = Animator.StringToHash(TriggerHit_STRING);

        TriggerDestroyed = Animator.StringToHash(TriggerDestroyed_STRING);
    }

    /// <summary>
    /// Read by the manager's per-frame wait loop. A strike is only over for it once FinishAttack
    /// runs.
    /// </summary>
    [ReadOnly]
    public bool isAttacking;
    public void LaunchAttack_Left()
    {
        isAttacking = true;
        animator.SetTrigger(TriggerSaw_Left);
    }
    public void LaunchAttack_Right()
    {
        isAttacking = true;
        animator.SetTrigger(TriggerSaw_Right);

    }
    public void LaunchAttack_LeftS()
    {
        isAttacking = true;
        animator.SetTrigger(TriggerSaw_LeftS);
    }
    public void LaunchAttack_RightS()
    {
        isAttacking = true;
        animator.SetTrigger(TriggerSaw_RightS);

    }

    public void Destroy()
    {
        animator.SetTrigger(TriggerDestroyed);
    }

    public Transform transform_clueLeft;
    public Transform transform_clueRight;
    public void LaunchClue_Left() {
        GameManager.SoundSystem.PlayW_SFX(SFX_OnClue, transform_clueLeft.position);
    }
    public void LaunchClue_Right()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_OnClue, transform_clueRight.position);
    }
    /// <summary>
    /// The only place that clears isAttacking. Without this call, the manager's wait loop never
    /// ends.
    /// </summary>
    public void FinishAttack()
    {
        isAttacking = false;
    }

    public void LittleScreenshake()
    {
        pikuCam.Shake(0.2f, 5f);
    }

    public void LaunchHit()
    {
        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_RobotHit, 0.1f);
        animator.SetTrigger(TriggerHit);
        // Wiggles the scale by 0.1 per axis for one second, on top of the hit animation.
        autoJuicer.Launch_Wiggle(Vector3.one * 0.1f, 1f, 0.5f, AutoJuicer.EasingTypes.LINEAR);
    }

    RumbleInstance rumbleInstance_final;
    public void StartFinalRumble()
    {
        // The instance is stored so that Launch_FinalExplosion can stop this looping rumble.
        rumbleInstance_final = PlayerManager.S.GetPlayer(0).Vibrate_Loop(Rumble_BeforeExplosion);
    }
    public void Launch_MiniExplosion()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_MiniExplosion, transform_SFXPos.position);
        LevelSpecific.S.PikuCam.Shake(0.2f, 1.75f);
    }
    public void Launch_FinalExplosion()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_FinalExplosion, transform_SFXPos.position);
        // Relies on StartFinalRumble having run, since it stops the instance stored there.
        rumbleInstance_final.Stop();
        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_FinalExplosion, 0.8f);
        LevelSpecific.S.PikuCam.Shake(0.6f, 2.5f);
    }

    public void OnSawHitGround()
    {
        Rumble_SawOnGround();
        LevelSpecific.S.PikuCam.Shake(0.2f, 2f);

        // The ground-hit sound is optional and plays at the saw collider's center.
        if (SFX_SawHitGround) GameManager.SoundSystem.PlayW_SFX(SFX_SawHitGround, sawCollider.bounds.center);
    }

	public void Rumble_SawOnGround()
	{
        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_SawHitGround, 0.1f);
    }

    [Space]
	public RumbleAsset rumble_saw;
    RumbleInstance rumbleInst;
	public void LaunchRumble()
	{
		rumbleInst = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_saw);
	}
	
	
	
	public void StopRumble()
	{
		// Safe to call when no rumble is running, and it clears the handle so that a repeat call
		// does nothing.
		if(rumbleInst != null) rumbleInst.Stop();
		rumbleInst = null;
	}
}
