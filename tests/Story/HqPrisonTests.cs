/*
 * Stages segment 40 of the HQ prison escape and runs it while recording each dialogue row said.
 * Piku starts in the cell at -6, behind a cell door at -3, with the worm beside Piku. Outside the
 * cell are the guard robot, a kickable camera, two keys, the prison screen and two triggers. All
 * fields are assigned while the event's object is inactive, and activation starts the intro. The
 * test waits out the intro, raises the camera's kicked event directly and waits out the unlock
 * scene. It then walks Piku right until the segment becomes 41.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryHqPrisonTests : EngineTest
{
    static readonly string[] Rows =
    {
        "startRobot", "startWorm1", "startWorm2", "startWorm2_reminder", "robot_camDestroyed1",
        "robot_camDestroyed2", "worm_camDestroyed3", "robot_camDestroyed4", "worm_camDestroyed5",
        "worm_camDestroyed6", "worm_camDestroyed_reminder",
    };

    /// <summary>
    /// A bare transform at x and height 1, used for door and key parts.
    /// </summary>
    static Transform Part(string name, float x)
    {
        Transform part = new GameObject(name).transform;
        part.position = new Vector3(x, 1f, 0f);
        return part;
    }

    /// <summary>
    /// Script-only camera bounds, 40 by 20, centred at x and height 2.
    /// </summary>
    static CamBounds Bounds(float x)
    {
        CamBounds bounds = new GameObject("Bounds").AddComponent<CamBounds>();
        bounds.transform.position = new Vector3(x, 2f, 0f);
        bounds.size = new Vector2(40f, 20f);
        bounds.ForScriptOnly = true;
        return bounds;
    }

    // Segment 40: Piku wakes in the prison cell with the worm; the robot guard leaves for the TV room.
    // Once Piku has kicked the watching camera, the guard comes to check, the worm gets the key in the
    // TV room and unlocks the cell; Piku walks out and the story moves to 41.
    [Fact]
    public void WithTheCameraBrokenTheWormUnlocksTheCellAndTheStoryMovesTo41()
    {
        Piku piku = PikuRig.Build(-6f);
        WalkingCast.Stage(piku, 40);
        StoryEventKit.Sheet(Rows);
        StoryMusic.Tracks(1);

        var go = new GameObject("Escape1");
        go.SetActive(false);
        Event_HQ_Escape1 ev = go.AddComponent<Event_HQ_Escape1>();
        ev.piku = piku;
        ev.prison_Worm = WormRobotCast.Worm(-9f);
        ev.prison_Robot = WormRobotCast.Robot(0f);
        ev.prison_Robot.wanderRect = new GameObject("Wander").AddComponent<WorldBounds>();
        // The guard wanders between x 12 and 16; after the intro its body must lie wholly past x
        // 6, where the swipe door stands.
        ev.prison_Robot.wanderRect.bounds = new Rect(12f, 0f, 4f, 2f);
        ev.intro_camBounds = Bounds(-2f);
        ev.intro_startCamBounds = Bounds(-2f);
        ev.intro_wrapper = new GameObject("Intro");

        ev.door_PrisonL = new GameObject("DoorL").AddComponent<SwipeDoor>();
        ev.door_PrisonL.transform.position = new Vector3(6f, 1f, 0f);
        ev.door_PrisonL.selfTransform = ev.door_PrisonL.transform;
        ev.door_PrisonL.rb = ev.door_PrisonL.gameObject.AddComponent<Rigidbody2D>();
        ev.door_PrisonL.rb.isKinematic = true;
        ev.door_PrisonL.useSafetyCollider = false;

        var camGo = new GameObject("WatchCamera");
        camGo.SetActive(false);
        ev.destroyableCamera = camGo.AddComponent<HQ_DestroyableCamera>();
        ev.destroyableCamera.rb = camGo.AddComponent<Rigidbody2D>();
        ev.destroyableCamera.rb.isKinematic = true;
        ev.destroyableCamera.km = camGo.AddComponent<KickModule>();
        camGo.SetActive(true);

        // The cell's door: a wall between Piku and the corridor, and its lock.
        BoxCollider2D cellDoor = Part("CellDoor", -3f).gameObject.AddComponent<BoxCollider2D>();
        cellDoor.size = new Vector2(0.5f, 4f);
        ev.collider_prisonDoor = cellDoor;
        ev.transform_prisonDoor_UP = Part("DoorUp", -3f);
        ev.transform_prisonDoor_DOWN = Part("DoorDown", -3f);
        ev.rb_prisonDoor_Lock = new GameObject("Lock").AddComponent<Rigidbody2D>();
        ev.rb_prisonDoor_Lock.isKinematic = true;
        ev.rb_prisonDoor_Lock.transform.position = new Vector3(-3f, 3f, 0f);
        ev.collider_prisonDoor_Lock = ev.rb_prisonDoor_Lock.gameObject.AddComponent<BoxCollider2D>();
        ev.transform_lockKey = Part("LockKey", -3f);
        // Both keys start at zero scale, so neither shows at first.
        ev.transform_lockKey.localScale = Vector3.zero;
        ev.transform_keyTVRoom = Part("TVKey", 16f);
        ev.transform_keyTVRoom.localScale = Vector3.zero;

        ev.pos_robot_inFrontOfPrisonDoor = StoryEventKit.Spot(0f);
        ev.pos_robot_TVRoom_Door_Left = StoryEventKit.Spot(4f);
        ev.pos_piku_inFrontOfPrisonDoor = StoryEventKit.Spot(-5f);
        ev.pos_worm_inTVRoom = StoryEventKit.Spot(16f);
        ev.pos_worm_inFrontOfPrisonDoor = StoryEventKit.Spot(-1f);
        ev.pos_wormBeforeArchDpt = StoryEventKit.Spot(10f);
        ev.meshRenderer_prisonScreen = new GameObject("Screen").AddComponent<MeshRenderer>();
        ev.mat_prisonScreen_snow = new Material((Shader)null);
        // The after-prison trigger at x 1 and the mid-save trigger at x 3 both lie right of the
        // cell door at -3, on Piku's way out.
        ev.trigger_afterPrison = StoryEventKit.Zone(1f, 1.5f);
        ev.trigger_midSave = StoryEventKit.Zone(3f, 1.5f);

        var helixGo = new GameObject("Helix");
        helixGo.SetActive(false);
        ev.las_startRobotHelix = helixGo.AddComponent<LoopingAudioSource>();
        ev.las_startRobotHelix.audioSource = helixGo.AddComponent<AudioSource>();
        ev.las_startRobotHelix.vd = helixGo.AddComponent<VisibilityDetector>();
        helixGo.SetActive(true);
        go.SetActive(true);

        // The intro ends with the guard gone through the door and the worm asking for the camera.
        var said = new List<string>();
        StoryEventKit.Run(said, 0.2f);
        // 0.2 s in, the intro holds Piku; control returns within 40 s, after exactly three rows.
        Assert.NotEqual(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
        Assert.True(StoryEventKit.RunUntil(said, () => piku.behaviourState == NPC.behaviourEnum.PlayerInput, 40f));
        Assert.Equal(new[] { "startRobot", "startWorm1", "startWorm2" }, said);
        Assert.True(ev.prison_Robot.bodyBounds.min.x > 6f);
        Assert.False(ev.intro_wrapper.activeSelf);
        Assert.True(ev.prison_Worm.canTalk);
        StoryEventKit.Run(said, 1f);
        // A second later the cell door collider is still on, so Piku is still shut in.
        Assert.True(ev.collider_prisonDoor.enabled);

        // Piku kicks the camera: its kick module raises the kicked event as CollisionWithKick does.
        ev.destroyableCamera.km.Event_Kicked(piku, ev.destroyableCamera.rb.position, Vector2.right);
        // The worm stops being talkable once the camera is kicked.
        StoryEventKit.Run(said, 0.2f);
        Assert.False(ev.prison_Worm.canTalk);
        // Up to 60 s are allowed for the guard's check and the worm's trip for the key.
        Assert.True(StoryEventKit.RunUntil(said, () => piku.behaviourState == NPC.behaviourEnum.PlayerInput, 60f));
        Assert.Equal(new[] { "startRobot", "startWorm1", "startWorm2", "robot_camDestroyed1", "robot_camDestroyed2",
            "worm_camDestroyed3", "robot_camDestroyed4", "worm_camDestroyed5", "worm_camDestroyed6" }, said);
        // The screen shows the snow material. The cell door collider is off, the lock body is no
        // longer kinematic, and the upper door part is flattened to y scale 0. The segment is
        // still 40 until Piku leaves.
        Assert.Same(ev.mat_prisonScreen_snow, ev.meshRenderer_prisonScreen.sharedMaterial);
        Assert.False(ev.collider_prisonDoor.enabled);
        Assert.False(ev.rb_prisonDoor_Lock.isKinematic);
        Assert.Equal(0f, ev.transform_prisonDoor_UP.localScale.y);
        Assert.Equal(40, MainStory_Manager.S.CurrentSegment);

        // Out of the cell and on to the save point: segment 41.
        PikuRig.Hold(1f);
        // Holding right walks Piku out through both triggers, and the segment must reach 41 within
        // 8 s.
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 41, 8f));
        PikuRig.Hold(0f);
    }
}
