/*
 * Checks that the town mockup reacts only to Piku's body collider. A hit from another collider
 * leaves its pieces kinematic. Piku's hit frees every piece with the set force and a positive
 * spin. A repeat hit throws nothing again. Collisions are sent through SendMessage with a
 * hand-built Collision2D, so no physics step runs.
 */
using UnityEngine;
using Xunit;

public class AreasAmbientPropsTests : EngineTest
{
    [Fact]
    public void PikuHittingTheTownMockupThrowsEveryPieceOnceAndOtherCollidersDoNothing()
    {
        Make<PlayerManager>();
        var piku = PikuIdentity();
        var mockup = Make<HQ_TownMockup>();
        mockup.force = new Vector2(2f, 5f);
        mockup.torque = 3f;
        var pieces = new Rigidbody2D[2];
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i] = new GameObject("piece" + i).AddComponent<Rigidbody2D>();
            pieces[i].gameObject.AddComponent<BoxCollider2D>();
            pieces[i].isKinematic = true;
            pieces[i].mass = 1f;
        }
        mockup.rbs = pieces;

        var other = new GameObject("crate").AddComponent<BoxCollider2D>();
        // A crate's collider is not Piku's, so piece 0 must stay kinematic.
        mockup.SendMessage("OnCollisionEnter2D", new Collision2D(other, null, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.True(pieces[0].isKinematic);

        mockup.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, null, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        foreach (var rb in pieces)
        {
            Assert.False(rb.isKinematic);
            Assert.Equal(new Vector2(2f, 5f), rb.velocity);
            Assert.True(rb.angularVelocity > 0f);
        }

        // Zeroing piece 0 lets the next assert tell whether a repeat hit throws it again: its
        // velocity must stay zero.
        pieces[0].velocity = Vector2.zero;
        mockup.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, null, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.Equal(Vector2.zero, pieces[0].velocity);
    }
}
