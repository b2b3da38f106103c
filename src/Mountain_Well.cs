/*
 * Moves a well bucket up or down its path, depending on whether Piku is in the trigger area and
 * whether someone is standing on the bucket. While the bucket moves, the rope line is redrawn and
 * the crank is turned.
 */
using Pikuniku;
using UnityEngine;

public class Mountain_Well : MonoBehaviour
{
    public SpecialPlatform bucketSP;
    public RbFollowPath followPath;
    public Transform limit;
    /// <summary>
    /// A counter rather than a bool, since several Piku colliders can overlap the trigger at once.
    /// Any value above zero counts as inside.
    /// </summary>
    public int isInTrigger;
    public bool isOnBucket;

    public Transform linePinUp, linePinDown;
    public LineRenderer lineRenderer;
    public Transform Crank;

    /// <summary>
    /// Index 0 stays at the top pin's position taken in Start. Only index 1 follows the lower pin.
    /// </summary>
    public Vector3[] linePoints = new Vector3[2];

    void Start()
    {
        bucketSP.ActivationEvent += EnterBucket;
        bucketSP.DeactivationEvent += ExitBucket;
        followPath.OnUpdate += DrawLine;

        linePoints[0] = linePinUp.position;
        linePoints[1] = linePinDown.position;
        lineRenderer.positionCount = 2;
        // Draws the rope once at start with the crank at 0 degrees.
        DrawLine(0f, true);
    }

    public void DrawLine(float progress, bool goingForward)
    {
        if (goingForward) //Is Going Down 
        {
            // The crank turns through 1080 degrees, three full turns, across the path. For
            // example, at progress 0.25 it sits at 270 going down and at 810 going up.
            Crank.localEulerAngles = Vector3.right * Mathf.Lerp(0, 1080, progress);
        }
        else
        {
            Crank.localEulerAngles = Vector3.right * Mathf.Lerp(1080, 0, progress);
        }

        linePoints[1] = linePinDown.position;
        lineRenderer.SetPositions(linePoints);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.IsPiku())
        {
            isInTrigger += 1;
            CheckTrigger(LevelSpecific.S.lastAskedPiku.bodyTransform.position.y);
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.IsPiku())
        {
            isInTrigger -= 1;
            CheckTrigger(LevelSpecific.S.lastAskedPiku.bodyTransform.position.y);
        }
    }

    /// <summary>
    /// Entering or leaving the bucket flips the direction. Standing on it outside the trigger sends
    /// it down, and standing on it inside the trigger sends it up. Stepping off sends it down if
    /// Piku is in the trigger and up otherwise.
    /// </summary>
    public void EnterBucket(NPC npc)
    {
        isOnBucket = true;
        CheckBucket(npc.bodyTransform.position.y);
    }

    public void ExitBucket(NPC npc)
    {
        isOnBucket = false;
        CheckBucket(npc.bodyTransform.position.y);
    }

    public void CheckBucket(float positionY)
    {
        if (isOnBucket)
        {
            if (isInTrigger > 0)
            {
                SetBucket(false);
            }
            else
            {
                SetBucket(true);
            }

        }
        else
        {
            if (isInTrigger > 0)
            {
                SetBucket(true);
            }
            else
            {
                SetBucket(false);
            }
        }
    }

    public void CheckTrigger(float positionY)
    {
        // While someone is on the bucket, trigger changes are ignored, so only bucket entry or
        // exit can move it.
        if (isOnBucket)
        {
            return;
        }

        if (isInTrigger > 0)
        {
            SetBucket(true);
        }
        else
        {
            SetBucket(false);
        }
    }

    /// <summary>
    /// isDone is reset and the path is re-enabled so that it moves again even if it had finished. A
    /// value of true for goDown means forward along the path, which is downward.
    /// </summary>
    public void SetBucket(bool goDown)
    {
        followPath.goingForward = goDown;
        followPath.isDone = false;

        followPath.enabled = true;
    }
}
