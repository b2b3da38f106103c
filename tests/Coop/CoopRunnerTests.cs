using Pikuniku.Event;
using DataManager = Pikuniku.Persistence.DataManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The robot boss chase: after the villager's warning and the camera pan, the robot follows Piku at
// its own speed, never more than maxDistance behind; catching Piku counts an attempt.
public class CoopRunnerTests : EngineTest
{
    Piku piku;
    Villager villager;
    DialogueManager dialogues;
    RunnerManager runner;

    // The chase scene: Piku on the ground at x 0, the villager who warns at x -4, the weather, the
    // robot and the end trigger at endX.
    void Build(float endX)
    {
        WorldKit.Transitions();
        piku = PikuRig.Build(0f);
        PikuCamera cam = LevelSpecific.S.PikuCam;
        dialogues = StoryRig.Dialogues();
        LevelSpecific.S.PikuCam = cam;
        StoryRig.Story(27);
        DataManager.Set("MountainBoss_Attempts", 2);
        villager = PikuRig.Villager(-4f);
        // Heavy enough that its hover settles within the band the game counts as standing up.
        villager.bodyRb.mass = 2f;
        villager.expressionModule = villager.gameObject.AddComponent<ExpressionModule>();
        villager.expressionModule.face = StoryRig.Face(villager.bodyTransform);
        var sheet = ScriptableObject.CreateInstance<dialogueSO>();
        sheet.list["boss_start"] = StoryRig.Row(DialExpression.NEUTRAL, new[] { "Run!" });
        sheet.list["boss_end"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Zap it!" });
        LevelSpecific.S.SceneDialogues = sheet;

        var weather = Make<WeatherManager>();
        weather.renderers_Rain = new MeshRenderer[0];
        weather.Thunder_Renderer = new GameObject("Flash").AddComponent<MeshRenderer>();
        weather.Thunder_Renderer.sharedMaterial = new Material((Shader)null);
        weather.Thunder_Duration = 0.5f;
        weather.rainAudioSource = new GameObject("Rain").AddComponent<SimpleAudioSource>();
        weather.rainAudioSource.AS = weather.rainAudioSource.gameObject.AddComponent<AudioSource>();
        weather.rainAudioSource.AS.clip = AudioClip.Create("rain", 44100, 1, 44100, false);

        var go = new GameObject("Runner");
        go.SetActive(false);
        runner = go.AddComponent<RunnerManager>();
        runner.speed = 3f;
        runner.maxDistance = 10f;
        runner.targetOffset = new Vector2(2f, 0f);
        runner.follower = new GameObject("Robot").transform;
        runner.piku = piku;
        runner.pikuCam = cam;
        runner.weatherManager = weather;
        runner.villager1 = villager;
        runner.MouthTarget = new GameObject("Mouth").transform;
        runner.renderer_firstBolt = new GameObject("Bolt1").AddComponent<MeshRenderer>();
        runner.renderer_secondBolt = new GameObject("Bolt2").AddComponent<MeshRenderer>();
        runner.renderer_firstBolt.sharedMaterial = new Material((Shader)null);
        runner.CamBounds_Ending = Make<CamBounds>();
        runner.CamBounds_Ending.ForScriptOnly = true;
        runner.CamBounds_Ending.size = new Vector2(30f, 20f);
        runner.trigger_end = Make<EventTrigger>();
        runner.trigger_end.transform.position = new Vector3(endX, 0f, 0f);
        runner.trigger_end.size = new Vector2(10f, 10f);
        runner.background = new GameObject("Background", typeof(RectTransform)).AddComponent<Image>();
        runner.rectTransform_gameOver = new GameObject("GameOver", typeof(RectTransform)).GetComponent<RectTransform>();
        runner.gameover_wrapper = new GameObject("GameOverWrapper");
        runner.gameover_wrapper.SetActive(false);
        runner.gameover_wrapper_inputs = new GameObject("Inputs");
        var sounds = new GameObject("Loops");
        sounds.SetActive(false);
        runner.as_loopRobot = sounds.AddComponent<LoopingAudioSource>();
        runner.as_loopFlying = sounds.AddComponent<LoopingAudioSource>();
        runner.Pos_EndPosition = new GameObject("PikuEnd").transform;
        runner.Pos_EndPosition.position = new Vector3(-1f, 1.6f, 0f);
        runner.Pos_RobotEndPosition = new GameObject("RobotEnd").transform;
        runner.Pos_RobotEndPosition.position = new Vector3(-20f, 5f, 0f);
        runner.km_button = new GameObject("Button").AddComponent<KickModule>();
        runner.km_button.transform.position = new Vector3(-5.5f, 0.4f, 0f);
        runner.km_button.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        runner.km_button.gameObject.AddComponent<CircleCollider2D>().radius = 0.4f;
        runner.km_button.ShouldAddForce = false;
        runner.villager2 = runner.villager3 = villager;
        runner.renderer_zapperPanel = new GameObject("Panel").AddComponent<MeshRenderer>();
        runner.material_OK = new Material((Shader)null);
        runner.transform_zapperPole = new GameObject("Pole").transform;
        runner.wrapper_giantRobot = new GameObject("GiantRobot");
        runner.wrapper_destroyedRobot = new GameObject("DestroyedRobot");
        runner.wrapper_destroyedRobot.SetActive(false);
        runner.particles_explosion = runner.wrapper_destroyedRobot.AddComponent<ParticleSystem>();
        runner.Scene_Bunker = MenuKit.Scene("Bunker");
        go.SetActive(true);
    }

    // Runs the intro: the villager's warning (read with one press), the camera pan and Piku's start.
    void PlayIntro()
    {
        Assert.True(StoryRig.RunUntil(() => dialogues.isPlaying, 4f));
        Assert.Equal(NPC.behaviourEnum.StickToPos, piku.behaviourState);
        EngineLoop.Run(0.5f);
        StoryRig.Tap();
        Assert.True(StoryRig.RunUntil(() => !dialogues.isPlaying, 2f));
    }

    [Fact]
    public void RobotFollowsAtItsSpeedNoFurtherThanMaxDistanceAndCatchingCountsAnAttempt()
    {
        Build(500f);

        // The villager's warning holds the chase back until it is read.
        PlayIntro();
        float robotX = runner.follower.position.x;

        // The pan and Piku's start take about 8 s; then the robot moves speed·dt each physics step.
        Assert.True(StoryRig.RunUntil(() => runner.follower.position.x > robotX, 10f));
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
        float before = runner.follower.position.x;
        float physicsTime = Time.fixedTime;
        EngineLoop.Run(0.5f);
        Assert.Equal(before + (Time.fixedTime - physicsTime) * runner.speed, runner.follower.position.x, 3);

        // Piku far ahead: the robot is pulled up to maxDistance behind.
        piku.bodyRb.position += new Vector2(40f, 0f);
        EngineLoop.Frame();
        Assert.Equal(piku.bodyRb.position.x - runner.maxDistance, runner.follower.position.x, 1);

        // Piku standing still: the robot closes in until its mouth reaches Piku, then sucks Piku up.
        Assert.True(StoryRig.RunUntil(() => !piku.bodyCollider.enabled, 4f));
        Assert.True(StoryRig.RunUntil(() => runner.gameover_wrapper.activeSelf, 5f));
        Assert.Equal(3, DataManager.Get("MountainBoss_Attempts", 0));
        Assert.False(runner.gameover_wrapper_inputs.activeSelf);
    }

    [Fact]
    public void ReachingTheEndZapsTheRobotAndStartsSegment28()
    {
        Build(0f);
        PlayIntro();

        // Piku is already inside the end trigger: the villager warns again and kicks the button.
        Assert.True(StoryRig.RunUntil(() => dialogues.isPlaying, 16f));
        EngineLoop.Run(0.5f);
        StoryRig.Tap();
        Assert.True(StoryRig.RunUntil(() => runner.km_button.kickedCount > 0, 4f));
        Assert.True(StoryRig.RunUntil(() => MainStory_Manager.S.CurrentSegment == 28, 6f));
        Assert.False(runner.wrapper_giantRobot.activeSelf);
        Assert.True(runner.wrapper_destroyedRobot.activeSelf);
        Assert.Same(runner.material_OK, runner.renderer_zapperPanel.sharedMaterial);
        Assert.Equal(2, DataManager.Get("MountainBoss_Attempts", 0));
    }
}
