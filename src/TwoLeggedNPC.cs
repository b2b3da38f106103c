/*
 * Holds the shared body, leg, raycast and teleport logic for two-legged NPCs. Body bounds are
 * combined with the LegSystem's bounds, and the legs are regrouped before the character is hidden
 * or destroyed. Teleport is the main routine. It searches up to four points, one unit apart going
 * upwards, for one that is free of obstacles and, when required, has walkable ground beneath it.
 * It then moves the rigidbody there while keeping its depth, stops all motion, resets the leg
 * actions and switches to walking or falling.
 */
using Debug = UnityEngine.Debug;
using UnityEngine;
using Sirenix.OdinInspector;
using DitzelGames.FastIK;
using Pikuniku;

public class TwoLeggedNPC : NPC
{
    #region Audio

    [FoldoutGroup("Legs & Body")]
    public float height = 2f;
    [FoldoutGroup("Legs & Body")]
    public float headBounceMax = 0.07f;

    [FoldoutGroup("Audio & SFX")]
    public SFX_Object SFX_Jump;
    [FoldoutGroup("Audio & SFX")]
    public SFX_Object SFX_FallBump;
    [FoldoutGroup("Audio & SFX")]
    public SFX_Object SFX_KickFeetWoosh;
    [FoldoutGroup("Audio & SFX")]
    public SFX_Object SFX_WaterSplash;
    #endregion

    #region VisualStuff
    [FoldoutGroup("Legs & Body")]
    public LegSystem legSystem;

    [FoldoutGroup("Particles")]
    public ParticleSystem Particles_Jump;
    [FoldoutGroup("Particles")]
    public ParticleSystem Particles_Kick;
    #endregion

    #region RayCasting
    [FoldoutGroup("Raycasts")]
    public LayerMask walkLayer = 2885376;
    [FoldoutGroup("Raycasts")]
    public LayerMask kickLayer = 9216;


    /// <summary>
    /// A fixed-size buffer for the non-allocating raycasts, so at most two hits are stored.
    /// </summary>
    [HideInInspector] public RaycastHit2D[] bodyRay = new RaycastHit2D[2];
    [FoldoutGroup("Raycasts")]
    public float rayWalk = 2.65f;
    [FoldoutGroup("Raycasts")]
    public float rayRoll = 0.3f;
    [FoldoutGroup("Raycasts")]
    public float rayJump = 0.1f;
    [FoldoutGroup("Raycasts")]
    public float minWalkHeight = 2f;
    /// <summary>
    /// Reused buffers: the overlap test sees at most two colliders, and the teleport ground ray
    /// keeps only its first hit.
    /// </summary>
    private Collider2D[] overlapPointResult = new Collider2D[2];
    private RaycastHit2D[] teleportationHit = new RaycastHit2D[1];
    #endregion

    #region Behavior

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public bool isRolling = false;
    #endregion
    protected float zOnStart;

    protected bool hasTeleported = false;

    #region BodyFunctions

    public virtual float GetTrueHeight()
    {
        return height;
    }

    public override float GetNPCHeight()
    {
        return GetTrueHeight();
    }

    /// <summary>
    /// Returns the body bounds grown to include the legs, which gives the space the whole character
    /// takes up.
    /// </summary>
    public Bounds BoundsWithLegs
    {
        get
        {
            Bounds bodyBound = bodyBounds;
            bodyBound.Encapsulate(legSystem.GetBounds());

            return bodyBound;
        }
    }
    #endregion

    #region CoreFunctions

    public void Disable()
    {
        // The legs are regrouped before deactivation, so they are gathered under the body when it
        // is shown again.
        legSystem.Regroup();
        gameObject.SetActive(false);
    }
    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public virtual void OnDrawGizmos()
    {
        if (bodyCollider == null)
            return;
        Gizmos.color = Color.black;
        Gizmos.color = Color.blue;
        // Draws the walk ray downward from the body collider's centre, with length rayWalk.
        Gizmos.DrawLine(bodyCollider.bounds.center, bodyCollider.bounds.center - Vector3.up * rayWalk);
    }

