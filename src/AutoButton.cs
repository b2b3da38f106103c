/*
 * Toggles a BaseButton on and off by itself: it stays closed for Interval_Closed seconds, then
 * open for Interval_Open seconds, and repeats.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class AutoButton : BaseButton
{
    [Space, Title("AutoButton")]
    public float Interval_Closed = 1f;
    public float Interval_Open = 1f;

    private float TimeOnStart;
    private bool isOpen;
    public float StartTimeOffset;

    private void Start()
    {
        // A positive StartTimeOffset delays the first opening by that many seconds.
        TimeOnStart = Time.time + StartTimeOffset;
    }

    private void Update()
    {
        if (isOpen)
        {
            if(TimeOnStart + Interval_Open <= Time.time)
            {
                TurnIt_OFF(false);
                isOpen = false;
                // Each interval is timed from the frame the switch happened, so a late frame
                // pushes back every later switch.
                TimeOnStart = Time.time;
            }
        }
        else
        {
            if (TimeOnStart + Interval_Closed <= Time.time)
            {
                TurnIt_ON(false);
                isOpen = true;
                TimeOnStart = Time.time;
            }
        }
    }
}
