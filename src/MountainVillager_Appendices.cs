/*
 * Rotates a chain of transforms about Z toward a fan of angles chosen by expression, easing from
 * wherever they currently are. SetExpression picks the angle set, records start angles and enables
 * the component. Update then eases every transform over the duration and disables itself at the
 * end.
 */
using System;
using UnityEngine;

public class MountainVillager_Appendices : MonoBehaviour
{
    public Transform[] appendices;
    public AppendicesAngle angle_Norm;
    public AppendicesAngle angle_Excited;
    public AppendicesAngle angle_Mad;
    public AppendicesAngle angle_Sad;

    private AppendicesAngle currentAngle;
    /// <summary>
    /// Z angles at the start of the current transition. Awake sizes and fills them, and each
    /// SetExpression refreshes them.
    /// </summary>
    private float[] LerpStartAngle;
    private float CurrentTimer;
    private float CurrentDuration = 2;

    public expressionEnum CurrentExpression;

    [System.Serializable]
    public struct AppendicesAngle
    {
        public float minAngle;
        public float maxAngle;
    }

    void Awake()
    {
        LerpStartAngle = new float[appendices.Length];
        for (int i = appendices.Length-1; i >= 0; i--)
            LerpStartAngle[i] = appendices[i].localEulerAngles.z;
  
    }

    void Start()
    {
        SetExpression(expressionEnum.none, 1);
    }

    void Update()
    {
        CurrentTimer += Time.deltaTime;
        float t = Mathf.Clamp01(CurrentTimer / CurrentDuration);
        // Transform i targets Lerp(min, max, i/(n-1)), spreading the chain evenly, so three
        // transforms with min -30 and max 30 get -30, 0 and 30. LerpAngle takes the shortest way
        // there, and an ease-out-quart curve shapes t.
        for (int i = appendices.Length - 1; i >= 0; i--)
            appendices[i].localEulerAngles = Vector3.forward * Mathf.LerpAngle(LerpStartAngle[i], Mathf.Lerp(currentAngle.minAngle, currentAngle.maxAngle, (float)i / (float)(appendices.Length - 1)), EasingFunction.EaseOutQuart(0, 1, t));
        // Once t reaches 1 the pose is final, so Update stops running until the next
        // SetExpression.
        if (Mathf.Approximately(t, 1))
            this.enabled = false;
    }

    public void SetExpression(expressionEnum expression, float duration = 1)
    {
        CurrentExpression = expression;
        // Expressions not listed keep the previous angle set.
        switch (CurrentExpression)
        {
            case expressionEnum.none:
                currentAngle = angle_Norm;
                break;
            case expressionEnum.surprised:
            case expressionEnum.happy:
            case expressionEnum.cute:
            case expressionEnum.excited:
                currentAngle = angle_Excited;
                break;
            case expressionEnum.mad:
                currentAngle = angle_Mad;
                break;
            case expressionEnum.closed:
            case expressionEnum.passive:
                currentAngle = angle_Sad;
                break;

        }
        // A duration of 0 or less snaps straight to the target without animating.
        if (duration <= 0)
        {
            for (int i = appendices.Length - 1; i >= 0; i--)
                appendices[i].localEulerAngles = Vector3.forward * Mathf.Lerp(currentAngle.minAngle, currentAngle.maxAngle, (float)i / (float)(appendices.Length - 1)); ;
            this.enabled = false;
            return;
        }

        // Capturing current angles lets a new expression start smoothly from the middle of an
        // ongoing transition.
        for (int i = appendices.Length - 1; i >= 0; i--)
            LerpStartAngle[i] = appendices[i].localEulerAngles.z;
        CurrentDuration = duration;
        CurrentTimer = 0f;

        this.enabled = true;
    }
}
