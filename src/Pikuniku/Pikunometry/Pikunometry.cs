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

            float r = Utils.NormalisedDistanceFromEllipseCentre(point, center, new Vector2(a, b));
            if (r <= 1f)
            {
                return point;
            }
            return center + (point - center) / Mathf.Sqrt(r);
        }
    }
}
