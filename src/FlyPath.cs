/*
 * Holds the points for a fly's path and an editor action that puts the fly at the first curve
 * point, measured from this transform.
 */
using UnityEngine;
using Color = UnityEngine.Color;

public class FlyPath : MonoBehaviour {
    public Transform selfTransform;
    public Fly fly;
    public Vector3[] points;

    
    
    [ExposeInEditor()]
    public void SetFlyFirstPosition() {
        // Leaves the fly unchanged when no fly is set or curvePoints is empty.
        if (!fly)
            return;
        if (curvePoints == null || curvePoints.Length < 1)
            return;

        // The point is added as a world offset, ignoring this transform's rotation and scale.
        fly.selfTransform.position = selfTransform.position + curvePoints[0];
    }

    
    //points that define the fly curve
    public Vector3[] curvePoints;
    public float segmentLength = .3f;



}
