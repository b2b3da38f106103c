using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryLakeDigLaunchTests : EngineTest
{
    // The lake at segment 31: the villagers follow Piku to the giant robot, where they all talk with
    // the worm in its cone; the story then moves to 32 and the digging game is launched.
    [Fact]
    public void TheTalkAtTheRobotMovesTo32AndLaunchesTheDigging()
    {
        Piku piku = PikuRig.Build(0f);
        WalkingCast.Stage(piku, 31);
        var ids = new string[18];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = "seeRobot" + (i + 1);
        }
        StoryEventKit.Sheet(ids);

        var go = new GameObject("LakeEvent");
        go.SetActive(false);
        Event_Lake_BeforeMine ev = go.AddComponent<Event_Lake_BeforeMine>();
        ev.piku = piku;
        ev.Villager_Leader = WalkingCast.Villager(-3f);
        ev.Villager_Wise = WalkingCast.Villager(-5f);
        ev.Villager_Clumsy = WalkingCast.Villager(-7f);
        ev.pos_inspect_leader = StoryEventKit.Spot(-3f);
        ev.pos_inspect_wise = StoryEventKit.Spot(-5f);
        ev.pos_inspect_goofy = StoryEventKit.Spot(-7f);
        ev.trigger_robot = StoryEventKit.Zone(8f);
        ev.transform_robotLookTarget = StoryEventKit.Spot(20f);
        ev.camBounds_giantRobot = new GameObject("RobotBounds").AddComponent<CamBounds>();
        ev.camBounds_giantRobot.ForScriptOnly = true;
        ev.Worm_Cone = WormRobotCast.Worm(14f);
        ev.pikDug = new GameObject("PikDug").AddComponent<PikDug_Manager>();
        ev.pikDug.villagers = new PikDug_Villager[0];
        ev.pikDug.transform_title = new GameObject("Title").transform;
        go.SetActive(true);

        var said = new List<string>();
        StoryEventKit.Run(said, 0.3f);
        Assert.Equal(NPC.behaviourEnum.Follow, ev.Villager_Wise.behaviourState);
        Assert.True(ev.Villager_Leader.canTalk);

        PikuRig.Hold(1f);
        Assert.True(StoryEventKit.RunUntil(said, () => ev.trigger_robot.IsInside(piku), 6f));
        PikuRig.Hold(0f);
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 32, 60f));
        Assert.Equal(ids, said);

        // At 32 (already set up by 31) the digging game takes over at once: its title is shrunk to
        // nothing before it grows in, and the worm stays until the game is over.
        StoryEventKit.Run(said, 0.1f);
        Assert.Equal(Vector3.zero, ev.pikDug.transform_title.localScale);
        Assert.True(ev.Worm_Cone != null);
    }

    // Coming back at 32 (the game was left before digging), the villagers wait by the dig site and
    // the digging game starts only once Piku has talked to one of them.
    [Fact]
    public void At32TheDiggingWaitsForATalkWithAVillager()
    {
        Piku piku = PikuRig.Build(0f);
        WalkingCast.Stage(piku, 32);
        StoryEventKit.Sheet("digLaunch");

        var go = new GameObject("LakeEvent");
        go.SetActive(false);
        Event_Lake_BeforeMine ev = go.AddComponent<Event_Lake_BeforeMine>();
        ev.piku = piku;
        ev.Villager_Leader = WalkingCast.Villager(3f);
        ev.Villager_Wise = WalkingCast.Villager(5f);
        ev.Villager_Clumsy = WalkingCast.Villager(7f);
        ev.pos_beforeDig_leader = StoryEventKit.Spot(3f);
        ev.pos_beforeDig_wise = StoryEventKit.Spot(5f);
        ev.pos_beforeDig_goofy = StoryEventKit.Spot(7f);
        ev.pikDug = new GameObject("PikDug").AddComponent<PikDug_Manager>();
        ev.pikDug.villagers = new PikDug_Villager[0];
        ev.pikDug.transform_title = new GameObject("Title").transform;
        go.SetActive(true);

        var said = new List<string>();
        StoryEventKit.Run(said, 1f);
        Assert.True(ev.Villager_Wise.canTalk);
        Assert.Equal(Vector3.one, ev.pikDug.transform_title.localScale);

        ev.Villager_Wise.actionModule.LaunchAction(piku, 0);
        Assert.True(StoryEventKit.RunUntil(said, () => ev.pikDug.transform_title.localScale == Vector3.zero, 5f));
        Assert.Equal(new[] { "digLaunch" }, said);
        Assert.Equal(32, MainStory_Manager.S.CurrentSegment);
    }
}
