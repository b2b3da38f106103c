/*
 * Stores a 2D navigation graph as a list of nodes, each with outgoing typed edges, and finds
 * routes across it. FindPath snaps the start to the nearest node at most half a unit above it and
 * the end to the nearest node overall. It then runs a uniform-cost search in which every edge
 * counts as 1. ConstructPath walks the recorded edges back from the goal, and the result is the
 * ordered list of edges to follow, or null when no route is found.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Priority_Queue;

[System.Serializable]
[CreateAssetMenu(fileName = "Pathfinding_NAME", menuName = "Pribeza_PathfindingMap", order = 1)]
public class PribezaPF : ScriptableObject
{
    public LayerMask GroundLayer;
    /// <summary>
    /// Edges refer to nodes by their position in this list, so reordering or removing entries
    /// invalidates Source and Destination values.
    /// </summary>
    public List<Node> nodes = new List<Node>(1); // index = ID

    public enum EdgeTypeEnum { Walk, Jump, Fall, Action };

    [System.Serializable]
    public class Edge
    {
        public int Source = -1;
        public int Destination = -1;
        public EdgeTypeEnum EdgeType;
        public float ApproximateDistance;

        public Edge(int destinationID, int sourceID)
        {
            EdgeType = EdgeTypeEnum.Walk;
            Destination = destinationID;
            Source = sourceID;
        }
        
        /// <summary>
        /// Straight-line distance between the two node positions; FindPath does not read it.
        /// </summary>
        public void CalculateDistance(Node nodeFrom, Node nodeTo)
        {
            ApproximateDistance = Vector2.Distance(nodeFrom.position, nodeTo.position);
        }
    }

    [System.Serializable]
    public class Node
    {
        public Vector2 position;
        public Collider2D collido;
        public int ID = -1;
        public List<Edge> edges = new List<Edge>(1);

        public Node(Vector2 pos, int id)
        {
            position = pos;
            ID = id;
        }
    }
    
    public List<Edge> FindPath(Vector2 startPos, Vector2 endPos, NPC npc)
    {
        int source    = GetClosestNode(startPos, true,  npc);
        int target = GetClosestNode(endPos,   false, npc);

        // Also returns null for an empty map, or when no node lies at or below the start's height
        // limit.
        if (source == target || source < 0 || target < 0) {
            return null;
        }

        Dictionary<int, Edge> cameFrom = new Dictionary<int, Edge>();
        Dictionary<int, float> costSoFar = new Dictionary<int, float>();

        SimplePriorityQueue<int> frontier = new SimplePriorityQueue<int>();
        frontier.Enqueue(source, 0);

        cameFrom[source] = null;
        costSoFar[source] = 0;

        // Caps the search at 500 dequeues, after which it gives up and returns null.
        int insureFromJail = 500;

        while (frontier.Count > 0) {

            insureFromJail--;
            
            if (insureFromJail <= 0) {
                return null;
            }

            var current = frontier.Dequeue();
            
            if (current == target) {
                return ConstructPath(cameFrom, source, target);
            }

            foreach (var edge in nodes[current].edges) {

                var next = edge.Destination;
                // Every edge costs 1 regardless of type or length, so the search minimises the
                // number of edges; adding 1 to every priority leaves the order unchanged.
                var newCost = costSoFar[current] + 1;

                // A node can be queued again when a cheaper cost turns up, and cameFrom then keeps
                // the edge of that cheapest arrival.
                if (costSoFar.ContainsKey(next) == false || newCost < costSoFar[next]) {
                    costSoFar[next] = newCost;
                    var priority = newCost + 1f;
                    frontier.Enqueue(next, priority);
                    cameFrom[next] = edge;
                }
            }
        }

        return null;
    }

    public List<Edge> ConstructPath(Dictionary<int, Edge> cameFrom, int start, int goal)
    {
        List<Edge> path = new List<Edge>();

        // cameFrom holds null for the start node, so a goal equal to the start yields an empty
        // list.
        var edge = cameFrom[goal];

        if (edge == null) {
            return path;
        }

        path.Add(edge);

        // Follows Source links backwards. For example, edges A→B and B→C collect as [B→C, A→B] and
        // read [A→B, B→C] after the reverse.
        while (edge.Source != start) {
            edge = cameFrom[edge.Source];
            path.Add(edge);
        }
        
        path.Reverse();

        return path;
    }

    public int GetClosestNode(Vector2 position, bool mustBeBelow, NPC npc)
    {
        float MinDistance = float.PositiveInfinity, dist;
        int id = -1; // will return -1 if no nodes exist in the PF map

        for (int i = 0; i < nodes.Count; i++) {

            // Skips nodes more than 0.5 above the position. At y=2, a node at y=2.4 passes and one
            // at y=2.6 is skipped.
            if (mustBeBelow && nodes[i].position.y - 0.5f > position.y) {
                continue;
            }

            // Squared distance is enough to decide which node is nearer.
            dist = (nodes[i].position - position).sqrMagnitude;

            if (dist < MinDistance) {
                MinDistance = (nodes[i].position - position).sqrMagnitude;
                id = i;
            }
        }

        return id;
    }
}
