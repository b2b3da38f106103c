/*
 * Measures a duration against Time.time. It reports whether the duration has elapsed and gives
 * progress clamped to 0..1.
 */
using UnityEngine;

[System.Serializable]
public struct Timer
{
    public float startTime;
    public float duration;

    public float GetTime()
    {
        return (Time.time);
    }

    public void Start(bool restart = true, bool usePreDone = false)
    {
        // Restarts unless a run is still in progress and restart is false.
        if (IsDone() || (!IsDone() && (restart || usePreDone))) startTime = GetTime();
    }

    public bool IsDone()
    {
        return (GetTime() >= (startTime + duration));
    }

    public float GetNormalised()
    {
        // A zero duration always counts as finished.
        if (duration == 0) return (1);
        else return (Mathf.Clamp01((GetTime() - startTime) / duration));
    }
}
