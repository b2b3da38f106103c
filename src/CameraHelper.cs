/*
 * Orthographic camera sizes: the half height a camera with the screen's aspect needs so that an area
 * fits inside its view.
 */
using UnityEngine;

public static class CameraHelper
{
    static float Aspect
    {
        get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f; }
    }

    public static float CalculateOrthographicSize(Vector2 size)
    {
        return Mathf.Max(size.y * 0.5f, size.x * 0.5f / Aspect);
    }

    public static float CalculateOrthographicSize(Bounds bounds)
    {
        return CalculateOrthographicSize(bounds.size);
    }

    // HORIZONTAL bounds size the camera to their height, VERTICAL ones to their width, BOTH to all of it.
    public static float CalculateOrthographicSize(CamBounds camBounds)
    {
        switch (camBounds.Axis)
        {
            case CamBounds.CamBoundsType.HORIZONTAL:
                return camBounds.size.y * 0.5f;
            case CamBounds.CamBoundsType.VERTICAL:
                return camBounds.size.x * 0.5f / Aspect;
            default:
                return CalculateOrthographicSize(camBounds.size);
        }
    }
}
