/*
 * Geometry helpers.
 */
using UnityEngine;

namespace Pikuniku.Pikunometry
{
    public static class Pikunometry
    {
        // Keeps point inside the ellipse inscribed in rect shrunk by margin on every side: a point outside
        // is brought back to the ellipse along the line from the rect's centre.
        public static Vector2 EllipseClamp(Rect rect, Vector2 point, float margin)
        {
            Vector2 center = rect.center;
            float a = Mathf.Max(rect.width * 0.5f - margin, 0.0001f);
            float b = Mathf.Max(rect.height * 0.5f - margin, 0.0001f);
            Vector2 d = point - center;

            float r = (d.x * d.x) / (a * a) + (d.y * d.y) / (b * b);
            if (r <= 1f)
            {
                return point;
            }
            return center + d / Mathf.Sqrt(r);
        }
    }
}
