/*
 * Tests the explosive pine cone. A delayed explosion, after its fuse, pushes nearby rigidbodies
 * with a force that falls off with distance. A kick arms the cone only in the WAITING state and
 * only with AllowKick set. LevelKit.Scene supplies the scene singletons, and the cone's parts are
 * added by hand with gravity off and kick force disabled, so only the explosion moves things.
 */
using UnityEngine;
using Xunit;

public class LevelHazardTests : EngineTest
{
    [Fact]
    public void PineConeLandsThenAfterItsFuseGivesABodyHalfwayOutHalfTheForce()
    {
        LevelKit.Scene();
        var ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0f, -1f, 0f);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(20f, 2f);

        var cone = Make<ExplosivePineCone>();
        cone.rb = cone.gameObject.AddComponent<Rigidbody2D>();
        cone.rb.gravityScale = 0f;
        cone.collido = cone.gameObject.AddComponent<CircleCollider2D>();
        cone.meshRendo = cone.gameObject.AddComponent<MeshRenderer>();
        cone.meshTransform = new GameObject("Mesh").transform;
        cone.particles = cone.gameObject.AddComponent<ParticleSystem>();
        cone.km = cone.gameObject.AddComponent<KickModule>();
        cone.km.rb = cone.rb;
        cone.km.ShouldAddForce = false;
        // ~0 sets every layer bit, so colliders on any layer are candidates for the blast.
        cone.explosionLayers = ~0;
        cone.PreExplosion_Duration = 1f;

        var target = new GameObject("Box");
        target.transform.position = new Vector3(2.5f, 0.5f, 0f);
        var targetRb = target.AddComponent<Rigidbody2D>();
        targetRb.gravityScale = 0f;
        target.AddComponent<BoxCollider2D>();
        var far = new GameObject("Far");
        far.transform.position = new Vector3(6f, 0f, 0f);
        var farRb = far.AddComponent<Rigidbody2D>();
        farRb.gravityScale = 0f;
        far.AddComponent<BoxCollider2D>();

        // The cone at (0, 0.5) is level with the box at (2.5, 0.5), so the box's push is purely
        // along x. The test expects 7.5, half the force for a body halfway out. The box at x = 6
        // is out of range and stays still.
        cone.transform.position = new Vector3(0f, 0.5f, 0f);
        EngineLoop.Frame();
        cone.DelayedExplosion();
        EngineLoop.Run(0.5f);
        // PreExplosion_Duration 1: the cone is still in PREEXPLOSION at 0.5 s. By 1.2 s it has
        // exploded and is RESTING, with its collider and physics simulation off.
        Assert.Equal(ExplosivePineCone.PineConeState.PREEXPLOSION, cone.CurrentState);
        Assert.False(cone.hasExploded);
        EngineLoop.Run(0.7f);
        Assert.True(cone.hasExploded);
        Assert.Equal(ExplosivePineCone.PineConeState.RESTING, cone.CurrentState);
        Assert.Equal(7.5f, targetRb.velocity.x, 3);
        Assert.Equal(0f, targetRb.velocity.y, 3);
        Assert.Equal(Vector2.zero, farRb.velocity);
        Assert.False(cone.collido.enabled);
        Assert.False(cone.rb.simulated);
    }

    [Fact]
    public void PineConeKickArmsItOnlyWhenWaitingAndAllowed()
    {
        LevelKit.Scene();
        var cone = Make<ExplosivePineCone>();
        cone.rb = cone.gameObject.AddComponent<Rigidbody2D>();
        cone.collido = cone.gameObject.AddComponent<CircleCollider2D>();
        cone.km = cone.gameObject.AddComponent<KickModule>();
        cone.km.rb = cone.rb;
        EngineLoop.Frame();
        // Calling Event_Kicked directly with AllowKick false leaves the cone WAITING. With
        // AllowKick true, the same call moves it to GOINGUP and enables the component.
        cone.AllowKick = false;
        cone.km.Event_Kicked(null, Vector2.zero, Vector2.zero);
        Assert.Equal(ExplosivePineCone.PineConeState.WAITING, cone.CurrentState);
        cone.AllowKick = true;
        cone.km.Event_Kicked(null, Vector2.zero, Vector2.zero);
        Assert.Equal(ExplosivePineCone.PineConeState.GOINGUP, cone.CurrentState);
        Assert.True(cone.enabled);
    }
}
