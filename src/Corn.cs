/*
 * Animates a stalk drawn by a LineRenderer as a quadratic Bezier curve. When Piku enters the
 * trigger, the stalk sways in a decaying sine wave. Its direction comes from which side Piku
 * entered, and its amplitude scales with Piku's horizontal speed. The component's enabled state
 * doubles as the "animating" flag: Launch enables it and UpdateAnimation disables it after
 * duration seconds. The top wrapper, and optionally a middle object, follow the curve's point and
 * tangent.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Corn : MonoBehaviour
{
    [HeaderAttribute("References")]
    public LineRenderer lineRenderer;
    public EdgeCollider2D edgeCollider;
    public Transform transform_wrapperTop;

    [SpaceAttribute]
    public bool useMiddleObject;

    [HeaderAttribute("Parameters")]
    [Range(0.1f, 10f)]
    [OnValueChanged("EDITOR_Setup")]
    public float height = 3f;

    [Range(0f, 1f)]
    [OnValueChanged("EDITOR_Setup")]
    public float bendHeight = 0.5f;

    public int lineResolution = 12;

    [SpaceAttribute]
    public int waveCount = 5;
    public float duration = 10f;

    [Range(0f, 90f)]
    public float maxAngle = 20f;

    [ShowIf("useMiddleObject", true)]
    [OnValueChanged("EDITOR_Setup")]
    [Range(0f, 1f)]
    public float middleObjectPosition = 0.5f;
    int currentDirection = 1;

    Transform _selfTransform;

    /// <summary>
    /// Lazily caches the transform.
    /// </summary>
    Transform selfTransform
    {
        get
        {
            if (_selfTransform == null) _selfTransform = transform;
            return _selfTransform;
        }
    }

    [ShowIf("useMiddleObject", true)]
    [OnValueChanged("EDITOR_Setup")]
    public Transform middleObject;

    private void Start()
    {
        // points[0] is never written by UpdateBend, so the curve's base stays at the local origin.
        points = new Vector3[lineResolution];
        lineRenderer.positionCount = lineResolution;
    }

    private float currentTime;
    private float piValue;
    float bendValue;
    Vector3[] points;

    public SFX_Object SFX_OnBend;

    private Vector2 middlePoint, endPoint;

    float velocityMultiplier;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The component is enabled only while a sway is playing, so triggers during a sway are
        // ignored.
        if (enabled) return; // no multiple track of launch

        if (!collision.IsPiku()) return;

        // Sway strength is the speed ratio. For example, 4 out of a max of 8 gives 0.5, which
        // halves maxAngle.
        velocityMultiplier = Mathf.Clamp01(Mathf.Abs(LevelSpecific.S.lastAskedPiku.bodyRb.velocity.x) / LevelSpecific.S.lastAskedPiku.maxSpeed);
        // Piku entering from the left sways the stalk with direction +1.
        Launch((collision.bounds.center.x < selfTransform.position.x) ? 1 : -1);
    }

    public void UpdateBend(float lerpFactor)
    {
        // Sine over waveCount half-turns, signed by direction, damped linearly to 0 by the end.
        // For example, with waveCount 5 at lerp 0.1: sin(0.5π) × 0.9 = 0.9.
        bendValue = Mathf.Sin(Mathf.LerpUnclamped(0, piValue, lerpFactor)) * (1 - lerpFactor);

        // The control point sits straight up at height × bendHeight. The end point swings around
        // it at radius height × (1 − bendHeight), so at angle 0 the end sits at full height.
        float middleSectionHeight = height - height * bendHeight;
        float endSectionHeight = height - middleSectionHeight;

        middlePoint.y = height * bendHeight;

        // Converts degrees to radians. For example, 20° × 1 × 0.9 gives 18°, about 0.314 rad.
        float bendingAngle = (maxAngle * velocityMultiplier) / 360f * bendValue * Mathf.PI * 2;

        endPoint.x = Mathf.Sin(bendingAngle) * middleSectionHeight;
        endPoint.y = endSectionHeight + Mathf.Cos(bendingAngle) * middleSectionHeight;

        for (int i = 1; i < lineResolution; i++)
        {
            // Samples the curve evenly from t = 1/(n−1) to t = 1.
            points[i] = Bezier.GetPoint(Vector2.zero, middlePoint, endPoint, (float)i / (lineResolution - 1));
        }

        // moves the top wrapper with the end of the line renderer
        transform_wrapperTop.localPosition = points[lineResolution - 1];
        // Aligns the top with the curve's tangent at the tip.
        transform_wrapperTop.up = Bezier.GetFirstDerivative(Vector2.zero, middlePoint, endPoint, 1f);

        //Middle object
        if (useMiddleObject)
        {
            middleObject.localPosition = Bezier.GetPoint(Vector2.zero, middlePoint, endPoint, middleObjectPosition);
            middleObject.up = Bezier.GetFirstDerivative(Vector2.zero, middlePoint, endPoint, middleObjectPosition);
        }

        lineRenderer.SetPositions(points);
    }

    public void Launch(int direction)
    {
        this.currentDirection = direction;

        // The sign of piValue carries the sway direction into UpdateBend.
        this.piValue = waveCount * this.currentDirection * Mathf.PI;

        this.currentTime = 0;

        OnLaunch();

        if (SFX_OnBend)
            GameManager.SoundSystem.PlayW_SFX(SFX_OnBend, selfTransform.position);

        enabled = true;
    }

    public void Update()
    {
        UpdateAnimation();
    }

    private void UpdateAnimation()
    {
        float lerpFactor = currentTime / duration;

        // The final frame uses lerp 1, where the damping term is 0, so the stalk is drawn straight
        // before the component disables itself.
        if (lerpFactor >= 1)
        {
            lerpFactor = 1;
            this.enabled = false;
        }
        else
        {
            currentTime += Time.deltaTime;
        }

        UpdateBend(lerpFactor);
    }

    /// <summary>
    /// Empty hook that subclasses can override to react to a launch.
    /// </summary>
    public virtual void OnLaunch()
    {

    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Vector2 v2 = transform.position;
        Gizmos.DrawLine(v2, v2 + (Vector2)selfTransform.transform.up * height);

        // bend zone
        Gizmos.color = Color.magenta;
        float middleSectionHeight = height - height * bendHeight;
        Vector2 endPos = v2;
        endPos.y = v2.y + height - middleSectionHeight;
        // The sphere is centred at the bend point, and its radius is the length of the swinging
        // upper section.
        Gizmos.DrawWireSphere(endPos, middleSectionHeight);
    }
}
