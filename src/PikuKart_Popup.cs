/*
 * Slides a transform between a hidden and a shown position when one collider enters its trigger.
 * APPEARING and DISAPPEARING play curve-shaped lerps over their durations. PAUSING then rechecks
 * every 5 seconds and starts hiding only once the enter and exit counts show nobody inside. In
 * RESTING the component disables itself, and Appear or Disappear turn it back on.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class PikuKart_Popup : MonoBehaviour
{
    public enum PopupState
    {
        APPEARING, PAUSING,DISAPPEARING,RESTING
    }

    public Transform animated;
    public Collider colliderTarget;

    public float appear_duration = 0.25f;
    public AnimationCurve appear_curve = AnimationCurve.Linear(0,0,1,1);

    public float disappear_duration = 1f;
    public AnimationCurve disappear_curve = AnimationCurve.Linear(0, 0, 1, 1);

    PopupState currentState = PopupState.RESTING;

    /// <summary>
    /// Net count of enters minus exits by colliderTarget, clamped at zero on exit.
    /// </summary>
    int isInside;

    float currentLerp;
    float currentTime;
    bool shouldAppear;
    float nextCheck = 5f;

    public Vector3 appear_position;
    public Vector3 disappear_position;


    public bool useLocalPosition;

    void OnTriggerEnter(Collider other)
    {
        if (colliderTarget != other) return;
        isInside ++;

        // Only a resting popup reacts; entering during any other state just updates the count.
        if(currentState == PopupState.RESTING)
        {
            Appear();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (colliderTarget != other) return;
        isInside--;

        if(isInside<0)
        {
            isInside = 0;
        }
    }

    [HideInEditorMode]
    [Button]
    void Appear()
    {
        enabled = true;
        currentState = PopupState.APPEARING;
        currentTime = 0;
    }

    [HideInEditorMode]
    [Button]
    void Disappear()
    {
        enabled = true;
        currentState = PopupState.DISAPPEARING;
        currentTime = 0;
    }
    void Update()
    {
        switch(currentState)
        {
            case PopupState.RESTING:
            default:
                // Turning the component off stops Update calls until Appear or Disappear
                // re-enables it.
                enabled = false;
                break;
            case PopupState.APPEARING:
                Update_Appearing(Time.deltaTime);
                break;
            case PopupState.DISAPPEARING:
                Update_Disappearing(Time.deltaTime);
                break;
            case PopupState.PAUSING:
                Update_Pausing(Time.deltaTime);
                break;
        }
    }

    void Update_Appearing(float deltaTime)
    {
        // Time is added after the lerp is computed, so the last frame evaluates the curve at
        // exactly 1: with 0.25 s and 0.1 s frames the lerps run 0, 0.4, 0.8, then 1.2 is clamped
        // to 1 and the state moves on.
        float lerp = currentTime / appear_duration;
        if(lerp>=1)
        {
            lerp = 1;
            currentState = PopupState.PAUSING;
            nextCheck = Time.time + 5f;
        }
        else
        {
            currentTime += deltaTime;
        }

        if (useLocalPosition)
        {
            // LerpUnclamped lets curve values outside 0 to 1 overshoot the end positions.
            animated.localPosition = Vector3.LerpUnclamped(disappear_position, appear_position, appear_curve.Evaluate(lerp));
        }
        else
        {
            animated.position = Vector3.LerpUnclamped(disappear_position, appear_position, appear_curve.Evaluate(lerp));
        }
    }

    void Update_Disappearing(float deltaTime)
    {
        float lerp = currentTime / disappear_duration;
        if (lerp >= 1)
        {
            lerp = 1;
            currentState = PopupState.RESTING;
        }
        else
        {
            currentTime += deltaTime;
        }

        if (useLocalPosition)
        {
            animated.localPosition = Vector3.LerpUnclamped(appear_position, disappear_position, disappear_curve.Evaluate(lerp));
        }
        else
        {
            animated.position = Vector3.LerpUnclamped(appear_position, disappear_position, disappear_curve.Evaluate(lerp));
        }
        
    }

    void Update_Pausing(float deltaTime)
    {
        if (Time.time < nextCheck) return;
        nextCheck = Time.time+5f;

        if (isInside > 0)
        {
            return;
        }

        Disappear();
    }
}
