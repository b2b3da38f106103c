/*
 * Runs a Piku rig through the engine loop under held axis and jump input, and checks its movement
 * state, speed and position while walking, jumping, landing and with a menu open.
 */
using UnityEngine;
using Xunit;

public class CharactersMovementTests : EngineTest
{
    [Fact]
    public void HeldAxisWalksPikuAtSixAndAHalfAndTheJumpButtonLaunchesItAtRootTwoGH()
    {
        var piku = PikuRig.Build();
        EngineLoop.Run(0.5f);
        Assert.Equal(NPC.movementEnum.Walk, piku.state_Movement);
        float startX = piku.bodyRb.position.x;

        PikuRig.Hold(1f);
        EngineLoop.Run(1f);
        Assert.InRange(piku.bodyRb.velocity.x, 6.2f, 6.6f);
        Assert.True(piku.bodyRb.position.x > startX + 4f);

        PikuRig.Hold(1f, jump: true);
        EngineLoop.Frame();
        Assert.Equal(NPC.movementEnum.Jump, piku.state_Movement);
        // sqrt(2gh) is the launch speed that peaks 5.5 units up; it is compared to one decimal.
        Assert.Equal(Mathf.Sqrt(-2f * Physics2D.gravity.y * 5.5f), piku.bodyRb.velocity.y, 1);

        PikuRig.Hold(1f);
        EngineLoop.Run(1f);
        // In the air the speed may go above walking speed, up to 6.5 × 1.3 + 0.1 = 8.55.
        Assert.InRange(piku.bodyRb.velocity.x, 6.6f, 6.5f * 1.3f + 0.1f);

        PikuRig.Hold(0f);
        EngineLoop.Run(3f);
        Assert.Equal(NPC.movementEnum.Walk, piku.state_Movement);
        Assert.InRange(piku.bodyRb.position.y, 0.3f, 1.5f);
        Assert.InRange(Mathf.Abs(piku.bodyRb.velocity.x), 0f, 0.2f);
    }

    [Fact]
    public void HeldInputIsIgnoredWhileAMenuIsOpen()
    {
        var piku = PikuRig.Build();
        EngineLoop.Run(0.5f);
        float startX = piku.bodyRb.position.x;
        // OpenedMenu is static, so the finally block resets it even when an assertion fails, and
        // later tests do not start with a menu open.
        GameManager.OpenedMenu = 1;
        try
        {
            PikuRig.Hold(1f, jump: true);
            EngineLoop.Run(0.5f);
            Assert.Equal(NPC.movementEnum.Walk, piku.state_Movement);
            Assert.InRange(piku.bodyRb.position.x, startX - 0.05f, startX + 0.05f);
        }
        finally
        {
            GameManager.OpenedMenu = 0;
        }
        EngineLoop.Run(0.5f);
        // The hold from inside the try was never released, so once the menu closes the same input
        // must move Piku.
        Assert.True(piku.bodyRb.position.x > startX + 1f);
    }
}
