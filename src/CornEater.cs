/*
 * Eats corn at random intervals: each tick picks a resting corn from the assigned CornField and
 * launches it toward mouthTarget. Whether it runs is decided by the component's enabled state.
 * Launch and Stop record whether it should run, and an optional VisibilityDetector turns it off
 * while hidden, re-enabling it only if it should still run.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CornEater : MonoBehaviour
{
    public CornField cornField;
    public Transform mouthTarget;
    float nextTick;
    public VisibilityDetector vd;

    public float interval_min = 0.5f, interval_max = 1f;

    void Start()
    {
        if (vd)
        {
            vd.Event_OnVisibilityChange += OnVisibilityChange;
        }
    }

    void Update()
    {
        if (Time.time < nextTick) return;

        // begin to eat corn
        PickCorn();

        // The next tick is a random delay between interval_min and interval_max.
        nextTick = Time.time + Random.Range(interval_min, interval_max);
    }

    // checks and launch one corn
    private void PickCorn()
    {
        if (!cornField) return;

        // Up to four random picks. If every pick is busy, no corn is launched this tick.
        for (int i = 4; i > 0; i--)
        {
            int index = Random.Range(0, cornField.cornAnimation.Length);
            if (cornField.cornAnimation[index].currentState == CornEater_Animation.CornAnimation_States.RESTING)
            {
                cornField.cornAnimation[index].Launch(mouthTarget);
                break;
            }
        }
    }

    public void SetCornField(CornField cornField)
    {
        this.cornField = cornField;
    }

    bool shouldBeOn = true;

    public void Launch()
    {
        shouldBeOn = true;
        // Without a detector, or while visible, it starts immediately; otherwise it waits for
        // OnVisibilityChange.
        if (!vd || vd.isVisible) this.enabled = true;
    }
    public void Stop()
    {
        shouldBeOn = false;
        // Stopping also cancels every corn animation in the field, not just new launches.
        this.enabled = false;

        if (!cornField) return;
        for (int i = 0; i < cornField.cornAnimation.Length; i++)
        {
            cornField.cornAnimation[i].Cancel();
        }
    }

    void OnVisibilityChange(bool isVisible)
    {
        if (isVisible)
        {
            if (shouldBeOn)
                this.enabled = true;
        }
        else
        {
            this.enabled = false;
        }
    }
}
