/*
 * A point of the navigation graph with its outgoing edges. It derives from FastPriorityQueueNode so
 * that AStarSearch can queue it directly. A disabled node is left out of searches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Navigation
{
    [System.Serializable]
    public class Node : Priority_Queue.FastPriorityQueueNode
    {
        public Vector3 Position;
        public List<Edge> Edges = new List<Edge>();
        public bool Enabled = true;

        public Node()
        {
        }

        public Node(Vector3 position)
        {
            Position = position;
        }

        public bool IsAvailableFor(NPC npc, bool ignoreDisabled)
        {
            return ignoreDisabled || Enabled;
        }
    }
}
