/*
 * Finds the cheapest route of edges between two nodes with A*. FindPath expands nodes in order of
 * cost so far plus Edge.Heuristic, skips edges or nodes not available to the given NPC, and
 * records for each node the edge that reached it most cheaply. When the goal is dequeued,
 * ConstructPath walks those edges back to the start and reverses them. Returns null when start or
 * goal is null or the goal is never reached.
 */
using System;
using System.Collections.Generic;

namespace Pikuniku.Navigation
{
    /// <summary>
    /// Implementation of the A* search algorithm, for use in finding a path between a source and goal node
    /// </summary>
    public static class AStarSearch
    {
        /// <summary>
        /// Uses A* search to find the shortest path between the source Node and the goal Node
        /// </summary>
        /// <param name="start">The Node to start the path at</param>
        /// <param name="goal">The Node to end the path at</param>
        /// <param name="npc">(Optional) The NPC this path represents. If this is set, this AStar search can only be traversed by if by this NPC</param>
        /// <param name="maxQueueSize">(Optional) The maximum size of the AStar queue</param>
        /// <returns>If found, the List of Edges that traverse the shortest path around the graph. If not found, null</returns>
        public static List<Edge> FindPath(Node start, Node goal, NPC npc = null, int maxQueueSize = 500)
        {
            if (start == null || goal == null)
                return null;

            var cameFrom = new Dictionary<Node, Edge>();
            var costSoFar = new Dictionary<Node, float>();
            // The queue holds at most maxQueueSize nodes; Node must derive from the library's
            // FastPriorityQueueNode.
            var frontier = new Priority_Queue.FastPriorityQueue<Node>(maxQueueSize);
            frontier.Enqueue(start, 0);
            // The null entry for start marks where ConstructPath stops.
            cameFrom[start] = null;
            costSoFar[start] = 0;

            while (frontier.Count > 0)
            {
                var current = frontier.Dequeue();

                if (current.Equals(goal))
                    return ConstructPath(cameFrom, start, goal);

                foreach (var edge in current.Edges)
                {
                    Node next = edge.Destination;
                    if (!edge.IsAvailableFor(npc) || !next.IsAvailableFor(npc, false))
                        continue;

                    var newCost = costSoFar[current] + edge.Cost(npc);
                    // A node is updated only when first seen or reached more cheaply, and its
                    // cameFrom edge changes together with its cost so the two stay consistent.
                    if (!costSoFar.ContainsKey(next) || newCost < costSoFar[next])
                    {
                        costSoFar[next] = newCost;
                        var priority = newCost + Edge.Heuristic(npc, next, goal);
                        if (frontier.Contains(next))
                            frontier.UpdatePriority(next, priority);
                        else
                            frontier.Enqueue(next, priority);
                        cameFrom[next] = edge;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Constructs the path from A* Search from the source node to the goal node
        /// </summary>
        /// <param name="cameFrom">A dictionary mapping Nodes to Edges connecting edges, moving backward</param>
        /// <param name="start">The Node the path starts from</param>
        /// <param name="goal">The Node the path ends at</param>
        /// <returns>A List of Edges in left to right order that form a path from the source node to the goal node</returns>
        static List<Edge> ConstructPath(Dictionary<Node, Edge> cameFrom, Node start, Node goal)
        {
            List<Edge> path = new List<Edge>();
            var currentEdge = cameFrom[goal];
            // Only start has a null cameFrom entry, so this empty list is the start-equals-goal
            // case.
            if (currentEdge == null)
                return path;

            path.Add(currentEdge);
            // Example: for A→B→C, path collects B→C then A→B, and the reversal gives A→B, B→C.
            while (!currentEdge.Source.Equals(start))
            {
                currentEdge = cameFrom[currentEdge.Source];
                path.Add(currentEdge);
            }
            path.Reverse();

            return path;
        }
    }
}
