/*
 * Small numeric helpers: tolerance comparisons, rounding to a grid, and direction vectors.
 */
using UnityEngine;

public static class MathHelpers
{
    // Whether a and b differ by no more than tolerance.
    public static bool Approximate(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    // Whether both components of a and b differ by no more than tolerance.
    public static bool ApproximateVector2(Vector2 a, Vector2 b, float tolerance)
    {
        return Approximate(a.x, b.x, tolerance) && Approximate(a.y, b.y, tolerance);
    }

    // The multiple of step closest to value (pixel snapping).
    public static float RoundToNearestMultiple(float value, float step)
    {
        if (step == 0f)
        {
            return value;
        }
        return Mathf.Round(value / step) * step;
    }

    // Unit vector for an angle in degrees measured from straight up, positive towards the right:
    // 0 is up, 90 is right, -90 is left.
    public static Vector2 AngleToDirection(float angle)
    {
        float radians = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Sin(radians), Mathf.Cos(radians));
    }

    // -1, 0 or 1 (unlike Mathf.Sign, zero gives 0).
    public static int Sign(float value)
    {
        if (value > 0f)
        {
            return 1;
        }
        if (value < 0f)
        {
            return -1;
        }
        return 0;
    }

    // Offset from center to the point of the circle (center, radius) closest to point; callers add
    // it to the center. A point at the center gives a zero offset.
    public static Vector2 ClosestPointOnCircle(Vector2 center, float radius, Vector2 point)
    {
        return (point - center).normalized * radius;
    }
}
