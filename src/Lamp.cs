/*
 * Bends a hanging lamp cable when Piku runs into it, with a wobble that grows stronger with Piku's
 * horizontal speed and dies out over duration. Update turns elapsed time into a decaying sine
 * bendValue. UpdateCable turns that value into a quadratic Bezier from the local origin and moves
 * topObject to its end. The component's enabled flag marks a wobble in progress, and Turn only
 * swaps the ON/OFF mesh.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Lamp : MonoBehaviour
{
    private Transform _selfTransform;

    [Header("References")]
    public LineRenderer lineRenderer;
    public EdgeCollider2D edgeCollider;
    public Transform topObject;
    public MeshFilter meshFilter;
    public ParticleSystem particles;
    public SFX_Object SFX_OnBend;

    [Header("ON/OFF")]
    public bool isON;
    public Mesh mesh_ON;
    public Mesh mesh_OFF;

    private Transform selfTransform { get { if (_selfTransform == null) { _selfTransform = transform; } return _selfTransform; } }

    private Vector3[] points;
    private float currentTime;
    private float piValue;
    private float bendValue;
    private Vector2 middlePoint;
    private Vector2 endPoint;
    private float velocityMultiplier;

    [Header("Parameters")]
    [RangeAttribute(0.1f, 10f)]
    [OnValueChanged("EDITOR_Setup", false)]
    public float height = 3f;
    [Range(0f, 1f)]
    [OnValueChanged("EDITOR_Setup", false)]
    public float bendHeight = 0.5f;
    public int lineResolution = 12;
    [Space]
    public int waveCount = 5;
    public float duration = 10f;
    [Range(0f, 90f)]
    public float maxAngle = 20f;

    private Vector3 CurrentUp = Vector3.zero;



    private void Start()
    {
        // Array and line sizes are fixed here, so lineResolution must not change afterwards.
        // points[0] is never written and stays at the origin.
        points = new Vector3[lineResolution];
        lineRenderer.positionCount = lineResolution;
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Do nothing if the animation is already playing.
        if (enabled) {
            return;
        }

        // Do nothing if not Piku.
        if (!collision.IsPiku()) {
            return;
        }

        // A speed of 0 gives no bend, and a speed at or above maxSpeed gives the full maxAngle.
        velocityMultiplier = Mathf.Clamp01(Mathf.Abs(LevelSpecific.S.lastAskedPiku.bodyRb.velocity.x) / LevelSpecific.S.lastAskedPiku.maxSpeed);
        // Piku left of the lamp gives direction 1, and right of it gives -1.
        Launch(collision.bounds.center.x < selfTransform.position.x ? 1 : -1);
    }


    public void UpdateCable()
    {
        // The end point swings on a circle of this radius centred at middlePoint's height. Height
        // 3 and bendHeight 0.5 give radius 1.5, centre y -1.5 and a resting end at (0, -3).
        float firstPartRadius = height - (height * bendHeight);
        float zeroAtHeight = -height + firstPartRadius;

        middlePoint.y = -height * bendHeight;

        // Converts degrees to radians: maxAngle 20, full speed and bendValue 1 give 20 degrees, so
        // endPoint.x = sin(20°) × 1.5 ≈ 0.51.
        float tValue = (maxAngle * velocityMultiplier) / 360f * bendValue * Mathf.PI * 2f;

        endPoint.x = Mathf.Sin(tValue) * firstPartRadius;
        endPoint.y = zeroAtHeight - Mathf.Cos(tValue) * firstPartRadius;

        for (int i = 1; i < lineResolution; i++) {
            points[i] = Bezier.GetPoint(Vector2.zero, middlePoint, endPoint, (float)i / (lineResolution - 1));
        }

        topObject.localPosition = points[lineResolution - 1];
        // topObject faces opposite the curve's direction at its end.
        CurrentUp = -Bezier.GetFirstDerivative(Vector2.zero, middlePoint, endPoint, 1f);
        CurrentUp.z = 0f;
        topObject.up = CurrentUp;
        lineRenderer.SetPositions(points);
    }


    public void Launch(int direction)
    {
        // Over the run the sine covers waveCount half-turns, so 5 gives two and a half swings.
        piValue = waveCount * direction * Mathf.PI;
        currentTime = 0f;

        if (SFX_OnBend) {
            GameManager.SoundSystem.PlayW_SFX(SFX_OnBend, selfTransform.position);
        }

        enabled = true;
    }


    public void Update()
    {
        // Calculate t value of the animation.
        float t = currentTime / duration;

        // Increment the animation timer.
        if (t >= 1f) {
            t = 1f;
            enabled = false;
        }
        else {
            currentTime += Time.deltaTime;
        }

        // Calculate the speed to return to normal.
        float instantSpeed = EasingFunction.EaseOutSine(0f, 1f, t);

        // Set the bend value for the slerping and stuff.
        bendValue = Mathf.Sin(Mathf.LerpUnclamped(0f, piValue, t)) * (1f - instantSpeed);
        // The sine is scaled by 1 minus EaseOutSine, so the swing shrinks quickly at first and
        // reaches zero at t = 1. This leaves the cable straight when the component switches off.
        UpdateCable();
    }


    public void Turn(bool ON)
    {
        Turn(ON, true);
    }


    public void Turn(bool ON, bool withParticles = true)
    {
        isON = ON;

        if (isON) {
            meshFilter.sharedMesh = mesh_ON;
        }
        else {
            meshFilter.sharedMesh = mesh_OFF;
        }

        if (withParticles) {
            particles.Play();
        }
    }


    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Vector2 pos = transform.position;
        Gizmos.DrawLine(pos, pos + (Vector2)selfTransform.up * -height);

        Gizmos.color = Color.magenta;

        float firstPartRadius = height - (height * bendHeight);
        Vector2 origin = pos;
        origin.y = pos.y - height;
        origin.y += firstPartRadius;
        Gizmos.DrawWireSphere(origin, firstPartRadius);
    }
}
