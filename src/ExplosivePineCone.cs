/*
 * A kickable pine cone that runs a small state machine from FixedUpdate. A kick or
 * DelayedExplosion moves it from WAITING to GOINGUP, and it switches to falling once its upward
 * speed drops. It then waits until it touches something in explosionLayers, swells its mesh for
 * PreExplosion_Duration, and explodes once. The component disables itself in WAITING and RESTING,
 * so FixedUpdate stops until something re-enables it. Reset restores physics, visuals and the
 * WAITING state so the cone can be used again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ExplosivePineCone : MonoBehaviour
{
    public enum PineConeState
    {
        WAITING, GOINGUP, GOINGDOWN, PREEXPLOSION, EXPLOSION, RESTING
    }


    [ReadOnly]
    public PineConeState CurrentState;

    [Space]
    public float PreExplosion_Duration = 1;

    [Space]
    public float explosionRadius = 5f; // Radius of the sphere cast
    public float explosionForce = 15f; // Force applied to the rigidbody

    [Space] 
    public KickModule km;
    public Rigidbody2D rb;
    public Collider2D collido;
    public MeshRenderer meshRendo;
    public Transform meshTransform;
    public ParticleSystem particles;

    /// <summary>
    /// Seconds spent in PREEXPLOSION, advanced by fixedDeltaTime because the state machine runs
    /// from FixedUpdate.
    /// </summary>
    float CurrentTime;
    public LayerMask explosionLayers;
    public bool AllowKick = true;

    ContactFilter2D contactFilt;

   
    [Space]
    public SFX_Object SFX_Explosion;

    Dictionary<int, Rigidbody2D> explosionRb;
    /// <summary>
    /// Instance IDs of the bodies already pushed during the current explosion, so a body with
    /// several colliders gets only one impulse.
    /// </summary>
    HashSet<int> RegisteredRb = new HashSet<int>();
    /// <summary>
    /// The overlap query fills at most six colliders; any beyond that are not pushed.
    /// </summary>
    Collider2D[] explosionColliders = new Collider2D[6];

    public void CustomUpdate()
    {

        switch (CurrentState)
        {
            case PineConeState.WAITING:
                enabled = false;
                break;
            case PineConeState.GOINGUP:

                // The cone counts as rising while its vertical speed is above 0.1.
                if (rb.velocity.y > 0.1)
                {
                    return;
                }
                CurrentState = PineConeState.GOINGDOWN;
                CurrentTime = 0;
                break;
            case PineConeState.GOINGDOWN:

                // Uses the layer-only filter built in Start, so trigger colliders never count as
                // landing.
                if (!collido.IsTouching(contactFilt))
                {
                    return;
                }

                CurrentTime = 0;
                CurrentState = PineConeState.PREEXPLOSION;

                break;
            case PineConeState.PREEXPLOSION:

                // The switch to EXPLOSION happens on the step where the timer reaches the
                // duration. The scale is still written on that step, and Explode runs on the next
                // FixedUpdate.
                if (CurrentTime >= PreExplosion_Duration)
                {
                    CurrentState = PineConeState.EXPLOSION;
                }
                float t = CurrentTime / PreExplosion_Duration;

                // The mesh scale eases from 1 toward 1.75 as t goes from 0 to 1.
                meshTransform.localScale =  Vector3.one * EasingFunction.EaseInElastic(1f, 1.75f, t);

                CurrentTime += Time.fixedDeltaTime;
                break;
            case PineConeState.EXPLOSION:
                // Explodes exactly once; RESTING then disables the component on the following
                // step.
                Explode();
                CurrentState = PineConeState.RESTING;

                break;
            case PineConeState.RESTING:

                enabled = false;
                break;
        }

    }

    /// <summary>
    /// Puts back everything Explode turned off, but does not re-enable the component, which waits
    /// in WAITING for a kick or DelayedExplosion. Unity also calls a method named Reset when the
    /// component is reset in the editor.
    /// </summary>
    public  void Reset()
    {
        km.enabled = true;
        collido.enabled = true;
        meshRendo.enabled = true;
        meshTransform.localScale = Vector3.one;
        rb.isKinematic = false;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        rb.simulated = true;

        hasExploded = false;

        CurrentState = PineConeState.WAITING;

    }

    void Start()
    {
        if (km)
        {
            km.Event_Kicked += OnKicked;
        }

        // The filter checks only the layer mask and excludes triggers, ignoring depth and normal
        // angle.
        contactFilt = new ContactFilter2D();
        contactFilt.SetLayerMask(explosionLayers);
        contactFilt.useDepth = false;
        contactFilt.useNormalAngle = false;
        contactFilt.useOutsideDepth = false;
        contactFilt.useOutsideNormalAngle = false;
        contactFilt.useTriggers = false;
        contactFilt.useLayerMask = true;
    }

    private void OnKicked(NPC npc, Vector2 direction,Vector2 kickPoint)
    {
        if (!AllowKick)
            return;

        // Kicks only start the sequence from WAITING, so kicking a cone already in flight does
        // nothing.
        if (CurrentState != PineConeState.WAITING)
        {
            return;
        }

        CurrentState = PineConeState.GOINGUP;
        enabled = true;
    }

    /// <summary>
    /// Skips both the AllowKick check and the state check, so it restarts the rise from any state.
    /// </summary>
    public void DelayedExplosion()
    {
        CurrentState = PineConeState.GOINGUP;
        enabled = true;
    }

    private void FixedUpdate()
    {
        CustomUpdate();
    }

    public bool hasExploded;


    public void Explode()
    {


        particles.Play();
        Vector2 center = collido.bounds.center;


        Rigidbody2D tempRb = null;
        // Only non-trigger, simulated, dynamic bodies other than the cone's own collider are
        // pushed.
        int size = Physics2D.OverlapCircleNonAlloc(center, explosionRadius, explosionColliders, explosionLayers);
        if (size > 0)
        {
            RegisteredRb.Clear();
            for (int i = 0; i < size; i++)
            {
                if (explosionColliders[i] == collido)
                    continue;
                if (explosionColliders[i].isTrigger)
                    continue;
                tempRb = explosionColliders[i].attachedRigidbody;
                if (tempRb == null)
                    continue;
                if (tempRb.bodyType != RigidbodyType2D.Dynamic)
                    continue;
                if (!tempRb.simulated)
                    continue;
                if (RegisteredRb.Contains(explosionColliders[i].attachedRigidbody.GetInstanceID()))
                {
                    continue;
                }

                AddExplosionForce(explosionColliders[i].attachedRigidbody);
                RegisteredRb.Add(explosionColliders[i].attachedRigidbody.GetInstanceID());

            }
        }

        // The cone is hidden and removed from the physics simulation until Reset is called.
        km.enabled = false;
        collido.enabled = false;
        meshRendo.enabled = false;

        rb.isKinematic = true;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        rb.simulated = false;
        hasExploded = true;

        GameManager.SoundSystem.PlayW_SFX(SFX_Explosion, rb.position);
        LevelSpecific.S.PikuCam.Shake(0.2f, 2f);
    }

    private void AddExplosionForce(Rigidbody2D targetRb)
    {
        Vector2 direction = (targetRb.position - rb.position).normalized;
        float dist = Vector2.Distance(targetRb.position, rb.position);
        // Linear falloff: with a radius of 5 and a distance of 2, the factor is 1 - 2/5 = 0.6,
        // giving an impulse of 15 * 0.6 = 9. At or beyond the radius the factor is 0.
        float distanceFactor = Mathf.Max(0f, 1 - dist / explosionRadius);

        // The impulse is applied at the cone's collider centre, along the direction from the cone
        // to the target.
        targetRb.AddForceAtPosition(
            explosionForce * distanceFactor * direction,
            collido.bounds.center,
            ForceMode2D.Impulse);
    }

    private void OnDrawGizmosSelected()
    {
        if (!collido)
            return;

        Gizmos.color = Color.red;
        // Draws the explosion radius in the editor when the object is selected.
        Gizmos.DrawWireSphere(collido.bounds.center, explosionRadius);
    }



}
