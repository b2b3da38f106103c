/*
 * Reacts to Piku hitting the spikes. It shows a kick particle at the first contact, gives Piku a
 * surprised expression and plays the hit sound. It then either kills Piku, with RestartPosition as
 * the restart point, or bounces Piku up and pushes it sideways away from the spikes.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Spikes : MonoBehaviour
{
    public Collider2D collido;
    public Rigidbody2D rb;
    public float lateralForce;

    [Space]
    public bool ShouldKill;

    [ShowIf("ShouldKill", true)]
    public Transform RestartPosition;

    [ShowIf("ShouldKill", true)]
    public bool ForceGround;

    public SFX_Object SFX_OnHit;

    public float jumpForce = 5f;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.IsPiku())
        {
            // The first contact point and its normal set where the particle appears and its
            // orientation.
            ScreenEffects.S.LaunchKickParticle(collision.contacts[0].point, collision.contacts[0].normal);
            LevelSpecific.S.lastAskedPiku.Act(expressionEnum.surprised, 0.2f, false);
            GameManager.SoundSystem.PlayW_SFX(SFX_OnHit, rb.position);
            if (ShouldKill)
            {
                LevelSpecific.S.lastAskedPiku.Kill(RestartPosition);
                return;
            }


            LevelSpecific.S.lastAskedPiku.Jump(jumpForce);
            // The sign of the x difference pushes Piku away. Piku to the left gets a negative x
            // impulse. Mathf.Sign(0) returns 1, so a Piku directly above is pushed right.
            LevelSpecific.S.lastAskedPiku.bodyRb.AddForce(Vector3.right * lateralForce * Mathf.Sign(LevelSpecific.S.lastAskedPiku.bodyRb.position.x - rb.position.x), ForceMode2D.Impulse);
        }
    }
}
