/*
 * Extension form of MathHelpers.ApproximateVector2.
 */
using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Called as a.ApproximateVector2(b, tolerance); a and b are passed to MathHelpers in that
    /// order.
    /// </summary>
    public static bool ApproximateVector2(this Vector2 a, Vector2 b, float tolerance)
    {
        return MathHelpers.ApproximateVector2(a, b, tolerance);
    }
}
