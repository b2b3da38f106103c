/*
 * Checks a pot's breakage threshold and its reset. The pot has three kinematic, hidden parts and
 * receives simulated collisions through its collision-forwarding component. A relative velocity of
 * magnitude 14 leaves it whole, while 16 breaks it. Breaking hides the whole mesh and collider,
 * frees and shows each part with a non-negative velocity, and raises the destroyed event only
 * once, even when the pot is hit again. Resetting restores the mesh and puts the parts back,
 * kinematic, at the pot's position.
 */
using UnityEngine;
using Xunit;

public class AreasPotteryTests : EngineTest
{
    [Fact]
    public void APotHitHarderThan15BreaksIntoPiecesOnceAndASofterHitDoesNot()
    {
        AreasKit.Scene();
        var go = new GameObject("Pot");
        go.SetActive(false);
        var pot = go.AddComponent<MountainVillage_Pottery>();
        pot.rb = go.AddComponent<Rigidbody2D>();
        pot.collido = go.AddComponent<CircleCollider2D>();
        pot.meshRenderer_full = go.AddComponent<MeshRenderer>();
        pot.km = go.AddComponent<KickModule>();
        pot.parts_rb = new Rigidbody2D[3];
        pot.parts_colliders = new Collider2D[3];
        pot.parts_meshRenderer = new MeshRenderer[3];
        for (int i = 0; i < 3; i++)
        {
            var part = new GameObject("Part" + i);
            pot.parts_rb[i] = part.AddComponent<Rigidbody2D>();
            // Each part starts kinematic, with its collider and renderer off, which is how an
            // unbroken pot holds them; the assertions detect the switch away from this state.
            pot.parts_rb[i].isKinematic = true;
            pot.parts_colliders[i] = part.AddComponent<BoxCollider2D>();
            pot.parts_colliders[i].enabled = false;
            pot.parts_meshRenderer[i] = part.AddComponent<MeshRenderer>();
            pot.parts_meshRenderer[i].enabled = false;
        }
        go.transform.position = new Vector3(5f, 2f, 0f);
        var full = go.AddComponent<MountainVillage_Pottery_Full>();
        full.pottery = pot;
        int destroyed = 0;
        pot.Event_OnPotteryDestroyed += () => destroyed++;
        go.SetActive(true);
        EngineLoop.Frame();

        var ground = new GameObject("Ground").AddComponent<BoxCollider2D>();
        // The forwarding component receives the collision by message, the way the engine would
        // deliver it. A magnitude of 14 is below the threshold of 15 named in the test.
        full.SendMessage("OnCollisionEnter2D", new Collision2D(ground, pot.collido, new Vector2(0f, -14f)), SendMessageOptions.DontRequireReceiver);
        Assert.False(pot.isDestroyed);

        full.SendMessage("OnCollisionEnter2D", new Collision2D(ground, pot.collido, new Vector2(0f, -16f)), SendMessageOptions.DontRequireReceiver);
        Assert.True(pot.isDestroyed);
        Assert.Equal(1, destroyed);
        Assert.False(pot.meshRenderer_full.enabled);
        Assert.False(pot.collido.enabled);
        foreach (var part in pot.parts_rb)
        {
            Assert.False(part.isKinematic);
            Assert.True(part.velocity.x >= 0f && part.velocity.y >= 0f);
            Assert.True(part.GetComponent<MeshRenderer>().enabled);
        }

        // A third, harder hit on a pot that is already broken must not raise the event again.
        full.SendMessage("OnCollisionEnter2D", new Collision2D(ground, pot.collido, new Vector2(0f, 20f)), SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1, destroyed);

        pot.ResetPottery();
        Assert.True(pot.meshRenderer_full.enabled);
        Assert.True(pot.parts_rb[0].isKinematic);
        // The parts return to (5, 2), the position the pot was given before activation.
        Assert.Equal(new Vector2(5f, 2f), pot.parts_rb[0].position);
    }
}
