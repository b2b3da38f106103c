/*
 * Tests that a Vertex3000 root builds the outline, mesh and collider of a child VertexBlockBox,
 * and applies VertexModifier pushes, when Create is called. Both tests use the Box helper, which
 * parents a 2×1 box centred at (1, 1) with Distance 0.5 under the root. They call root.Create only
 * after every child is in place, then read the outline, mesh and collider back.
 */
using Pikuniku.Terrain.Vertex3000;
using UnityEngine;
using Xunit;

public class LevelTerrainTests : EngineTest
{
    /// <summary>
    /// The box is parented under the root before Create runs, and its outline is expected to span
    /// position ± Size/2, which is x 0..2 and y 0.5..1.5.
    /// </summary>
    static VertexBlockBox Box(Vertex3000 root)
    {
        var go = new GameObject("Box");
        go.transform.SetParent(root.transform);
        go.transform.position = new Vector3(1f, 1f, 0f);
        var box = go.AddComponent<VertexBlockBox>();
        box.Size = new Vector2(2f, 1f);
        box.Distance = 0.5f;
        // The outline is in world space, so the mesh goes on an object at the origin.
        box.Object = new GameObject("Mesh");
        return box;
    }

    [Fact]
    public void Vertex3000BoxLaysTwelveOutlineVertsIntoAMeshAndPolygonCollider()
    {
        var root = Make<Vertex3000>();
        var box = Box(root);
        root.Create();

        Assert.Equal(12, box.Vertices.Length);
        // Vertices are spaced Distance apart around the 6-unit perimeter, so 6 / 0.5 = 12. Running
        // clockwise from the top-left (0, 1.5), index 2 is the top middle, 4 the top-right corner,
        // 6 the bottom-right and 8 the bottom middle.
        Assert.Equal(new Vector2(0f, 1.5f), box.Vertices[0]);
        Assert.Equal(new Vector2(2f, 1.5f), box.Vertices[4]);
        Assert.Equal(new Vector2(2f, 0.5f), box.Vertices[6]);
        Assert.Equal(Vector2.right, box.Normals[4]);
        // With no modifier present, ModifiedVertices is expected to equal Vertices element for
        // element.
        Assert.Equal(box.Vertices, box.ModifiedVertices);

        var mesh = box.Object.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(12, mesh.vertices.Length);
        // 30 indices make 10 triangles, which is n − 2 for a filled simple polygon with 12
        // vertices.
        Assert.Equal(30, mesh.triangles.Length);
        var collider = box.Object.GetComponent<PolygonCollider2D>();
        Assert.NotNull(collider);
        Assert.True(collider.GetTotalPointCount() >= 4);
        // (1, 1) is the box centre, and (1, 2) lies half a unit above the top edge at y 1.5.
        Assert.True(collider.OverlapPoint(new Vector2(1f, 1f)));
        Assert.False(collider.OverlapPoint(new Vector2(1f, 2f)));
    }

    [Fact]
    public void VertexModifierPushesOnlyTheVertsWithinItsRadiusAlongTheirNormals()
    {
        var root = Make<Vertex3000>();
        var box = Box(root);
        var mod = new GameObject("Bump").AddComponent<VertexModifier>();
        mod.transform.SetParent(root.transform);
        // The modifier is centred on top vertex 2. A radius of 0.75 reaches vertices 1 and 3,
        // which are 0.5 away, but not corners 0 and 4 or bottom vertex 8, which are 1 away.
        mod.transform.position = new Vector3(1f, 1.5f, 0f);
        mod.Radius = 0.75f;
        mod.Strength = 1f;
        root.Create();

        // The top vert under the centre rises by Radius · (1 − 0) · Strength; the corners stay.
        Assert.Equal(new Vector2(1f, 2.25f), box.ModifiedVertices[2]);
        // Vertex 1 is 0.5 from the centre, so its rise is partial: strictly between the untouched
        // 1.5 and the full 2.25. It moves only in y because the top-edge normal is vertical.
        Assert.True(box.ModifiedVertices[1].y > 1.5f && box.ModifiedVertices[1].y < 2.25f);
        Assert.Equal(box.Vertices[1].x, box.ModifiedVertices[1].x);
        Assert.Equal(box.Vertices[0], box.ModifiedVertices[0]);
        Assert.Equal(box.Vertices[8], box.ModifiedVertices[8]);

        // A second Create with Strength 0 is expected to rebuild ModifiedVertices from Vertices,
        // so earlier pushes do not linger.
        mod.Strength = 0f;
        root.Create();
        Assert.Equal(box.Vertices, box.ModifiedVertices);
    }
}
