/*
 * Runs a bouncy bed that launches a Piku with a fixed jump force on contact and animates its
 * surface. Bounce starts the surface scale growing quickly to MaxYScale, after which Update lets
 * it sink back to 0 and disables the component. A cooldown set at each bounce blocks any new
 * bounce until it reaches 0, either by counting down one per frame or by being cleared when the
 * surface settles.
 */
using UnityEngine;

public class BouncingBed : MonoBehaviour
{
    public Transform BouncingSurface;

    bool ShouldMoveUp;

    /// <summary>
    /// Only y is animated; x and z stay at 1, and y starts flat at 0.
    /// </summary>
    Vector3 currentScale = new Vector3(1,0,1);

    int cooldown;

    public float MaxYScale = 0.2f;
    public float force = 10;

    public RumbleAsset Rumble_OnBounce;
    public float Rumble_OnBounceDuration = 0;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // A bounce in the last few frames, or one whose surface animation is still running, blocks
        // new bounces.
        if (cooldown != 0) return;

        if (collision.collider.IsPiku())
        {
            Bounce(LevelSpecific.S.lastAskedPiku);
        }
    }

    public void Bounce(Piku npc)
    {
        npc.Jump(force);
        PlayerManager.S.GetPlayer(npc.PlayerID).Vibrate_OneShot(Rumble_OnBounce, Rumble_OnBounceDuration);
        ShouldMoveUp = true;
        enabled = true;
        // Five Update frames, which keeps one landing from triggering several bounces.
        cooldown = 5;
    }

    private void Update()
    {
        if (ShouldMoveUp)
        {
            // Rises at 5 units a second, so a MaxYScale of 0.2 is reached in about 0.04 s; the
            // fall at 1.1 a second then takes about 0.18 s.
            currentScale.y = Mathf.MoveTowards(currentScale.y, MaxYScale, Time.deltaTime * 5);
            
            if(Mathf.Approximately(currentScale.y, MaxYScale))
            {
                ShouldMoveUp = false;
            }
        }
        else
        {
            currentScale.y = Mathf.MoveTowards(currentScale.y, 0, Time.deltaTime * 1.1f);
            if (Mathf.Approximately(currentScale.y, 0))
            {
                // The scale is snapped to exactly 0 and the cooldown cleared, so the bed is ready
                // again as soon as it rests.
                currentScale.y = 0;
                enabled = false;
                cooldown = 0;
            }
        }

        BouncingSurface.localScale = currentScale;

        if (cooldown > 0)
        {
            cooldown--;
        }
    }
}
