/*
 * A short scale punch of a menu element (an option's arrow when its value moves): Punch() sets the
 * target to punchScale times its rest scale and eases it back to rest over duration, on unscaled
 * time since menus run paused.
 */
using UnityEngine;

public class UI_PunchScale : MonoBehaviour
{
    public Transform target;
    public float duration = 0.3f;
    public float punchScale = 1.4f;

    private Vector3 restScale = Vector3.one;
    private float currentTime;
    private bool hasRestScale;

    void Awake()
    {
        if (!target)
        {
            target = transform;
        }
        restScale = target.localScale;
        hasRestScale = true;
        enabled = false;
    }

    public void Punch()
    {
        if (!hasRestScale)
        {
            Awake();
        }
        currentTime = 0;
        target.localScale = restScale * punchScale;
        enabled = true;
    }

    void Update()
    {
        currentTime += Time.unscaledDeltaTime;
        float t = currentTime / duration;
        if (t >= 1)
        {
            target.localScale = restScale;
            enabled = false;
            return;
        }
        target.localScale = Vector3.LerpUnclamped(restScale * punchScale, restScale, EasingFunction.EaseOutBack(0f, 1f, t));
    }
}
