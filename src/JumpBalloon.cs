/*
 * Bounces the player character only when its body is above the balloon mesh and falling faster
 * than 1 unit per second, then wiggles the balloon.
 */
using UnityEngine;

public class JumpBalloon : MonoBehaviour 
{
    public float jumpPower;
    public Transform meshTransform;
    public AutoJuicer autoJuicer;


    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.collider.IsPiku()) return;

        if (LevelSpecific.S.lastAskedPiku.bodyRb.position.y < meshTransform.position.y) return;
        if (LevelSpecific.S.lastAskedPiku.bodyRb.velocity.y > -1.0f) return;

        LevelSpecific.S.lastAskedPiku.Jump(jumpPower, false, NPC.movementEnum.None);

        autoJuicer.Launch_Wiggle(0.25f, 0.25f, 1f, 0.5f, AutoJuicer.EasingTypes.LINEAR);
        enabled = true;
    }
}
