/*
 * Runs a bridge segment that can fall and come back. Break turns the body dynamic with a small
 * downward push, and Update watches the fall. Once vertical speed is no longer below -0.1, the
 * mesh is hidden and the segment waits. Reappear snaps the body back to its start position as
 * kinematic, and Update scales the mesh back up over 0.35 s before the segment rests. Update
 * disables the component in RESTING and SHAKING, so it ticks only while falling, waiting or
 * reappearing.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class HQ_Boss_BridgeSegment : MonoBehaviour
{
    public Rigidbody2D rb;
    public Collider2D collido;
    public MeshRenderer meshRenderer;
    public Transform meshTransform;
    public AutoJuicer autoJuicer;

    private float currentTime;
    private Vector2 posOnStart;
    private float reapparitionDuration = 0.35f;

    public BridgeSegmentState CurrentState = BridgeSegmentState.RESTING;

    public enum BridgeSegmentState { RESTING, SHAKING, FALLING, WAITING, REAPPEARING}


    void Start()
    {
        // The start position is captured once, and every Reappear restores it.
        posOnStart = rb.position;
    }

    void Update()
    {
        switch (CurrentState)
        {
            case BridgeSegmentState.RESTING:
                this.enabled = false;
                break;
                
            case BridgeSegmentState.FALLING:
                // Break's initial -0.5 velocity passes this check on the first frame. When the
                // segment stops descending, it switches to WAITING and Update turns off.
                if (rb.velocity.y <= -0.1f)
                    break;

                CurrentState = BridgeSegmentState.WAITING;
                meshTransform.localScale = Vector3.zero;
                this.enabled = false;
                break;
                
            case BridgeSegmentState.SHAKING:                
                this.enabled = false;
                break;
                
            case BridgeSegmentState.REAPPEARING:
                // f is computed before time advances, so the first frame draws scale 0.
                // currentTime 0.175 gives f 0.5. At f 1 the state becomes RESTING, and the next
                // Update disables the component.
                float f = currentTime / reapparitionDuration;
                if (f >= 1)
                {
                    f = 1;
                    CurrentState = BridgeSegmentState.RESTING;
                }
                else
                    currentTime += Time.deltaTime;

                meshTransform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, f));
                break;

            case BridgeSegmentState.WAITING:
                meshTransform.localScale = Vector3.zero;
                break;
        }
    }

    [Button]
    public void Break()
    {
        rb.isKinematic = false;
        rb.velocity = Vector2.down * 0.5f;
        CurrentState = BridgeSegmentState.FALLING;
        currentTime = 0;
        this.enabled = true;
    }

    [Button]
    public void Reappear()
    {
        // A segment that is already resting is left untouched.
        if (CurrentState == BridgeSegmentState.RESTING)
            return;

        rb.isKinematic = true;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        rb.rotation = 0;
        rb.position = posOnStart;
        collido.enabled = true;
        CurrentState = BridgeSegmentState.REAPPEARING;
        currentTime = 0;
        this.enabled = true;
    }  
}
