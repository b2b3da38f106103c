/*
 * Draws a LineRenderer through a list of transforms and refreshes the positions every LateUpdate,
 * so the line follows the transforms after they move. FixedZ puts every point at ZPos.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class SimpleLine : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public Transform[] points;

    public bool FixedZ;
    public float ZPos;

    Vector3[] linePoints;

    private void Start()
    {
        // The point count is fixed here. Transforms added later are not drawn until Start runs
        // again, which DebugSetPoints does.
        linePoints = new Vector3[points.Length];
        this.lineRenderer.positionCount = linePoints.Length;
        SetLinePoints();
    }

    void SetLinePoints()
    {
        for (int i = 0; i < linePoints.Length; i++)
        {
            linePoints[i] = points[i].position;
            // Only z is overridden. The x and y values still follow each transform.
            if (FixedZ) linePoints[i].z = ZPos;
        }

        this.lineRenderer.SetPositions(linePoints);
    }

    /// <summary>
    /// LateUpdate runs after that frame's Update movement, so the line does not trail a frame
    /// behind.
    /// </summary>
    private void LateUpdate()
    {
        SetLinePoints();
    }

    [Button(ButtonSizes.Medium)]
    public void DebugSetPoints()
    {
        Start();        
    }
}
