/*
 * Checks the cactus bounce. A touch from Piku's collider sets Piku's horizontal speed to 20 away
 * from the side it came from and switches the cactus collider off for about half a second. Touches
 * are ignored in the first half second after start-up and during that cooldown. A collider that
 * does not belong to Piku does nothing.
 */
using UnityEngine;
using Xunit;

public class LevelBounceTests : EngineTest
{
    [Fact]
    public void CactusPushesPikuAwayFromItsSideAndDropsItsColliderForHalfASecond()
    {
        var cactus = Make<NewCactus>();
        cactus.transform.position = new Vector3(5f, 0f, 0f);
        cactus.actionModule = cactus.gameObject.AddComponent<ActionModule>();
        cactus.face = cactus.gameObject.AddComponent<NewFace>();
        cactus.collido = cactus.gameObject.AddComponent<BoxCollider2D>();
        // Piku starts at x 4, left of the cactus at x 5, so the push should be to the left.
        var piku = PikuIdentity(new Vector2(4f, 0f));
        piku.bodyRb.mass = 2f;
        EngineLoop.Frame();
        // Start arms the cooldown: for the first half second the cactus ignores touches.
        cactus.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, cactus.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.Equal(0f, piku.bodyRb.velocity.x);
        EngineLoop.Run(0.5f);

        cactus.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, cactus.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        // The push sets Piku's horizontal velocity straight to -20 for this touch.
        Assert.Equal(-20f, piku.bodyRb.velocity.x, 3);
        Assert.False(cactus.collido.enabled);
        // During the cooldown another touch is ignored.
        cactus.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, cactus.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.Equal(-20f, piku.bodyRb.velocity.x, 3);
        // 0.4 s into the cooldown the collider is still off, and by 0.6 s it is back on, so the
        // cooldown ends somewhere in between.
        EngineLoop.Run(0.4f);
        Assert.False(cactus.collido.enabled);
        EngineLoop.Run(0.2f);
        Assert.True(cactus.collido.enabled);

        // From the right side the push is to the right; a collider that is not Piku's does nothing.
        piku.bodyRb.velocity = Vector2.zero;
        // Moving Piku to x 6 puts it right of the cactus, so the next push goes to the right.
        piku.bodyTransform.position = new Vector3(6f, 0f, 0f);
        cactus.SendMessage("OnCollisionEnter2D", new Collision2D(new GameObject("Rock").AddComponent<BoxCollider2D>(), cactus.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.True(cactus.collido.enabled);
        cactus.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, cactus.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.Equal(20f, piku.bodyRb.velocity.x, 3);
    }
}
