/*
 * Turns a physics button on when its slider joint reaches the lower limit, and off again when it
 * reaches the upper limit. Update polls the joint each frame. A one-use button is frozen down;
 * otherwise a small upward force every half second helps it rise once nothing holds it down.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class GroundButton : BaseButton
{
    public Rigidbody2D buttonRb;
    public Transform buttonTransform;
    public Collider2D buttonCollider;
    public SliderJoint2D joint;
    [Space]
    [Header("Audio")]
    public SFX_Object SFX_ButtonPushed;

    [Space]
    public bool ignoreColliders;
    [ShowIf("ignoreColliders", true)]
    public Collider2D[] ignoredColliders;

    private float nextCheck;
    private float interval = 0.5f;

    protected override void Start()
    {
        base.Start();
        if (ignoreColliders)
        {
            for (int i = 0; i < ignoredColliders.Length; i++)
            {
                // Lets the listed colliders pass through the button without pressing it.
                Physics2D.IgnoreCollision(ignoredColliders[i], buttonCollider);
            }
        }
    }
    private void Update()
    {
        if (!isOn)
        {
            if (joint.limitState == JointLimitState2D.LowerLimit)
            {
                TurnIt_ON(false);
                GameManager.SoundSystem.PlayW_SFX(SFX_ButtonPushed, buttonTransform.position);

                if (OneUseOnly)
                {
                    // Making the body kinematic with zero velocity keeps it at the lower limit, so
                    // it never comes back up to turn off.
                    buttonRb.gravityScale = 1f;
                    buttonRb.isKinematic = true;
                    buttonRb.velocity = Vector2.zero;
                    buttonRb.angularVelocity = 0;
                }
                else
                {
                    nextCheck = Time.time + interval;
                }
            }
        }
        else
        {
            if (!OneUseOnly && Time.time > nextCheck)
            {
                // Vector2.up is a force of 1 unit, a nudge rather than a launch; a body holding
                // the button down outweighs it.
                buttonRb.AddForce(Vector2.up);
                nextCheck = Time.time + interval;
            }

            if (joint.limitState == JointLimitState2D.UpperLimit)
            {
                // Turning off is decided only by the joint's upper limit, not by the timer.
                TurnIt_OFF();
            }
        }
    }
}
