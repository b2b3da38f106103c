/*
 * Checks Bezier evaluation against hand-computed values. It also tests the Fuse, which burns along
 * its LineRenderer from the last point toward the first at constant speed, moving the spark and
 * shortening the line.
 */
using UnityEngine;
using Xunit;

public class LevelLineTests : EngineTest
{
    [Fact]
    public void BezierQuadraticAndCubicPointsAndClamp()
    {
        // Quadratic at t 0.5: 0.25·(0,0) + 0.5·(1,2) + 0.25·(2,0) = (1,1). In the next assert, t =
        // 3 is clamped to 1 and gives the end point (2,0).
        Assert.Equal(new Vector2(1f, 1f), Bezier.GetPoint(new Vector2(0f, 0f), new Vector2(1f, 2f), new Vector2(2f, 0f), 0.5f));
        Assert.Equal(new Vector2(2f, 0f), Bezier.GetPoint(new Vector2(0f, 0f), new Vector2(1f, 2f), new Vector2(2f, 0f), 3f));
        // Cubic at t 0.5 uses weights 1/8, 3/8, 3/8 and 1/8. That gives x = 3/8·2 + 1/8·3 = 1.125
        // and y = 3/8·2 + 3/8·2 = 1.5.
        Assert.Equal(new Vector2(1.125f, 1.5f), Bezier.GetPoint(Vector2.zero, new Vector2(0f, 2f), new Vector2(2f, 2f), new Vector2(3f, 0f), 0.5f));
        // The quadratic derivative at t 1 is 2·(p2 − p1) = 2·(1, −2) = (2, −4).
        Assert.Equal(new Vector2(2f, -4f), Bezier.GetFirstDerivative(new Vector2(0f, 0f), new Vector2(1f, 2f), new Vector2(2f, 0f), 1f));
    }

    [Fact]
    public void FuseBurnsFromItsLastPointBackToTheFirstThenEnds()
    {
        LevelKit.Scene();
        var fuse = Make<Fuse>();
        fuse.lineRenderer = fuse.gameObject.AddComponent<LineRenderer>();
        fuse.lineRenderer.positionCount = 3;
        fuse.lineRenderer.SetPositions(new Vector3[] { Vector3.zero, new Vector3(4f, 0f, 0f), new Vector3(4f, 2f, 0f) });
        fuse.particles = fuse.gameObject.AddComponent<ParticleSystem>();
        fuse.transform_particles = new GameObject("Spark").transform;
        // At speed 10 the fuse covers its 2 + 4 = 6 units of line in 0.6 s.
        fuse.speed = 10f;
        EngineLoop.Frame();
        Assert.False(fuse.enabled);

        fuse.Launch();
        Assert.True(fuse.particles.isPlaying);
        // After 0.1 s the spark has burned 1 unit down from (4,2) to (4,1). After 0.4 s it has
        // burned 4 units, 2 down and 2 left, to about (2,0).
        EngineLoop.Run(0.1f);
        Assert.Equal(4f, fuse.transform_particles.localPosition.x, 3);
        Assert.Equal(1f, fuse.transform_particles.localPosition.y, 1);
        // The line's last point follows the spark, which cuts off the burned part.
        Assert.Equal(fuse.transform_particles.localPosition.y, fuse.lineRenderer.GetPosition(2).y, 4);
        EngineLoop.Run(0.3f);
        Assert.Equal(0f, fuse.transform_particles.localPosition.y, 3);
        Assert.InRange(fuse.transform_particles.localPosition.x, 1.5f, 2.5f);
        Assert.False(fuse.isDone);
        EngineLoop.Run(0.4f);
        // By 0.8 s the fuse has passed its 0.6 s length and is done: the component, the line and
        // the particles are all off.
        Assert.True(fuse.isDone);
        Assert.False(fuse.enabled);
        Assert.False(fuse.lineRenderer.enabled);
        Assert.False(fuse.particles.isPlaying);
    }
}
