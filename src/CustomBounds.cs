/*
 * An object's on-screen extent: a box (offset and size around the transform) tested against the Piku
 * cameras' views, and optionally the renderer whose visibility stands for the object's.
 * "Projected" means the box moved so that the transform sits at the given point.
 */
using UnityEngine;

public class CustomBounds : MonoBehaviour
{
    public Renderer visibilityRenderer;
    public Vector2 offset = Vector2.zero;
    public Vector2 size = Vector2.one;

    public Bounds GetProjectedBounds(Vector2 projectedPosition)
    {
        return new Bounds(projectedPosition + offset, size);
    }

    // The point of the box, moved to projectedPosition, that is closest to target.
    public Vector2 GetProjectedClosestPoint(Vector2 projectedPosition, Vector2 target)
    {
        return GetProjectedBounds(projectedPosition).ClosestPoint(target);
    }

    public bool isVisible()
    {
        if (visibilityRenderer != null)
        {
            return visibilityRenderer.isVisible;
        }
        return isVisibleAtProjectedPoint(transform.position);
    }

    // Whether the box, moved to projectedPosition, would overlap the view of a Piku camera.
    public bool isVisibleAtProjectedPoint(Vector2 projectedPosition)
    {
        if (LevelSpecific.S == null)
        {
            return false;
        }

        Bounds b = GetProjectedBounds(projectedPosition);
        Rect area = new Rect(b.min, b.size);
        return Overlaps(LevelSpecific.S.PikuCam, area) || Overlaps(LevelSpecific.S.NikuCam, area);
    }

    static bool Overlaps(PikuCamera cam, Rect area)
    {
        if (cam == null || cam.camComp == null)
        {
            return false;
        }
        cam.UpdateRect();
        return cam.camRect.Overlaps(area);
    }
}
