/*
 * Tests three things about Water: the spring mesh, trigger collider and buoyancy it builds from
 * Size and WavesPerMeter; how splashes from the trigger or from Splash move its surface; and
 * WaterDetector putting only the entering player into the water. MakeWater places a 3×1 water at x
 * 10 with moving waves off, then runs one frame to build the mesh. The mesh is read as a pair of
 * vertices per column, bottom then top, and LowestTopColumn relies on that layout to find the most
 * dipped column. Visibility messages are sent by hand because the surface is expected to move only
 * while visible.
 */
using Pikuniku.Water;
using UnityEngine;
using Xunit;

public class LevelWaterTests : EngineTest
{
    static Water MakeWater(out MeshFilter filter)
    {
        LevelKit.Scene();
        var go = new GameObject("Water");
        go.transform.position = new Vector3(10f, 0f, 0f);
        filter = go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        var water = go.AddComponent<Water>();
        water.MeshFilter = filter;
        water.collider = go.AddComponent<BoxCollider2D>();
        water.buoyancy = go.AddComponent<BuoyancyEffector2D>();
        water.Size = new Vector2(3f, 1f);
        water.WavesPerMeter = 2f;
        water.MovingWaves = false;
        EngineLoop.Frame();
        return water;
    }

    /// <summary>
    /// Vertex 2c is a column's bottom and 2c + 1 is its top. The scan starts at column 0, and a tie
    /// keeps the lower index.
    /// </summary>
    static int LowestTopColumn(Mesh mesh)
    {
        var v = mesh.vertices;
        int lowest = 0;
        for (int c = 0; c < v.Length / 2; c++)
        {
            if (v[2 * c + 1].y < v[2 * lowest + 1].y)
            {
                lowest = c;
            }
        }
        return lowest;
    }

    [Fact]
    public void WaterBuildsSevenSpringsForThreeMetresAndASplashDipsTheNearestOne()
    {
        var water = MakeWater(out var filter);
        var mesh = filter.sharedMesh;
        // 3 m at 2 waves per metre gives 6 segments and 7 columns of two vertices, which is 14.
        // The 6 quads × 2 triangles × 3 indices give 36.
        Assert.Equal(14, mesh.vertices.Length);
        Assert.Equal(36, mesh.triangles.Length);
        // Vertex 7 is the top of column 3, the middle column, at 3 × 0.5 = 1.5 in local space and
        // at height Size.y.
        Assert.Equal(new Vector3(1.5f, 1f, 0f), mesh.vertices[7]);
        Assert.Equal(new Vector2(3f, 1f), water.collider.size);
        // The collider covers local (0, 0) to (3, 1), so its offset is the centre of that
        // rectangle.
        Assert.Equal(new Vector2(1.5f, 0.5f), water.collider.offset);
        Assert.Equal(1f, water.buoyancy.surfaceLevel);

        water.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        var stone = new GameObject("Stone");
        // World x 11.2 is local 1.2, which is nearer column 2 at 1.0 than column 3 at 1.5.
        stone.transform.position = new Vector3(11.2f, 1f, 0f);
        var rb = stone.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0f;
        rb.velocity = new Vector2(0f, -3f);
        var col = stone.AddComponent<CircleCollider2D>();
        water.SendMessage("OnTriggerEnter2D", col, SendMessageOptions.DontRequireReceiver);
        // Velocity is cleared after the enter message, so the dip has to come from the velocity
        // read at entry.
        rb.velocity = Vector2.zero;
        EngineLoop.Frame();
        Assert.Equal(2, LowestTopColumn(mesh));
        // Vertex 5 is column 2's top; it started at 1 and is expected to end below 0.5.
        Assert.True(mesh.vertices[5].y < 0.5f);
    }

    [Fact]
    public void WaterIgnoresSplashesOutsideItAndStaysStillOffScreen()
    {
        var water = MakeWater(out var filter);
        // World x 9.9 and 13.1 lie just outside 10..13, so neither splash should move any vertex
        // off 0 or 1.
        water.Splash(9.9f, -1f);
        water.Splash(13.1f, -1f);
        water.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.2f);
        foreach (var v in filter.sharedMesh.vertices)
        {
            Assert.True(v.y == 0f || v.y == 1f);
        }

        water.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        // Local x 3 is the right edge, column 6, whose top is vertex 13. It stays at 1 while the
        // water is invisible, yet the splash is expected to show once the water is visible again.
        water.Splash(13f, -1f);
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, filter.sharedMesh.vertices[13].y);
        water.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Frame();
        Assert.Equal(6, LowestTopColumn(filter.sharedMesh));
    }

    // Co-op: only the player who enters the water zone is put into the water.
    [Fact]
    public void WaterDetectorPutsOnlyThePlayerWhoEntersIntoTheWater()
    {
        LevelSpecific level = AreasKit.Scene();
        // Niku gets a collider of its own, so only Piku's collider is the one sent into the zone.
        level.Niku.bodyCollider = level.Niku.gameObject.AddComponent<CircleCollider2D>();
        // The play mode is static, so the finally block restores STORY and COOP does not carry
        // into other tests.
        GameManager.CurrentPlayMode = PlayMode.COOP;
        try
        {
            var go = new GameObject("WaterZone");
            var zone = go.AddComponent<BoxCollider2D>();
            zone.size = new Vector2(4f, 2f);
            zone.isTrigger = true;
            go.AddComponent<WaterDetector>().collido = zone;
            go.SendMessage("OnTriggerEnter2D", level.Piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
            EngineLoop.Frame();
            Assert.Equal(1, level.Piku.waterCount);
            Assert.Equal(0, level.Niku.waterCount);
        }
        finally
        {
            GameManager.CurrentPlayMode = PlayMode.STORY;
        }
    }
}
