/*
 * Drives the lake boss fight frame by frame through its three rounds. It taps through any
 * dialogue, counts each aim by the frame on which the dashed aim line turns on, and closes a round
 * when the next crack renderer lights up. The test then checks that the rounds attack 3, 4 and 5
 * times and that the first crack shortens the timings. It also checks that the third crack moves
 * the story from segment 39 to 40 and starts a transition. The builders from LakeBossTests supply
 * the scene, the worms and the boss, and this test adds the straw, the cracks, the stand-by
 * positions and the mayor's ending rig.
 */
using UnityEngine;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class LakeBossRoundsTests : EngineTest
{
    /// <summary>
    /// The object is switched off before the component is added, so the component stays dormant
    /// until something activates the object.
    /// </summary>
    static T Asleep<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static Transform[] Points(float y)
    {
        // The three x values match the worms' water targets, at 40, 50 and 60.
        return new[] { AreasKit.Point("P", new Vector2(40f, y)), AreasKit.Point("P", new Vector2(50f, y)), AreasKit.Point("P", new Vector2(60f, y)) };
    }

    [Fact]
    public void EachRoundAttacksOnceMoreThenTheStrawSuckCracksTheRobotAndTheThirdCrackEndsTheStory()
    {
        // These four ids are all the dialogue rows the fight can ask for here.
        LevelSpecific level = LakeBossTests.Scene("boss_start", "boss_start2", "boss_refill", "boss_final1");
        // The fight starts in segment 39, and the main loop stops as soon as the story reaches 40.
        MainStory_Manager story = StoryRig.Story(39);
        GameManager.SoundSystem.WorldMusic.Sources = new WorldMusic_Source[0];
        // Piku gets its control back between rounds, and its idle check looks at its face.
        level.Piku.expressionModule = level.Piku.gameObject.AddComponent<ExpressionModule>();
        level.Piku.expressionModule.face = StoryRig.Face(level.Piku.bodyTransform);

        // Worms whose water targets stand well right of Piku, so no shot reaches it.
        Lake_Boss_Manager boss = LakeBossTests.Boss(level,
            new[] { LakeBossTests.Worm(40f, 2f), LakeBossTests.Worm(50f, 2f), LakeBossTests.Worm(60f, 2f) }, 1);
        // A single target attempt with very short durations keeps each round short. After the
        // first crack both durations are scaled to 90%, so 0.1 becomes 0.09 and 0.2 becomes 0.18,
        // which the first-round branch checks.
        boss.targetAttempts = 1;
        boss.targetAttempt_Duration = 0.1f;
        boss.waterStay_duration = 0.2f;
        boss.camBounds_robot = new GameObject("RobotBounds").AddComponent<CamBounds>();
        boss.camBounds_final = new GameObject("FinalBounds").AddComponent<CamBounds>();
        GameObject robotGo = boss.robot.gameObject;
        boss.robot.vd = robotGo.AddComponent<VisibilityDetector>();

        // The straw, the robot's cover and cracks, and where things go between rounds.
        var strawGo = new GameObject("Straw");
        // The straw is built inactive and left kinematic with shouldMove off, so the boss
        // positions it directly.
        strawGo.SetActive(false);
        boss.straw = strawGo.AddComponent<Lake_Boss_Straw>();
        boss.straw.selfTransform = strawGo.transform;
        boss.straw.rb = strawGo.AddComponent<Rigidbody2D>();
        boss.straw.rb.isKinematic = true;
        boss.straw.shouldMove = false;
        boss.particles_straw = strawGo.AddComponent<ParticleSystem>();
        boss.pos_straw_suckPoint = AreasKit.Point("SuckPoint", new Vector2(-50f, 3f));
        boss.robot_cover = AreasKit.Point("Cover", Vector2.zero);
        boss.particles_explosion = boss.robot_cover.gameObject.AddComponent<ParticleSystem>();
        // All three cracks start hidden. The crack at index n turning on is the signal that round
        // n has ended.
        boss.cracks = new[] { LakeBossTests.Panel("Crack0"), LakeBossTests.Panel("Crack1"), LakeBossTests.Panel("Crack2") };
        foreach (MeshRenderer crack in boss.cracks)
        {
            crack.enabled = false;
        }
        boss.helix = Asleep<MountainVillage_GiantRobotHelix>("Helix");
        // The normal and stairs worm positions differ only in height: 0 and -5.
        boss.pos_wormsNormal = Points(0f);
        boss.pos_wormsStairs = Points(-5f);
        boss.pos_inLake = AreasKit.Point("InLake", new Vector2(0f, -30f));
        boss.pos_robotNorm = AreasKit.Point("RobotNorm", new Vector2(0f, 10f));
        boss.pos_strawNorm = AreasKit.Point("StrawNorm", new Vector2(0f, 12f));

        // The ending: the mayor's robot comes and its claw picks Piku up.
        boss.mayor = PikuRig.Villager(-20f);
        boss.mayor.expressionModule = boss.mayor.gameObject.AddComponent<ExpressionModule>();
        boss.mayor.expressionModule.face = StoryRig.Face(boss.mayor.bodyTransform);
        // The mayor's robot body stays inactive and kinematic until the ending moves it between
        // the mayor points below.
        boss.rb_mayorRobot = Asleep<Rigidbody2D>("MayorRobot");
        boss.rb_mayorRobot.isKinematic = true;
        boss.pos_mayorRobot_Start = AreasKit.Point("MayorStart", new Vector2(-80f, 20f));
        boss.pos_mayorRobot_Onlake = AreasKit.Point("MayorOnLake", new Vector2(-30f, 20f));
        boss.pos_mayorRobot_Onlake2 = AreasKit.Point("MayorOnLake2", new Vector2(-10f, 20f));
        boss.pos_mayorRobot_end = AreasKit.Point("MayorEnd", new Vector2(80f, 40f));
        boss.claw_posUp = AreasKit.Point("ClawUp", new Vector2(-10f, 20f));
        boss.claw = AreasKit.Point("Claw", new Vector2(-10f, 20f));
        boss.claw_left = AreasKit.Point("ClawL", new Vector2(-11f, 20f));
        boss.claw_right = AreasKit.Point("ClawR", new Vector2(-9f, 20f));
        boss.las_endRobot = Asleep<LoopingAudioSource>("EndRobotAudio");
        boss.las_endRobot.audioSource = boss.las_endRobot.gameObject.AddComponent<AudioSource>();
        boss.particles_robotPieces = robotGo.AddComponent<ParticleSystem>();
        boss.scene_success = ScriptableObject.CreateInstance<SceneSO>();
        // The boss is activated only after every field is set, and one frame runs its start-up
        // before Launch is called.
        boss.gameObject.SetActive(true);
        EngineLoop.Frame();

        // Count the aims (one per attack) made before each crack.
        boss.Launch();
        var attacksPerRound = new System.Collections.Generic.List<int>();
        int aims = 0;
        bool wasAiming = false;
        // The loop is capped at 12,000 frames and stops early once segment 40 is reached. Without
        // the cap, a fight that never ends would hang the test.
        for (int f = 0; f < 60 * 200 && story.CurrentSegment != 40; f++)
        {
            // While dialogue plays, a tap every 30th frame advances it without pressing on every
            // frame.
            if (DialogueManager.S.isPlaying && f % 30 == 0)
            {
                StoryRig.Tap();
            }
            EngineLoop.Frame();
            // Only the frame on which the aim line turns on counts as an attack, so an aim that
            // stays visible over many frames counts once. wasAiming holds the previous frame's
            // state.
            if (boss.lr_dashed.enabled && !wasAiming)
            {
                aims++;
            }
            wasAiming = boss.lr_dashed.enabled;
            // attacksPerRound.Count is the index of the next crack to wait for. The Count < 3
            // guard stops the index from reaching 3 after the last crack.
            if (attacksPerRound.Count < 3 && boss.cracks[attacksPerRound.Count].enabled)
            {
                attacksPerRound.Add(aims);
                aims = 0;
                // Piku is dropped back rolling onto a worm's platform; the stand-in engine solves no
                // collisions, so the platform's hold is played by switching gravity off until Piku walks.
                float gravity = level.Piku.bodyRb.gravityScale;
                level.Piku.bodyRb.gravityScale = 0f;
                level.Piku.bodyRb.velocity = Vector2.zero;
                // After the first round only one crack is lit, and the loop waits here until the
                // boss has applied its speed-up.
                if (attacksPerRound.Count == 1)
                {
                    // The first suck: one crack, and the next round runs faster.
                    Assert.False(boss.cracks[1].enabled);
                    Assert.True(StoryRig.RunUntil(() => boss.targetAttempt_Duration < 0.1f, 10f));
                    Assert.Equal(0.09f, boss.targetAttempt_Duration, 4);
                    Assert.Equal(0.18f, boss.waterStay_duration, 4);
                }
                // After the third crack nothing waits for Piku and gravity stays off, because the
                // ending takes over from there.
                if (attacksPerRound.Count < 3)
                {
                    Assert.True(StoryRig.RunUntil(() => !level.Piku.ForceRoll, 10f));
                    level.Piku.bodyRb.gravityScale = gravity;
                }
            }
        }

        // isDead is the flag a waterball hit sets, so false here means no shot reached Piku in any
        // round.
        Assert.False(boss.isDead);
        // Each round attacks once more than the one before: 3, then 4, then 5.
        Assert.Equal(new[] { 3, 4, 5 }, attacksPerRound);
        Assert.Equal(40, story.CurrentSegment);
        Assert.True(TransitionModule.S.isPlaying);
    }
}
