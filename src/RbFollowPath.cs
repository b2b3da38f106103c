/*
 * Moves a Rigidbody2D along a PathBase. Each physics step it sets the velocity that closes the gap
 * to the path point at curve.Evaluate(Progress), plus offset. FixedUpdate moves Progress between 0
 * and 1, one full pass per duration seconds. When Progress passes an end, OnEnding plays sounds
 * and may start a cooldown, then NoCooldownEnding applies followMode: reflect and reverse, wrap
 * with a teleport, or stop once the body sits on the end point. The two ONSTEP modes keep the
 * component disabled until the SpecialPlatform raises ActivationEvent, and Start saves the
 * starting end and direction for Reset.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;

public class RbFollowPath : MonoBehaviour
{
    public enum PathModeEnum
    {
        ONCE,
        PINGPONG,
        PINGPONG_ONSTEP,
        LOOP,
        ONCE_ONSTEP
    }

    [Space]
    public PathModeEnum followMode = PathModeEnum.PINGPONG;

    /// <summary>
    /// Normalised position along the path, normally 0 to 1. FixedUpdate lets it overshoot slightly
    /// before an ending folds it back.
    /// </summary>
    [A_ProgressBar]
    public float Progress;

    [Space]
    public Rigidbody2D rb;

    public PathBase path;

    [Space]
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// Seconds of physics time for one pass from 0 to 1. The default of 1000 adds fixedDeltaTime /
    /// 1000 per step.
    /// </summary>
    public float duration = 1000f;

    [EnableIf("followMode", PathModeEnum.PINGPONG_ONSTEP)]
    public SpecialPlatform specialPlatform;

    /// <summary>
    /// When above zero, each ending holds Progress for this many seconds before followMode is
    /// applied.
    /// </summary>
    public float CooldownDuration = 0.0f;

    public float Precision = 3f;

    public Vector2 offset = Vector2.zero;

    /// <summary>
    /// True from the moment an end is passed until NoCooldownEnding restarts motion. While it stays
    /// true and no cooldown runs, FixedUpdate calls NoCooldownEnding again every step.
    /// </summary>
    [FoldoutGroup("Don't touch this")]
    public bool isDone = false;

    bool isCoolingDown = default;

    float CurrentCooldown = default;

    [FoldoutGroup("Don't touch this")]
    public bool goingForward = true;

    // Additionnal functions

    public Action<float, bool> OnUpdate, OnLateUpdate;

    // Reset

    float LerpOnStart;
    /// <summary>
    /// Saved in Start for Reset. LerpOnStart is Progress cut down to an int, so a start value of
    /// 0.7 is restored as 0. PINGPONG_ONSTEP also reads it to choose the end to rest at.
    /// </summary>
    bool goingForwardOnStart;

    // Sound

    [Space]
    public bool withSound;
    [ShowIf("withSound")]
    public SFX_Object SFX_OnStart;
    [ShowIf("withSound")]
    public SFX_Object SFX_OnEnd;
    [ShowIf("withSound")]
    public SFX_Object SFX_Loop;

    /// <summary>
    /// Looping sound handle created by Enable and stopped by OnEnding, Disable and Reset.
    /// </summary>
    SoundSystem_SFXPlayer SP;

    // Start

    private void Start()
    {
        LerpOnStart = (int)Progress;
        goingForwardOnStart = goingForward;

        // In both ONSTEP modes the component waits disabled, so FixedUpdate does not run, until
        // the platform event calls EnableOnStep.
        if (followMode == PathModeEnum.PINGPONG_ONSTEP || followMode == PathModeEnum.ONCE_ONSTEP)
        {
            specialPlatform.ActivationEvent += EnableOnStep;
            if (enabled) { enabled = false; }
        }
    }

    /// <summary>
    /// Unlike Enable, this re-enables without playing start sounds or touching the cooldown.
    /// </summary>
    void EnableOnStep(NPC npc)
    {
        enabled = true;
    }

    private void OnDestroy()
    {
        // Unsubscribes so the platform stops calling into this component once it is destroyed.
        if (specialPlatform) { specialPlatform.ActivationEvent -= EnableOnStep; }
    }

    // Updates

    public void Update()
    {
        // Passes the current Progress and direction to outside listeners every frame. LateUpdate
        // does the same for OnLateUpdate.
        if (OnUpdate != null)
            OnUpdate(Progress, goingForward);
    }

    public void LateUpdate()
    {
        if (OnLateUpdate == null) { return; }
        OnLateUpdate(Progress, goingForward);
    }

    /// <summary>
    /// The velocity is the gap to the target point divided by fixedDeltaTime, so the body would
    /// cover it in exactly one step. A 0.1 unit gap with a 0.02 s step gives 5 units per second.
    /// Steering continues during an ending or cooldown because only Progress is frozen.
    /// </summary>
    public void FixedUpdate()
    {
        //Calcul de la vélocité du rb physique

        if (goingForward)
        { rb.velocity = ((Vector2)path.GetPoint(curve.Evaluate(Progress)) + offset - rb.position) * (1 / Time.fixedDeltaTime); }
        else
        { rb.velocity = ((Vector2)path.GetPoint(curve.Evaluate(Progress)) + offset - rb.position) * (1 / Time.fixedDeltaTime); }

        // Calcul du temps passé à parcourir le path

        if (isDone)
        {
            if (isCoolingDown)
            {
                // Cooldown time counts up in physics steps. Once it reaches CooldownDuration, the
                // ending is applied on that same step.
                CurrentCooldown += Time.fixedDeltaTime;
                if (CurrentCooldown >= CooldownDuration)
                {
                    isCoolingDown = false;
                    NoCooldownEnding();
                }
            }
            else
            {
                NoCooldownEnding();
            }
        }
        else
        {
            if (goingForward)
            {
                // Example: with fixedDeltaTime 0.02 and duration 2, each step adds 0.01, so
                // Progress passes 1 after about 100 steps.
                Progress += Time.fixedDeltaTime / duration;
                // The strict comparison lets Progress end slightly past 1 or below 0, and the
                // ending logic uses that overshoot.
                if (Progress > 1f) { OnEnding(); }
            }
            else
            {
                Progress -= Time.fixedDeltaTime / duration;
                if (Progress < 0f) { OnEnding(); }
            }
        }
    }

    public void OnEnding()
    {
        if (withSound)
        {
            if (SP) { SP.Stop(); }
            GameManager.SoundSystem.PlayW_SFX(SFX_OnEnd, rb.position);
        }

        // Setting isDone stops Progress from moving while the ending or cooldown is pending.
        isDone = true;
        if (CooldownDuration > 0)
        {
            CooldownEnding();
        }
        else
        {
            NoCooldownEnding();
        }
    }

    public void CooldownEnding()
    {
        isCoolingDown = true;
        CurrentCooldown = 0;
    }

    public void NoCooldownEnding()
    {
        switch (followMode)
        {
            case PathModeEnum.PINGPONG:
                // The overshoot is mirrored back inside the range before the direction flips: 1.03
                // becomes 0.97 and -0.02 becomes 0.02.
                Progress = Progress >= 1f ? 2 - Progress : -Progress;
                goingForward = !goingForward;
                if (withSound)
                {
                    GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, rb.position);
                }

                isDone = false;
                break;
            case PathModeEnum.PINGPONG_ONSTEP:
                // The platform rests only at the end it started from (0 if LerpOnStart is 0,
                // otherwise 1) and only when no NPC is on the platform. At the other end, or with
                // an NPC present, it bounces as in PINGPONG.
                if ((LerpOnStart == 0 ? Progress <= 0 : Progress >= 1) && !specialPlatform.hasNPCOnIt)
                {
                    // Disabling waits until the body is within 0.05 of the end point. Until then
                    // isDone stays true and the check repeats the next physics step.
                    if (MathHelpers.ApproximateVector2(rb.position, path.GetPoint(Progress) + offset, 0.05f))
                    {
                        Disable();
                    }
                }
                else
                {
                    Progress = Progress >= 1f ? 2 - Progress : -Progress;
                    goingForward = !goingForward;
                    if (withSound)
                    {
                        GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, rb.position);
                    }

                    isDone = false;
                }
                break;
            case PathModeEnum.LOOP:
                // Wraps to the opposite end and teleports there through InstantPosition, which
                // also zeroes velocity and clears isDone.
                Progress = Progress >= 1f ? 0 : 1;
                InstantPosition(Progress, goingForward);
                if (withSound)
                {
                    GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, rb.position);
                }

                isDone = false;
                break;
            case PathModeEnum.ONCE:
            case PathModeEnum.ONCE_ONSTEP:
                // ONCE and ONCE_ONSTEP stop at whichever end was reached, using the same 0.05
                // closeness test. They never reverse.
                if (MathHelpers.ApproximateVector2(rb.position, path.GetPoint(Progress) + offset, 0.05f))
                {
                    Disable();
                }
                break;
        }
    }

    [Button(ButtonSizes.Medium)]
    public void PutRbOnStart()
    {
        Vector3 tempV3 = path.GetPoint(Progress) + offset;
        // Keeps the transform's current z while taking x and y from the path point.
        tempV3.z = rb.transform.position.z;
        // At runtime the Rigidbody2D position is set. In the editor only the transform is moved.
        if (Application.isPlaying)
        {
            rb.position = tempV3;
        }
        else { rb.transform.position = tempV3; }
    }

    [Button(ButtonSizes.Medium)]
    public void SwitchEnd()
    {
        goingForward = !goingForward;
        // Swaps which end counts as the start: 0.25 going forward becomes 0.75 going backward. The
        // body is then moved to that point.
        Progress = 1f - Progress;
        PutRbOnStart();
    }

    public void Disable()
    {
        if (withSound)
        {
            if (SP) { SP.Stop(); }
            SP = null;
        }

        // Turning the component off stops FixedUpdate, so velocity is zeroed and the body is moved
        // onto the exact current path point.
        enabled = false;
        rb.velocity = Vector2.zero;
        rb.MovePosition(path.GetPoint(Progress) + offset);
    }

    [Button]
    public void Enable(bool killCooldown = true)
    {
        if (withSound)
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, rb.position);
            SP = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Loop, rb.transform);
        }


        enabled = true;
        if (killCooldown)
        {
            // Setting the counter to the full duration makes an active cooldown finish on the next
            // physics step.
            CurrentCooldown = CooldownDuration;
        }
    }

    public void InstantPosition(float progress, bool goingForward)
    {
        rb.velocity = Vector2.zero;
        Progress = progress;
        this.goingForward = goingForward;
        // Sets the position directly instead of steering by velocity in FixedUpdate. Clearing
        // isDone then lets motion go on from the new Progress.
        rb.position = path.GetPoint(progress) + offset;
        isDone = false;
    }

    public void SwitchDirection(bool goingForward)
    {
        this.goingForward = goingForward;
        // Clearing isDone makes Progress move again from its current value in the new direction.
        isDone = false;
    }

    public void SwitchMode(PathModeEnum mode)
    {
        followMode = mode;
    }

    /// <summary>
    /// Restores the values saved in Start, puts the body on that point, resets the cooldown counter
    /// and silences any loop sound.
    /// </summary>
    public void Reset()
    {
        isDone = false;
        Progress = LerpOnStart;
        PutRbOnStart();
        rb.velocity = Vector2.zero;
        goingForward = goingForwardOnStart;
        isCoolingDown = false;
        CurrentCooldown = CooldownDuration;
        if (withSound)
        {
            if (SP) { SP.Stop(); }
            SP = null;
        }

        if (followMode == PathModeEnum.PINGPONG_ONSTEP || followMode == PathModeEnum.ONCE_ONSTEP)
        {
            // Removing before adding leaves this handler subscribed exactly once, however many
            // times Reset runs.
            specialPlatform.ActivationEvent -= EnableOnStep;
            specialPlatform.ActivationEvent += EnableOnStep;
            if (enabled) { enabled = false; }
        }
    }
}
