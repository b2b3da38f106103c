/*
 * Returns a Rigidbody2D to its first resting pose once it has been off-screen long enough. Update
 * records position and rotation the first time the body sleeps. After that, while the
 * VisibilityDetector reports it invisible, it checks every 3 seconds and teleports the body back
 * only if the rest point is not visible according to customBounds. It then disables itself until
 * it becomes invisible again.
 */
using UnityEngine;

public class RigidbodyResetter : MonoBehaviour
{
    public Rigidbody2D rb;
    public VisibilityDetector visibilityDetector;
    public CustomBounds customBounds;

    float NextRefresh;
    Vector2 resetPosition;
    float resetRotation;

    bool hasBeenSetup;

    bool isVisible = false;

    void Start()
    {
        visibilityDetector.Event_OnVisibilityChange += OnVisibilityChanged;
    }

    void OnVisibilityChanged(bool isVisible)
    {
        if (isVisible)
            SetToVisible();
        else
            SetToInvisible();
    }

    void Update()
    {
        if (!hasBeenSetup)
        {
            // No reset pose is recorded until the physics engine first puts the body to sleep, so
            // nothing else in Update runs before that.
            if (!rb.IsSleeping()) { return; }

            hasBeenSetup = true;
            resetPosition = rb.position;
            resetRotation = rb.rotation;
        }

        if (isVisible)
        {
            enabled = false;
            NextRefresh = Time.time + 3f;
            return;
        }

        if (NextRefresh > Time.time) { return; }
        NextRefresh = Time.time + 3f;

        if (customBounds.isVisibleAtProjectedPoint(resetPosition)) { return; }
        rb.position = resetPosition;
        rb.rotation = resetRotation;
        enabled = false;
    }

    public void SetToVisible()
    {
        isVisible = true;
    }

    public void SetToInvisible()
    {
        isVisible = false;
        enabled = true;
    }
}
