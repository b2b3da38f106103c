/*
 * Draws a sagging cable between two pins by sampling Bezier.GetPoint with a control point below
 * their midpoint. The points are recomputed in LateUpdate, so the cable follows moving pins.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class FakeLine : MonoBehaviour
{
    public LineRenderer lineRenderer;

    public Transform pinA;

    public Transform pinB;

    /// <summary>
    /// Number of segments. The points array holds pointsNbr + 1 samples so both ends are included.
    /// </summary>
    public int pointsNbr;

    private Vector3[] points;

    private float zDepth;

    public float totalLength = 5f;

    private float yLimit = float.NegativeInfinity;

    public Transform groundLine;

    private Vector3 handleA;

    private Vector3 handleB;

    private void Start()
    {
        zDepth = base.transform.position.z;
        points = new Vector3[pointsNbr + 1];
        lineRenderer.positionCount = points.Length;
        CalcPoints();
        SetLinePoints();
    }

    private void LateUpdate()
    {
        CalcPoints();
        SetLinePoints();
    }

    private void CalcPoints()
    {
        Vector2 vector = pinA.position;
        Vector2 vector2 = pinB.position;
        Vector2 target = default(Vector2);
        target.x = Mathf.Lerp(vector.x, vector2.x, 0.5f);
        float b = Vector2.Distance(vector, vector2);
        // The sag shrinks as the pins spread apart. Pins 3 apart with totalLength 5 put the
        // control point 5 * (1 - 3/5) = 2 below the midpoint. At 5 or more apart, the control
        // point sits on the midpoint.
        target.y = Mathf.Lerp(vector.y, vector2.y, 0.5f) - totalLength * Mathf.Clamp01(1f - b / totalLength);
        bool flag = (bool)groundLine;
        if (flag)
        {
            // Half the line width is added so the drawn stroke rests on top of the ground line
            // instead of crossing it.
            yLimit = groundLine.position.y + lineRenderer.widthMultiplier * 0.5f;
        }
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = Bezier.GetPoint(vector, target, vector2, (float)i / (float)pointsNbr);
            if (flag && points[i].y < yLimit)
            {
                points[i].y = yLimit;
            }
            // Every point takes the z captured in Start or Setup_Editor, whatever the pins' z.
            points[i].z = zDepth;
        }
    }

    private void SetLinePoints()
    {
        lineRenderer.SetPositions(points);
    }

    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Medium)]
    private void Setup_Editor()
    {
        lineRenderer.useWorldSpace = true;
        zDepth = base.transform.position.z;
        points = new Vector3[pointsNbr + 1];
        lineRenderer.positionCount = points.Length;
        CalcPoints();
        SetLinePoints();
    }
}
