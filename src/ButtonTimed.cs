/*
 * Runs a kick-activated button that stays on for a set number of timed intervals and then switches
 * itself off. A kick reaches OnKicked only while RESTING; Pushed turns the button on and
 * OnPush_Animation resets the counters and re-enables the component. FixedUpdate then steps a
 * state machine: PUSHING slides the body in over AnimationDuration, WAITING counts intervals,
 * UNPUSHED slides it back, and RESTING disables the component again. UpdateIntervals is the only
 * code that advances the interval count, and it is shared by PUSHING and WAITING.
 */
using UnityEngine;

public class ButtonTimed : BaseButton
{
    public enum TimedButtonState
    {
        RESTING,
        PUSHING,
        WAITING,
        UNPUSHED
    }
    /// <summary>
    /// Seconds accumulated toward the current interval; reset to 0 each time an interval completes.
    /// </summary>
    private float CurrentIntervalTime;
    private int CurrentIntervalCount;
    public float IntervalDuration = 1f;
    /// <summary>
    /// With the defaults (1 s × 5) the button stays on roughly five seconds, counted from the push.
    /// </summary>
    public int IntervalCount = 5;
    private float AnimationDuration = 0.5f;
    private float AnimationCurrentTime;
    public Transform selfTransform;
    public Transform buttonTransform;
    public Rigidbody2D rb;
    public KickModule km;
    public SFX_Object SFX_Pushed;
    public SFX_Object SFX_IntervalDone;
    public SFX_Object SFX_NextInterval;
    public Vector3 normalPosition = new Vector3(-0.375f, 0, 0.1f);
    public Vector3 pushedPosition = new Vector3(0.1f, 0, 0.1f);
    /// <summary>
    /// Only RESTING accepts a kick, so kicks during a cycle neither restart nor extend it.
    /// </summary>
    private TimedButtonState CurrentState = TimedButtonState.RESTING;
    protected override void Start()
    {
        base.Start();
        km.Event_Kicked += new System.Action<NPC, Vector2, Vector2>(OnKicked);
    }
    private void OnKicked(NPC npc, Vector2 point, Vector2 direction)
    {
        if (!canBeActivated)
            return;
        if (CurrentState != TimedButtonState.RESTING)
            return;
        Pushed();
    }
    private void Pushed(bool instant = false)
    {
        TurnIt_ON(instant);
        OnPush_Animation(instant);
    }
    /// <summary>
    /// Clears all timers so each push starts a full cycle; re-enabling matters because RESTING
    /// disables the component, which stops FixedUpdate.
    /// </summary>
    protected override void OnPush_Animation(bool instant = false)
    {
        CurrentIntervalTime = 0;
        CurrentIntervalCount = 0;
        AnimationCurrentTime = 0;
        CurrentState = TimedButtonState.PUSHING;
        this.enabled = true;
    }
    private void FixedUpdate()
    {
        switch (CurrentState)
        {
            case TimedButtonState.RESTING:
                CurrentIntervalCount = 0;
                CurrentIntervalTime = 0;
                AnimationCurrentTime = 0;
                // Turning the component off stops FixedUpdate until the next push.
                this.enabled = false;
                break;
            case TimedButtonState.PUSHING:
                if (AnimationCurrentTime >= AnimationDuration)
                {
                    rb.MovePosition(selfTransform.TransformPoint(pushedPosition));
                    CurrentState = TimedButtonState.WAITING;
                    AnimationCurrentTime = 0;
                }
                else
                {
                    // Positions are local to selfTransform; at 0.25 s of 0.5 s the factor is 0.5,
                    // halfway between normal and pushed.
                    rb.MovePosition(selfTransform.TransformPoint(Vector3.Lerp(normalPosition, pushedPosition, AnimationCurrentTime / AnimationDuration)));
                    // MoveTowards clamps at AnimationDuration, so the >= check above is reached
                    // exactly.
                    AnimationCurrentTime = Mathf.MoveTowards(AnimationCurrentTime, AnimationDuration, Time.fixedDeltaTime);
                    // Intervals also count during the slide-in, so the on time is measured from
                    // the push rather than from the end of the animation.
                    UpdateIntervals();
                }
                break;
            case TimedButtonState.WAITING:
                // If IntervalCount is 0, the first WAITING step already reports completion.
                if (UpdateIntervals())
                {
                    if (SFX_IntervalDone)
                        GameManager.SoundSystem.PlayW_SFX(SFX_IntervalDone);

                    // The timer is reused for the slide-out, so it must restart at 0.
                    AnimationCurrentTime = 0;
                    TurnIt_OFF();
                    CurrentState = TimedButtonState.UNPUSHED;
                }
                break;
            case TimedButtonState.UNPUSHED:
                if (AnimationCurrentTime >= AnimationDuration)
                {
                    rb.MovePosition(selfTransform.TransformPoint(normalPosition));
                    CurrentState = TimedButtonState.RESTING;
                }
                else
                {
                    rb.MovePosition(selfTransform.TransformPoint(Vector3.Lerp(pushedPosition, normalPosition, AnimationCurrentTime / AnimationDuration)));
                    AnimationCurrentTime = Mathf.MoveTowards(AnimationCurrentTime, AnimationDuration, Time.fixedDeltaTime);
                }
                break;
        }
    }
    private bool UpdateIntervals()
    {
        // Checked before adding time, so once the count is reached every further call returns true
        // without changing anything.
        bool UpdateComplete = CurrentIntervalCount == IntervalCount;
        if (UpdateComplete)
            return true;
        CurrentIntervalTime += Time.fixedDeltaTime;
        if (CurrentIntervalTime >= IntervalDuration)
        {
            CurrentIntervalCount++;
            // Leftover time past IntervalDuration is dropped rather than carried into the next
            // interval.
            CurrentIntervalTime = 0;
            if (SFX_NextInterval)
                GameManager.SoundSystem.PlayW_SFX(SFX_NextInterval);
        }
        return false;
    }
}
