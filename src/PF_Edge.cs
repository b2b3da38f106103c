/*
 * A directed, weighted link between two pathfinding nodes. Its flat form swaps the node references
 * for their indices in the graph's node list, for saving and rebuilding.
 */
using System;
using UnityEngine;


public class PF_Edge 
{
    public PF_Node parentNode;
    public PF_Node destinationNode;
    public PF_EdgeType edgeType;
    public int edgeCost;
    public float distance = 1;

    public PF_Edge(PF_EdgeType type, PF_Node parentNode, PF_Node destinationNode, int edgeCost, float distance)
    {
        this.edgeType = type;
        this.parentNode = parentNode;
        this.destinationNode = destinationNode;
        this.edgeCost = edgeCost;
        this.distance = distance;
    }

    public float cost
    {
        // A distance of 3.5 with an edgeCost of 2 gives 5.5, and FindPath adds these up along a
        // route.
        get { return distance + edgeCost; }
    }

    public PF_SerializableEdge ToSerializableEdge(PF_Graph graph)
    {
        return new PF_SerializableEdge()
        {
            parentNodeID = graph.nodes.IndexOf(parentNode),
            destinationNodeID = graph.nodes.IndexOf(destinationNode),
            Type = edgeType,
            edgeCost = edgeCost,
            distance = distance,
        };
    }

    [Serializable]
    public class PF_SerializableEdge
    {
        public int parentNodeID;
        public int destinationNodeID;
        public PF_EdgeType Type;
        public int edgeCost;
        public float distance;

        public PF_Edge ToEdge(PF_Graph graph)
        {
            // graph.nodes must already hold the nodes in the same order as when saved, since the
            // IDs are list indices.
            return new PF_Edge(Type, graph.nodes[parentNodeID], graph.nodes[destinationNodeID],  edgeCost, distance);
        }
    }
}
