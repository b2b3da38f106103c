/*
 * Moves the low-pass cutoff toward minValue when on and toward maxValue when off, linearly over
 * the given duration, or at once if duration is zero or less. Each Set starts from the current
 * cutoff, so an interrupted change continues smoothly.
 */
using UnityEngine;

public class LowPassFilterManager : MonoBehaviour
{
    public AudioLowPassFilter filter;

    private float valueOnStart;

    private float CurrentTime;

    public bool isOn = false;
    public float maxValue = 22000f;
    public float minValue = 0f;
    private float duration = 5f;




    public void Set(bool shouldBeOn, float duration)
    {
        isOn = shouldBeOn;

        // If the value is 0, no animation should be done.
        if (duration <= 0f) {
            filter.cutoffFrequency = isOn ? minValue : maxValue;
            enabled = false;
            return;
        }

        valueOnStart = filter.cutoffFrequency;

        this.duration = duration;

        CurrentTime = 0f;

        enabled = true;
    }


    private void Update()
    {
        float t = CurrentTime / duration;

        if (t >= 1f) {
            t = 1f;
            enabled = false;
        }
        else {
            CurrentTime += Time.deltaTime;
        }

        // For example, 22000 to 0 over 5 s gives 11000 at 2.5 s.
        filter.cutoffFrequency = Mathf.Lerp(valueOnStart, isOn ? minValue : maxValue, t);
    }
}
