/*
 * Makes a kickable BaseButton: a kick from the left side while off switches it on, and a kick from
 * the right side while on switches it off. Kicks during an animation are ignored. FixedUpdate
 * rotates the body with a bounce ease over animation_duration, switches the button state once at
 * 75% of the way, then disables the component again.
 */
using UnityEngine;

public class Lever : BaseButton
{
    //================================================================================
    // Variables
    //================================================================================

    public KickModule km;
    public Rigidbody2D rb;
    public Collider2D collido;
    public float angle_ON;
    public float angle_OFF;
    public float animation_duration = 0.75f;
    private bool isPlaying;
    private float currentTime;
    private bool hasActivated;
    private bool onAnimation_shouldBeOn;

    [Space]
    public SFX_Object SFX_Activated;



    protected override void Start()
    {
        base.Start();
        km.Event_Kicked += OnKicked;
        // Disabled at rest, so FixedUpdate runs only during an animation.
        enabled = false;
    }


    private void OnKicked(NPC arg1, Vector2 arg2, Vector2 arg3)
    {
        // Do nothing if it's playing.
        if (isPlaying) {
            return;
        }

        // If it's off.
        if (!isOn) {
            // The kicker must stand left of the collider's left edge. With bounds from 2 to 3, a
            // kick from x 1.5 switches the lever on and one from x 2.5 does nothing.
            if (arg1.bodyRb.position.x > collido.bounds.min.x) {
                return;
            }

            LaunchAnimation(true);
        }
        else {
            if (arg1.bodyRb.position.x < collido.bounds.max.x) {
                return;
            }

            LaunchAnimation(false);
        }
    }


    private void LaunchAnimation(bool shouldBeOn = false)
    {
        isPlaying = true;
        onAnimation_shouldBeOn = shouldBeOn;
        hasActivated = false;
        currentTime = 0f;
        enabled = true;

        if (SFX_Activated) {
            GameManager.SoundSystem.PlayW_SFX(SFX_Activated, rb.position);
        }
    }


    public void FixedUpdate() 
    {
        // Create the t value for the animation.
        float t = currentTime / animation_duration;

        if (t >= 1f) {
            t = 1f;
            enabled = false;
            isPlaying = false;
        }
        else {
            currentTime += Time.fixedDeltaTime;
        }

        // Activate the thing when the thing is near the end so it looks like it really starts to move.
        if (!hasActivated && t >= 0.75f) {
            // hasActivated keeps the state change to one call per animation.
            hasActivated = true;

            if (onAnimation_shouldBeOn) {
                TurnIt_ON(false);
            }
            else {
                TurnIt_OFF(false);
            }
        }

        // Set the rotation to look like an animation.
        if (onAnimation_shouldBeOn) {
            rb.rotation = Mathf.LerpAngle(angle_OFF, angle_ON, EasingFunction.EaseOutBounce(0f, 1f, t));
        }
        else {
            rb.rotation = Mathf.LerpAngle(angle_ON, angle_OFF, EasingFunction.EaseOutBounce(0f, 1f, t));
        }
    }


    public void InstantSwitch(bool shouldBeOn)
    {
        isOn = shouldBeOn;
        // Sets state and angle directly, with no animation, sound or TurnIt_ON/OFF call.
        rb.transform.localEulerAngles = Vector3.forward * (isOn ? angle_ON : angle_OFF);
    }
}
