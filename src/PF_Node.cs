/*
 * A graph vertex for pathfinding that derives from FastPriorityQueueNode, so FastPriorityQueue can
 * hold it directly. It stores the world position, grid cell, bounds, a water flag and the outgoing
 * edges. Equality is by position. ToSerializableNode and FromSerializableNode convert to a flat
 * form in which edges are index pairs. Loading needs every node object already in graph.nodes,
 * because edges are resolved by index.
 */
using System;
using System.Collections.Generic;

using Priority_Queue;
using UnityEngine;


public class PF_Node : FastPriorityQueueNode
{
    public Vector2 position;
    public int pos_X;
    public int pos_Y;

    public Bounds bounds;

    public bool isWater = false;

    public List<PF_Edge> edges = new List<PF_Edge>();

    public PF_Node(Vector2 pos, int pos_X, int pos_Y, Bounds bounds, bool isWater = false)
    {
        this.position = pos;
        this.pos_X = pos_X;
        this.pos_Y = pos_Y;
        this.bounds = bounds;
        this.isWater = isWater;
    }

    public PF_Node()
    {
    }

    public override int GetHashCode()
    {
        return position.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        PF_Node other = obj as PF_Node;
        if (other == null)
        {
            return false;
        }
        // Two nodes at the same position count as equal even if their grid cells differ.
        return position == other.position;
    }

    public bool Equals(PF_Node p)
    {
        if (p == null)
        {
            return false;
        }
        return p.position == position;
    }

    public void SetEdgesList(List<PF_Edge> List)
    {
        // Stores the given list itself, so later changes to it show up in edges.
        edges = List;
    }

    public PF_SerializableNode ToSerializableNode(PF_Graph graph)
    {
        return new PF_SerializableNode()
        {
            position = position,
            pos_X = pos_X,
            pos_Y = pos_Y,
            bounds = bounds,
            isWater = isWater,
            Edges = ToSerializableEdges(graph),
        };
    }

    PF_Edge.PF_SerializableEdge[] ToSerializableEdges(PF_Graph graph)
    {
        // The array keeps the same order as edges.
        PF_Edge.PF_SerializableEdge[] serializableEdges = new PF_Edge.PF_SerializableEdge[edges.Count];

        for (int i = 0; i < edges.Count; i++)
        {
            serializableEdges[i] = edges[i].ToSerializableEdge(graph);
        }

        return serializableEdges;
    }

    public void FromSerializableNode(PF_SerializableNode node, PF_Graph graph)
    {
        // Fills this existing instance, so references to it held by other nodes' edges stay valid.
        position = node.position;
        edges = FromSerializableEdge(node, graph);
        bounds = node.bounds;
        pos_X = node.pos_X;
        pos_Y = node.pos_Y;
        isWater = node.isWater;
    }

    public List<PF_Edge> FromSerializableEdge(PF_SerializableNode node, PF_Graph graph)
    {
        List<PF_Edge> sequence = new List<PF_Edge>();

        // node.Edges must be non-null, since its Length is read.
        for (int i = 0; i < node.Edges.Length; i++)
        {
            sequence.Add(node.Edges[i].ToEdge(graph));
        }

        return sequence;
    }

    [Serializable]
    public class PF_SerializableNode
    {
        public Vector2 position;
        public int pos_X;
        public int pos_Y;

        public Bounds bounds;


        public bool isWater = false;
        public PF_Edge.PF_SerializableEdge[] Edges;
    }
}
