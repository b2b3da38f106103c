/*
 * Freezes game time for a number of real seconds: StopTime sets timeScale to 0 and enables the
 * component, whose Update counts down in unscaled time and then restores timeScale to 1.
 */
using UnityEngine;

public class TimeStopper : MonoBehaviour
{
    public static TimeStopper S;

    float stopDuration;

    private void Awake()
    {
        S = this;

        this.enabled = false;
    }

    private void Update()
    {
        if(stopDuration <= 0)
        {
            stopDuration = 0;
            this.enabled = false;
            Time.timeScale = 1;
            return;
        }

        stopDuration -= Time.unscaledDeltaTime;
    }

    public void StopTime(float duration)
    {
        stopDuration = duration;
        Time.timeScale = 0;
        this.enabled = true;
    }

    public bool IsStopping()
    {
        return stopDuration > 0;
    }
}
