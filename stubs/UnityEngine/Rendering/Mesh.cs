// Stand-in for UnityEngine.Mesh: vertex, index, normal and uv arrays kept as copies (as Unity hands them out), with real bounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        int[] meshTriangles = new int[0];
        Vector3[] meshNormals = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];

        // The MeshFilter whose .mesh made this instance.
        internal MeshFilter instanceOwner;

        public Bounds bounds { get; set; }
        public int subMeshCount { get; set; } = 1;
        public int vertexCount { get { return meshVertices.Length; } }

        public Mesh()
        {
            name = "";
        }

        // Instantiate: a copy with its own arrays.
        internal override Object CloneObject()
        {
            Mesh copy = (Mesh)base.CloneObject();
            copy.instanceOwner = null;
            copy.meshVertices = (Vector3[])meshVertices.Clone();
            copy.meshTriangles = (int[])meshTriangles.Clone();
            copy.meshNormals = (Vector3[])meshNormals.Clone();
            copy.meshUv = (Vector2[])meshUv.Clone();
            return copy;
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.meshVertices = (Vector3[])meshVertices.Clone();
            copy.meshTriangles = (int[])meshTriangles.Clone();
            copy.meshNormals = (Vector3[])meshNormals.Clone();
            copy.meshUv = (Vector2[])meshUv.Clone();
            copy.bounds = bounds;
            copy.subMeshCount = subMeshCount;
            return copy;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set
            {
                meshVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])meshTriangles.Clone(); }
            set
            {
                // No index is checked against the vertex count here. Unity refuses a triangle
                // array that points past the vertices and logs an error.
                meshTriangles = value == null ? new int[0] : (int[])value.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Normals here, and uv below, accept an array of any length. Unity logs an error when the
        /// length differs from the vertex count.
        /// </summary>
        public Vector3[] normals
        {
            get { return (Vector3[])meshNormals.Clone(); }
            set { meshNormals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])meshUv.Clone(); }
            set { meshUv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(meshVertices);
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            meshVertices = inVertices.ToArray();
            RecalculateBounds();
        }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshTriangles = new int[0];
            meshNormals = new Vector3[0];
            meshUv = new Vector2[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = meshVertices[0];
            Vector3 max = meshVertices[0];
            for (int i = 1; i < meshVertices.Length; i++)
            {
                min = Vector3.Min(min, meshVertices[i]);
                max = Vector3.Max(max, meshVertices[i]);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
