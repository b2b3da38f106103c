/*
 * A navigation graph asset: its nodes, each holding its outgoing edges. FindClosestNode snaps a
 * position to the nearest node an NPC may use, and FindPath runs AStarSearch between two nodes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Navigation
{
    public class Graph : ScriptableObject
    {
        public List<Node> Nodes = new List<Node>();

        public Node FindClosestNode(Vector3 position, NPC npc = null)
        {
            Node best = null;
            float bestSqr = float.PositiveInfinity;
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (!Nodes[i].IsAvailableFor(npc, false))
                    continue;
                float sqr = ((Vector2)(Nodes[i].Position - position)).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = Nodes[i];
                }
            }
            return best;
        }

        public List<Edge> FindPath(Node start, Node goal, NPC npc)
        {
            return AStarSearch.FindPath(start, goal, npc, Mathf.Max(Nodes.Count * 4, 16));
        }
    }
}
