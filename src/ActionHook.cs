/*
 * A hook that, while grabbed, pulls its body down from its rest position by offsetOnY and fires
 * activation partway through the pull. When released, it eases back and fires deactivation.
 * HookOnActivation arms the pull and turns on per-step updates through the base class's
 * ShouldUpdate_Custom. CustomUpdate then moves hookRb with MovePosition and raises ActivationEvent
 * or DeactivationEvent through OnActivation and OnDeactivation.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A specific Hook class aiming to start an action on player's hook, without requiring any physics implication
/// </summary>
public class ActionHook : Hook
{
    #region Potentially Refactor into HookComponent class item dependant

    public Rigidbody2D hookRb;

    /// <summary>
    /// custom_timeOnStart and custom_duration bound the current pull in fixed time;
    /// custom_lerpOnStart is how far along the pull the body already was when it started.
    /// </summary>
    private float custom_timeOnStart;
    private float custom_lerpOnStart;
    public float custom_duration;

    #endregion

    [Header("Parameters")]
    public bool OneUseOnly;

    /// <summary>
    /// Subscribers receive the instant flag; every call inside this class passes false.
    /// </summary>
    public Action<bool> ActivationEvent;
    public Action<bool> DeactivationEvent;

    bool shouldUpdate;

    [ReadOnly]
    public bool isActivated;

    public float offsetOnY = -1.5f;
    Vector2 posOnStart = Vector2.zero;
    Vector2 posOnActivation = Vector2.zero;

    Vector2 PosWhenActive = Vector2.zero;

    public float fullDuration = 1f;

    /// <summary>
    /// Called when the hook component device is active
    /// </summary>
    public void OnActivation(bool instant = false)
    {
        isActivated = true;

        ActivationEvent?.Invoke(instant);
    }
    /// <summary>
    /// Called when the hook component device is inactive
    /// </summary>
    public void OnDeactivation(bool instant = false)
    {
        isActivated = false;

        DeactivationEvent?.Invoke(instant);
    }
    #region Unity Messages
    
    public override void Start()
    {
        base.Start();

        posOnStart = hookRb.position;

        // With the default -1.5, the activated position is 1.5 units below the rest position.
        posOnActivation = posOnStart + Vector2.up * offsetOnY;

        ShouldUpdate_Custom = false;
    }

    /// <summary>
    /// Nominal case for mechanic hooking
    /// </summary>
    public override void HookOnActivation()
    {
        // Only proceeds when OnHook is exactly 1, and a one-use hook that has already fired cannot
        // be pulled again.
        if (OnHook != 1)
            return;

        if (OneUseOnly && isActivated)
            return;

        #region Update ActionHook

        custom_timeOnStart = Time.fixedTime;

        // Take into account how deep we are in the animation
        custom_lerpOnStart = Mathf.InverseLerp(posOnStart.y, posOnActivation.y, hookRb.position.y);

        // The pull resumes from the current depth with a shorter duration: rest Y 0, activated Y
        // -0.75 and current Y -0.75 give 0.5, so a fullDuration of 1 leaves 0.5 s.
        custom_duration = fullDuration - fullDuration * custom_lerpOnStart;

        #endregion

        PosWhenActive = hookRb.position;

        ShouldUpdate_Custom = true;

        enabled = true;  
    }

    protected override void CustomUpdate()
    {
        if(OnHook > 0)
        {
            if (Time.fixedTime < custom_timeOnStart + custom_duration)
            {
                // OnActivation fires once the elapsed fraction passes 0.4, before the bounce ease
                // finishes.
                var lerp = Mathf.InverseLerp(custom_timeOnStart, custom_timeOnStart + custom_duration, Time.fixedTime);

                hookRb.MovePosition(Vector2.Lerp(PosWhenActive, posOnActivation,
                    EasingFunction.EaseOutBounce(0f, 1f, lerp)));

                // Invoke "Activate" once
                if (!isActivated && lerp > 0.40f)
                {
                    OnActivation();
                }
            }
            else if (OneUseOnly)
            {
                // When the pull time is over, a one-use hook makes sure it has activated and turns
                // custom updates off, so this method no longer eases it back on release.
                if (!isActivated)
                {
                    OnActivation();
                }
                ShouldUpdate_Custom = false;
            }
            else if(!isActivated)
            {
                // A reusable hook keeps updating after the pull and activates here if it has not
                // yet.
                OnActivation();
            }

        }
        else
        {
            // Once released, each step closes five times the step length of the gap toward rest
            // (10% at 0.02 s), then snaps to rest once within 0.05 in Y and deactivates if it had activated.
            hookRb.MovePosition(Vector2.Lerp(hookRb.position, posOnStart, Time.fixedDeltaTime * 5f));
            if(MathHelpers.Approximate(hookRb.position.y, posOnStart.y, 0.05f))
            {
                hookRb.position = posOnStart;
                if (isActivated)
                    OnDeactivation();
                ShouldUpdate_Custom = false;
            }
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Draws a two-unit horizontal line one unit below the hook.
        Gizmos.DrawLine(transform.position + Vector3.left + Vector3.down, transform.position + Vector3.down + Vector3.right);
    }
    #endregion
}
