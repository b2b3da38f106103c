/*
 * Wraps a world-space Rect with containment tests, random sampling and clamping.
 */
using UnityEngine;

public class WorldBounds : MonoBehaviour
{
    public Rect bounds;
    public bool Rounded = true;

    public bool IsInRect(Vector2 point)
    {
        // Rect.Contains excludes the max edges, while the per-axis tests below include them.
        return bounds.Contains(point);
    }

    public bool IsInRect_X(float x)
    {
        return x >= bounds.xMin && x <= bounds.xMax;
    }

    public bool IsInRect_Y(float y)
    {
        return y >= bounds.yMin && y <= bounds.yMax;
    }

    public Vector2 GetRandomPosition()
    {
        // Random.Range with floats can return either end, so edge points are possible.
        float x = Random.Range(bounds.min.x, bounds.max.x);
        float y = Random.Range(bounds.min.y, bounds.max.y);
        return new Vector2(x, y);
    }

    public Vector2 GetCenter()
    {
        return bounds.center;
    }

    public void ClampPosition(ref Vector2 position)
    {
        position.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
        position.y = Mathf.Clamp(position.y, bounds.min.y, bounds.max.y);
    }
}
