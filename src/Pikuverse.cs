/*
 * Places its child transforms on a ring around itself and animates them. Each child's angle is its
 * even share of the circle plus an offset that builds up every frame from two speed curves. Each
 * child's radius is Distance scaled by a curve over time and a curve over index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pikuverse : MonoBehaviour
{

    public List<Transform> Spheres;

    // Distance over T and I
    [Range(-10f, 10f)]
    public float Speed = 1f;
    [Space]
    [Range(0f, 100f)]
    public float Distance = 10f;
    public AnimationCurve DistanceOverT;
    public AnimationCurve DistanceOverI;

    // Rotation over T and I
    [Space]
    public AnimationCurve AngleOffsetOverI;
    [Space]
    public AnimationCurve RotationSpeedOverT;
    public AnimationCurve RotationSpeedOverI;

    System.Collections.Generic.List<float> AngleOffsets = new System.Collections.Generic.List<float>();


    void Start()
    {
        // Appends to any entries already assigned in the inspector, and those entries also get
        // offsets and positions.
        foreach (Transform child in transform)
            Spheres.Add(child);

        // Initialise the angles
        for (int i = 0; i < Spheres.Count; i++)
        {
            float iNormalised = (float)i / (float)Spheres.Count;
            AngleOffsets.Add(AngleOffsetOverI.Evaluate(iNormalised) * Mathf.Deg2Rad);
        }
    }

    void Update()
    {
        float t = Time.time * Speed;

        for (int i = 0; i < Spheres.Count; i++)
        {
            float iNormalised = (float)i / (float)Spheres.Count;

            // Angle
            AngleOffsets[i] += RotationSpeedOverT.Evaluate(t) * Mathf.Deg2Rad * Time.deltaTime;
            AngleOffsets[i] += RotationSpeedOverI.Evaluate(iNormalised) * Mathf.Deg2Rad * Time.deltaTime;

            // iNormalised runs over [0, 1), so 4 spheres get base angles of 0°, 90°, 180° and
            // 270°.
            float angle = 2 * Mathf.PI * iNormalised;
            angle += AngleOffsets[i];

            // Distance
            float distance = Distance * DistanceOverT.Evaluate(t) * DistanceOverI.Evaluate(iNormalised);


            Vector3 offset = new Vector3(distance * Mathf.Cos(angle), distance * Mathf.Sin(angle));
            Spheres[i].localPosition = offset;
        }
    }

}
