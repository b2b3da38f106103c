/*
 * Moves a face's eye and mouth wrapper to look at targets, and applies expressions to its Eyes and
 * NewMouth. The face holds an intense and a passive target, and the intense one wins. With neither
 * target, the wrapper glides back to the centre and the face sleeps. Every look call re-enables
 * the component, and Update disables it again once neither the position nor a timed expression
 * needs work. ActWithTimer shows an expression until a stop time, then restores the previous one
 * if the eyes still show the timed one.
 */
using UnityEngine;

[SelectionBase]
public class NewFace : MonoBehaviour
{
    public Transform selfTransform;
    public Transform wrapper;

    /// <summary>
    /// These rects are filled in Start from the public sizes. OnDrawGizmosSelected draws them in
    /// play mode and the public fields otherwise.
    /// </summary>
    private Rect OutsideBoundsRect = default(Rect);

    private Rect InsideBoundsRect = default(Rect);

    public Vector2 OutsideBounds = new Vector2(1.5f, 1.5f);

    public Vector2 InsideBounds = new Vector2(0.75f, 0.85f);

    private float speed = 5f;

    public expressionEnum CurrentExpression;

    public Transform LookIntense_TargetTransform;

    public Transform LookPassive_TargetTransform;

    public Eyes eyes;

    public NewMouth mouth;
    public bool WithEyes = true;
    public bool WithMouth;

    public float EyesOffset = 0.3f;

    public float MouthOffset = 0.2f;

    public bool Allow_LookAt = true;

    private Vector3 point;
    private bool isUpdatingPosition = true;

    /// <summary>
    /// Set when nothing is left to look at, after which UpdatePosition eases the wrapper back to
    /// zero.
    /// </summary>
    private bool ShouldSleep;

    private Vector3 direction;

    private bool isActingWithTimer;

    private float actTimedStopTime;

    private expressionEnum pastExpression;

    private expressionEnum timedExpression;

    private void Start()
    {
        OutsideBoundsRect.center = (InsideBoundsRect.center = Vector2.zero);
        OutsideBoundsRect.size = OutsideBounds;
        InsideBoundsRect.size = InsideBounds;
    }

    public void LookIntense(Transform target)
    {
        LookIntense_TargetTransform = target;
        ShouldSleep = false;
        base.enabled = true;
        isUpdatingPosition = true;
    }

    public void LookPassively(Transform target)
    {
        ShouldSleep = false;
        LookPassive_TargetTransform = target;
        base.enabled = true;
        isUpdatingPosition = true;
    }

    public void StopLookingEntirely()
    {
        LookIntense_TargetTransform = (LookPassive_TargetTransform = null);
        ShouldSleep = true;
        base.enabled = true;
        isUpdatingPosition = true;
    }

    /// <summary>
    /// Clearing the intense target sends the face to sleep only when no passive target remains.
    /// StopLooking_Vague mirrors this.
    /// </summary>
    public void StopLooking_Intense()
    {
        LookIntense_TargetTransform = null;
        if (!LookPassive_TargetTransform)
        {
            ShouldSleep = true;
        }
        base.enabled = true;
        isUpdatingPosition = true;
    }

    public void StopLooking_Vague()
    {
        LookPassive_TargetTransform = null;
        if (!LookIntense_TargetTransform)
        {
            ShouldSleep = true;
        }
        base.enabled = true;
        isUpdatingPosition = true;
    }

    /// <summary>
    /// Clears the target from whichever slot holds it. ShouldSleep is left alone, and
    /// UpdatePosition sets it once both slots are empty.
    /// </summary>
    public void StopLookingAt(Transform target)
    {
        if (LookIntense_TargetTransform == target)
        {
            LookIntense_TargetTransform = null;
        }
        if (LookPassive_TargetTransform == target)
        {
            LookPassive_TargetTransform = null;
        }
        base.enabled = true;
        isUpdatingPosition = true;
    }

    public expressionEnum GetCurrentExpression()
    {
        return CurrentExpression;
    }

