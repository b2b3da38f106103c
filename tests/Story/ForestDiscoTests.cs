/*
 * Builds the forest club entrance at a chosen story segment and plays the bouncer's scan,
 * recording each dialogue row said. Entrance assigns the event's robot, scan ray, door, hats, shop
 * items and positions while the event's object is inactive. It then activates the object and runs
 * one frame. Talk launches the robot's action with Piku as the actor. The tests expect a hatless
 * scan to fail and move the story from 16 to 17, four moves during a scan to fail it without
 * moving the story, and worn sunglasses to pass and enable the club door.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryForestDiscoTests : EngineTest
{
    /// <summary>
    /// Every row the bouncer can say is put on the sheet so the event can look it up; the tests
    /// compare the rows said against these ids in order.
    /// </summary>
    static readonly string[] Rows =
    {
        "bouncerFirst", "bouncerFirst_DontMove", "bouncerFirst_DontMove2", "bouncerFirst_DontMove3",
        "bouncerFirst_DontMove4", "bouncerFirst_Computing1", "bouncerFirst_Computing2", "bouncerFirst_Fail",
        "bouncerFirst_Success", "bouncer_Done",
    };

    // The club entrance at this segment: its bouncer robot with its scan ray, the club door, the two
    // glasses on sale and Piku wearing no hat yet.
    static Event_Forest_Disco Entrance(int segment)
    {
        StoryRig.Dialogues();
        StoryRig.Story(segment);
        StoryEventKit.Sheet(Rows);
        new GameObject("Players").AddComponent<PlayerManager>();
        var go = new GameObject("DiscoEvent");
        // Kept inactive so the event's component does not start before all its fields are set;
        // activating the object at the end starts it with everything in place.
        go.SetActive(false);
        Event_Forest_Disco ev = go.AddComponent<Event_Forest_Disco>();
        ev.piku = LevelSpecific.S.Piku;
        ev.piku.bodyTransform.position = new Vector3(0f, 0f, 0f);
        ev.Hat_Sunglasses = InventoryKit.Hat("Sunglasses", 3);
        ev.Hat_XrayGlasses = InventoryKit.Hat("XrayGlasses", 4);
        // Piku carries both hats but wears neither.
        StoryEventKit.Inventory(ev.piku, ev.Hat_Sunglasses, ev.Hat_XrayGlasses);
        // The robot stands at x 3, the same spot as Pos_BouncerIniPos, to the right of Piku at x
        // 0.
        ev.Robot_Entrance = Robot("Bouncer", 3f);
        var ray = new GameObject("ScanRay");
        ev.RobotCheckRay = ray.AddComponent<Forest_RobotCheckRay>();
        ev.RobotCheckRay.selfTransform = ray.transform;
        ev.RobotCheckRay.meshRendo = ray.AddComponent<MeshRenderer>();
        // The collider is created with the object so that the action module can take it as its
        // trigger.
        ev.Door_Disco = new GameObject("ClubDoor", typeof(CircleCollider2D)).AddComponent<Door>();
        ev.Door_Disco.actionModule = ev.Door_Disco.gameObject.AddComponent<ActionModule>();
        ev.Door_Disco.actionModule.TriggerCollider = ev.Door_Disco.GetComponent<CircleCollider2D>();
        ev.Buyable_Sunglasses = OnSale(ev.Hat_Sunglasses);
        ev.Buyable_XrayGlasses = OnSale(ev.Hat_XrayGlasses);
        ev.Pos_BouncerIniPos = StoryEventKit.Spot(3f);
        ev.Pos_BouncerDonePos_L = StoryEventKit.Spot(1f);
        ev.Pos_BouncerDonePos_R = StoryEventKit.Spot(6f);
        ev.Trigger_InsideClub = StoryEventKit.Zone(100f);
        go.SetActive(true);
        EngineLoop.Frame();
        return ev;
    }

    // A robot NPC with its mouth and shaker.
    public static MayorRobot Robot(string name, float x)
    {
        MayorRobot robot = StoryRig.Npc<MayorRobot>(name, x, false);
        robot.mouthRenderer = new GameObject("Mouth").AddComponent<MeshRenderer>();
        robot.mouthRenderer.sharedMaterial = new Material((Shader)null);
        robot.autoJuicer = robot.gameObject.AddComponent<AutoJuicer>();
        LevelSpecific.S.PikuCam.camRig = LevelSpecific.S.PikuCam.transform;
        // Activation comes last, after the mouth renderer, its material and the juicer are
        // assigned.
        robot.gameObject.SetActive(true);
        return robot;
    }

    static BuyableObject OnSale(HatSO hat)
    {
        var go = new GameObject(hat.name + "OnSale");
        // Same pattern as the event: the object stays inactive until the hat, buy type and action
        // module are assigned.
        go.SetActive(false);
        BuyableObject buyable = go.AddComponent<BuyableObject>();
        buyable.buyType = BuyableObject.BuyType.HAT;
        buyable.hat = hat;
        buyable.am = go.AddComponent<ActionModule>();
        buyable.am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        go.SetActive(true);
        return buyable;
    }

    static void Talk(Event_Forest_Disco ev)
    {
        // Action index 0, launched with Piku as the actor, starts the talk.
        ev.Robot_Entrance.actionModule.LaunchAction(ev.piku, 0);
    }

    [Fact]
    public void BouncerScansNineSecondsAndTurnsAwayPikuWithoutGlasses()
    {
        Event_Forest_Disco ev = Entrance(16);
        Assert.False(ev.Door_Disco.actionModule.enabled);
        Assert.True(ev.Robot_Entrance.canTalk);

        var said = new List<string>();
        Talk(ev);
        // The scan reaches Computing2 within 8 s. Piku at 0 is left of the robot at 3, so the
        // visible ray is mirrored to x scale -1, and the robot refuses talk while scanning.
        Assert.True(StoryEventKit.RunUntil(said, () => said.Contains("bouncerFirst_Computing2"), 8f));
        // The ray opens toward Piku, who stands left of the robot.
        Assert.True(ev.RobotCheckRay.meshRendo.enabled, "scale " + ev.RobotCheckRay.selfTransform.localScale + " en " + ev.RobotCheckRay.enabled);
        Assert.Equal(-1f, ev.RobotCheckRay.selfTransform.localScale.x);
        Assert.False(ev.Robot_Entrance.canTalk);
        // The Fail row has still not come 2.5 s later, but it must come within 2 s more and after
        // the dialogue stops playing.
        StoryEventKit.Run(said, 2.5f);
        Assert.DoesNotContain("bouncerFirst_Fail", said);
        Assert.True(StoryEventKit.RunUntil(said, () => !DialogueManager.S.isPlaying && said.Contains("bouncerFirst_Fail"), 2f));
        StoryEventKit.Run(said, 0.1f);

        // A failed scan moves the segment from 16 to 17, lets the robot talk again and leaves the
        // door action disabled.
        Assert.Equal(new[] { "bouncerFirst", "bouncerFirst_Computing1", "bouncerFirst_Computing2", "bouncerFirst_Fail" }, said);
        Assert.Equal(17, MainStory_Manager.S.CurrentSegment);
        Assert.True(ev.Robot_Entrance.canTalk);
        Assert.False(ev.Door_Disco.actionModule.enabled);
    }

    [Fact]
    public void FourMovesDuringTheScanFailItAndSunglassesPassIt()
    {
        Event_Forest_Disco ev = Entrance(16);
        var said = new List<string>();
        Talk(ev);
        // Waits until the opening row is said and finished.
        Assert.True(StoryEventKit.RunUntil(said, () => !DialogueManager.S.isPlaying && said.Count == 1));
        // Each pass waits 0.5 s into the scan and pushes axis 0 for one frame. The bouncer must
        // answer with the next DontMove row, so after move k the list holds k + 2 rows: for
        // example, two rows after the first move and five after the fourth.
        for (int move = 0; move < 4; move++)
        {
            StoryEventKit.Run(said, 0.5f);
            StoryRig.Pad.SetAxis(0, 1f);
            EngineLoop.Frame();
            StoryRig.Pad.SetAxis(0, 0f);
            Assert.True(StoryEventKit.RunUntil(said, () => !DialogueManager.S.isPlaying && said.Count == move + 2));
        }
        StoryEventKit.Run(said, 1f);
        Assert.Equal(new[] { "bouncerFirst", "bouncerFirst_DontMove", "bouncerFirst_DontMove2", "bouncerFirst_DontMove3", "bouncerFirst_DontMove4" }, said);
        // Unlike a failed scan, the four moves leave the segment at 16 and the robot talkable.
        Assert.Equal(16, MainStory_Manager.S.CurrentSegment);
        Assert.True(ev.Robot_Entrance.canTalk);

        // Bought and worn, the sunglasses pass the scan and the club door opens.
        ev.Buyable_Sunglasses.hasBeenBought = true;
        InventoryManager.S.hatPool.PutHat(ev.Hat_Sunglasses, ev.piku, false);
        said.Clear();
        Talk(ev);
        // Up to 12 s are allowed for the Success row. The door's action module is then enabled, no
        // Fail row is said, and the segment stays at 16.
        Assert.True(StoryEventKit.RunUntil(said, () => said.Contains("bouncerFirst_Success"), 12f));
        Assert.True(StoryEventKit.RunUntil(said, () => ev.Door_Disco.actionModule.enabled));
        Assert.DoesNotContain("bouncerFirst_Fail", said);
        Assert.Equal(16, MainStory_Manager.S.CurrentSegment);
    }
}
