/*
 * Sets up the forest boss fight around the real Piku at story segment 23. The robot's saw collider
 * is placed per test. It also builds two talking villagers, a kickable pinecone, three hidden
 * crack renderers and a game-over screen. Fight does the robot animation's part by finishing each
 * attack after 30 frames, and taps through dialogue. Attempts and completion are read through
 * DataManager under ForestBoss_Attempts and ForestBoss_Done.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Xunit;

// The forest robot boss: the robot saws left and right, the villagers throw a pinecone, and a
// pinecone Piku kicks flies into the robot and cracks it; a saw on Piku ends the try.
public class AreasForestBossTests : EngineTest
{
    /// <summary>
    /// Holds the fight's two lines, each a single happy sentence keyed bossStart and bossCatch.
    /// </summary>
    static dialogueSO Sheet()
    {
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        sheet.list["bossStart"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Beware!" });
        sheet.list["bossCatch"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Catch!" });
        return sheet;
    }

    // A standing villager that talks with a face.
    static Villager Villager(float x)
    {
        Villager villager = PikuRig.Villager(x);
        villager.expressionModule = villager.gameObject.AddComponent<ExpressionModule>();
        villager.expressionModule.face = StoryRig.Face(villager.bodyTransform);
        return villager;
    }

    /// <summary>
    /// Camera bounds with their own transform and box collider, flagged ForScriptOnly.
    /// </summary>
    static CamBounds Bounds(string name)
    {
        var go = new GameObject(name);
        var bounds = go.AddComponent<CamBounds>();
        bounds.selfTransform = go.transform;
        bounds.boxCollider = go.AddComponent<BoxCollider2D>();
        bounds.ForScriptOnly = true;
        return bounds;
    }

    /// <summary>
    /// The saw's position decides the outcome: at x 60 it is out of Piku's way, while the saw test
    /// moves it onto Piku. The pinecone and manager objects stay inactive until their fields are
    /// set, so their Awake and OnEnable see them wired.
    /// </summary>
    static Forest_BossManager Boss(Vector2 sawAt)
    {
        AreasKit.Scene();
        Piku piku = LevelSpecific.S.Piku;
        StoryRig.Dialogues();
        StoryRig.Story(23);
        LevelSpecific.S.SceneDialogues = Sheet();
        // The camera's rig is set to the camera's own transform.
        LevelSpecific.S.PikuCam.camRig = LevelSpecific.S.PikuCam.transform;

        var robotGo = new GameObject("GiantRobot");
        var robot = robotGo.AddComponent<Forest_BossRobot>();
        robot.animator = robotGo.AddComponent<Animator>();
        robot.pikuCam = LevelSpecific.S.PikuCam;
        robot.sawCollider = new GameObject("Saw").AddComponent<CircleCollider2D>();
        robot.sawCollider.transform.position = sawAt;
        robot.autoJuicer = robotGo.AddComponent<AutoJuicer>();

        var coneGo = new GameObject("Pinecone");
        coneGo.SetActive(false);
        var cone = coneGo.AddComponent<ExplosivePineCone>();
        cone.rb = coneGo.AddComponent<Rigidbody2D>();
        cone.collido = coneGo.AddComponent<CircleCollider2D>();
        cone.km = coneGo.AddComponent<KickModule>();
        cone.km.rb = cone.rb;
        cone.meshRendo = coneGo.AddComponent<MeshRenderer>();
        cone.meshTransform = coneGo.transform;
        cone.particles = coneGo.AddComponent<ParticleSystem>();
        coneGo.SetActive(true);

        var go = new GameObject("BossManager");
        go.SetActive(false);
        var boss = go.AddComponent<Forest_BossManager>();
        boss.GiantRobot = robot;
        boss.piku = piku;
        boss.Villager_Left = Villager(-6f);
        boss.Villager_Right = Villager(6f);
        boss.camBounds_robot = Bounds("RobotBounds");
        boss.camBounds_stage = Bounds("StageBounds");
        // A kicked pinecone must end within one unit of this target at (0, 12).
        boss.RobotTarget = AreasKit.Point("RobotTarget", new Vector2(0f, 12f));
        boss.pinecone = cone;
        boss.PineconeSpawn_Left = AreasKit.Point("SpawnLeft", new Vector2(-6f, 3f));
        boss.PineconeSpawn_Right = AreasKit.Point("SpawnRight", new Vector2(6f, 3f));
        // There are three cracks, one per hit. Hit n enables renderer n-1, and the third hit ends
        // the fight.
        boss.renderer_cracks = new MeshRenderer[3];
        for (int i = 0; i < 3; i++)
        {
            boss.renderer_cracks[i] = new GameObject("Cracks" + i).AddComponent<MeshRenderer>();
            boss.renderer_cracks[i].enabled = false;
        }
        boss.gameover_wrapper = new GameObject("GameOver");
        boss.gameover_wrapper.SetActive(false);
        boss.background = new GameObject("Background", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
        boss.rectTransform_gameOver = (RectTransform)new GameObject("GameOverText", typeof(RectTransform)).transform;
        boss.gameover_wrapper_inputs = new GameObject("GameOverInputs");
        boss.gameover_wrapper_inputs.SetActive(false);
        boss.NextScene = ScriptableObject.CreateInstance<SceneSO>();
        boss.NextScene.SceneName = "Forest";
        go.SetActive(true);
        EngineLoop.Frame();
        return boss;
    }

    // Runs the fight as the robot's animation would (each attack ends after half a second) and taps
    // through the villagers' lines, until the condition holds.
    static bool Fight(Forest_BossManager boss, System.Func<bool> until, float seconds = 20f)
    {
        // attackFrames counts frames of the current attack. At 60 frames a second, 30 frames is
        // half a second, so FinishAttack runs and the count restarts. A dialogue iteration only
        // taps, so it uses up the time limit without advancing the attack.
        int attackFrames = 0;
        for (int i = 0; i < seconds * 60f && !until(); i++)
        {
            if (GameManager.dialogueIsPlaying)
            {
                StoryRig.Tap();
                continue;
            }
            if (boss.GiantRobot.isAttacking && ++attackFrames >= 30)
            {
                attackFrames = 0;
                boss.GiantRobot.FinishAttack();
            }
            EngineLoop.Frame();
        }
        // Returns the condition's last value, so a timeout gives false and the caller's assert
        // fails.
        return until();
    }

    [Fact]
    public void AKickedPineconeFliesIntoTheRobotAndCracksIt()
    {
        var boss = Boss(new Vector2(60f, 0f));
        boss.LaunchBattle();

        // The robot attacks first, then a villager throws the pinecone and time slows down.
        Assert.True(Fight(boss, () => Time.timeScale < 1f));
        Assert.True(boss.pinecone.rb.velocity.magnitude > 1f);
        // Before any kick the robot has taken no hits.
        Assert.Equal(0, boss.RobotHealth);

        Piku piku = LevelSpecific.S.Piku;
        // The kick is delivered by calling the kick module directly, with Piku's first leg at the
        // pinecone's current position.
        boss.pinecone.km.CollisionWithKick(piku, piku.legSystem.legs[0], boss.pinecone.rb.position);
        Assert.True(StoryRig.RunUntil(() => boss.RobotHealth == 1, 2f));
        // Once the kicked pinecone hits, time runs at normal speed again.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(boss.renderer_cracks[0].enabled);
        Assert.False(boss.renderer_cracks[1].enabled);
        Assert.True(boss.pinecone.hasExploded);
        Assert.True(Vector2.Distance(boss.RobotTarget.position, boss.pinecone.rb.position) < 1f);
        // A hit leaves the saved attempt count at zero.
        Assert.Equal(0, DataManager.Get("ForestBoss_Attempts", 0));

        // Two more kicked pinecones: the third crack destroys the robot and the story moves on.
        for (int hit = 2; hit <= 3; hit++)
        {
            Assert.True(Fight(boss, () => Time.timeScale < 1f));
            boss.pinecone.km.CollisionWithKick(piku, piku.legSystem.legs[0], boss.pinecone.rb.position);
            Assert.True(StoryRig.RunUntil(() => boss.RobotHealth == hit, 2f));
            Assert.True(boss.renderer_cracks[hit - 1].enabled);
        }
        // After the third crack a transition plays, the story reaches 24, the done flag is saved
        // and attempts remain 0.
        Assert.True(StoryRig.RunUntil(() => TransitionModule.S.isPlaying, 10f));
        Assert.Equal(24, MainStory_Manager.S.CurrentSegment);
        Assert.True(DataManager.Get("ForestBoss_Done", false));
        Assert.Equal(0, DataManager.Get("ForestBoss_Attempts", 0));
    }

    [Fact]
    public void TheSawOnPikuKillsItAndCountsAnAttempt()
    {
        var boss = Boss(Vector2.zero);
        // With two attempts already saved, the death must bring the count to 3.
        DataManager.Set("ForestBoss_Attempts", 2);
        // Placing the saw on Piku's body before launch makes the first attack hit Piku.
        boss.GiantRobot.sawCollider.transform.position = LevelSpecific.S.Piku.bodyRb.position;
        boss.LaunchBattle();

        Assert.True(Fight(boss, () => LevelSpecific.S.Piku.isDead, 10f));
        Assert.True(Fight(boss, () => DataManager.Get("ForestBoss_Attempts", 0) == 3, 5f));
        Assert.Equal(0, boss.RobotHealth);
        Assert.True(StoryRig.RunUntil(() => boss.gameover_wrapper_inputs.activeSelf, 5f));
        Assert.True(boss.gameover_wrapper.activeSelf);
        // By the time the inputs show, the game-over text is at full scale.
        Assert.Equal(Vector3.one, boss.rectTransform_gameOver.localScale);

        // Continue: the fight's scene starts again.
        StoryRig.Tap(3);
        Assert.False(boss.gameover_wrapper_inputs.activeSelf);
        Assert.True(TransitionModule.S.isPlaying);
    }
}
