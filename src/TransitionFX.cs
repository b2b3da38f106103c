/*
 * Base of a screen transition effect. Close covers the screen and Open uncovers it over a duration,
 * following a curve; the effect runs in its own Update and raises isDone when the duration has elapsed,
 * then calls OnFinish. Effects that draw something (TransitionFX_LeftPanel, ...) override Open, Close,
 * OnFinish and Update.
 */
using UnityEngine;

public abstract class TransitionFX : MonoBehaviour
{
    public enum TransitionAction
    {
        OPEN,
        CLOSE
    }

    public AnimationCurve DefaultOpenCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve DefaultCloseCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [HideInInspector] public AnimationCurve CurrentCurve;
    [HideInInspector] public float CurrentTime;
    [HideInInspector] public float CurrentDuration;
    [HideInInspector] public float timeOnStart;
    [HideInInspector] public TransitionAction CurrentAction;
    [HideInInspector] public bool isDone = true;

    // Idle until asked to open or close.
    void Awake()
    {
        enabled = false;
    }

    public virtual void Open(float duration, AnimationCurve curve)
    {
        Begin(TransitionAction.OPEN, duration, curve != null ? curve : DefaultOpenCurve);
    }

    public virtual void Close(float duration, AnimationCurve curve)
    {
        Begin(TransitionAction.CLOSE, duration, curve != null ? curve : DefaultCloseCurve);
    }

    public virtual void OnFinish()
    {
        enabled = false;
    }

    void Begin(TransitionAction action, float duration, AnimationCurve curve)
    {
        CurrentCurve = curve;
        timeOnStart = Time.fixedTime;
        CurrentTime = 0;
        CurrentDuration = duration;
        CurrentAction = action;
        isDone = false;
        enabled = true;
    }

    void Update()
    {
        if (isDone)
        {
            OnFinish();
            return;
        }

        CurrentTime = Mathf.MoveTowards(CurrentTime, CurrentDuration, Time.deltaTime);
        if (CurrentTime >= CurrentDuration)
        {
            isDone = true;
        }
    }
}
