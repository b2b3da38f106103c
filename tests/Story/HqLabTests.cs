/*
 * Stages segment 44 of the HQ lab escape and runs the event while recording each dialogue row
 * said. The cast is Piku, the mayor, two robots, the worm, two caged villagers, the laser and its
 * terminal, the hanging cages and lines, and the hybrid capsule. Every field is assigned while the
 * event's object is inactive, and activating it starts the event. The test walks Piku with
 * PikuRig.Hold and turns the laser's terminal on. It then releases the first cage onto the
 * breaking collider and waits for segment 45, checking the rows said and the cast's state at each
 * step.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryHqLabTests : EngineTest
{
    static Rigidbody2D Cage(float x)
    {
        // A 2 by 2 box body hanging at height 8 above x; the test sets its gravity scale to 0, so
        // it stays put until released.
        var go = new GameObject("Cage");
        go.transform.position = new Vector3(x, 8f, 0f);
        go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        return go.AddComponent<Rigidbody2D>();
    }

    static PhysicLine Line()
    {
        var go = new GameObject("Line");
        go.SetActive(false);
        PhysicLine line = go.AddComponent<PhysicLine>();
        // An empty segment array, so the line has nothing to hold or break.
        line.segments = new PhysicLineSegment[0];
        return line;
    }

    // Segment 44: the worm waits for the cage's laser to be switched off, sending Piku back from the
    // elevator meanwhile; with the laser off (its terminal turned on) the cages drop and break, freeing
    // Eli and the villager, and the lab scene goes on to 45.
    [Fact]
    public void TurningTheLaserTerminalOnBreaksTheCagesAndTheLabSceneGoesOnTo45()
    {
        Piku piku = PikuRig.Build(0f);
        WalkingCast.Stage(piku, 44);
        StoryMusic.Tracks(1);
        // The sheet also holds three numbered reminders, but the final list shows only
        // lab_eli_reminder, so just that one reminder is expected to be said.
        StoryEventKit.Sheet("lab_eli_reminder", "lab_eli3", "lab_eli4", "lab_eli6", "lab_eli8", "lab_eli9", "lab_eli10", "lab_eli11",
            "lab_eli12", "lab_eli13", "lab_eli14", "lab_eli15", "lab_eli16", "lab_eli16.1", "lab_eli16.2", "lab_eli17",
            "lab_eli18", "lab_eli19", "lab_eli20", "lab_eli21", "lab_eliReminder1", "lab_eliReminder2", "lab_eliReminder3");

        var go = new GameObject("Escape3");
        go.SetActive(false);
        Event_HQ_Escape3 ev = go.AddComponent<Event_HQ_Escape3>();
        ev.piku = piku;
        // The mayor gets a trigger collider, and it must be deactivated by the event within 0.3 s,
        // as must robot_L.
        ev.mayor = StandingCast.Villager("Mayor", -20f);
        ev.mayor.actionModule.TriggerCollider = ev.mayor.gameObject.AddComponent<CircleCollider2D>();
        ev.mayor.gameObject.SetActive(true);
        ev.robot_L = StoryRig.Npc<MayorRobot>("RobotL", -30f, false);
        ev.robot_R = StoryRig.Npc<MayorRobot>("RobotR", -32f, false);
        ev.robot_L.mouthRenderer = ev.robot_L.bodyTransform.gameObject.AddComponent<MeshRenderer>();
        ev.robot_L.actionModule.TriggerCollider = ev.robot_L.gameObject.AddComponent<CircleCollider2D>();
        ev.robot_L.gameObject.SetActive(true);
        ev.worm = WormRobotCast.Worm(-6f);
        ev.pos_worm = StoryEventKit.Spot(-4f);
        ev.villager_eli = WalkingCast.Villager(-24f);
        ev.villager_forest = WalkingCast.Villager(-26f);
        ev.hybridCapsule_collider = new GameObject("Capsule").AddComponent<BoxCollider2D>();
        ev.hq_elevator = new GameObject("Elevator").AddComponent<HQ_Elevator>();
        ev.hq_elevator.am = new GameObject("ElevatorAction").AddComponent<ActionModule>();
        ev.hq_elevator.am.TriggerCollider = ev.hq_elevator.am.gameObject.AddComponent<CircleCollider2D>();
        var laserGo = new GameObject("CageLaser");
        laserGo.SetActive(false);
        ev.cageLaser = laserGo.AddComponent<HQ_Laser>();
        // No beam renderers, so only the button and isOpen matter for the laser here.
        ev.cageLaser.beamRenderers = new Renderer[0];
        ev.cageLaser.button = new GameObject("LaserTerminal").AddComponent<BaseButton>();
        laserGo.SetActive(true);
        ev.line1 = Line();
        ev.line2 = Line();
        ev.cage1 = Cage(-15f);
        ev.cage2 = Cage(-12f);
        // Both cages start without gravity; only cage1 is later given gravity.
        ev.cage1.gravityScale = 0f;
        ev.cage2.gravityScale = 0f;
        ev.collider_cageDestroy = PikuRig.Ground(1f, -15f, 4f);
        ev.particles_cageSmoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
        ev.particles_cageDebris = new GameObject("Debris").AddComponent<ParticleSystem>();
        // The trigger at x 8 lies in front of Piku, who starts at 0 and is walked right by the
        // held input.
        ev.trigger_beforeElevator = StoryEventKit.Zone(8f);
        ev.trigger_cageHelp = StoryEventKit.Zone(2f, 6f);
        ev.pos_nextCage = StoryEventKit.Spot(-4f);
        ev.pos_eliTalk = StoryEventKit.Spot(-8f);
        ev.pos_forestVilTalk = StoryEventKit.Spot(-10f);
        ev.pos_hybridTalk = StoryEventKit.Spot(-14f);
        ev.hybrid = WormRobotCast.Robot(-18f);
        ev.hybrid.gameObject.SetActive(false);
        ev.hybridCapsule = new GameObject("HybridCage").AddComponent<HQ_HybridCage>();
        ev.autoJuicer_capsule = ev.hybridCapsule.gameObject.AddComponent<AutoJuicer>();
        ev.camBounds_mathFormulas = new GameObject("MathBounds").AddComponent<CamBounds>();
        ev.camBounds_mathFormulas.selfTransform = ev.camBounds_mathFormulas.transform;
        ev.camBounds_mathFormulas.size = new Vector2(32f, 18f);
        ev.animator_mathFormulas = ev.camBounds_mathFormulas.gameObject.AddComponent<Animator>();
        var warehouseGo = new GameObject("Warehouse");
        warehouseGo.SetActive(false);
        ev.event_warehouse = warehouseGo.AddComponent<Event_HQ_Warehouse>();
        // Activated last, once every field of the event is assigned.
        go.SetActive(true);

        var said = new List<string>();
        StoryEventKit.Run(said, 0.3f);
        Assert.False(ev.mayor.gameObject.activeSelf);
        Assert.False(ev.robot_L.gameObject.activeSelf);
        // After 0.3 s the worm is talkable and the laser is still on, since isOpen is false.
        Assert.True(ev.worm.canTalk);
        Assert.False(ev.cageLaser.isOpen);

        // While the laser is on, walking to the elevator gets a reminder and Piku is walked back.
        PikuRig.Hold(1f);
        // Holding right walks Piku into the elevator trigger, and the single reminder row comes
        // within 5 s. After release the event walks Piku back out of the trigger and gives control
        // back within 8 s.
        Assert.True(StoryEventKit.RunUntil(said, () => said.Count == 1, 5f));
        PikuRig.Hold(0f);
        Assert.True(StoryEventKit.RunUntil(said, () => piku.behaviourState == NPC.behaviourEnum.PlayerInput, 8f));
        Assert.Equal(new[] { "lab_eli_reminder" }, said);
        Assert.False(ev.trigger_beforeElevator.IsInside(piku));
        Assert.True(ev.cage1.gameObject.activeSelf);

        // The laser's terminal turned on switches it off: the lines break and the cage falls on the breaker
        // and is gone (the lines hold no segments here; gravity on the cage stands in for the broken lines
        // letting go).
        ev.cageLaser.button.TurnIt_ON();
        // isOpen becomes true at once when the terminal turns on.
        Assert.True(ev.cageLaser.isOpen);
        ev.cage1.gravityScale = 1f;
        ev.cage1.WakeUp();
        // Cage1 falls from height 8 onto the breaking collider and must be deactivated within 4 s.
        // Cage2, never given gravity, must be gone too, the smoke playing, and Eli sticking to
        // position with all constraints lifted. The segment stays at 44.
        Assert.True(StoryEventKit.RunUntil(said, () => !ev.cage1.gameObject.activeSelf, 4f));
        Assert.False(ev.cage2.gameObject.activeSelf);
        Assert.True(ev.particles_cageSmoke.isPlaying);
        Assert.Equal(NPC.behaviourEnum.StickToPos, ev.villager_eli.behaviourState);
        Assert.Equal(RigidbodyConstraints2D.None, ev.villager_eli.bodyRb.constraints);
        Assert.Equal(44, MainStory_Manager.S.CurrentSegment);

        // Back at the cages, the freed villagers and the worm talk; the hybrid comes out of its capsule and the
        // worm explains its formulas: 45.
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 45, 90f));
        Assert.Equal(new[] { "lab_eli_reminder", "lab_eli3", "lab_eli4", "lab_eli6", "lab_eli8", "lab_eli9", "lab_eli10",
            "lab_eli11", "lab_eli12", "lab_eli13", "lab_eli14", "lab_eli15", "lab_eli16", "lab_eli16.1", "lab_eli16.2",
            "lab_eli17", "lab_eli18", "lab_eli19", "lab_eli20", "lab_eli21" }, said);
        // At 45 the hybrid is out of its open capsule, the formula animator runs, the worm and the
        // hybrid are talkable, and Piku has control.
        Assert.True(ev.hybrid.gameObject.activeSelf && ev.hybridCapsule.isOpen);
        Assert.True(ev.animator_mathFormulas.enabled);
        Assert.True(ev.worm.canTalk && ev.hybrid.canTalk);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
    }
}
