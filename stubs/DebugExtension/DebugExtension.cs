// Stand-in for the DebugExtension single-file utility: debug shapes drawn as line segments
// through Debug.DrawLine.
using UnityEngine;

public static class DebugExtension
{
    const int CircleSegments = 16;

    // A wire sphere: three great circles, in the XY, XZ and YZ planes.
    public static void DebugWireSphere(Vector3 position, Color color = default(Color), float radius = 1f, float duration = 0f, bool depthTest = true)
    {
        float step = 2f * Mathf.PI / CircleSegments;
        for (int i = 0; i < CircleSegments; i++)
        {
            float a = i * step;
            float b = (i + 1) * step;
            float ca = Mathf.Cos(a) * radius;
            float sa = Mathf.Sin(a) * radius;
            float cb = Mathf.Cos(b) * radius;
            float sb = Mathf.Sin(b) * radius;
            Debug.DrawLine(position + new Vector3(ca, sa, 0f), position + new Vector3(cb, sb, 0f), color, duration, depthTest);
            Debug.DrawLine(position + new Vector3(ca, 0f, sa), position + new Vector3(cb, 0f, sb), color, duration, depthTest);
            Debug.DrawLine(position + new Vector3(0f, ca, sa), position + new Vector3(0f, cb, sb), color, duration, depthTest);
        }
    }
}