    /// <summary>
    /// Uses only the direction of target and returns the point at that angle on an ellipse with
    /// semi-axes a and b, not a point inside it. With the default bounds, a = 0.75 - 0.375 = 0.375
    /// and b = 0.75 - 0.425 = 0.325. A target of (0, 0) gives an Atan2 of zero and so returns
    /// (0.375, 0).
    /// </summary>
    public Vector2 EllipseClamp(Vector2 OutsideSize, Vector2 target, Vector2 insideSize)
    {
        float a = OutsideSize.x / 2f - insideSize.x / 2f;
        float b = OutsideSize.y / 2f - insideSize.y / 2f;
        Vector2 vector = target - Vector2.zero;
        float num = Mathf.Atan2(vector.y, vector.x);
        float x = Mathf.Cos(num) * a;
        float y = Mathf.Sin(num) * b;
        return new Vector2(x, y);
    }

    private void Update()
    {
        int num = 0;
        if (isUpdatingPosition)
        {
            UpdatePosition();
            num++;
        }
        if (isActingWithTimer)
        {
            UpdateAct();
            num++;
        }
        // With nothing left to animate, the component stops receiving Update until a look call or
        // a timed call enables it.
        if (num == 0)
        {
            base.enabled = false;
        }
    }

    public void ActWithTimer(expressionEnum expression, float duration)
    {
        timedExpression = expression;
        isActingWithTimer = true;
        // pastExpression takes CurrentExpression, which Act leaves untouched for timed calls. A
        // timed call made during another timed one therefore still saves the lasting expression.
        pastExpression = CurrentExpression;
        actTimedStopTime = Time.time + duration;
        Act(timedExpression, isTimed: true);
        base.enabled = true;
    }

    private void UpdateAct()
    {
        if (!(Time.time <= actTimedStopTime))
        {
            OnEndTimedAct();
        }
    }

    private void OnEndTimedAct()
    {
        isActingWithTimer = false;
        // The earlier expression is restored only if the eyes still show the timed one, so an
        // expression applied in between is kept.
        if (eyes.CurrentExpression == timedExpression)
        {
            Act(pastExpression);
        }
    }

    private void UpdatePosition()
    {
        if (!ShouldSleep)
        {
            if (Allow_LookAt && LookIntense_TargetTransform != null)
            {
                point = LookIntense_TargetTransform.position;
            }
            else if (Allow_LookAt && LookPassive_TargetTransform != null)
            {
                point = LookPassive_TargetTransform.position;
            }
            else
            {
                ShouldSleep = true;
            }
            // The offset from the eyes to the target is turned into selfTransform's local space
            // with depth dropped. It is then added to the wrapper's current local position before
            // the ellipse clamp.
            direction = point - eyes.wrapper.position;
            direction = selfTransform.InverseTransformDirection(direction);
            direction.z = 0f;
            point = wrapper.localPosition + direction;
            point.z = wrapper.localPosition.z;
            Vector2 outsideSize = OutsideBounds;
            Vector2 target = point;
            Vector2 insideSize = InsideBounds;
            point = EllipseClamp(outsideSize, target, insideSize);
            wrapper.localPosition = Vector3.Lerp(wrapper.localPosition, point, Time.deltaTime * speed);
        }
        else if (MathHelpers.ApproximateVector2(wrapper.localPosition, Vector2.zero, 0.025f))
        {
            wrapper.localPosition = Vector3.zero;
            isUpdatingPosition = false;
        }
        else
        {
            wrapper.localPosition = Vector3.Lerp(wrapper.localPosition, Vector3.zero, Time.deltaTime * speed);
        }
    }

    public void Act(expressionEnum expression, bool isTimed = false)
    {
        if (WithEyes && eyes != null)
        {
            eyes.Act(expression);
        }
        if (WithMouth && mouth != null)
        {
            mouth.Act(expression);
        }
        // Timed expressions are shown but not recorded, so CurrentExpression still holds the one
        // to return to.
        if (!isTimed)
        {
            CurrentExpression = expression;
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (!(wrapper == null))
        {
            Color color = Color.red;
            Gizmos.color = color;
            Gizmos.matrix = base.transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero + Vector3.forward * 0.05f, Application.isPlaying ? OutsideBoundsRect.size : OutsideBounds);
            color = Color.green;
            Gizmos.color = color;
            Gizmos.matrix = wrapper.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero + Vector3.forward * 0.05f, Application.isPlaying ? InsideBoundsRect.size : InsideBounds);
        }
    }
}
