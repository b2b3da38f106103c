/*
 * Drives a kick button that latches on until Reset is called. OnPushed latches the PUSHED state
 * and turns the button on; FixedUpdate eases the body toward the position for the current state
 * and then disables itself. Reset, Disable and Enable change the state and re-enable the component
 * so the body moves to match.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class SingleUseButton : BaseButton
{
    public enum SingleButtonState
    {
        PUSHED,
        UNPUSHED
    }
    public KickModule km;
    public Collider2D buttonCollider;
    public Rigidbody2D rb;
    [Space]
    [Header("Audio")]
    public SFX_Object SFX_ButtonPushed;

    public Vector3 normalPosition = new Vector3(-0.375f, 0, 0.1f);
    public Vector3 pushedPosition = new Vector3(0.1f, 0, 0.1f);

    private float CurrentLerp;
    /// <summary>
    /// Starts UNPUSHED so the first kick is accepted.
    /// </summary>
    private SingleButtonState CurrentState = SingleButtonState.UNPUSHED;
    protected override void Start()
    {
        base.Start();
        km.Event_Kicked += new System.Action<NPC, Vector2, Vector2>(OnPushed);
    }

    public void OnPushed(NPC kicker, Vector2 position, Vector2 direction)
    {
        // Repeat kicks while PUSHED are ignored, which makes the button single-use until reset.
        if (CurrentState == SingleButtonState.PUSHED)
            return;
        CurrentState = SingleButtonState.PUSHED;
        TurnIt_ON(false);
        this.enabled = true;

        GameManager.SoundSystem.PlayW_SFX(SFX_ButtonPushed);
    }
    private void FixedUpdate()
    {
        // The target is chosen from the state each step, so a state change alone redirects the
        // motion.
        var destination = (Vector2)transform.TransformPoint(CurrentState == SingleButtonState.PUSHED ? pushedPosition : normalPosition);
        // Within 0.05 units the body snaps to the target and stops updating.
        if (MathHelpers.ApproximateVector2(rb.position, destination, 0.05f))
        {
            rb.MovePosition(destination);
            this.enabled = false;
        }
        else
        {
            // Moves a fixed fraction of the remaining distance each step; with a 0.02 s step that
            // is 20%, so the motion slows as it arrives.
            rb.MovePosition(Vector2.Lerp(rb.position, destination, Time.fixedDeltaTime * 10));
        }
    }


    [Button(ButtonSizes.Medium)]
    public void Reset()
    {
        if (!isOn)
            return;
        if (CurrentState == SingleButtonState.UNPUSHED)
            return;

        if (isOn)
        {
            // isOn is also cleared here so that a later Enable is not blocked.
            TurnIt_OFF();
            isOn = false;
            CurrentState = SingleButtonState.UNPUSHED;
            this.enabled = true;
        }
    }
    public void Disable()
    {
        // Shows the pushed position without turning the button on, and OnPushed then ignores
        // kicks.
        CurrentState = SingleButtonState.PUSHED;
        this.enabled = true;
    }
    public void Enable()
    {
        // A button that is really on and pushed stays down; only Reset releases it.
        if (isOn && CurrentState == SingleButtonState.PUSHED)
            return;
        CurrentState = SingleButtonState.UNPUSHED;
        this.enabled = true;
    }
}
