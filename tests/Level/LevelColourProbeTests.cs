/*
 * Tests colour lookup on a VoronoiTexture built from ColourProbe children, and the clamping of a
 * probe back into the texture's Area. The Probe helper parents each probe under the texture's
 * transform. Triangulate is called only after all probes are in place.
 */
using Pikuniku.ColourProbe;
using UnityEngine;
using Xunit;

public class LevelColourProbeTests : EngineTest
{
    static ColourProbe Probe(VoronoiTexture parent, Vector2 position, Color color)
    {
        var go = new GameObject("Probe");
        go.transform.SetParent(parent.transform);
        go.transform.position = position;
        var probe = go.AddComponent<ColourProbe>();
        probe.Color = color;
        return probe;
    }

    [Fact]
    public void VoronoiTextureWeighsTheCornerColoursByDistanceAndIsMagentaOutside()
    {
        var voronoi = Make<VoronoiTexture>();
        voronoi.Area = new Rect(-1f, -1f, 10f, 10f);
        Probe(voronoi, new Vector2(0f, 0f), Color.red);
        Probe(voronoi, new Vector2(3f, 0f), Color.green);
        Probe(voronoi, new Vector2(0f, 3f), Color.blue);
        voronoi.Triangulate();

        // The point (1,1) lies inside the triangle with red at (0,0), green at (3,0) and blue at
        // (0,3), and the test expects equal thirds there. Near (0.3,0.3) red dominates. The point
        // (3,3) is inside Area but outside the triangle, and gives magenta.
        Color centre = voronoi.GetColorAtPosition(new Vector2(1f, 1f));
        Assert.Equal(1f / 3f, centre.r, 4);
        Assert.Equal(1f / 3f, centre.g, 4);
        Assert.Equal(1f / 3f, centre.b, 4);
        Color nearRed = voronoi.GetColorAtPosition(new Vector2(0.3f, 0.3f));
        Assert.True(nearRed.r > 0.75f && nearRed.g < 0.15f && nearRed.b < 0.15f);
        Assert.Equal(Color.magenta, voronoi.GetColorAtPosition(new Vector2(3f, 3f)));
    }

    [Fact]
    public void ProbeMovedOutsideItsTexturesAreaIsClampedBackIntoIt()
    {
        var voronoi = Make<VoronoiTexture>();
        voronoi.Area = new Rect(0f, 0f, 4f, 2f);
        var probe = Probe(voronoi, new Vector2(1f, 1f), Color.red);
        EngineLoop.Frame();
        // Area spans x 0..4 and y 0..2, so after a frame (7, −3) is clamped to (4, 0), with z = 2
        // left as it was.
        probe.transform.position = new Vector3(7f, -3f, 2f);
        EngineLoop.Frame();
        Assert.Equal(new Vector3(4f, 0f, 2f), probe.transform.position);
    }
}
