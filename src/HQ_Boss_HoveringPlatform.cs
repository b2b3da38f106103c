/*
 * The hovering platform that brings Ernie in. Each fixed step it moves its rigidbody toward
 * desiredPosition (a share of the gap set by followSharpness per second) with a gentle bob of
 * hoverAmplitude on top. desiredPosition starts where the platform is.
 */
using UnityEngine;

public class HQ_Boss_HoveringPlatform : MonoBehaviour
{
    public Rigidbody2D rb;
    public Vector2 desiredPosition;
    public float followSharpness = 10f;
    public float hoverAmplitude = 0.1f;
    public float hoverFrequency = 1f;

    private float hoverTime;

    private void Start()
    {
        if (rb == null)
            rb = GetComponent<Rigidbody2D>();
        desiredPosition = rb.position;
    }

    private void FixedUpdate()
    {
        hoverTime += Time.fixedDeltaTime;
        Vector2 target = desiredPosition + Vector2.up * (Mathf.Sin(hoverTime * hoverFrequency * Mathf.PI * 2f) * hoverAmplitude);
        float share = 1f - Mathf.Exp(-followSharpness * Time.fixedDeltaTime);
        rb.MovePosition(Vector2.Lerp(rb.position, target, share));
    }
}
