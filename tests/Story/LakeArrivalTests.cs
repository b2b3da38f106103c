using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryLakeArrivalTests : EngineTest
{
    // The lake at segment 30: Piku arrives with the three villagers behind; they talk, Piku walks
    // on, they follow once Piku passes the start mark and talk again when all reach the lake.
    [Fact]
    public void ArrivingAtTheLakeWithTheFollowersMovesTo31()
    {
        Piku piku = PikuRig.Build(0f);
        WalkingCast.Stage(piku, 30);
        StoryEventKit.Sheet("arrival1", "arrival2", "arrival3", "arrival4", "arrival5", "arrival6",
            "arrivalReminder1", "arrivalReminder2", "arrivalReminder3", "seeRobot1");

        var go = new GameObject("LakeEvent");
        go.SetActive(false);
        Event_Lake_BeforeMine ev = go.AddComponent<Event_Lake_BeforeMine>();
        ev.piku = piku;
        ev.Villager_Leader = WalkingCast.Villager(-3f);
        ev.Villager_Wise = WalkingCast.Villager(-5f);
        ev.Villager_Clumsy = WalkingCast.Villager(-7f);
        ev.pos_startFollow = StoryEventKit.Spot(4f);
        ev.trigger_lake = StoryEventKit.Zone(14f);
        ev.trigger_robot = StoryEventKit.Zone(80f);
        go.SetActive(true);

        var said = new List<string>();
        Assert.True(StoryEventKit.RunUntil(said, () => piku.behaviourState == NPC.behaviourEnum.PlayerInput && said.Count == 3));
        StoryEventKit.Run(said, 0.5f);
        Assert.Equal(new[] { "arrival1", "arrival2", "arrival3" }, said);
        // Until Piku passes the start mark, nobody follows and the villagers can't be talked to.
        Assert.NotEqual(NPC.behaviourEnum.Follow, ev.Villager_Leader.behaviourState);
        Assert.False(ev.Villager_Wise.canTalk);

        PikuRig.Hold(1f);
        Assert.True(StoryEventKit.RunUntil(said, () => ev.trigger_lake.IsInside(piku), 6f));
        PikuRig.Hold(0f);
        Assert.Equal(NPC.behaviourEnum.Follow, ev.Villager_Leader.behaviourState);

        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 31, 15f));
        Assert.Equal(new[] { "arrival1", "arrival2", "arrival3", "arrival4", "arrival5", "arrival6" }, said);
        // The villagers caught up with Piku before the lake talk.
        Assert.True(Mathf.Abs(ev.Villager_Leader.bodyRb.position.x - piku.bodyRb.position.x) < 6f);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);

        // At 31 they follow Piku again on the way to the robot.
        StoryEventKit.Run(said, 0.2f);
        Assert.Equal(NPC.behaviourEnum.Follow, ev.Villager_Wise.behaviourState);
        Assert.Equal(Pikuniku.Event.EventState.IN_PROGRESS, ev.State);
    }
}
