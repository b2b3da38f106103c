/*
 * ScriptableObject holding a navigation graph for non-player characters. It offers closest-node
 * lookup, optionally limited to a PathfindingBounds subset, random destinations, and a search that
 * returns a path as an ordered edge list. nodes is not serialized with the asset and has to be
 * filled at runtime. FindPath snaps both ends to nodes at or below them and searches with a
 * FastPriorityQueue. ConstructPath then walks cameFrom back from the goal.
 */
using System;

using System.Collections.Generic;
using UnityEngine;
using Priority_Queue;
using Sirenix.OdinInspector;

[Serializable]
[CreateAssetMenu(fileName = "PFGraph_NAME", menuName = "PF_Graph", order = 1)]
public class PF_Graph : ScriptableObject
{
    /// <summary>
    /// Kept out of the asset's serialized data, so it holds only what is loaded at runtime.
    /// </summary>
    [NonSerialized]
    public List<PF_Node> nodes = new List<PF_Node>();
    public bool DebugPath = false;

    [HideInInspector]
    public int selected = -1;

    /// <summary>
    ///  THIS IS DONE THE WORSE AS POSSIBLE
    /// </summary>
    public Vector2 GetRandomPoint(PathfindingBounds bounds) {
        // Returns a point one unit above a random node, taken from the bounds subset when it has
        // nodes and otherwise from the whole graph, which must then be non-empty.
        if (bounds && bounds.nodes.Count > 0) {
            return bounds.nodes[UnityEngine.Random.Range(0, bounds.nodes.Count)].position + Vector2.up;
        }
        else {
            return nodes[UnityEngine.Random.Range(0, nodes.Count)].position + Vector2.up;
        }
    }

    public Vector2 GetRandomPointAround(Vector2 position, float radius, PathfindingBounds bounds) {
        // A random offset within radius is snapped to the nearest node, so the result can lie
        // outside the circle.
        position += UnityEngine.Random.insideUnitCircle * radius;
        return GetClosestNode(position, false, null, bounds).position;
    }

    #region Old System
    private PF_Node GetNodeAtCell(int posX, int posY)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].pos_X == posX && nodes[i].pos_Y == posY)
                return nodes[i];
        }
        return null;
    }

    private bool IsEmpty(int posX, int posY)
    {
        return true;
    }
    #endregion

    /// <summary>
    /// Compares squared distances to avoid square roots, and on ties keeps the first node found.
    /// With shouldBeUnder, nodes above position are skipped, so null is returned when every node is
    /// higher.
    /// </summary>
    public PF_Node GetClosestNode(Vector2 position, bool shouldBeUnder, NPC npc, PathfindingBounds bounds = null) {
        PF_Node closestNode = null;
        float smallestDistance = float.PositiveInfinity;

        if (!bounds || bounds.nodes.Count == 0) {
            for (int i = 0; i < nodes.Count; i++) {
                if (shouldBeUnder && nodes[i].position.y > position.y) {
                    continue;
                }

                if ((nodes[i].position - position).sqrMagnitude < smallestDistance) {
                    smallestDistance = (nodes[i].position - position).sqrMagnitude;
                    closestNode = nodes[i];
                }
            }
        }
        else {
            for (int i = 0; i < bounds.nodes.Count; i++) {
                if (shouldBeUnder && bounds.nodes[i].position.y > position.y) {
                    continue;
                }

                if ((bounds.nodes[i].position - position).sqrMagnitude < smallestDistance) {
                    smallestDistance = (bounds.nodes[i].position - position).sqrMagnitude;
                    closestNode = bounds.nodes[i];
                }
            }
        }
        return closestNode;
    }

    public List<PF_Edge> FindPath(Vector2 startPos, Vector2 endPos, NPC npc, PathfindingBounds bounds = null) {
        // Both ends require a node at or below the given point, so the path starts and ends on
        // ground beneath it.
        PF_Node startNode = GetClosestNode(startPos, true, npc, bounds);
        PF_Node goalNode = GetClosestNode(endPos, true, npc, bounds);

        // Returns null when both points snap to the same node, or when either point has no node
        // below it.
        if (startNode == goalNode || startNode == null || goalNode == null) {
            return null;
        }

        // The same value is added to every priority, so the queue order follows accumulated cost
        // alone.
        float heuristicFallback = Vector2.Distance(startNode.position, goalNode.position) * 0.9f;
        Dictionary<PF_Node, PF_Edge> cameFrom = new Dictionary<PF_Node, PF_Edge>(500);
        Dictionary<PF_Node, float> costSoFar = new Dictionary<PF_Node, float>(500);

        // FastPriorityQueue has a fixed capacity, set here to 500.
        FastPriorityQueue<PF_Node> frontier = new FastPriorityQueue<PF_Node>(500);
        frontier.Enqueue(startNode, 0);

        cameFrom[startNode] = null;
        costSoFar[startNode] = 0;

        // Caps the search at 500 dequeues, after which it gives up with null.
        int loopstop = 500;
        while (frontier.Count > 0) {
            loopstop--;
            if (loopstop <= 0) {
                return null;
            }

            PF_Node current = frontier.Dequeue();

            // Equals compares node positions.
            if (current.Equals(goalNode)) {
                //BackTrace to get path
                return ConstructPath(cameFrom, startNode, goalNode);
            }

            for (int i = 0; i < current.edges.Count; i++) {
                PF_Node next = current.edges[i].destinationNode;

                float newCost = costSoFar[current] + current.edges[i].cost;

                // Nodes still in the frontier have their queued cost lowered when this route is
                // cheaper. Other nodes are queued when unseen, or again when this route reaches
                // them more cheaply, and their incoming edge is recorded.
                if (!costSoFar.ContainsKey(next) || newCost < costSoFar[next]) {
                    costSoFar[next] = newCost;
                    float priority = newCost + heuristicFallback;
                    if (frontier.Contains(next)) {
                        frontier.UpdatePriority(next, priority);
                    }
                    else {
                        frontier.Enqueue(next, priority);
                    }
                    cameFrom[next] = current.edges[i];
                }
            }
        }

        return null;
    }



    /// <summary>
    /// Follows each edge's parentNode back from the goal until reaching start, then reverses the
    /// list. For A→B→C, it collects [B→C, A→B] and returns [A→B, B→C].
    /// </summary>
    public List<PF_Edge> ConstructPath(Dictionary<PF_Node, PF_Edge> cameFrom, PF_Node start, PF_Node goal) {
        List<PF_Edge> totalPath = new List<PF_Edge>();
        PF_Edge current = cameFrom[goal];

        // Only the start node maps to null, so an empty list comes back only when goal is start.
        if (current == null) {
            return totalPath;
        }

        totalPath.Add(current);

        while (current.parentNode != start) {
            current = cameFrom[current.parentNode];
            totalPath.Add(current);
        }

        totalPath.Reverse();

        return totalPath;
    }

    [ExposeInEditor(RuntimeOnly = false)]
    public void Create() {
    }
}
