/*
 * Starts a follow chain of two villagers behind a leader and checks that FollowersManager orders
 * it by distance, not by argument order. It also checks that moving a follower re-sorts the chain
 * within half a second. An inactive DialogueManager is assigned to its S before the villagers are
 * built.
 */
using UnityEngine;
using Xunit;

public class CharactersFollowersTests : EngineTest
{
    [Fact]
    public void FollowersChainBehindTheLeaderAndAreResortedEveryHalfSecond()
    {
        PikuRig.Ground();
        var dialogues = new GameObject("DialogueManager");
        dialogues.SetActive(false);
        DialogueManager.S = dialogues.AddComponent<DialogueManager>();
        var leader = PikuRig.Villager(0f);
        var near = PikuRig.Villager(3f);
        var far = PikuRig.Villager(5f);
        EngineLoop.Run(0.3f);

        FollowersManager.S.StartFollowing(leader, far, near);
        // The nearer villager follows the leader and the farther one follows the nearer, though
        // far was passed first.
        Assert.Same(leader, near.AITarget);
        Assert.Same(near, far.AITarget);
        Assert.Equal(NPC.behaviourEnum.Follow, far.behaviourState);

        EngineLoop.Run(0.1f);
        // Putting far behind the leader keeps its old target for 0.2 s, then re-sorting makes it
        // follow the leader directly.
        far.Teleport(new Vector2(-3f, 1.5f));
        EngineLoop.Run(0.2f);
        Assert.Same(near, far.AITarget);
        EngineLoop.Run(0.3f);
        Assert.Same(leader, far.AITarget);
        Assert.Same(leader, near.AITarget);

        EngineLoop.Run(2f);
        Assert.True(near.bodyRb.position.x > leader.bodyRb.position.x + 1f);
        Assert.True(far.bodyRb.position.x < leader.bodyRb.position.x);
    }
}
