/*
 * Drives the two legs of a two-legged character. While walking, the feet stay planted and step one
 * at a time: a foot steps when it lags too far behind its ground point, which lies under its hip
 * and ahead of it by the body's speed times anticipation. Out of the walk, legs whose shouldBend is
 * set are pushed under the body by Leg.Update_BendKnees. A kick swings one foot to the target and
 * back, and a target's KickModule receives the hit at the end of the swing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Each fixed step first gathers the feet back under the hips if hasTeleported was raised, then
/// either runs the walk loop or bends the knees; nothing moves while sleeping or without an npc.
/// Walking plans one step at a time and moves a kinematic foot by setting its velocity. A leg that
/// is tucked in, kicking or used for an action counts as busy, and the walk, bending and most body
/// changes leave it alone. A kick runs as a coroutine tagged with kickId, so KillKick, TuckIn or a
/// newer kick stops an older swing at its next check.
/// </summary>
public class LegSystem : MonoBehaviour
{
    public Transform selfTransform;
    public TwoLeggedNPC npc;
    public Leg[] legs;

    public float anticipation = 1.3f;
    public float loopTime = 0.4f;
    public float stepHeight = 0.3f;
    public float kickDuration = 0.12f;

    [HideInInspector] public bool isWalking;
    [HideInInspector] public bool isKicking;
    [HideInInspector] public bool hasTeleported;

    /// <summary>
    /// Passed to each leg's Update_BendKnees; SetBend sets it.
    /// </summary>
    private bool isSurprised;
    private bool isSleeping;
    /// <summary>
    /// Last side given to Flip (1 or -1); EndKick turns the kicking leg back to it.
    /// </summary>
    private int orientation = 1;

    // Walk loop: the leg stepping (-1 when both are planted), its progress and start point.
    private int wl_leg = -1;
    /// <summary>
    /// The leg that finished the last step; the search for the next step starts just after it.
    /// </summary>
    private int wl_lastLeg = 1;
    private float wl_t;
    private Vector2 wl_from;
    /// <summary>
    /// Set by ForceNextStep; for one search it drops the minimum distance to zero, so any free leg
    /// away from its ground point steps.
    /// </summary>
    private bool wl_forceStep;

    /// <summary>
    /// Bumped by every kick and by KillKick; a running _Kick whose id no longer matches stops.
    /// </summary>
    private int kickId;
    private Leg kickLeg;
    /// <summary>
    /// Reused buffer for ground raycasts; only the first four hits are kept.
    /// </summary>
    private RaycastHit2D[] groundHits = new RaycastHit2D[4];

    public bool ShouldSleep
    {
        get { return isSleeping; }
    }

    /// <summary>
    /// True when any leg bends; setting it writes the value to every leg.
    /// </summary>
    public bool ShouldBendKnees
    {
        get
        {
            for (int i = 0; i < legs.Length; i++)
            {
                if (legs[i].shouldBend)
                    return true;
            }
            return false;
        }
        set
        {
            for (int i = 0; i < legs.Length; i++)
                legs[i].shouldBend = value;
        }
    }

    /// <summary>
    /// Average leg height, or 0 with no legs.
    /// </summary>
    public float legsHeight
    {
        get
        {
            float sum = 0;
            for (int i = 0; i < legs.Length; i++)
                sum += legs[i].height;
            return legs.Length > 0 ? sum / legs.Length : 0;
        }
    }

    void Awake()
    {
        if (selfTransform == null)
            selfTransform = transform;
    }

    /// <summary>
    /// Piku and Villager settings override the inspector's anticipation and loopTime. Legs found
    /// among the children are used only when none were assigned, and every leg without a legSystem
    /// gets this one.
    /// </summary>
    void Start()
    {
        if (npc == null)
            npc = GetComponentInParent<TwoLeggedNPC>();
        if (npc is Piku piku)
        {
            anticipation = piku.anticipation;
            loopTime = piku.loopTime;
        }
        else if (npc is Villager villager)
        {
            anticipation = villager.anticipation;
            loopTime = villager.loopTime;
        }
        if (legs == null || legs.Length == 0)
            legs = GetComponentsInChildren<Leg>(true);
        for (int i = 0; i < legs.Length; i++)
        {
            if (legs[i].legSystem == null)
                legs[i].legSystem = this;
        }
    }

    void FixedUpdate()
    {
        // The flag is checked before the sleep test, so WakeUp, which raises it, regroups the feet
        // on the very next fixed step.
        if (hasTeleported)
        {
            hasTeleported = false;
            Regroup();
        }

        if (isSleeping || npc == null)
            return;

        if (isWalking)
            UpdateWalk(Time.fixedDeltaTime);
        else
            Update_BendKnees();
    }

    private bool IsFree(Leg leg)
    {
        return !leg.isTuckedIn && !leg.isKicking && !leg.isUsedForAction;
    }

    #region Ground

    private Vector2 BodyUp
    {
        get { return npc ? (Vector2)npc.bodyTransform.up : Vector2.up; }
    }

    // The ground under a point at hip height, or the leg's full length below the hip when nothing is there.
    private Vector2 GroundPoint(Leg leg, float offsetX)
    {
        Vector2 up = BodyUp;
        // offsetX shifts the ray along world x, not along the body.
        Vector2 start = (Vector2)leg.baseTransform.position + new Vector2(offsetX, 0);
        float reach = leg.height * 1.5f;
        // Without an npc the ray falls back to every obstacle layer.
        int mask = npc ? (int)npc.walkLayer : GameManager.Layer_AllObstacles;
        int count = Physics2D.RaycastNonAlloc(start, -up, groundHits, reach, mask);
        for (int i = 0; i < count; i++)
        {
            // The character's own body, feet and hips lie under the ray too and are skipped.
            if (IsOwnCollider(groundHits[i].collider))
                continue;
            return groundHits[i].point;
        }
        // With no ground in reach, the foot hangs 0.9 of the leg below the ray's start.
        return start - up * (leg.height * 0.9f);
    }

    private bool IsOwnCollider(Collider2D collider)
    {
        // A collider without a rigidbody is never counted as the character's own.
        Rigidbody2D rb = collider.attachedRigidbody;
        if (rb == null)
            return false;
        if (npc && rb == npc.bodyRb)
            return true;
        for (int i = 0; i < legs.Length; i++)
        {
            if (rb == legs[i].footRb || rb == legs[i].baseRb)
                return true;
        }
        return false;
    }

    private float StepLead(Leg leg)
    {
        float speed = npc ? npc.bodyRb.velocity.x : 0;
        // How far ahead of the hip the foot lands: the distance the body covers in half a loop,
        // scaled by anticipation, at most 0.9 leg either way. Example: speed 2, anticipation 1.3,
        // loopTime 0.4 gives 2 × 1.3 × 0.2 = 0.52; at speed 5 it would be 1.3 and is cut to 0.9
        // for a leg of height 1.
        return Mathf.Clamp(speed * anticipation * loopTime * 0.5f, -leg.height * 0.9f, leg.height * 0.9f);
    }

    private void MoveFoot(Leg leg, Vector2 target, float dt)
    {
        // Velocity that covers the gap in one step of dt, so the foot arrives at target by the
        // next physics step.
        leg.footRb.velocity = (target - leg.footRb.position) / dt;
    }

    #endregion

    #region Walk

    public void wl_StartLoop()
    {
        isWalking = true;
        wl_leg = -1;
        for (int i = 0; i < legs.Length; i++)
            legs[i].isWalking = true;
        // Feet turn kinematic so they stay where MoveFoot and the zero velocity below put them;
        // KillWalk does not turn them back.
        ForceBodyType(RigidbodyType2D.Kinematic);
    }

    public void KillWalk()
    {
        isWalking = false;
        wl_leg = -1;
        for (int i = 0; i < legs.Length; i++)
            legs[i].isWalking = false;
    }

    public void ForceNextStep()
    {
        wl_forceStep = true;
    }

    private void UpdateWalk(float dt)
    {
        // A stepping leg that became busy is dropped, and a new step is chosen at once.
        if (wl_leg >= 0 && !IsFree(legs[wl_leg]))
            wl_leg = -1;

        if (wl_leg < 0)
        {
            // Both feet planted: the one farther from its target steps, the other one on a tie.
            float bestDist = wl_forceStep ? 0 : legsHeight * 0.25f;
            // Starting at wl_lastLeg + 1 and using a strict > makes a tie go to the leg that did
            // not step last. With two legs and wl_lastLeg 1, leg 0 is tried first.
            for (int k = 1; k <= legs.Length; k++)
            {
                int i = (wl_lastLeg + k) % legs.Length;
                if (!IsFree(legs[i]))
                    continue;
                float dist = Vector2.Distance(legs[i].footRb.position, GroundPoint(legs[i], StepLead(legs[i])));
                if (dist > bestDist)
                {
                    bestDist = dist;
                    wl_leg = i;
                }
            }
            wl_forceStep = false;
            if (wl_leg >= 0)
            {
                wl_t = 0;
                wl_from = legs[wl_leg].footRb.position;
            }
        }

        for (int i = 0; i < legs.Length; i++)
        {
            if (!IsFree(legs[i]))
                continue;
            // Feet not stepping are held still, which keeps them planted while the body moves.
            if (i != wl_leg)
            {
                legs[i].footRb.velocity = Vector2.zero;
                continue;
            }

            // One step lasts half of loopTime; with loopTime 0.4 a step takes 0.2 s.
            wl_t = Mathf.Min(1, wl_t + dt / (loopTime * 0.5f));
            // The target is recomputed each step, so the foot follows a body that keeps moving.
            Vector2 target = GroundPoint(legs[i], StepLead(legs[i]));
            // The lift peaks at mid-step: with stepHeight 0.3 and leg height 1 the foot rises 0.3
            // at wl_t 0.5 and is back on the line at wl_t 1.
            Vector2 pos = Vector2.Lerp(wl_from, target, wl_t) + BodyUp * (stepHeight * legs[i].height * Mathf.Sin(wl_t * Mathf.PI));
            MoveFoot(legs[i], pos, dt);
            legs[i].footRb.rotation = npc.bodyRb.rotation;
            // Once the step ends both feet are planted again and the next step is chosen on the
            // following fixed step.
            if (wl_t >= 1)
            {
                wl_lastLeg = wl_leg;
                wl_leg = -1;
            }
        }
    }

    public bool AreLegsStill()
    {
        // A foot moving slower than 0.01 units per second counts as still.
        if (isKicking || (isWalking && wl_leg >= 0))
            return false;
        for (int i = 0; i < legs.Length; i++)
        {
            if (legs[i].footRb.velocity.sqrMagnitude > 0.0001f)
                return false;
        }
        return true;
    }

    #endregion

    #region Bend

    public void SetBend(bool shouldBend = true, bool isSurprised = false)
    {
        ShouldBendKnees = shouldBend;
        this.isSurprised = isSurprised;
    }

    public void SetCycleWhenFall(bool shouldCycle)
    {
        for (int i = 0; i < legs.Length; i++)
            legs[i].shouldCycleWhenFalling = shouldCycle;
    }

    /// <summary>
    /// Only legs with shouldBend that are free are bent, each given the npc's fall sign,
    /// isSurprised and its index.
    /// </summary>
    public void Update_BendKnees()
    {
        if (npc == null)
            return;
        for (int i = 0; i < legs.Length; i++)
        {
            if (legs[i].shouldBend && IsFree(legs[i]))
                legs[i].Update_BendKnees(npc, npc.fallSign, isSurprised, i);
        }
    }

    #endregion

    #region Placement

    public void Detach()
    {
        for (int i = 0; i < legs.Length; i++)
        {
            // Knee and foot leave their parent and move with the world from here on.
            legs[i].footTransform.parent = null;
            legs[i].kneeTransform.parent = null;
        }
    }

    // Gathers the feet back under the hips, on the ground when it is in reach.
    public void Regroup()
    {
        for (int i = 0; i < legs.Length; i++)
        {
            // Kicking legs are not skipped here.
            if (legs[i].isTuckedIn || legs[i].isUsedForAction)
                continue;
            Vector2 p = GroundPoint(legs[i], 0);
            Vector3 footPos = legs[i].footTransform.position;
            legs[i].footTransform.position = new Vector3(p.x, p.y, footPos.z);
            // The knee is set halfway between hip and foot, keeping its own depth, as the foot
            // keeps its depth above.
            Vector3 kneePos = Vector3.Lerp(legs[i].baseTransform.position, legs[i].footTransform.position, 0.5f);
            kneePos.z = legs[i].kneeTransform.position.z;
            legs[i].kneeTransform.position = kneePos;
            legs[i].KillVelocity();
        }
        // The old step no longer matches where the feet stand, so the walk picks a new one.
        wl_leg = -1;
    }

    public void TuckIn(bool tuck = true)
    {
        if (tuck)
        {
            // A kick and a walk in progress are stopped before the legs are tucked, so neither
            // moves a tucked foot afterward.
            KillKick();
            KillWalk();
            for (int i = 0; i < legs.Length; i++)
            {
                legs[i].shouldBend = false;
                legs[i].InstantTuckedIn();
            }
            return;
        }

        for (int i = 0; i < legs.Length; i++)
        {
            if (!legs[i].isTuckedIn)
                continue;
            legs[i].isTuckedIn = false;
            // Untucked feet and knees are detached and dynamic again, then Regroup sets them on
            // the ground.
            legs[i].footTransform.parent = null;
            legs[i].kneeTransform.parent = null;
            legs[i].SetBodytype(RigidbodyType2D.Dynamic);
        }
        Regroup();
    }

    public void Flip(int direction)
    {
        // Zero and direction.stop leave the orientation unchanged.
        if (direction == 0 || direction == (int)global::direction.stop)
            return;
        orientation = direction > 0 ? 1 : -1;
        for (int i = 0; i < legs.Length; i++)
            legs[i].Flip(orientation);
    }

    public void Flip_Opposite()
    {
        // With no npc it flips the stored orientation instead.
        Flip(npc ? -npc.lastAxisHorizontal : -orientation);
    }

    public Leg GetFirstAvailableLeg(direction dir)
    {
        Leg best = null;
        float side = dir == direction.left ? -1 : 1;
        for (int i = 0; i < legs.Length; i++)
        {
            if (!IsFree(legs[i]))
                continue;
            // Keeps the free leg whose hip lies farthest toward dir; any dir other than left
            // counts as right.
            if (best == null || legs[i].baseTransform.position.x * side > best.baseTransform.position.x * side)
                best = legs[i];
        }
        return best;
    }

    public Bounds GetBounds()
    {
        // The box starts at the first hip, or the object itself when there are no legs, and grows
        // over every hip, knee, foot and toe.
        Bounds b = new Bounds(legs.Length > 0 ? legs[0].baseTransform.position : selfTransform.position, Vector3.zero);
        for (int i = 0; i < legs.Length; i++)
        {
            b.Encapsulate(legs[i].baseTransform.position);
            b.Encapsulate(legs[i].kneeTransform.position);
            b.Encapsulate(legs[i].footTransform.position);
            b.Encapsulate(legs[i].toesTransform.position);
        }
        return b;
    }

    #endregion

    #region Bodies

    // Changes the feet's body type where it differs; legs busy with an action only when includeActionLegs.
    public void ForceBodyType(RigidbodyType2D type, bool includeActionLegs = false)
    {
        for (int i = 0; i < legs.Length; i++)
        {
            // Tucked legs are skipped even when includeActionLegs is set; the body type is written
            // only when it differs.
            if (legs[i].isTuckedIn || (!includeActionLegs && (legs[i].isUsedForAction || legs[i].isKicking)))
                continue;
            if (legs[i].footRb.bodyType != type)
                legs[i].footRb.bodyType = type;
        }
    }

    public void SetFootBodyType(RigidbodyType2D type, bool includeActionLegs = false)
    {
        for (int i = 0; i < legs.Length; i++)
        {
            // Unlike ForceBodyType, tucked legs are included and the change goes through the leg's
            // own SetBodytype.
            if (!includeActionLegs && (legs[i].isUsedForAction || legs[i].isKicking))
                continue;
            legs[i].SetBodytype(type);
        }
    }

    public void SetFootRotation(float angle)
    {
        for (int i = 0; i < legs.Length; i++)
        {
            if (IsFree(legs[i]))
                legs[i].footRb.rotation = angle;
        }
    }

    public void SetRigidbodiesSimulation(bool simulated)
    {
        for (int i = 0; i < legs.Length; i++)
            legs[i].footRb.simulated = simulated;
    }

    public void KillVelocity()
    {
        for (int i = 0; i < legs.Length; i++)
            legs[i].KillVelocity();
    }

    public void Ragdoll()
    {
        KillWalk();
        ShouldBendKnees = false;
        // Tucked legs stay as they are.
        for (int i = 0; i < legs.Length; i++)
        {
            if (!legs[i].isTuckedIn)
                legs[i].footRb.bodyType = RigidbodyType2D.Dynamic;
        }
    }

    public void Freeze()
    {
        // Velocities are cleared before simulation stops.
        KillVelocity();
        SetRigidbodiesSimulation(false);
    }

    public void UnFreeze()
    {
        SetRigidbodiesSimulation(true);
    }

    public void Sleep()
    {
        isSleeping = true;
        KillWalk();
    }

    public void WakeUp()
    {
        isSleeping = false;
        hasTeleported = true;
    }

    public void SetMaterial(Material material)
    {
        for (int i = 0; i < legs.Length; i++)
        {
            Leg leg = legs[i];
            leg.material = material;
            if (leg.meshRenderer) leg.meshRenderer.sharedMaterial = material;
            if (leg.toeRenderer) leg.toeRenderer.sharedMaterial = material;
            if (leg.kneeRenderer) leg.kneeRenderer.sharedMaterial = material;
            if (leg.footRenderer) leg.footRenderer.sharedMaterial = material;
        }
    }

    #endregion

    #region Kick

    // Swings a free foot out and back; with a target, its KickModule is hit at the end of the swing.
    public IEnumerator _Kick(KickModule km)
    {
        if (isKicking || npc == null)
            yield break;

        // Without a target the kick goes to the side of the last horizontal input, right when that
        // input is zero.
        int side = npc.lastAxisHorizontal >= 0 ? 1 : -1;
        Vector2 kickPoint = Vector2.positiveInfinity;
        if (km)
        {
            kickPoint = km.GetPotentialKickPoint(npc.bodyCollider);
            // An infinite x is taken as no kick point found, and the target's body position is
            // used instead.
            if (float.IsInfinity(kickPoint.x))
                kickPoint = km.rb.position;
            side = kickPoint.x >= npc.bodyRb.position.x ? 1 : -1;
        }

        Leg leg = GetFirstAvailableLeg((direction)side);
        // With no free leg there is no kick and no flag is set.
        if (leg == null)
            yield break;

        int id = ++kickId;
        isKicking = true;
        npc.isKicking = true;
        leg.isKicking = true;
        kickLeg = leg;
        leg.Flip(side);

        Vector2 hip = leg.baseRb.position;
        // Without a target the foot aims one leg length to the side and 0.3 leg below the hip.
        Vector2 reachTarget = km ? kickPoint : hip + new Vector2(side * leg.height, -leg.height * 0.3f);
        Vector2 toTarget = reachTarget - hip;
        // The reach is capped at 1.2 legs along the same line: with leg height 1, a target 2 away
        // is reached at 1.2.
        if (toTarget.magnitude > leg.height * 1.2f)
            reachTarget = hip + toTarget.normalized * leg.height * 1.2f;
        Vector2 from = leg.footRb.position;

        for (float t = 0; t < kickDuration; t += Time.fixedDeltaTime)
        {
            if (id != kickId)
                yield break;
            // The target keeps its offset from the hip, so it moves with a body that moves during
            // the swing.
            Vector2 target = reachTarget - hip + leg.baseRb.position;
            // t stays below kickDuration, so the last lerp factor is below 1: with kickDuration
            // 0.12 and a 0.02 step it ends at 0.1 / 0.12 ≈ 0.83.
            leg.footRb.MovePosition(Vector2.Lerp(from, target, t / kickDuration));
            yield return Yields.WaitForFixedUpdate;
        }
        if (id != kickId)
            yield break;

        // The hit comes once the swing ends, and only while the target's KickModule is enabled.
        if (km && km.enabled)
            km.CollisionWithKick(npc, leg, kickPoint);

        for (float t = 0; t < kickDuration; t += Time.fixedDeltaTime)
        {
            if (id != kickId)
                yield break;
            // Each step lerps from where the foot is now toward the ground under the hip, so it
            // closes in faster as t grows.
            leg.footRb.MovePosition(Vector2.Lerp(leg.footRb.position, GroundPoint(leg, 0), t / kickDuration));
            yield return Yields.WaitForFixedUpdate;
        }
        if (id != kickId)
            yield break;

        EndKick();
    }

    public void KillKick()
    {
        // The bump stops any running swing even when isKicking is already false.
        kickId++;
        if (isKicking)
            EndKick();
    }

    private void EndKick()
    {
        isKicking = false;
        if (npc)
            npc.isKicking = false;
        if (kickLeg)
        {
            kickLeg.isKicking = false;
            kickLeg.KillVelocity();
            // The leg, turned toward the kick, goes back to the stored orientation.
            kickLeg.Flip(orientation);
        }
        kickLeg = null;
    }

    #endregion
}
