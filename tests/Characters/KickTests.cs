/*
 * Checks kicks against a KickModule on a free-floating crate. Piku's kick detector picks the crate
 * as its best target. Holding the kick button for one frame swings a leg into it, raising
 * Event_Kicked and pushing the crate at about 10 units per second along the kick direction. A
 * KickableDoor on the same object only shakes when kicked from its locked side, and swings open
 * and disables the module and its collider when kicked from the other side.
 */
using UnityEngine;
using Xunit;

public class CharactersKickTests : EngineTest
{
    /// <summary>
    /// A crate on the RigidbodyWalkable layer with no gravity, so only a kick moves it, and a 0.4
    /// collider the kick detector can see.
    /// </summary>
    private static KickModule Crate(Vector2 position)
    {
        var go = new GameObject("Crate");
        go.layer = LayerMask.NameToLayer("RigidbodyWalkable");
        go.transform.position = position;
        var rb = go.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0f;
        var km = go.AddComponent<KickModule>();
        km.selfTransform = go.transform;
        km.moduleCollider = go.AddComponent<CircleCollider2D>();
        km.moduleCollider.radius = 0.4f;
        km.rb = rb;
        return km;
    }

    [Fact]
    public void KickButtonSwingsALegIntoTheNearestCrateWithTenUnitsOfImpulse()
    {
        var piku = PikuRig.Build();
        var crate = Crate(new Vector2(1.3f, 0.6f));
        NPC kicker = null;
        Vector2 direction = Vector2.zero;
        crate.Event_Kicked += (npc, pos, dir) => { kicker = npc; direction = dir; };
        EngineLoop.Run(0.5f);
        // Sends the trigger message as if the crate had entered the detector's 2.5-unit circle.
        crate.SendMessage("OnTriggerEnter2D", piku.kickDetector.collido, SendMessageOptions.DontRequireReceiver);
        Assert.Same(crate, piku.kickDetector.GetBestKick());

        // The kick button is held for one frame only and then released.
        PikuRig.Hold(0f, kick: true);
        EngineLoop.Frame();
        PikuRig.Hold(0f);
        EngineLoop.Run(0.5f);

        Assert.Same(piku, kicker);
        Assert.Equal(1, crate.kickedCount);
        Assert.True(direction.x > 0f);
        // With no gravity and nothing else touching, the crate's speed is just the kick impulse,
        // near 10.
        Assert.InRange(crate.rb.velocity.magnitude, 9.5f, 10.5f);
        Assert.InRange(Vector2.Angle(crate.rb.velocity, direction), 0f, 5f);
        Assert.False(piku.isKicking);
    }

    [Fact]
    public void KickableDoorShakesWhenKickedFromItsLockedSideAndOpensFromTheOther()
    {
        var piku = PikuRig.Build();
        var crate = Crate(new Vector2(1.3f, 0.6f));
        // No force is added, so only the door reacts to the kick.
        crate.ShouldAddForce = false;
        var door = crate.gameObject.AddComponent<KickableDoor>();
        door.km = crate;
        door.collido = crate.moduleCollider;
        door.doorTransform = new GameObject("Panel").transform;
        door.doorTransform.SetParent(crate.transform, false);
        door.duration = 0.2f;
        door.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        door.FromDirection = direction.right;
        EngineLoop.Run(0.2f);
        Leg leg = piku.legSystem.legs[0];

        // The kick lands at x 0.9, left of the crate's centre at 1.3, while the door opens only
        // from the right.
        crate.CollisionWithKick(piku, leg, new Vector2(0.9f, 0.6f));
        EngineLoop.Run(0.1f);
        Assert.False(door.isOpen);
        Assert.True(crate.enabled);
        // The panel is offset sideways as the door shakes.
        Assert.NotEqual(0f, door.doorTransform.localPosition.x);

        // Switching the allowed side to left makes the same kick open the door.
        door.FromDirection = direction.left;
        crate.CollisionWithKick(piku, leg, new Vector2(0.9f, 0.6f));
        EngineLoop.Run(0.5f);
        Assert.True(door.isOpen);
        Assert.False(crate.enabled);
        Assert.False(door.collido.enabled);
        // Open leaves the panel turned to 180 degrees about y, checked to one decimal place.
        Assert.Equal(180f, door.doorTransform.localEulerAngles.y, 1);
    }
}
