/*
 * A path through control points given in local space: GetPoint(t) runs from the first point (t = 0)
 * to the last (t = 1) along the straight segments between them, at constant speed along their
 * length.
 */
using UnityEngine;

public class PathBase : MonoBehaviour
{
    public Vector3[] points = new Vector3[0];

    public Vector2 GetPoint(float t)
    {
        if (points.Length == 0)
            return transform.position;
        if (points.Length == 1)
            return transform.TransformPoint(points[0]);

        float length = 0;
        for (int i = 1; i < points.Length; i++)
            length += Vector3.Distance(points[i - 1], points[i]);

        float remaining = Mathf.Clamp01(t) * length;
        for (int i = 1; i < points.Length; i++)
        {
            float segment = Vector3.Distance(points[i - 1], points[i]);
            if (remaining <= segment && segment > 0)
                return transform.TransformPoint(Vector3.Lerp(points[i - 1], points[i], remaining / segment));
            remaining -= segment;
        }
        return transform.TransformPoint(points[points.Length - 1]);
    }
}
