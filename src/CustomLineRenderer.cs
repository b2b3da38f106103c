/*
 * Builds a constant-width ribbon mesh through a list of transforms and moves its vertices every
 * LateUpdate. Each point gets a left/right vertex pair, offset perpendicular to the segment
 * leaving it, in this object's local space with z forced to 0. Consecutive pairs are joined by two
 * triangles. CreateMesh sizes the buffers and topology from points.Length, so a different point
 * count needs CreateMesh again; UpdateMesh only moves vertices. At least two points are required.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CustomLineRenderer : MonoBehaviour {
    /// <summary>
    /// This assigned Transform, not necessarily the component's own, defines the local space and
    /// the mesh name.
    /// </summary>
    public Transform transform;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    public Transform[] points;

    [Space]
    public float width = 0.5f;

    private Mesh mesh;
    public Vector3[] vertices;
    private int[] tris;
    private Vector3[] normals;

    private Matrix4x4 matrix;
    private Vector2 dir;
    private Vector2 pointA;
    private Vector2 pointB;

    private Vector2 normal;
    private Vector2 pointA_L;
    private Vector2 pointA_R;

    private void Awake()
    {
        CreateMesh();
        UpdateMesh();
    }

    private void LateUpdate()
    {
        UpdateMesh();
    }

    [Button]
	void CreateMesh () {
        mesh = new Mesh();
        mesh.name = transform.name;

        // 1) Vertices with positions
        vertices = new Vector3[points.Length * 2];
        // N points give N-1 quads of 6 indices each. For example, 4 points give 8 vertices and 18
        // indices.
        tris = new int[(points.Length - 1) * 6];
        normals = new Vector3[points.Length * 2];

        SetVerticesPosition();
        mesh.vertices = vertices;

        // 2) Make triangles
        for (int w = 0; w < points.Length - 1; w++)
        {
            int idx = w * 6;
            int vertIdx = w * 2;
            // For segment w, vertices 2w/2w+1 flank its start and 2w+2/2w+3 flank the next point,
            // split into triangles (0,2,1) and (2,3,1).
            tris[idx] = vertIdx;
            tris[idx + 1] = vertIdx + 2;
            tris[idx + 2] = vertIdx + 1;

            tris[idx + 3] = vertIdx + 2;
            tris[idx + 4] = vertIdx + 3;
            tris[idx + 5] = vertIdx + 1;
        }
        mesh.triangles = tris;

        // 3) Normals
        for (int w = 0; w < normals.Length; w++)
        {
            // Flat normals facing -z.
            normals[w] = -Vector3.forward;
        }
        mesh.normals = normals;

        meshFilter.sharedMesh = mesh;
    }

    //Set vertices position
    void SetVerticesPosition()
    {
        matrix = transform.worldToLocalMatrix;

        // Each point except the last is oriented along the segment to the next point.
        for (int w = 1; w < points.Length; w++)
        {
            pointA = matrix.MultiplyPoint3x4(points[w - 1].position);
            pointB = matrix.MultiplyPoint3x4(points[w].position);
            SetVerticesPosition(ref vertices[(w - 1) * 2], ref vertices[(w - 1) * 2 + 1], pointA, pointB);
        }
        // The last point borrows the final segment's direction by extrapolating a virtual point
        // past it.
        pointA = matrix.MultiplyPoint3x4(points[points.Length - 2].position);
        pointB = matrix.MultiplyPoint3x4(points[points.Length - 1].position);
        SetVerticesPosition(ref vertices[(points.Length - 1) * 2], ref vertices[(points.Length - 1) * 2 + 1], pointB, pointB + (pointB - pointA));
    }

    //Set vertices of a line
    void SetVerticesPosition(ref Vector3 vertL, ref Vector3 vertR, Vector2 pointA, Vector2 pointB)
    {
        dir.x = pointB.x - pointA.x;
        dir.y = pointB.y - pointA.y;
        // If two points coincide, dir normalizes to zero and both vertices collapse onto the
        // point.
        dir = dir.normalized;

        // The normal is dir turned 90° clockwise. For example, dir (1,0) with width 0.5 puts the
        // left vertex at +0.25 y and the right at -0.25 y.
        normal.x = dir.y;
        normal.y = -dir.x;

        pointA_L = pointA - normal * width * 0.5f;
        pointA_R = pointA + normal * width * 0.5f;

        vertL = pointA_L;
        vertR = pointA_R;
        vertL.z = 0;
        vertR.z = 0;
    }

    [Button]
	void UpdateMesh () {
        SetVerticesPosition();
        mesh.vertices = vertices;
        meshFilter.sharedMesh = mesh;
        // Bounds must follow the moved vertices or culling uses stale extents.
        mesh.RecalculateBounds();
    }

    private void OnDrawGizmos()
    {
        // Skips drawing until CreateMesh has allocated the vertices.
        if (vertices == null) return;

        Gizmos.color = Color.magenta;
        for (int i = 0; i < vertices.Length; i++)
        {
            Gizmos.DrawSphere(transform.TransformPoint(vertices[i]), 0.1f);
        }
    }
}
