/*
 * Checks NPC movement toward a point. WalkTo sets a target, and BehaviorUpdate turns the remaining
 * distance into the horizontal axis, a short 0.75-unit gap giving half speed. A villager then
 * walks five units and ends within 0.3 of the target. One that cannot move because its maxSpeed is
 * zero jumps after being stuck for two seconds.
 */
using UnityEngine;
using Xunit;

public class CharactersNpcControlTests : EngineTest
{
    [Fact]
    public void WalkToSetsAxisFromDistanceAndTheVillagerReachesItsTarget()
    {
        PikuRig.Ground();
        var villager = PikuRig.Villager(0f);
        EngineLoop.Run(0.5f);
        Assert.Equal(NPC.movementEnum.Walk, villager.state_Movement);
        float x0 = villager.bodyRb.position.x;

        villager.WalkTo(new Vector2(x0 + 0.75f, 0f));
        // One update is enough to set the axis without waiting for a frame.
        villager.BehaviorUpdate();
        Assert.Equal(0.5f, villager.axisHorizontal, 3);
        Assert.False(villager.onTarget);

        villager.WalkTo(new Vector2(x0 + 5f, 0f));
        EngineLoop.Run(3f);
        Assert.True(villager.onTarget);
        Assert.InRange(villager.bodyRb.position.x, x0 + 4.7f, x0 + 5.3f);
    }

    [Fact]
    public void VillagerStuckWalkingTowardsItsTargetJumpsAfterTwoSeconds()
    {
        PikuRig.Ground();
        var villager = PikuRig.Villager(0f);
        EngineLoop.Run(0.5f);
        // Zero speed keeps the villager from moving toward its target.
        villager.maxSpeed = 0f;
        float start = Time.time;
        villager.WalkTo(new Vector2(10f, 0f));
        float jumpedAt = -1f;
        // Steps frames for up to three seconds, stopping at the first frame in the Jump state.
        while (Time.time < start + 3f && jumpedAt < 0f)
        {
            EngineLoop.Frame();
            if (villager.state_Movement == NPC.movementEnum.Jump)
            {
                jumpedAt = Time.time - start;
            }
        }
        Assert.InRange(jumpedAt, 2f, 2.1f);
        Assert.False(villager.onTarget);
    }
}
