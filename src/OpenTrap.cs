/*
 * Swings a trap door open when a Piku enters its trigger from below, and closes it again
 * afterwards. Opening disables both colliders and rotates the rigidbody down to -160 degrees at
 * speed degrees per second. The door stays open until the tracked Piku's lowest point, legs
 * included, is above the tile, or until a 5-second timer runs out. Closing rotates back to 0,
 * re-enables both colliders and disables the component until the next trigger.
 */
using UnityEngine;

public class OpenTrap : MonoBehaviour
{
    public Rigidbody2D rb;
    public Collider2D collido;
    public Collider2D tileCollido;

    public Piku pikuToTrack;

    public float speed = 10f;

    Timer timer;

    public bool shouldOpen;


    public void OnTriggerEnter2D(Collider2D hit)
    {
        var pikuIsTrigerring = LevelSpecific.S.IsPiku(hit, out var newPiku);

        if (pikuIsTrigerring)
        {
            // A Piku whose body is already above the trigger's top doesn't open the door, so only
            // an approach from below does.
            if (newPiku.bodyRb.position.y > collido.bounds.max.y) return;
            pikuToTrack = newPiku;
            enabled = true;
            collido.enabled = false;
            tileCollido.enabled = false;
            shouldOpen = true;
            timer.duration = 5;
            timer.Start(true);
        }
    }

    public void FixedUpdate()
    {
        if (shouldOpen)
        {
            // With the default speed of 10, reaching -160 degrees takes 16 s, unless the trap
            // starts closing before then.
            if (rb.rotation > -160)
                rb.rotation -= Time.fixedDeltaTime * speed;
            else
                rb.rotation = -160;

            if (pikuToTrack.BoundsWithLegs.min.y > tileCollido.bounds.max.y || timer.IsDone())
            {
                shouldOpen = false;
            }
        }
        else
        {
            rb.rotation += Time.fixedDeltaTime * speed;
            if (rb.rotation >= 0)
            {
                rb.rotation = 0;
                enabled = false;
                tileCollido.enabled = true;
                collido.enabled = true;
            }
        }
    }
}
