/*
 * Shared builders for the lake boss tests: panels, worms, the scene with its dialogue rows, and an
 * inactive boss wired with its lines, robot, waterballs and water level. The single test here
 * launches the boss with Piku on the right-hand worm. It checks that the aim settles pointing at
 * that worm's water target, that a waterball touching Piku ends the fight, and that the game over
 * screen appears before its inputs do. Confirming on that screen starts a transition.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class LakeBossTests : EngineTest
{
    /// <summary>
    /// The renderer gets its own material, so tests can check material swaps with Assert.Same.
    /// </summary>
    internal static MeshRenderer Panel(string name)
    {
        var renderer = new GameObject(name).AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }

    internal static Lake_Boss_Worms Worm(float x, float y = 0f)
    {
        var go = new GameObject("Worm");
        // The worm is built inactive, so its component sees all its fields only once something
        // activates it.
        go.SetActive(false);
        var worm = go.AddComponent<Lake_Boss_Worms>();
        // The water target is where the boss aims when this worm is chosen.
        worm.waterTarget = AreasKit.Point("WaterTarget", new Vector2(x, y));
        worm.faceL = StoryRig.Face(go.transform);
        worm.faceR = StoryRig.Face(go.transform);
        worm.autoJuicerL = new GameObject("JuicerL").AddComponent<AutoJuicer>();
        worm.autoJuicerR = new GameObject("JuicerR").AddComponent<AutoJuicer>();
        worm.platformRb = new GameObject("Platform").AddComponent<Rigidbody2D>();
        // The platform is kinematic, so only script moves it.
        worm.platformRb.isKinematic = true;
        return worm;
    }

    // The lake scene with a dialogue manager and a row for each of these ids.
    internal static LevelSpecific Scene(params string[] rows)
    {
        // level.PikuCam is read before StoryRig.Dialogues() and written back afterwards, so the
        // scene keeps the camera it started with whatever that call sets.
        LevelSpecific level = AreasKit.Scene();
        PikuCamera pikuCam = level.PikuCam;
        StoryRig.Dialogues();
        level.PikuCam = pikuCam;
        level.SceneDialogues = ScriptableObject.CreateInstance<dialogueSO>();
        foreach (string id in rows)
        {
            // Each row's only line is its own id.
            level.SceneDialogues.list[id] = StoryRig.Row(DialExpression.HAPPY, new[] { id });
        }
        return level;
    }

    // The boss, still inactive, with its worms, aim and water lines, robot, waterballs and water level.
    internal static Lake_Boss_Manager Boss(LevelSpecific level, Lake_Boss_Worms[] worms, int waterballs)
    {
        var go = new GameObject("LakeBoss");
        go.SetActive(false);
        var boss = go.AddComponent<Lake_Boss_Manager>();
        boss.piku = level.Piku;
        boss.worms = worms;
        // Shared builder for the boss, which stays inactive so callers can add their own parts
        // before switching it on.
        boss.meshRenderer_redPanel = Panel("RedPanel");
        boss.camBounds_robotShoot = new GameObject("RobotShootBounds").AddComponent<CamBounds>();
        boss.dm_worm1 = StoryRig.Npc<NPC>("Worm1Talk", -3f).dialogueModule;
        boss.dm_worm2 = StoryRig.Npc<NPC>("Worm2Talk", 3f).dialogueModule;
        boss.transform_dashedLine = AreasKit.Point("DashedLine", new Vector2(0f, 10f));
        boss.lr_dashed = boss.transform_dashedLine.gameObject.AddComponent<LineRenderer>();
        // Both line renderers start hidden with two points. The aim line turning on is what the
        // tests read as the start of an attack.
        boss.lr_dashed.positionCount = 2;
        boss.lr_dashed.enabled = false;
        boss.transform_waterLine = AreasKit.Point("WaterLine", new Vector2(0f, 10f));
        boss.lr_water = boss.transform_waterLine.gameObject.AddComponent<LineRenderer>();
        boss.lr_water.positionCount = 2;
        boss.lr_water.enabled = false;
        boss.particles_waterdrops = boss.transform_waterLine.gameObject.AddComponent<ParticleSystem>();
        boss.waterSpray_collider = new GameObject("Spray").AddComponent<BoxCollider2D>();
        // The spray collider starts disabled and far from the scene at (500, 500), so it touches
        // nothing until the boss places it.
        boss.waterSpray_collider.transform.position = new Vector3(500f, 500f, 0f);
        boss.waterSpray_collider.enabled = false;

        var robotGo = new GameObject("Robot");
        boss.robot = robotGo.AddComponent<Lake_Boss_GiantRobot>();
        boss.robot.rb = robotGo.AddComponent<Rigidbody2D>();
        // The robot body is kinematic, so the boss drives it directly.
        boss.robot.rb.isKinematic = true;
        boss.robot.autoJuicer = robotGo.AddComponent<AutoJuicer>();
        boss.robot.projectilesOrigin = AreasKit.Point("ProjectilesOrigin", new Vector2(0f, 10f));
        boss.waterballs = new Lake_Boss_Waterball[waterballs];
        for (int i = 0; i < boss.waterballs.Length; i++)
        {
            var ballGo = new GameObject("Waterball");
            var ball = ballGo.AddComponent<Lake_Boss_Waterball>();
            ball.manager = boss;
            ball.rb = ballGo.AddComponent<Rigidbody2D>();
            // Waterballs ignore gravity, and each has a disabled trigger collider that the boss
            // turns on when it throws the ball.
            ball.rb.gravityScale = 0f;
            ball.collido = ballGo.AddComponent<CircleCollider2D>();
            ball.collido.isTrigger = true;
            ball.collido.enabled = false;
            ball.meshRenderer = ballGo.AddComponent<MeshRenderer>();
            ball.meshTransform = ballGo.transform;
            boss.waterballs[i] = ball;
        }
        var waterGo = new GameObject("WaterLevel");
        // The water level's renderers are set while its object is still off, so they are in place
        // when it wakes.
        waterGo.SetActive(false);
        boss.waterLevel = waterGo.AddComponent<Lake_Boss_WaterLevel>();
        boss.waterLevel.renderers = new[] { Panel("Water") };
        waterGo.SetActive(true);
        return boss;
    }

    [Fact]
    public void TheAimStopsOnPikusWormAndAWaterballHitEndsTheFightOnTheGameOverScreen()
    {
        LevelSpecific level = Scene("boss_start", "boss_start2", "boss_refill");
        Lake_Boss_Manager boss = Boss(level, new[] { Worm(-10f), Worm(0f), Worm(10f) }, 2);
        // Piku is marked as standing on the right-hand worm, whose water target is at (10, 0).
        boss.worms[2].onIt = true;

        boss.gameover_wrapper = new GameObject("GameOver");
        boss.gameover_wrapper.SetActive(false);
        boss.background = new GameObject("Background", typeof(RectTransform)).AddComponent<Image>();
        boss.rectTransform_gameOver = (RectTransform)new GameObject("GameOverRect", typeof(RectTransform)).transform;
        boss.gameover_wrapper_inputs = new GameObject("GameOverInputs");
        boss.scene_gameover = ScriptableObject.CreateInstance<SceneSO>();
        boss.gameObject.SetActive(true);
        EngineLoop.Frame();

        boss.Launch();
        // Every half second a tap moves the intro dialogue along, for at most 20 tries, until the
        // aim line appears.
        for (int i = 0; i < 20 && !boss.lr_dashed.enabled; i++)
        {
            EngineLoop.Run(0.5f);
            StoryRig.Tap();
        }
        Assert.True(boss.lr_dashed.enabled);

        // The aim wanders over the worms and stops on the one Piku stands on (right, down from the gun).
        Assert.True(StoryRig.RunUntil(() => boss.lr_dashed.widthMultiplier < 0.5f, 5f));
        Vector2 aim = boss.transform_dashedLine.up;
        // The aim runs from the line's origin at (0, 10) to the target at (10, 0). The direction
        // (10, -10), normalised, gives x ≈ 0.707 and y ≈ -0.707.
        Assert.Equal(Mathf.Sqrt(0.5f), aim.x, 2);
        Assert.Equal(-Mathf.Sqrt(0.5f), aim.y, 2);

        // A waterball reaching Piku: it is thrown, and the fight ends on the game over screen.
        boss.waterballs[0].SendMessage("OnTriggerEnter2D", level.Piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(boss.isDead);
        Assert.True(level.Piku.bodyRb.isKinematic);
        Assert.True(StoryRig.RunUntil(() => boss.gameover_wrapper.activeSelf, 10f));
        // The game over screen appears first, and its inputs follow within three seconds at full
        // scale.
        Assert.False(boss.gameover_wrapper_inputs.activeSelf);
        Assert.True(StoryRig.RunUntil(() => boss.gameover_wrapper_inputs.activeSelf, 3f));
        Assert.Equal(Vector3.one, boss.rectTransform_gameOver.localScale);

        // Confirm: the scene reloads.
        Assert.False(TransitionModule.S.isPlaying);
        // While the transition is idle, the confirm press hides the inputs and starts the reload.
        StoryRig.Tap((int)RwdAction.confirm);
        Assert.False(boss.gameover_wrapper_inputs.activeSelf);
        Assert.True(TransitionModule.S.isPlaying);
    }
}
