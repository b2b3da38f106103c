/*
 * A surveillance camera fixed to the wall that a kick breaks: the first kick on its KickModule sets
 * isDestroyed, drops the camera off its mount (its rigidbody turns dynamic and flies off along the
 * kick, spinning) and switches its watching light off.
 */
using UnityEngine;

public class HQ_DestroyableCamera : MonoBehaviour
{
    public KickModule km;
    public Rigidbody2D rb;
    public Renderer renderer_light;
    public ParticleSystem particles_destroyed;
    public float kickSpeed = 6f;
    public float kickTorque = 360f;

    [ReadOnly] public bool isDestroyed;

    private void Start()
    {
        km.Event_Kicked += OnKicked;
    }

    public void OnKicked(NPC kicker, Vector2 position, Vector2 direction)
    {
        if (isDestroyed)
            return;

        isDestroyed = true;
        km.Event_Kicked -= OnKicked;

        rb.isKinematic = false;
        rb.velocity = direction.normalized * kickSpeed + Vector2.up * (kickSpeed * 0.5f);
        rb.angularVelocity = direction.x >= 0f ? -kickTorque : kickTorque;

        if (renderer_light != null)
            renderer_light.enabled = false;
        if (particles_destroyed != null)
        {
            particles_destroyed.transform.position = position;
            particles_destroyed.Play();
        }
    }
}
