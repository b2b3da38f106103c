/*
 * Draws a plant stem as a LineRenderer that sways when a collider for which IsPiku holds enters
 * its trigger. Setup lays out a straight stem, its edge collider and the top piece. Launch starts
 * a timed sway. Update then bends the stem each frame and keeps the top on the last segment, and
 * it disables the component after wobbleDuration.
 */
using UnityEngine;

public class WobblePlant : MonoBehaviour
{
    [Header("CAN'T TOUCH THIS")]
    public Transform selfTransform;
    public EdgeCollider2D edgeCollido;
    public LineRenderer line;
    public Transform top;

    [Header("PLANT SETTINGS")]
    public float height = 3f;

    public int division = 5;
    public float width = 0.15f;

    [Header("WOBBLE SETTINGS")]
    public float maxYOffset = 0.2f;

    public float wobbleDuration = 1f;
    public float speed = 5f;
    private float countdown;
    public AnimationCurve HeightInfluence;
    public AnimationCurve ForceThroughTime;

    [Header("WOBBLE SETTINGS")]
    public SFX_Object audioSFX;

    private Vector3[] runtimePoints;

    private float percent;

    [ExposeInEditor(RuntimeOnly = false)]
    public void Setup()
    {
        // Places division+1 points evenly from the base to height; division 5 and height 3 give y
        // = 0, 0.6, 1.2, 1.8, 2.4, 3.
        Vector3[] points = new Vector3[division + 1];
        for (int a = 0; a < division + 1; a++)
        {
            points[a] = Vector3.Lerp(Vector3.zero, Vector3.up * height, (float)a / (float)division);
        }
        line.positionCount = points.Length;
        line.SetPositions(points);
        line.widthMultiplier = width;

        // The collider stays a straight two-point edge and does not follow the sway.
        edgeCollido.points = new Vector2[] { Vector2.zero, Vector2.up * height };

        top.position = selfTransform.position + points[points.Length - 1];
    }

    [ExposeInEditor(RuntimeOnly = true)]
    public void Launch()
    {
        countdown = 0;
        enabled = true;

        if (audioSFX != null)
            GameManager.SoundSystem.PlayW_SFX(audioSFX, (Vector2)selfTransform.position, 1f);
    }

    public void Start()
    {
        // Allocated here because Update needs it with at least two points, so division must be 1
        // or more.
        runtimePoints = new Vector3[division + 1];
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Ignored while a sway is running, so entering again does not restart it.
        if (!enabled && collision.IsPiku())
        {
            Launch();
        }
    }

    private void Update()
    {
        // Starts at 1 because element 0 is never written and stays at the base origin.
        for (int a = 1; a < division + 1; a++)
        {
            percent = (float)a / (float)division;

            runtimePoints[a] = Vector3.Lerp(Vector3.zero, Vector3.up * height, percent);
            // The sine phase shifts by point index, so the stem ripples instead of bending as one
            // piece. HeightInfluence scales the offset by height fraction and ForceThroughTime by
            // how much of the sway has elapsed, from 0 to 1.
            runtimePoints[a].x = Mathf.Sin(a + Time.time * speed) * maxYOffset * HeightInfluence.Evaluate(percent) * ForceThroughTime.Evaluate(countdown / wobbleDuration);
        }
        line.positionCount = runtimePoints.Length;
        line.SetPositions(runtimePoints);

        Vector2 dir = runtimePoints[runtimePoints.Length - 1] - runtimePoints[runtimePoints.Length - 2];
        // A straight-up segment gives 90 degrees, so subtracting 90 leaves the top unrotated.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        top.SetPositionAndRotation(transform.position + runtimePoints[runtimePoints.Length - 1], Quaternion.AngleAxis(angle - 90f, Vector3.forward));

        countdown += Time.deltaTime;
        if (countdown >= wobbleDuration)
        {
            Stop();
            return;
        }
    }

    public void Stop()
    {
        enabled = false;
    }
}
