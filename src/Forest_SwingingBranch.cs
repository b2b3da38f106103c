/*
 * Makes a branch bend down when someone steps on it and then whip back up, throwing whoever is
 * standing on it. The SpecialPlatform's events set a flag for each character, and the first
 * arrival calls Launch, which restarts the bend and enables the component. FixedUpdate then drives
 * the rigidbody through two phases. First it bends by angular velocity toward a curve-driven
 * angle; then it swings back by MoveRotation along EaseOutBack, throwing riders at jumpKey of the
 * swing. Finally it settles back to 0 and disables itself.
 */
using UnityEngine;
using Pikuniku.Rumble;

public class Forest_SwingingBranch : MonoBehaviour
{
    public Rigidbody2D rb;
    public float TargetRotation;

    public float Precision = 3.0f;
    public float bendDuration = 0.25f;
    public float swingDuration = 0.75f;
    public float bendAngle = -15.0f;
    public float swingAngle = 25.0f;
    public float jumpForce = 10.0f;
    /// <summary>
    /// Fraction of the swing, from 0 to 1, at which riders are thrown: 0.1 with swingDuration 0.75
    /// is about 0.075 s into the swing.
    /// </summary>
    public float jumpKey = 0.1f;
    public SpecialPlatform sp;
    public AnimationCurve BendCurve;
    public AnimationCurve SwingCurve;
    public bool isBending;
    private float bendTime;
    private float swingTime;
    private bool hasJumped;

    public SFX_Object SFX_Swing;
    public SFX_Object SFX_Bend;

    public RumbleAsset Rumble_Bend;
    public RumbleAsset Rumble_Swing;

    public bool isPikuOnIt, isNikuOnIt;

    public void FixedUpdate()
    {
        if (isBending)
        {
            float lerp = bendTime / bendDuration;
            TargetRotation = Mathf.Lerp(0.0f, bendAngle, BendCurve.Evaluate(lerp));
            // Angular velocity is proportional to the angle gap, so the body is pulled toward the
            // target rather than set there: Precision 3 with a 15 degree gap gives 45 degrees per
            // second.
            rb.angularVelocity = (TargetRotation - rb.rotation) * Precision;

            if (bendTime < bendDuration)
            {
                bendTime = Mathf.MoveTowards(bendTime, bendDuration, Time.fixedDeltaTime);
            }
            else
            {
                // Once the bend is complete, the swing sound plays and the swing phase starts from
                // time 0.
                GameManager.SoundSystem.PlayW_SFX(SFX_Swing, rb.position, 1.0f);

                swingTime = 0.0f;
                isBending = false;
            }
        }
        else
        {
            float lerp = swingTime / swingDuration;

            if (lerp < 1.0f)
            {
                if (!hasJumped)
                {
                    if (lerp >= jumpKey)
                    {
                        hasJumped = true;
                        MakeItJump();
                    }
                }

                // EaseOutBack from bendAngle to 0 passes beyond level before coming back, which
                // gives the whip its overshoot.
                TargetRotation = EasingFunction.EaseOutBack(bendAngle, 0.0f, lerp);
                rb.MoveRotation(TargetRotation);

                swingTime = Mathf.MoveTowards(swingTime, swingDuration, Time.fixedDeltaTime);
            }
            else
            {
                TargetRotation = 0.0f;
                // After the swing, the branch stops once it is within 1 degree of level; until
                // then the same proportional pull brings it back.
                if (MathHelpers.Approximate(rb.rotation, 0.0f, 1.0f))
                {
                    Deactivate();
                }
                else
                {
                    rb.angularVelocity = (TargetRotation - rb.rotation) * Precision;
                }
            }
        }
    }

    public void Start()
    {
        sp.ActivationEvent += StepOnPlatform;
        sp.DeactivationEvent += LeavePlatform;
    }

    public void Launch(Piku piku)
    {
        PlayerManager.S.GetPlayer(piku.PlayerID).Vibrate_OneShot(Rumble_Bend, bendDuration);

        bendTime = swingTime = 0.0f;
        isBending = true;
        hasJumped = false;

        GameManager.SoundSystem.PlayW_SFX(SFX_Bend, rb.position, 1.0f);

        enabled = true;
    }

    public void MakeItJump()
    {
        // With nobody on the platform there is no one to throw.
        if (!IsOnPlatform())
            return;

        if (isPikuOnIt)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(Rumble_Swing, swingDuration);

            LevelSpecific.S.Piku.Jump(jumpForce);
            LevelSpecific.S.Piku.Act(expressionEnum.surprised, 0.3f);
            LevelSpecific.S.Piku.FX_Shake(0.075f, 0.075f, 0.2f);
        }

        // In playMode s_1b only Piku is handled; Niku is skipped here and in both platform
        // handlers.
        if (GameManager.CurrentPlayMode == NPC.playMode.s_1b)
            return;

        if (isNikuOnIt)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(Rumble_Swing, swingDuration);

            LevelSpecific.S.Niku.Jump(jumpForce);
            LevelSpecific.S.Niku.Act(expressionEnum.surprised, 0.3f);
            LevelSpecific.S.Niku.FX_Shake(0.075f, 0.075f, 0.2f);
        }
    }

    public void Deactivate()
    {
        rb.angularVelocity = 0.0f;
        rb.rotation = 0.0f;
        enabled = false;
    }

    public bool IsOnPlatform()
    {
        return isPikuOnIt || isNikuOnIt;
    }

    public void StepOnPlatform(Piku npc)
    {
        // Launch runs only if the branch was empty before this character stepped on it, so a
        // second rider does not restart the bend; the rumble goes to the arriving character's
        // player.
        if (!isPikuOnIt && !isNikuOnIt)
        {
            Launch(npc);
        }

        if (npc == LevelSpecific.S.Piku)
        {
            isPikuOnIt = true;
        }

        if (GameManager.CurrentPlayMode == NPC.playMode.s_1b)
            return;

        if (npc == LevelSpecific.S.Niku)
        {
            isNikuOnIt = true;
        }
    }

    public void LeavePlatform(Piku npc)
    {
        if (npc == LevelSpecific.S.Piku)
        {
            isPikuOnIt = false;
        }

        if (GameManager.CurrentPlayMode == NPC.playMode.s_1b)
            return;

        if (npc == LevelSpecific.S.Niku)
        {
            isNikuOnIt = false;
        }
    }
}
