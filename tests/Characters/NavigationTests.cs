/*
 * Checks two path systems. PF_Graph.FindPath matches the start and the goal to the nodes below
 * them and returns the edges between them. It returns null when those are the same node, when no
 * node is below the start, or when no edges connect them. The AI component walks a villager along
 * a three-node Navigation graph toward a target 8.5 units away and reports FOLLOWING and then
 * REACHED.
 */
using System.Collections.Generic;
using Pikuniku.Navigation;
using UnityEngine;
using Xunit;

public class CharactersNavigationTests : EngineTest
{
    /// <summary>
    /// Adds a one-way walk edge whose cost is the straight distance between its nodes, so links
    /// both ways need two calls.
    /// </summary>
    private static PF_Edge Link(PF_Node from, PF_Node to)
    {
        var edge = new PF_Edge(PF_EdgeType.Walk, from, to, 0, Vector2.Distance(from.position, to.position));
        from.edges.Add(edge);
        return edge;
    }

    [Fact]
    public void PfGraphFindsTheEdgesFromTheNodeBelowTheStartToTheNodeBelowTheGoal()
    {
        var graph = ScriptableObject.CreateInstance<PF_Graph>();
        var a = new PF_Node(new Vector2(0f, 0f), 0, 0, new Bounds());
        var b = new PF_Node(new Vector2(5f, 0f), 1, 0, new Bounds());
        var c = new PF_Node(new Vector2(10f, 0f), 2, 0, new Bounds());
        // Node d floats 20 units up with no edges, so nothing can reach it.
        var d = new PF_Node(new Vector2(5f, 20f), 1, 4, new Bounds());
        graph.nodes.AddRange(new[] { a, b, c, d });
        PF_Edge ab = Link(a, b);
        Link(b, a);
        PF_Edge bc = Link(b, c);
        Link(c, b);

        List<PF_Edge> path = graph.FindPath(new Vector2(0.4f, 1f), new Vector2(9.6f, 1f), null);
        // A start just above a and a goal just above c give the two edges in order.
        Assert.Equal(new[] { ab, bc }, path);

        // A start and goal both above a give null, not an empty list.
        Assert.Null(graph.FindPath(new Vector2(0.4f, 1f), new Vector2(0.6f, 2f), null));
        // A start below the ground has no node under it.
        Assert.Null(graph.FindPath(new Vector2(0f, -1f), new Vector2(10f, 1f), null));
        Assert.Null(graph.FindPath(new Vector2(0f, 1f), new Vector2(5f, 21f), null));
    }

    [Fact]
    public void AiFollowAppliesEachEdgeToTheNpcUntilItReachesItsTarget()
    {
        PikuRig.Ground();
        var villager = PikuRig.Villager(0f);
        EngineLoop.Run(0.3f);
        villager.CustomBehavior();

        var graph = ScriptableObject.CreateInstance<Graph>();
        // Three walkable nodes 4 units apart, linked both ways.
        var nodes = new[] { new Node(new Vector3(0f, 0.5f, 0f)), new Node(new Vector3(4f, 0.5f, 0f)), new Node(new Vector3(8f, 0.5f, 0f)) };
        for (int i = 0; i < 2; i++)
        {
            nodes[i].Edges.Add(new Edge(nodes[i], nodes[i + 1], EdgeType.Walk));
            nodes[i + 1].Edges.Add(new Edge(nodes[i + 1], nodes[i], EdgeType.Walk));
        }
        graph.Nodes.AddRange(nodes);
        var target = new GameObject("Target").transform;
        target.position = new Vector3(8.5f, 0.5f, 0f);

        var ai = villager.gameObject.AddComponent<AI>();
        ai.npc = villager;
        ai.graph = graph;
        ai.Target = target;
        // Within one unit of the target counts as reached.
        ai.MaxDistance = 1f;
        ai.lostTimer.duration = 5f;
        ai.stuckTimer.duration = 2f;
        ai.Follow(target);
        Assert.Equal(AIResult.FOLLOWING, ai.Result);

        EngineLoop.Run(0.5f);
        Assert.Equal(AIResult.FOLLOWING, ai.Result);
        // Walking right sets the full positive axis.
        Assert.Equal(1f, villager.axisHorizontal);
        Assert.True(villager.bodyRb.position.x > 1f);

        EngineLoop.Run(3f);
        Assert.Equal(AIResult.REACHED, ai.Result);
        // The villager stops within the reach of the target at 8.5.
        Assert.InRange(villager.bodyRb.position.x, 7f, 10f);
    }
}
