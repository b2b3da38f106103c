// Stand-in for the JellyMesh soft-body plug-in: a central body and a ring of bodies around it,
// joined by springs, with the mesh's vertices following the ring's deformation each frame.
using System.Collections.Generic;
using UnityEngine;

public class JellyMesh : MonoBehaviour
{
    public Mesh m_SourceMesh;
    public int m_NumReferencePoints = 8;
    public float m_Radius;
    public float m_SphereRadius = 0.25f;
    public float m_Mass = 1f;
    public float m_Stiffness = 2.5f;
    public float m_DampingRatio = 0.5f;
    public List<JellyMeshReferencePoint> m_ReferencePoints = new List<JellyMeshReferencePoint>();

    private Vector2[] restOffsets;
    private Vector3[] restVertices;
    private float[,] weights;
    private MeshFilter meshFilter;

    public JellyMeshReferencePoint CentralPoint
    {
        get { return m_ReferencePoints.Count > 0 ? m_ReferencePoints[0] : null; }
    }

    public JellyMeshReferencePoint[] ReferencePoints
    {
        get { return m_ReferencePoints.ToArray(); }
    }

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        if (m_SourceMesh == null && meshFilter)
            m_SourceMesh = meshFilter.sharedMesh;
        if (m_ReferencePoints.Count == 0)
            BuildReferencePoints();

        Vector2 centre = CentralPoint.Body2D.position;
        restOffsets = new Vector2[m_ReferencePoints.Count];
        for (int i = 0; i < restOffsets.Length; i++)
            restOffsets[i] = m_ReferencePoints[i].Body2D.position - centre;

        if (meshFilter && m_SourceMesh)
        {
            restVertices = m_SourceMesh.vertices;
            weights = new float[restVertices.Length, restOffsets.Length];
            for (int v = 0; v < restVertices.Length; v++)
            {
                float total = 0;
                for (int p = 0; p < restOffsets.Length; p++)
                {
                    float w = 1f / (0.01f + ((Vector2)transform.TransformVector(restVertices[v]) - restOffsets[p]).sqrMagnitude);
                    weights[v, p] = w;
                    total += w;
                }
                for (int p = 0; p < restOffsets.Length; p++)
                    weights[v, p] /= total;
            }
        }
    }

    private void BuildReferencePoints()
    {
        float radius = m_Radius;
        if (radius <= 0)
            radius = m_SourceMesh ? Mathf.Max(m_SourceMesh.bounds.extents.x, m_SourceMesh.bounds.extents.y) * transform.lossyScale.x : 1f;

        Vector2 centre = transform.position;
        AddPoint("Centre", centre);
        for (int i = 0; i < m_NumReferencePoints; i++)
        {
            float angle = i * Mathf.PI * 2f / m_NumReferencePoints;
            AddPoint("Point " + i, centre + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
        }

        for (int i = 1; i < m_ReferencePoints.Count; i++)
        {
            int next = i + 1 < m_ReferencePoints.Count ? i + 1 : 1;
            AddSpring(m_ReferencePoints[i], CentralPoint.Body2D);
            AddSpring(m_ReferencePoints[i], m_ReferencePoints[next].Body2D);
        }
    }

    private void AddPoint(string name, Vector2 position)
    {
        GameObject go = new GameObject(name);
        go.layer = gameObject.layer;
        go.transform.position = new Vector3(position.x, position.y, transform.position.z);
        JellyMeshReferencePoint point = go.AddComponent<JellyMeshReferencePoint>();
        point.Body2D = go.AddComponent<Rigidbody2D>();
        point.Body2D.mass = m_Mass;
        point.Collider2D = go.AddComponent<CircleCollider2D>();
        point.Collider2D.radius = m_SphereRadius;
        m_ReferencePoints.Add(point);
    }

    private void AddSpring(JellyMeshReferencePoint point, Rigidbody2D other)
    {
        SpringJoint2D spring = point.GameObject.AddComponent<SpringJoint2D>();
        spring.connectedBody = other;
        spring.autoConfigureConnectedAnchor = false;
        spring.connectedAnchor = Vector2.zero;
        spring.distance = Vector2.Distance(point.Body2D.position, other.position);
        spring.frequency = m_Stiffness;
        spring.dampingRatio = m_DampingRatio;
    }

    void LateUpdate()
    {
        Vector2 centre = CentralPoint.Body2D.position;
        transform.position = new Vector3(centre.x, centre.y, transform.position.z);
        if (weights == null)
            return;

        Vector3[] vertices = new Vector3[restVertices.Length];
        for (int v = 0; v < vertices.Length; v++)
        {
            Vector2 shift = Vector2.zero;
            for (int p = 0; p < restOffsets.Length; p++)
                shift += weights[v, p] * (m_ReferencePoints[p].Body2D.position - centre - restOffsets[p]);
            vertices[v] = restVertices[v] + transform.InverseTransformVector(shift);
        }
        meshFilter.mesh.vertices = vertices;
    }
}
