/*
 * Tests PedalboatCanon and its pool of PopcornProjectile. The canon fires the first available
 * projectile from its spawner. The projectile hops in |sin| arcs while pushed left, swaps to a
 * popped mesh, and is put back in the pool once past its target boat and off screen. Popcorn
 * builds each projectile disabled, with the corn mesh showing, so it waits until launched.
 */
using UnityEngine;
using Xunit;

public class LevelProjectileTests : EngineTest
{
    static PopcornProjectile Popcorn(PedalBoat target, string name)
    {
        var pop = Make<PopcornProjectile>(name);
        pop.rb = pop.gameObject.AddComponent<Rigidbody2D>();
        pop.rb.gravityScale = 0f;
        pop.collido = pop.gameObject.AddComponent<CircleCollider2D>();
        pop.meshRenderer = pop.gameObject.AddComponent<MeshRenderer>();
        pop.meshFilter = pop.gameObject.AddComponent<MeshFilter>();
        pop.autoJuicer = pop.gameObject.AddComponent<AutoJuicer>();
        pop.particles_pop = pop.gameObject.AddComponent<ParticleSystem>();
        pop.mesh_corn = new Mesh();
        pop.mesh_popcorn = new Mesh[] { new Mesh() };
        pop.meshFilter.sharedMesh = pop.mesh_corn;
        pop.target = target;
        pop.enabled = false;
        return pop;
    }

    [Fact]
    public void CanonFiresAfterFiveSecondsAndThePopcornHopsLeftThenPopsAtPi()
    {
        LevelKit.Scene();
        var boatGo = new GameObject("Boat");
        boatGo.SetActive(false);
        var boat = boatGo.AddComponent<PedalBoat>();
        boat.rb = boatGo.AddComponent<Rigidbody2D>();
        boat.targetCollider = boatGo.AddComponent<BoxCollider2D>();

        var canon = Make<PedalboatCanon>();
        canon.spawner = new GameObject("Spawner").transform;
        canon.spawner.position = new Vector3(10f, 3f, 0f);
        canon.autoJuicer = canon.gameObject.AddComponent<AutoJuicer>();
        canon.particles_pop = canon.gameObject.AddComponent<ParticleSystem>();
        // Equal minimum and maximum intervals fix the timing. At 4.9 s the first projectile has
        // not been fired yet.
        canon.interval_min = canon.interval_max = 10f;
        var pop = Popcorn(boat, "Pop0");
        canon.projectiles = new PopcornProjectile[] { pop, Popcorn(boat, "Pop1") };

        EngineLoop.Run(4.9f);
        Assert.True(pop.isAvailable);
        // Fire at once, at a frame boundary, so the flight below counts whole fixed steps.
        canon.Launch();
        Assert.False(pop.isAvailable);
        Assert.True(canon.projectiles[1].isAvailable);
        Assert.Equal(new Vector2(10f, 3f), pop.rb.position);

        // 15 fixed steps: y = |sin(jumpSpeed·t)|·maxHeight from t = π/10, x at −5·(2 − t) per second.
        EngineLoop.Run(0.3f);
        // The 15th step is at t = π/10 + 14·0.02 ≈ 0.594, giving y = |sin 2.97|·3 ≈ 0.51 and an x
        // velocity of −5·1.406 ≈ −7.03.
        float t = Mathf.PI / 10f + 14 * 0.02f;
        Assert.Equal(Mathf.Abs(Mathf.Sin(5f * t)) * 3f, pop.rb.position.y, 3);
        Assert.Equal(-5f * (2f - t), pop.rb.velocity.x, 3);
        // The pop comes at π: 5t reaches π at t = π/5 ≈ 0.628, about 0.31 s into the flight. That
        // falls between this check, still corn, and the next one, popcorn.
        Assert.Same(pop.mesh_corn, pop.meshFilter.sharedMesh);
        EngineLoop.Run(0.1f);
        Assert.Same(pop.mesh_popcorn[0], pop.meshFilter.sharedMesh);

        // After a second the push fades: −5 per second. Once past the boat and off screen, it is put back.
        EngineLoop.Run(0.8f);
        // By 1.2 s of flight the extra push has faded, leaving a steady −5 per second.
        Assert.Equal(-5f, pop.rb.velocity.x, 3);
        Assert.True(pop.enabled);
        EngineLoop.Run(1.5f);
        Assert.True(pop.isAvailable);
        Assert.False(pop.enabled);
        Assert.Same(pop.mesh_corn, pop.meshFilter.sharedMesh);
    }
}
