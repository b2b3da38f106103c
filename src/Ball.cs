/*
 * Runs a physics ball that plays a hit sound scaled by impact speed and can be bumped upward by
 * jumping characters. Each collision first passes a sound cooldown, then a hit from below with
 * enough vertical speed is routed to Bump. The bumped NPC is the last asked Piku or, when
 * AllowMultipleTargets is set, one of OtherTargets matched by its body collider. Bump applies an
 * impulse away from the contact point and rumbles the controller of Piku, or of Niku in co-op.
 */
using UnityEngine;

public class Ball : MonoBehaviour {

    public SFX_Object SFX_Hit;
    public float forceMultiplier = 20;
    public Rigidbody2D rb;
    public RumbleAsset  Rumble_OnHit;
    public NPC[] OtherTargets = new NPC[0];
    public bool AllowMultipleTargets;

    private Timer SFXCooldown = new Timer();

    public void Start () 
	{
        // Hit sounds go through this timer with a 0.3 s duration; its start time is set far in the
        // past before it starts.
        SFXCooldown.duration = 0.3f;
        SFXCooldown.startTime = -1000f;
        SFXCooldown.Start(false);
	}

    public void OnCollisionEnter2D(Collision2D hit)
    {
        if (SFXCooldown.IsDone())
        {
            // Volume is the impact speed times 0.05, clamped to 0..1; a speed of 10 gives 0.5, and
            // a speed of 2 or less gives at most 0.1, which plays no sound.
            float clampedValue = System.Math.Abs(Mathf.Clamp(Mathf.Abs(hit.relativeVelocity.magnitude) * 0.05f, 0, 1f));
            
            if(clampedValue > 0.1f)
            {
                GameManager.SoundSystem.PlayW_SFX(SFX_Hit, rb.position, clampedValue);
            }

            // The cooldown restarts even when the hit was too quiet to play.
            SFXCooldown.Start(true);
        }

        // Only hits whose relative vertical speed is at least 2 can bump the ball.
        if(hit.relativeVelocity.y < 2) return;

        if (hit.collider.IsPiku())
        {
            if (hit.contacts.Length == 0) return;
            Bump(LevelSpecific.S.lastAskedPiku, hit.contacts[0].point, hit.relativeVelocity.y, hit.collider);

            return;
        }

        if (AllowMultipleTargets)
        {
            if (hit.contacts.Length == 0) return;

            // CheckForTargets returns null for colliders not in the list, and Bump then does
            // nothing.
            Bump(CheckForTargets(hit.collider), hit.contacts[0].point, hit.relativeVelocity.y, hit.collider);
        }
        
    }

    public void Bump(NPC npc, Vector2 contactPoint, float relativeVeloY, Collider2D collider)
    {
        if (npc == null) return;
        // Only an NPC whose movement state is Jump pushes the ball.
        if (npc.state_Movement != NPC.movementEnum.Jump) return;

        // The ball's centre must be at or above the top of the hitter's collider bounds, so hits
        // from the side or above are ignored.
        if (rb.position.y < collider.bounds.max.y) return;

        // The impulse points from the contact point to the ball's centre, and its size is
        // relativeVeloY times forceMultiplier; a vertical speed of 3 with the default 20 gives 60.
        Vector2 position = (rb.position - contactPoint).normalized;
        position *= relativeVeloY * forceMultiplier;

        rb.AddForce(position, ForceMode2D.Impulse);

        if (npc == LevelSpecific.S.Piku)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(Rumble_OnHit, 0.05f);
        }
        else if (GameManager.CurrentPlayMode == PlayMode.COOP && npc == LevelSpecific.S.Niku)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(Rumble_OnHit, 0.05f);
        }
    }

    public NPC CheckForTargets(Collider2D collider)
    {
        // The first non-null target whose bodyCollider matches wins.
        for (int i = 0; i < OtherTargets.Length; i++)
        {
            if (OtherTargets[i] == null) continue;

            if(OtherTargets[i].bodyCollider == collider)
            {
                return OtherTargets[i];
            }
        }

        return null;
    }
}
