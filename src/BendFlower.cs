/*
 * Draws a flower stem as a LineRenderer curve bent sideways by bending, and wobbles it when a Piku
 * passes through the trigger. SetPositions turns bending into stem points and places FlowerTop on
 * the last point. Update runs only while a wobble is active: each frame bending eases toward a
 * sine wave that wobbleCurve fades out over the wobble's length. Once the time has reached the end
 * and bending has settled at 0, the component disables itself.
 */
using UnityEngine;
using PribezaUtils;

public class BendFlower : MonoBehaviour
{
    public AnimationCurve curve;
    public AnimationCurve wobbleCurve;
    [Range(2, 10)]
    public int steps = 6;
    [Range(-1f, 1f)]
    public float bending = 0f;
    public Vector3[] positions = new Vector3[8];
    public float MaxXOffset = 1;

    public Transform FlowerTop;

    public LineRenderer lineRenderer;

    public bool ShouldFollowPiku;

    public float WobbleDuration = 2f;
    public float WobbleTempDuration;
    public float WobbleCurrentTime;
    public float WobbleSpeedMultiplier = 5f;
    private float WobbleAdd;

    private float TopHeight;

    public SFX_Object SFX;

    void Start()
    {
        // The top's starting height is the stem length when the stem is unbent.
        TopHeight = FlowerTop.localPosition.y;

        Setup();
        // Stays idle until StartWobble enables it.
        enabled = false;
    }

    public float realValue; 
    public float cosi;
    public float timeCosi;
    public float time;

    private void Update()
    {
        realValue = Mathf.Sin(time);
        cosi = Mathf.Cos(realValue);
        timeCosi = Mathf.Cos(time);

        if (Wobble())
            enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.IsPiku())
        {
            // The Piku's side of the flower picks the sign of the first swing.
            StartWobble(LevelSpecific.S.lastAskedPiku.bodyTransform.position.x < FlowerTop.position.x ? direction.left : direction.right);
        }
    }

    private void StartWobble(direction from)
    {
        if (!enabled)
        {
            enabled = true;
            // A fresh wobble starts its time at 0, so the length it gets is exactly
            // WobbleDuration.
            WobbleCurrentTime = 0;

            WobbleTempDuration = WobbleDuration + WobbleCurrentTime;
            // A phase of PI negates the sine, so a Piku from the right bends the stem the opposite
            // way.
            WobbleAdd = from == direction.left ? 0 : Mathf.PI;
        }
        else
        {
            // Touching it again mid-wobble extends it by three quarters of WobbleDuration; with 2
            // s that adds 1.5 s.
            WobbleTempDuration += WobbleDuration * 0.75f;
        }

        if(SFX)
        GameManager.SoundSystem.PlayW_SFX(SFX, FlowerTop.position, 1);
    }

    private bool Wobble()
    {
        // Progress from 0 to 1 through the wobble, fed to wobbleCurve to damp the swing.
        float currentStep = WobbleCurrentTime / WobbleTempDuration;

        // Bending moves at most 20 units a second toward the target, which smooths out sudden
        // jumps when the wobble phase changes.
        bending = Mathf.MoveTowards(bending, Mathf.Sin((WobbleCurrentTime + WobbleAdd) * WobbleSpeedMultiplier) * (1f - wobbleCurve.Evaluate(currentStep)), Time.deltaTime * 20f);
        WobbleCurrentTime = Mathf.MoveTowards(WobbleCurrentTime, WobbleTempDuration, Time.deltaTime);
        SetPositions();
        // Both the timer reaching its end and bending settling at 0 are required, so the stem
        // never stops while still bent.
        if (Mathf.Approximately(WobbleCurrentTime, WobbleTempDuration) && Mathf.Approximately(bending,0f))
        {
            return true;
        }

        return false;
    }

    [ExposeInEditor(RuntimeOnly = false)]
    private void Setup()
    {
        // The array is rebuilt to the steps count, which replaces the 8-element default.
        positions = new Vector3[steps];
        lineRenderer.positionCount = steps;
        SetPositions();
    }

    [ExposeInEditor(RuntimeOnly = false)]
    private void SetPositions()
    {
        Vector3 pos = Vector3.zero;

        for(int i = 0; i < positions.Length; i++)
        {
            // Points are spread evenly from 0 to 1; with 6 points the steps are 0, 0.2, 0.4, 0.6,
            // 0.8 and 1.
            float step = (float)i / (float)(positions.Length - 1);

            // The stem gets shorter as it bends: bending 0.6 with MaxXOffset 1 lowers the top by
            // about 0.2.
            pos.y = Mathf.Lerp(0f, TopHeight - (bending < 0? -bending : bending) * (MaxXOffset * 0.333f), step);
            pos.x = Mathf.Lerp(0f, bending * MaxXOffset, curve.Evaluate(step));

            positions[i] = pos;
        }

        // The flower top points along the last stem segment.
        FlowerTop.up = (pos - positions[positions.Length - 2]).normalized;

        // Only x and y follow the stem; the top keeps its own depth.
        pos.z = FlowerTop.localPosition.z;
        FlowerTop.localPosition = pos;

        lineRenderer.SetPositions(positions);
    }
}
