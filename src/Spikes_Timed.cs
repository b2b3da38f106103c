/*
 * A trap that raises its spikes after a delay, keeps them up for duration seconds, then retracts
 * them. While hidden and waiting, the spikes jitter as a warning. Piku entering the trigger starts
 * the delay and keeps the component enabled. After retracting, the trap disables itself if no Piku
 * is inside, otherwise it keeps cycling. The spike collider is enabled only while the spikes are
 * up.
 */
using UnityEngine;

public class Spikes_Timed : MonoBehaviour
{
    int targets = 0;
    public float delay = 0.5f;
    public float duration = 2f;
    public Spikes spikes;
    bool isOn = false;

    public Transform selfTransform;
    private Vector3 posWhenHide;

    Timer timer = new Timer();

    public void Start()
    {
        // The hidden position comes from the Rigidbody2D, so its z is 0.
        posWhenHide = spikes.rb.position;
        spikes.collido.enabled = false;

        timer = new Timer();
        timer.duration = delay;
        timer.Start(true);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku()) return;

        // Only the first Piku to enter while the spikes are down restarts the delay. Later
        // arrivals do not reset it.
        if (targets == 0 && !isOn)
        {
            this.timer.duration = this.delay;
            this.timer.Start(true);
        }

        targets++;
        this.enabled = true;
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.IsPiku()) return;

        targets--;

        if (targets <= 0)
        {
            // Clamped so that unmatched exits cannot push the count below zero.
            targets = 0;
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawLine(this.transform.position - Vector3.right, this.transform.position + Vector3.right);
    }

    public void Update()
    {
        if (!isOn)
        {
            if (timer.IsDone())
            {
                isOn = true;
                spikes.collido.enabled = true;
                timer.duration = duration;
                timer.Start(true);
            }
            else
            {
                // Each frame the spikes shake up to 0.1 units up or down around the hidden
                // position.
                spikes.rb.MovePosition(posWhenHide + (Vector3.up * Random.Range(-0.1f, 0.1f)));
            }
        }
        else
        {
            if (timer.IsDone())
            {
                // The spikes close 20 × deltaTime of the remaining gap each frame, about a third
                // at 60 fps.
                spikes.rb.MovePosition(Vector3.Lerp(spikes.rb.position, posWhenHide, Time.deltaTime * 20));
                // The spikes snap into place once within 0.05 units vertically, because the lerp
                // alone only approaches the target.
                if (MathHelpers.Approximate(spikes.rb.position.y, posWhenHide.y, 0.05f))
                {
                    spikes.rb.position = posWhenHide;
                    spikes.collido.enabled = false;
                    isOn = false;
                    // If Piku is still inside, the component stays enabled and the cycle runs
                    // again.
                    if (targets == 0)
                    {
                        this.enabled = false;
                    }
                }
            }
            else
            {
                spikes.rb.MovePosition(Vector3.Lerp(spikes.rb.position, selfTransform.position, Time.deltaTime * 25f));
            }
        }
    }
}
