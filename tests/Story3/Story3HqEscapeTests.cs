using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Story3HqEscapeTests : EngineTest
{
    // The worm of the HQ, as the scene holds it: a talking NPC whose body is drawn by a line.
    static Worm Worm(float x)
    {
        Worm worm = StoryRig.Npc<Worm>("Worm", x, false);
        worm.lineRendo = worm.gameObject.AddComponent<LineRenderer>();
        worm.faceTransform = worm.expressionModule.face.transform;
        worm.vd = worm.bodyTransform.gameObject.AddComponent<VisibilityDetector>();
        worm.actionModule.TriggerCollider = worm.bodyTransform.gameObject.AddComponent<CircleCollider2D>();
        worm.gameObject.SetActive(true);
        return worm;
    }

    static Rigidbody2D Cage(float x)
    {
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
        line.segments = new PhysicLineSegment[0];
        return line;
    }

    // Segment 44: the worm waits for the cage's laser to be switched off, sending Piku back from the
    // elevator meanwhile; with the laser off the cages drop and break, freeing Eli and the villager.
    [Fact]
    public void WithTheCageLaserOffTheCagesBreakAndFreeTheVillagers()
    {
        Piku piku = PikuRig.Build(0f);
        Story3Cast.Stage(piku, 44);
        Story2Kit.Sheet("lab_eli_reminder");

        var go = new GameObject("Escape3");
        go.SetActive(false);
        Event_HQ_Escape3 ev = go.AddComponent<Event_HQ_Escape3>();
        ev.piku = piku;
        ev.mayor = Story2Cast.Villager("Mayor", -20f);
        ev.mayor.actionModule.TriggerCollider = ev.mayor.gameObject.AddComponent<CircleCollider2D>();
        ev.mayor.gameObject.SetActive(true);
        ev.robot_L = StoryRig.Npc<MayorRobot>("RobotL", -30f, false);
        ev.robot_R = StoryRig.Npc<MayorRobot>("RobotR", -32f, false);
        ev.robot_L.mouthRenderer = ev.robot_L.bodyTransform.gameObject.AddComponent<MeshRenderer>();
        ev.robot_L.actionModule.TriggerCollider = ev.robot_L.gameObject.AddComponent<CircleCollider2D>();
        ev.robot_L.gameObject.SetActive(true);
        ev.worm = Worm(-6f);
        ev.pos_worm = Story2Kit.Spot(-4f);
        ev.villager_eli = Story3Cast.Villager(-24f);
        ev.villager_forest = Story3Cast.Villager(-26f);
        ev.hybridCapsule_collider = new GameObject("Capsule").AddComponent<BoxCollider2D>();
        ev.hq_elevator = new GameObject("Elevator").AddComponent<HQ_Elevator>();
        ev.hq_elevator.am = new GameObject("ElevatorAction").AddComponent<ActionModule>();
        ev.hq_elevator.am.TriggerCollider = ev.hq_elevator.am.gameObject.AddComponent<CircleCollider2D>();
        var laserGo = new GameObject("CageLaser");
        laserGo.SetActive(false);
        ev.cageLaser = laserGo.AddComponent<HQ_Laser>();
        ev.cageLaser.beamRenderers = new Renderer[0];
        laserGo.SetActive(true);
        ev.line1 = Line();
        ev.line2 = Line();
        ev.cage1 = Cage(-15f);
        ev.cage2 = Cage(-12f);
        ev.cage1.gravityScale = 0f;
        ev.cage2.gravityScale = 0f;
        ev.collider_cageDestroy = PikuRig.Ground(1f, -15f, 4f);
        ev.particles_cageSmoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
        ev.particles_cageDebris = new GameObject("Debris").AddComponent<ParticleSystem>();
        ev.trigger_beforeElevator = Story2Kit.Zone(8f);
        ev.trigger_cageHelp = Story2Kit.Zone(-40f);
        go.SetActive(true);

        var said = new List<string>();
        Story2Kit.Run(said, 0.3f);
        Assert.False(ev.mayor.gameObject.activeSelf);
        Assert.False(ev.robot_L.gameObject.activeSelf);
        Assert.True(ev.worm.canTalk);
        Assert.False(ev.cageLaser.isOpen);

        // While the laser is on, walking to the elevator gets a reminder and Piku is walked back.
        PikuRig.Hold(1f);
        Assert.True(Story2Kit.RunUntil(said, () => said.Count == 1, 5f));
        PikuRig.Hold(0f);
        Assert.True(Story2Kit.RunUntil(said, () => piku.behaviourState == NPC.behaviourEnum.PlayerInput, 8f));
        Assert.Equal(new[] { "lab_eli_reminder" }, said);
        Assert.False(ev.trigger_beforeElevator.IsInside(piku));
        Assert.True(ev.cage1.gameObject.activeSelf);

        // Laser off: the lines break and the cage falls on the breaker and is gone (the lines hold no
        // segments here; gravity on the cage stands in for the broken lines letting go).
        ev.cageLaser.Open();
        ev.cage1.gravityScale = 1f;
        ev.cage1.WakeUp();
        Assert.True(Story2Kit.RunUntil(said, () => !ev.cage1.gameObject.activeSelf, 4f));
        Assert.False(ev.cage2.gameObject.activeSelf);
        Assert.True(ev.particles_cageSmoke.isPlaying);
        Assert.Equal(NPC.behaviourEnum.StickToPos, ev.villager_eli.behaviourState);
        Assert.Equal(RigidbodyConstraints2D.None, ev.villager_eli.bodyRb.constraints);
        Assert.Equal(44, MainStory_Manager.S.CurrentSegment);
    }
}
