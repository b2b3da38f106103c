/*
 * Holds only serialized settings, with no behavior: hidden polygon_points and poisson_points,
 * raycast options, a prefab, an up direction, minRadius, and offset, rotation and scale ranges.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoissonDiscSpawner : MonoBehaviour
{
    public enum PolygonUpEnum
    {
        HORIZONTAL, VERTICAL
    }

    [Range(0.1f, 5f)]
    public float handlesSize = 0.6f;

    [HideInInspector]
    public Vector2[] polygon_points;
    [HideInInspector]
    public List<Vector2> poisson_points;

    public bool useRaycast;
    public LayerMask raycast_layers;
    public float raycast_maxLength = 50f;
    public GameObject prefab;
    public PolygonUpEnum upDirection;


    public Color color_polygon = new Color(1,1,1,0.2f);

    public float minRadius=5f;

    public float offset_min;
    public float offset_max;

    public Vector3 rot_min, rot_max;
    public float scale_min, scale_max;
}
