/*
 * Debug drawing of navigation graphs and paths.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Navigation
{
    public static class NavigationManager
    {
        /// <summary>
        /// Draws in red the whole route: from start to the first edge's source, along each edge,
        /// then from the last edge's destination to goal.
        /// </summary>
        public static void DrawPath(List<Edge> path, Vector3 start, Vector3 goal, NPC npc)
        {
            // Returns early because path[0] would not exist on an empty list.
            if (path == null || path.Count == 0)
                return;
            Debug.DrawLine(start, path[0].Source.Position, Color.red);
            foreach (Edge edge in path)
                Debug.DrawLine(edge.Source.Position, edge.Destination.Position, Color.red);
            Debug.DrawLine(path[path.Count - 1].Destination.Position, goal, Color.red);
        }

        public static void DrawGraph(Graph graph, bool showCost)
        {
            foreach (Node node in graph.Nodes)
            {
                foreach (Edge edge in node.Edges)
                {
                    // Zipline, Trampoline and Swim edges all fall through to white.
                    Color c = edge.Type == EdgeType.Walk ? Color.green : edge.Type == EdgeType.Jump ? Color.blue : edge.Type == EdgeType.Fall ? Color.magenta : Color.white;
                    Debug.DrawLine(edge.Source.Position, edge.Destination.Position, c);
                    // Logs one line per edge each call, with the cost rounded to two decimals, for
                    // example 3.14159 as "3.14".
                    if (showCost)
                        Debug.Log(edge.Source.Position + " -> " + edge.Destination.Position + ": " + edge.Cost().ToString("F2"));
                }
            }
        }
    }
}
