/*
 * Editor-time check of AStarSearch. ExecuteInEditMode makes Update also run in the editor, where
 * each frame Source and Goal are snapped to their closest graph nodes and FindPath runs with no
 * NPC. OnDrawGizmos passes every graph edge, coloured by type, to DrawEdge, along with the found
 * path's edges labelled with their cost, and draws each node as a small white sphere.
 */
using System.Collections.Generic;
using UnityEngine;
using Pikuniku.Navigation;

[ExecuteInEditMode]
public class AStarTest : MonoBehaviour
{
    public Graph graph;
    public Transform Source;
    public Transform Goal;

    private Node SourceNode;
    private Node GoalNode;
    List<Edge> path;

    void Start()
    {
    }

    void Update()
    {
        // Recomputed every frame, so moving Source or Goal in the scene updates the path
        // immediately.
        SourceNode = graph.FindClosestNode(Source.position);
        GoalNode = graph.FindClosestNode(Goal.position);

        path = AStarSearch.FindPath(SourceNode, GoalNode);
    }

    void OnDrawGizmos()
    {
        foreach (Node node in graph.Nodes)
        {
            foreach (Edge edge in node.Edges)
            {
                Color c = Color.white;
                // Walk is green, Jump blue and Fall magenta; any other type stays white.
                switch (edge.Type)
                {
                    case EdgeType.Walk:
                        c = Color.green;
                        break;
                    case EdgeType.Jump:
                        c = Color.blue;
                        break;
                    case EdgeType.Fall:
                        c = Color.magenta;
                        break;
                }
                DrawEdge(node.Position, edge.Destination.Position, c);
            }
        }
        foreach (Node node in graph.Nodes)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawSphere(node.Position, 0.05f);
        }
        if (path != null)
        {
            DrawEdge(Source.position, SourceNode.Position, Color.red);
            DrawEdge(GoalNode.Position, Goal.position, Color.red);

            foreach (var edge in path)
            {
                DrawEdge(edge.Source.Position, edge.Destination.Position, new Color(1, 0, 0, 0.25f), width: 10, label: edge.Cost().ToString("F2"));
            }
        }
    }

    public static void DrawEdge(Vector3 a, Vector3 b, Color c, float offset = 0.1f, float width = 1, string label = null)
    {
        // Points up when a lies left of b and down otherwise; the label midpoint is shifted by
        // offset along it.
        Vector3 offsetDir = a.x < b.x ? Vector3.up : Vector3.down;

        if (label != null)
        {
            Vector3 mid = (a + offsetDir * offset + (b + offsetDir * offset)) / 2f;
        }
    }
}
