/*
 * Evaluates quadratic and cubic Bezier curves and their first derivatives in 2D and 3D in
 * Bernstein form, with oneMinusT = 1 - t; the point methods and the cubic derivatives clamp t to
 * [0,1].
 */
using UnityEngine;

public static class Bezier
{
    /// <summary>
    /// Weights (1-t)^2, 2(1-t)t and t^2; at t = 0.5 they are 0.25, 0.5 and 0.25, so start (0,0),
    /// control (2,2) and end (4,0) give (2,1).
    /// </summary>
    public static Vector2 GetPoint(Vector2 startPoint, Vector2 controlPoint, Vector2 endPoint, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return oneMinusT * oneMinusT * startPoint + 2f * oneMinusT * t * controlPoint + t * t * endPoint;
    }

    public static Vector3 GetPoint(Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return oneMinusT * oneMinusT * startPoint + 2f * oneMinusT * t * controlPoint + t * t * endPoint;
    }

    /// <summary>
    /// Quadratic tangent 2(1-t)(p1-p0) + 2t(p2-p1); t is used as passed here, not clamped as in the
    /// cubic derivatives.
    /// </summary>
    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        return 2f * (1f - t) * (p1- p0) + 2f * t * (p2 - p1);
    }

    public static Vector2 GetFirstDerivative(Vector2 p0, Vector2 p1, Vector2 p2, float t)
    {
        return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
    }

    /// <summary>
    /// Cubic weights (1-t)^3, 3(1-t)^2 t, 3(1-t)t^2 and t^3 sum to 1; at t = 0.5 they are 0.125,
    /// 0.375, 0.375 and 0.125.
    /// </summary>
    public static Vector3 GetPoint(Vector3 startPoint, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 endPoint, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;                   
        return oneMinusT * oneMinusT * oneMinusT * startPoint + 3f * oneMinusT * oneMinusT * t * controlPoint1 + 3f * oneMinusT * t * t * controlPoint2 + t * t * t * endPoint;
    }

    public static Vector2 GetPoint(Vector2 startPoint, Vector2 controlPoint1, Vector2 controlPoint2, Vector2 endPoint, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return oneMinusT * oneMinusT * oneMinusT * startPoint + 3f * oneMinusT * oneMinusT * t * controlPoint1 + 3f * oneMinusT * t * t * controlPoint2 + t * t * t * endPoint;
    }

    /// <summary>
    /// At t = 0 this reduces to 3(p1-p0), pointing from the start toward the first control point.
    /// </summary>
    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return 3f * oneMinusT * oneMinusT * (p1 - p0) + 6f * oneMinusT * t * (p2 - p1) + 3f * t * t * (p3 - p2);
    }

    public static Vector2 GetFirstDerivative(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return 3f * oneMinusT * oneMinusT * (p1 - p0) + 6f * oneMinusT * t * (p2 - p1) + 3f * t * t * (p3 - p2);
    }
}
