/*
 * Checks Piku's death sequence. Kill with a checkpoint freezes time, moves the body to a layer
 * that ignores raycasts and swaps in the kill material. About half a second later it restores time
 * and eases Piku to a point above the checkpoint, resting on the ground. Kill without a checkpoint
 * leaves Piku dead where he stood until ResetAfterKill places him by hand.
 */
using UnityEngine;
using Xunit;

public class CharactersDeathTests : EngineTest
{
    [Fact]
    public void KillFreezesTimeHalfASecondThenEasesPikuToTheCheckpointDroppedOntoTheGround()
    {
        var piku = PikuRig.Build();
        EngineLoop.Run(0.5f);
        var checkpoint = new GameObject("Checkpoint").transform;
        checkpoint.position = new Vector3(8f, 10f, 0f);
        // The expected resting point: the checkpoint's x, and a y of the ground top plus Piku's
        // height less half his body's height, so he stands on the ground rather than at the
        // checkpoint's y of 10.
        Vector2 respawn = new Vector2(8f, PikuRig.GroundTop + piku.height - piku.bodyBounds.extents.y);

        piku.Kill(checkpoint);
        Assert.True(piku.isDead);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(LayerMask.NameToLayer("OnlyIgnoreRaycast"), piku.bodyCollider.gameObject.layer);
        Assert.Same(piku.KillMaterial, piku.bodyRenderer.sharedMaterial);

        // The freeze must still hold at 0.4 s and be over by 0.6 s.
        EngineLoop.Run(0.4f);
        Assert.Equal(0f, Time.timeScale);
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, Time.timeScale);

        // Halfway through the ease, Piku must be between his start and x 8, with isBeingKilled
        // still set.
        EngineLoop.Run(0.5f);
        Vector2 halfway = piku.bodyRb.position;
        Assert.InRange(halfway.x, 1f, 7f);
        Assert.True(piku.isBeingKilled);

        // By about 1.65 s after Kill the ease has ended and everything controlled at death is
        // back: the Player layer, a dynamic body and player input.
        EngineLoop.Run(0.55f);
        Assert.False(piku.isDead);
        Assert.False(piku.isBeingKilled);
        Assert.InRange(piku.bodyRb.position.x, respawn.x - 0.05f, respawn.x + 0.05f);
        // A little more slack is allowed above the point than below, since Piku settles onto the
        // ground.
        Assert.InRange(piku.bodyRb.position.y, respawn.y - 0.05f, respawn.y + 0.15f);
        Assert.Equal(LayerMask.NameToLayer("Player"), piku.bodyCollider.gameObject.layer);
        Assert.Equal(RigidbodyType2D.Dynamic, piku.bodyRb.bodyType);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
    }

    [Fact]
    public void KillWithoutCheckpointLeavesPikuDeadUntilResetAfterKill()
    {
        var piku = PikuRig.Build();
        EngineLoop.Run(0.5f);
        Vector2 before = piku.bodyRb.position;

        // Without a checkpoint, Piku stays dead where he was, no dialogue starts and time runs
        // normally again.
        piku.Kill();
        EngineLoop.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(piku.isDead);
        Assert.False(piku.isBeingKilled);
        Assert.Equal(before, piku.bodyRb.position);
        Assert.False(GameManager.dialogueIsPlaying);

        piku.ResetAfterKill(new Vector2(-4f, 3f));
        Assert.False(piku.isDead);
        Assert.Equal(new Vector2(-4f, 3f), (Vector2)piku.bodyTransform.position);
        Assert.Equal(LayerMask.NameToLayer("Player"), piku.bodyCollider.gameObject.layer);
        // The reset leaves Piku falling from the given point.
        Assert.Equal(NPC.movementEnum.Fall, piku.state_Movement);
    }
}
