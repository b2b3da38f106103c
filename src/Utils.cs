/*
 * Static math helpers: a sine wave mapped into a min–max range, a 2D Manhattan distance, and an
 * ellipse containment test built on a normalised distance.
 */
using UnityEngine;

public abstract class Utils
{

    // .ooOO0OOoo......OOooo.........ooo0OOO0ooo.....OOoo...Oo0O00OooO.... Function
    public static float Sin(float x, float min, float max, float period)
    {
        // Oscillates between min and max and sits at the midpoint when x is 0; e.g. min 0, max 2,
        // period 4 gives 2 at x=1.
        return (max - min) / 2.0f * (1f + Mathf.Sin(x * Mathf.PI * 2.0f / period)) + min;
    }

    // .ooOO0OOoo......OOooo.........ooo0OOO0ooo.....OOoo...Oo0O00OooO.... Distance
    public static float ManhattanDistance(Vector3 a, Vector3 b)
    {
        // Ignores z.
        return (Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y));
    }

    // .ooOO0OOoo......OOooo.........ooo0OOO0ooo.....OOoo...Oo0O00OooO.... Ellipse
    public static bool PointInsideEllipse(Vector2 point, Vector2 centre, Vector2 radius)
    {
        // ((X-Xc)/A)^2 + ((Y-Yc)/B)^2
        float d = NormalisedDistanceFromEllipseCentre(point, centre, radius);
        return (d <= 1f);
    }

    public static float NormalisedDistanceFromEllipseCentre(Vector2 point, Vector2 centre, Vector2 radius)
    {
        // Returns exactly 1 on the ellipse boundary and below 1 inside it.
        return (Mathf.Pow((point.x - centre.x) / radius.x, 2) + Mathf.Pow((point.y - centre.y) / radius.y, 2));
    }
}
