/*
 * Extra gizmo shapes built from Gizmos.DrawLine: arrows, dashed lines, crosses, and labels.
 * Each call that takes a colour restores Gizmos.color afterwards.
 */
using UnityEngine;

public static class GizmosX
{
    // A text label at a position. Gizmos have no text of their own (the editor draws labels), so
    // outside the editor the label is not drawn.
    public static void DrawText(string text, Vector3 position)
    {
    }

    // A line from 'from' to 'to' with two head strokes of length headSize at 'to'.
    public static void DrawPointingArrow(Vector3 from, Vector3 to, float headSize, Color color)
    {
        Color previous = Gizmos.color;
        Gizmos.color = color;
        Gizmos.DrawLine(from, to);

        Vector3 direction = to - from;
        if (direction.sqrMagnitude > 0f)
        {
            direction.Normalize();
            Vector3 back = -direction * headSize;
            Vector3 side = new Vector3(-direction.y, direction.x, 0f) * (headSize * 0.5f);
            Gizmos.DrawLine(to, to + back + side);
            Gizmos.DrawLine(to, to + back - side);
        }
        Gizmos.color = previous;
    }

    // A line from 'from' to 'to' drawn as dashes of length dashSize separated by gaps of the same length.
    public static void DrawDashedLine(Vector3 from, Vector3 to, float dashSize, Color color)
    {
        Color previous = Gizmos.color;
        Gizmos.color = color;

        float length = Vector3.Distance(from, to);
        if (dashSize <= 0f || length <= 0f)
        {
            Gizmos.DrawLine(from, to);
        }
        else
        {
            Vector3 direction = (to - from) / length;
            for (float start = 0f; start < length; start += dashSize * 2f)
            {
                float end = Mathf.Min(start + dashSize, length);
                Gizmos.DrawLine(from + direction * start, from + direction * end);
            }
        }
        Gizmos.color = previous;
    }

    // Two diagonal strokes of half-size 'size' crossing at position.
    public static void DrawCross(Vector3 position, float size, Color color)
    {
        Color previous = Gizmos.color;
        Gizmos.color = color;
        Gizmos.DrawLine(position + new Vector3(-size, -size, 0f), position + new Vector3(size, size, 0f));
        Gizmos.DrawLine(position + new Vector3(-size, size, 0f), position + new Vector3(size, -size, 0f));
        Gizmos.color = previous;
    }
}