    public void ResetDepth()
    {
        SetDepth(zOnStart);
    }

    /// <summary>
    /// Only the body's Z changes; X and Y stay where they are.
    /// </summary>
    public override void SetDepth(float zDepth)
    {
        Vector3 p = bodyTransform.position;
        p.z = zDepth;
        bodyTransform.position = p;
    }


    /// <summary>
    /// Teleporte le Piku 2-pattes
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forceGround">Le Piku doit il rester sur le sol ?</param>
    /// <param name="setTargetPos">Doit-on placer sa targetPos à cette position ?</param>
    public override void Teleport(Vector2 position, bool forceGround = true, bool setTargetPos = false)
    {
        int i = 0;

        bool success = false;
        // Candidate i is the requested position raised by i units, so the points tried are +0, +1,
        // +2 and +3 before giving up.
        while (!success && i < 4)
        {
            // A point that lies inside any obstacle is rejected, and the next point up is tried.
            int count = Physics2D.OverlapPointNonAlloc(position + i * Vector2.up, overlapPointResult, GameManager.Layer_AllObstacles);
            if (count > 0)
            {
                success = false;

                i++;
                continue;
            }
            else
            {
                // The ground probe goes 20 units down on walkLayer. Without forceGround its result
                // is not needed, so the first point free of obstacles succeeds.
                int count2 = Physics2D.RaycastNonAlloc(position + i * Vector2.up, -Vector2.up, teleportationHit, 20f, walkLayer);

                if (!forceGround || count2 > 0)
                {
                    legSystem.Regroup();
                    legSystem.KillKick();
                    legSystem.KillWalk();

                    legSystem.hasTeleported = true;

                    // With forceGround, the body is placed above the hit point by GetTrueHeight
                    // minus half the body height. For example, height 2 and half-height 0.5 put
                    // the body's centre 1.5 units above the ground. Without forceGround the
                    // requested position is used as it is.
                    Vector3 finalPos = forceGround ? (Vector3) (teleportationHit[0].point + Vector2.up * (GetTrueHeight() - bodyBounds.extents.y)) : position;

                    // Only the X and Y difference is applied, so the body keeps its current depth.
                    Vector3 delta = finalPos - bodyRb.transform.position;
                    delta.z = 0;
                    bodyRb.WakeUp();
                    bodyRb.transform.position += delta;
                    bodyRb.position = bodyRb.transform.position;
                    bodyRb.velocity = Vector2.zero;

                    // Foot spin is cleared so that leftover rotation doesn't jolt the legs after
                    // the jump.
                    for (int j = 0; j < legSystem.legs.Length; j++)
                    {
                        legSystem.legs[j].footRb.angularVelocity = 0;
                    }

                    int count3 = Physics2D.RaycastNonAlloc(finalPos, Vector2.down, bodyRay, rayWalk, walkLayer);

                    if (forceGround)
                    {
                        //Atterissage
                        MoveStart_Walk(currentMovementState);
                    }
                    else
                    {
                        // Activation de la chute
                        if (currentMovementState != movementEnum.Custom)
                        {
                            // Falling is not started while the character is in the Custom movement
                            // state, so scripted movement is left in charge.
                            MoveStart_Fall(currentMovementState);
                        }
                    }

                    if (setTargetPos)
                    {
                        // targetPos receives the requested position, not the adjusted final
                        // position.
                        targetPos = position;
                    }

                    hasTeleported = true;

                    success = true;
                    bodyRb.velocity = Vector2.zero;
                }
                else
                {
                    i++;
                }
            }
        }

        // On failure nothing has been moved, and a sleeping character stays asleep.
        if (!success)
        {
            Debug.Log("Teleportation canceled for " + transform.name + " after " + i + " attempts");
            return;
        }

        if (isSleeping)
        {
            Sleep_WakeUp();
        }
    }

    public void Destroy()
    {
        legSystem.Regroup();
        Destroy(gameObject);
    }
    #endregion

}
