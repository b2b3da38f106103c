/*
 * Fits a PolygonCollider2D to a flat mesh: every outline of the mesh (the triangle edges no other
 * triangle shares) becomes one path of the collider, in the order the triangles run along it.
 * Vertices closer than 1/precision in x and y count as the same point, so split vertices still join.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PolygonColliderForMeshes
{
    public static void CreateFromMesh(Mesh mesh, PolygonCollider2D collider, int precision)
    {
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        float scale = precision > 0 ? precision : 1;

        // Weld vertices that share a position.
        int[] weld = new int[vertices.Length];
        Dictionary<long, int> byPosition = new Dictionary<long, int>();
        for (int i = 0; i < vertices.Length; i++)
        {
            long key = ((long)Mathf.RoundToInt(vertices[i].x * scale) << 32) ^ (uint)Mathf.RoundToInt(vertices[i].y * scale);
            int first;
            if (!byPosition.TryGetValue(key, out first))
            {
                first = i;
                byPosition.Add(key, i);
            }
            weld[i] = first;
        }

        // Count each undirected edge; an edge used once lies on an outline.
        Dictionary<long, int> edgeUse = new Dictionary<long, int>();
        List<int> edgeFrom = new List<int>();
        List<int> edgeTo = new List<int>();
        for (int t = 0; t + 2 < triangles.Length; t += 3)
        {
            int a = weld[triangles[t]];
            int b = weld[triangles[t + 1]];
            int c = weld[triangles[t + 2]];
            if (a == b || b == c || c == a)
                continue;

            AddEdge(a, b, edgeUse, edgeFrom, edgeTo);
            AddEdge(b, c, edgeUse, edgeFrom, edgeTo);
            AddEdge(c, a, edgeUse, edgeFrom, edgeTo);
        }

        Dictionary<int, List<int>> outgoing = new Dictionary<int, List<int>>();
        for (int e = 0; e < edgeFrom.Count; e++)
        {
            if (edgeUse[EdgeKey(edgeFrom[e], edgeTo[e])] != 1)
                continue;

            List<int> list;
            if (!outgoing.TryGetValue(edgeFrom[e], out list))
            {
                list = new List<int>();
                outgoing.Add(edgeFrom[e], list);
            }
            list.Add(e);
        }

        // Follow the outline edges head to tail into closed paths.
        List<Vector2[]> paths = new List<Vector2[]>();
        bool[] used = new bool[edgeFrom.Count];
        for (int e = 0; e < edgeFrom.Count; e++)
        {
            if (used[e] || edgeUse[EdgeKey(edgeFrom[e], edgeTo[e])] != 1)
                continue;

            List<Vector2> path = new List<Vector2>();
            int start = edgeFrom[e];
            int current = e;
            while (current >= 0)
            {
                used[current] = true;
                path.Add(vertices[edgeFrom[current]]);
                int head = edgeTo[current];
                if (head == start)
                    break;

                current = -1;
                List<int> list;
                if (outgoing.TryGetValue(head, out list))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (!used[list[i]])
                        {
                            current = list[i];
                            break;
                        }
                    }
                }
            }

            if (path.Count >= 3)
                paths.Add(path.ToArray());
        }

        collider.pathCount = paths.Count;
        for (int i = 0; i < paths.Count; i++)
            collider.SetPath(i, paths[i]);
    }

    private static long EdgeKey(int a, int b)
    {
        return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
    }

    private static void AddEdge(int a, int b, Dictionary<long, int> edgeUse, List<int> edgeFrom, List<int> edgeTo)
    {
        long key = EdgeKey(a, b);
        int count;
        edgeUse.TryGetValue(key, out count);
        edgeUse[key] = count + 1;
        edgeFrom.Add(a);
        edgeTo.Add(b);
    }
}
