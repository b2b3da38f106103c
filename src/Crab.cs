/*
 * Walks a crab rightward along the ground once Piku touches its trigger. Each physics step it
 * snaps to ground found by a downward raycast and tilts to the surface normal. Walking runs in
 * minWalkDuration chunks: at each deadline it keeps going only while triggerWithPiku reports Piku
 * inside. Reaching crabLimit's x switches to DIGGING, whose handler is empty, so the crab stays
 * put. WAITING and RESTING disable the component until a trigger entry re-enables it.
 */
using UnityEngine;

public class Crab : MonoBehaviour
{
    public CrabStates currentState;
    public float minWalkDuration = 1.1f;
    public Animator animator;
    public Collider2D trigger;

    private Vector2 originPos;
    private Vector2 currentPos;
    public float speed = 7.5f;
    public Rigidbody2D rb;
    public TriggerWithPiku triggerWithPiku;
    /// <summary>
    /// A one-element buffer, so only the first ground hit is used.
    /// </summary>
    RaycastHit2D[] rayHit = new RaycastHit2D[1];

    private float currentAngle;

    public float nextStop;

    public Transform crabLimit;

    public enum CrabStates {WAITING, WALKING, DIGGING, RESTING }

    private void Start()
    {
        originPos = currentPos = rb.position;
        currentAngle = rb.rotation;
    }

    private void FixedUpdate()
    {
        switch (currentState)
        {
            case CrabStates.WAITING:
                this.enabled = false;
                break;

            case CrabStates.WALKING:
                Walk(Time.fixedDeltaTime);
                break;
            case CrabStates.RESTING:
                this.enabled = false;
                break;
            case CrabStates.DIGGING:
                Dig();
                break;

        }


    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku()) return;

        switch (currentState)
        {
            case CrabStates.WAITING:
                currentState = CrabStates.WALKING;
                nextStop = Time.time + minWalkDuration;
                this.enabled = true;
                animator.enabled = true;
                break;

            case CrabStates.WALKING:
                // Each further entry while walking extends the current deadline, e.g. 5.0 becomes
                // 6.1 with a minWalkDuration of 1.1.
                nextStop += minWalkDuration;
                this.enabled = true;
                animator.enabled = true;
                break;
        }
    }

    private void Dig()
    {
    }

    private void Walk(float timeStep)
    {
        // if reached end
        if (currentPos.x >= crabLimit.position.x)
        {
            currentState = CrabStates.DIGGING;
            return;
        }
        // if stop time
        if (nextStop <= Time.time)
        {
            if (!triggerWithPiku.isInside)
            {
                currentState = CrabStates.WAITING;
                animator.enabled = false;
                return;
            }
            // Extends from the old deadline rather than from now, keeping the walk on a fixed
            // rhythm.
            nextStop = (nextStop + minWalkDuration);
        }


     
        // The ray starts one unit above the crab and one step ahead in x (7.5·0.02 = 0.15), then
        // casts 5 units down onto Ground. On a miss, the crab does not move that step.
        Vector3 dir = currentPos;
        dir.x += speed * timeStep;
        dir.y += 1;
        int hits = Physics2D.RaycastNonAlloc(dir, Vector2.down, rayHit, 5, Layers.Bitwise.Ground);
        // move to position
        if (hits>0)
        {
            // Cross(normal, up).z equals normal.x, so a normal leaning right gives a negative,
            // clockwise angle. For example, normal (0.5, 0.87) gives about -30°.
            float angle =Mathf.Abs( Mathf.Atan2(rayHit[0].normal.x, rayHit[0].normal.y) * Mathf.Rad2Deg);
            if(Vector3.Cross(rayHit[0].normal, Vector2.up).z> 0)
            {
                angle = -angle;
            }

            // Smooths the tilt by timeStep·20 of the remaining difference, e.g. 0.4 per 0.02 s
            // step.
            currentAngle = Mathf.Lerp(currentAngle, angle, timeStep*20);


            currentPos = rayHit[0].point;
            rb.position = currentPos;
            rb.rotation = currentAngle;
        }
    }

}
