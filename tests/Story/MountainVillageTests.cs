/*
 * Two story tests for the mountain village. The first builds the temple's closing event and checks
 * that its hidden door stays down with its action module off until the hat is caught. The door
 * then rises and becomes usable only at the top. The second builds the chain in which the beast
 * event starts the painter and the painter starts the sunshine robot, then steps it from segment 5
 * to 11. It does this with flags, a tap, the scarecrow's activation and the robot's animation
 * events, and checks the exact list of lines said.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryMountainVillageTests : EngineTest
{
    [Fact]
    public void TempleDoorRisesOnceTheHatIsCaughtAndOnlyThenOpens()
    {
        StoryRig.Dialogues();
        Make<PlayerManager>();
        var holder = new GameObject("Props");
        // The shared holder is never activated; the hat catch, the door and its action module all
        // live on it.
        holder.SetActive(false);
        var go = new GameObject("TempleEnd");
        go.SetActive(false);
        Event_MountainTemple_End ev = go.AddComponent<Event_MountainTemple_End>();
        ev.hatCatch = holder.AddComponent<HatCatch>();
        ev.Door_script = holder.AddComponent<Door>();
        ev.Door_script.actionModule = holder.AddComponent<ActionModule>();
        ev.Door_Rb = new GameObject("Door").AddComponent<Rigidbody2D>();
        // Zero gravity keeps the door's rigidbody where the event puts it, so its height reflects
        // only the event's movement.
        ev.Door_Rb.gravityScale = 0f;
        ev.Door_HiddenPos = new GameObject("Hidden").transform;
        ev.Door_HiddenPos.position = new Vector3(0f, -5f, 0f);
        ev.Door_ShowPos = new GameObject("Shown").transform;
        ev.Door_ShowPos.position = new Vector3(0f, 0f, 0f);
        ev.doorParticles = ev.Door_Rb.gameObject.AddComponent<ParticleSystem>();
        go.SetActive(true);

        EngineLoop.Run(0.5f);
        // Half a second in, with no hat caught, the door sits exactly at the hidden height of -5
        // with its action module off.
        Assert.Equal(-5f, ev.Door_Rb.position.y);
        Assert.False(ev.Door_script.actionModule.enabled);

        ev.hatCatch.HasBeenCollected = true;
        // After 1 + 1.25 seconds the door is part way up, between -3.2 and -1.8, and still
        // unusable. Two more seconds bring it to 0, the shown height, where the action module is
        // enabled and the event is done.
        EngineLoop.Run(1f + 1.25f);
        Assert.InRange(ev.Door_Rb.position.y, -3.2f, -1.8f);
        Assert.False(ev.Door_script.actionModule.enabled);
        EngineLoop.Run(2f);
        Assert.Equal(0f, ev.Door_Rb.position.y);
        Assert.True(ev.Door_script.actionModule.enabled);
        Assert.True(ev.IsDone());
    }

    static Transform Spot(float x)
    {
        // Every spot sits 1.6 above the ground's top, so x alone picks where along the ground a
        // target lies.
        return AreasKit.Point("Spot", new Vector2(x, PikuRig.GroundTop + 1.6f));
    }

    static Texture2D Pixel(Color color)
    {
        // A one-pixel texture of a single colour: white serves as the empty drawing and black as
        // the mark drawn onto it.
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        return texture;
    }

    // Segment 5, after the bridge: the beast's event hands over to the painter, whose scarecrow-face
    // quest runs 5 to 10 (the pencil hat, a drawing, the face on the scarecrow, the giant robot's
    // landing); the painter then starts the sunshine robot's scene, which runs 10 to 11.
    [Fact]
    public void ChainRunsFromTheBeastThroughThePainter5To10ToTheSunshineRobot10To11()
    {
        // Piku starts at x = 0, inside the painter's trigger zone at 0, so the painter's part
        // starts without Piku walking anywhere.
        Piku piku = PikuRig.Build(0f);
        WalkingCast.Stage(piku, 5);
        // The engine solves no collisions, so the roll forced on Piku at the robot's landing would drop it
        // through the ground: its body keeps its height.
        piku.bodyRb.constraints = RigidbodyConstraints2D.FreezePositionY;
        StoryMusic.Tracks(1);
        var lines = new List<string> { "vilPainter1", "vilPainter_FoundHat", "vilPainterAfterDraw", "birdScared",
            "painter_doneScarecrow", "painter_doneScarecrow2", "painter_watchout", "painter_youok" };
        // The expected lines are sunshineEvent1 to 28 in order, except 3, which is never said, and
        // with 24.1 said just before 25.
        for (int i = 1; i <= 28; i++)
        {
            lines.Add("sunshineEvent" + i);
        }
        lines.Remove("sunshineEvent3");
        lines.Insert(lines.IndexOf("sunshineEvent25"), "sunshineEvent24.1");
        // The four reminder lines are on the sheet but not in the expected list, so saying any of
        // them would fail the final comparison.
        StoryEventKit.Sheet(lines.Concat(new[] { "vilPainter_Reminder", "vilPainterShouldTry_Reminder",
            "vilPainterAfterDraw_Reminder", "vilPainterScarecrowDone" }).ToArray());
        // The same face object is both the painter's reward and the scarecrow's face, so the one
        // inventory shows it being given and taken.
        Inventory_Object face = InventoryItemKit.Item("ScarecrowFace", 7);
        InventoryManager inventory = AreasKit.Inventory(face);
        AreasKit.InventoryAnimations(inventory);

        var beastGo = new GameObject("BeastEvent");
        beastGo.SetActive(false);
        var beast = beastGo.AddComponent<Event_MountainVillage_Beast>();
        beast.piku = piku;
        // The beast event gets empty house and villager arrays; the test only checks that it
        // finishes and hands over.
        beast.Houses = new House[0];
        beast.OutsideVillagers = new Villager[0];
        beast.baskickPoster = new GameObject("Poster");
        beast.CoinsWrapper = new GameObject("Coins");

        var painterGo = new GameObject("PainterEvent");
        painterGo.SetActive(false);
        var painter = painterGo.AddComponent<Event_MountainVillage_Painter>();
        // Both chained events have StartsWithScene off, and each is referenced from the event
        // before it, which is what starts it in this test.
        painter.StartsWithScene = false;
        beast.painterEvent = painter;
        painter.piku = piku;
        painter.NPC_Painter = WalkingCast.Villager(3f);
        painter.Trigger_InsidePainter = StoryEventKit.Zone(0f);
        var props = new GameObject("Props");
        props.SetActive(false);
        painter.PencilHat = props.AddComponent<HatCatch>();
        painter.SAS_Rumble = props.AddComponent<SimpleAudioSource>();
        painter.SAS_Rumble.AS = props.AddComponent<AudioSource>();
        // A one-second mono clip at 44100 Hz gives the rumble source something to play.
        painter.SAS_Rumble.AS.clip = AudioClip.Create("Rumble", 44100, 1, 44100, false);
        painter.ScarecrowFaceObj = face;
        painter.am_painterCanvas = new GameObject("Canvas").AddComponent<ActionModule>();
        painter.am_painterCanvas.TriggerCollider = painter.am_painterCanvas.gameObject.AddComponent<CircleCollider2D>();
        var canvasGo = new GameObject("Drawing_Scarecrow");
        canvasGo.SetActive(false);
        painter.drawingCanvas = canvasGo.AddComponent<Pikuniku.Drawing.DrawingArea>();
        painter.drawingCanvas.PixelSize = Vector2.one;
        painter.drawingCanvas.EmptyTexture = Pixel(Color.white);
        painter.drawingCanvas.Material = new Material(Shader.Find("Unlit/Texture"));
        canvasGo.SetActive(true);
        var scarecrowGo = new GameObject("Scarecrow");
        scarecrowGo.SetActive(false);
        MountainVillage_Scarecrow scarecrow = painter.scarecrow = scarecrowGo.AddComponent<MountainVillage_Scarecrow>();
        scarecrow.am = scarecrowGo.AddComponent<ActionModule>();
        scarecrow.am.TriggerCollider = scarecrowGo.AddComponent<CircleCollider2D>();
        scarecrow.NormalFace = new GameObject("NormalFace");
        scarecrow.PlayerFace = new GameObject("PlayerFace");
        // Only the normal face and the full scarecrow start visible; later checks expect the
        // player face and the half scarecrow to appear.
        scarecrow.PlayerFace.SetActive(false);
        scarecrow.NormalScarecrow = new GameObject("Normal");
        scarecrow.HalfScarecrow = new GameObject("Half");
        scarecrow.HalfScarecrow.SetActive(false);
        scarecrow.ScarecrowFace = face;
        scarecrowGo.SetActive(true);
        painter.CommonBirds = new Bird[0];
        painter.BirdsOnLine = new Bird[0];
        Bird bird = painter.LeaderBird = StoryRig.Npc<Bird>("Bird", 6f, false);
        // Every part reference points at the bird's body transform, so none of them is left null.
        bird.Head = bird.Mouth_Up = bird.Mouth_Down = bird.Wing = bird.bodyTransform;
        painter.Position_FieldTP = Spot(40f);
        painter.Position_FieldTarget = Spot(4f);
        var cableGo = new GameObject("Cable");
        cableGo.SetActive(false);
        painter.telepherique = cableGo.AddComponent<RbFollowPath>();
        // The cable car and the traffic cones both start off, and the end of the painter's quest
        // is checked by both being on.
        painter.telepherique.enabled = false;
        var robotGo = new GameObject("GiantRobot");
        MountainVillage_GiantRobot giant = painter.GiantRobotScript = robotGo.AddComponent<MountainVillage_GiantRobot>();
        giant.animator = robotGo.AddComponent<Animator>();
        giant.Wrapper = new GameObject("RobotWrapper");
        giant.Wrapper.SetActive(false);
        painter.GiantRobot_CamTarget = Spot(20f);
        painter.AfterRobot_PikuTarget = Spot(0f);
        painter.AfterRobot_PainterTarget = Spot(3f);
        painter.Painter_NormalPos = Spot(-10f);
        painter.flyTarget = Spot(-20f);
        var flyGo = new GameObject("HelpFly");
        flyGo.SetActive(false);
        painter.helpFly = flyGo.AddComponent<HelpFly>();
        painter.helpFly.fly = flyGo.AddComponent<Fly>();
        painter.helpFly.FlyRenderers = new MeshRenderer[0];
        painter.TrafficCones = new GameObject("Cones");
        painter.TrafficCones.SetActive(false);

        var sunshineGo = new GameObject("SunshineEvent");
        sunshineGo.SetActive(false);
        var robot = sunshineGo.AddComponent<Event_MountainVillage_SunshineRobot>();
        robot.StartsWithScene = false;
        painter.Event_SunshineEvent = robot;
        robot.piku = piku;
        robot.Villager_Eli = WalkingCast.Villager(8f);
        robot.Villager2 = WalkingCast.Villager(10f);
        robot.Villager3 = WalkingCast.Villager(12f);
        robot.Mayor = WalkingCast.Villager(14f);
        robot.Claw_Eli = WalkingCast.Villager(16f);
        robot.InTown_Eli = WalkingCast.Villager(-6f);
        robot.FullWrapper = new GameObject("Full");
        robot.FullWrapper.SetActive(false);
        robot.CamBounds_Villagers = new GameObject("VillagersBounds").AddComponent<CamBounds>();
        robot.CamBounds_Robot = new GameObject("RobotBounds").AddComponent<CamBounds>();
        robot.Trigger_NearVillagers = StoryEventKit.Zone(0f);
        robot.Pos_FarAway = Spot(80f);
        robot.Claw_OpenWrapper = new GameObject("ClawOpen");
        robot.Claw_CloseWrapper = new GameObject("ClawClosed");
        robot.Claw_CloseWrapper.SetActive(false);
        robot.ClawTransfrom = Spot(16f);
        robot.Pos_ClawUp = Spot(16f);
        robot.Pos_ClawDown = Spot(16f);
        robot.Pos_ClawMiddle = Spot(16f);
        robot.particles_money = new GameObject("Money").AddComponent<ParticleSystem>();
        robot.vd_money = robot.particles_money.gameObject.AddComponent<VisibilityDetector>();
        robot.rbRobot = new GameObject("Robot").AddComponent<Rigidbody2D>();
        robot.rbRobot.gravityScale = 0f;
        robot.Wrapper_BigMoney = new GameObject("BigMoney");
        robot.Wrapper_BigMoney.SetActive(false);
        var helixGo = new GameObject("Helix");
        helixGo.SetActive(false);
        robot.las_helix = helixGo.AddComponent<LoopingAudioSource>();
        robot.las_helix.audioSource = helixGo.AddComponent<AudioSource>();
        robot.las_helix.vd = helixGo.AddComponent<VisibilityDetector>();
        helixGo.SetActive(true);
        // The painter and sunshine events are activated before the beast event, so both are set up
        // by the time the beast event starts the chain.
        painterGo.SetActive(true);
        sunshineGo.SetActive(true);
        beastGo.SetActive(true);

        // Piku at the painter's: the quest is given (6), and goes on once the pencil hat is caught.
        var said = new List<string>();
        // With Piku already in the painter's zone, the beast event finishes and the painter gives
        // the quest, moving the story to 6 within ten seconds.
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 6, 10f));
        Assert.True(beast.IsDone());
        // Another second without the hat leaves the story at 6, because the quest waits for the
        // hat flag.
        StoryEventKit.Run(said, 1f);
        Assert.Equal(6, MainStory_Manager.S.CurrentSegment);
        painter.PencilHat.HasBeenCollected = true;
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 8, 10f));
        Assert.True(painter.am_painterCanvas.enabled);

        // A drawing on the canvas (what the paint window leaves once closed) gives the face (9).
        Graphics.Blit(Pixel(Color.black), painter.drawingCanvas.Texture);
        painter.drawingCanvas.hasBeenOpenedOnce = true;
        // The face comes through the inventory's adding animation. The test waits for it to start,
        // lets 2.2 seconds pass and taps once, after which segment 9 must arrive within two
        // seconds.
        Assert.True(StoryEventKit.RunUntil(said, () => inventory.isAddingObject, 10f));
        StoryEventKit.Run(said, 2.2f);
        StoryRig.Tap(1);
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 9, 2f));
        Assert.True(inventory.Object_CheckForTypePossession(face, 1));
        Assert.False(painter.am_painterCanvas.enabled);

        // The face on the scarecrow scares the birds off; the giant robot arrives and lands (its
        // animation's events), and the painter walks home: 10.
        scarecrow.am.Activate(piku, 0);
        Assert.True(scarecrow.PlayerFace.activeSelf);
        Assert.False(inventory.Object_CheckForTypePossession(face, 1));
        Assert.True(StoryEventKit.RunUntil(said, () => giant.Wrapper.activeSelf, 30f));
        // The robot's arrival and landing are animation events sent here by name, and the landing
        // is sent only after the painter has said his warning.
        giant.SendMessage("Set_Arrival");
        Assert.True(StoryEventKit.RunUntil(said, () => said.Contains("painter_watchout"), 10f));
        giant.SendMessage("Set_Landing");
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 10, 60f));
        Assert.True(painter.IsDone());
        Assert.True(scarecrow.HalfScarecrow.activeSelf);
        Assert.True(painter.TrafficCones.activeSelf && painter.telepherique.enabled);
        // The painter ends at his normal position of -10, compared after rounding to whole units.
        Assert.Equal(-10f, painter.NPC_Painter.bodyRb.position.x, 0);

        // The sunshine robot's scene: the villagers talk, the claw takes Eli, the robot leaves in its rain of
        // money and the last villagers walk away: 11.
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 11, 120f));
        Assert.Equal(lines, said);
        Assert.True(robot.Claw_CloseWrapper.activeSelf && robot.Wrapper_BigMoney.activeSelf);
        // Villagers 2 and 3 and the in-town Eli are all put away by the end.
        Assert.False(robot.Villager2.gameObject.activeSelf || robot.Villager3.gameObject.activeSelf);
        Assert.False(robot.InTown_Eli.gameObject.activeSelf);
        Assert.True(robot.IsDone());
    }
}
