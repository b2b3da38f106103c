/*
 * Builds a dance battle with a sleeping rhythm game and a one-row dialogue sheet. Each round taps
 * dialogue until the song plays, writes the score counters by reflection and ends the music by
 * hand. The tests then read the opponent accuracy, the verdict window, the score texts, the two
 * light renderers and the story segment. After a verdict, Tap(36) leads on to the next step: a
 * transition after a win, or a retry after a loss. Tap(37) leaves after a loss.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Xunit;

// The disco dance battle: the frog explains, the song plays, the two scores are counted up and
// a player above the robot wins (story segment 20); each lost round makes the robot weaker.
public class AreasDanceBattleTests : EngineTest
{
    /// <summary>
    /// These are private counters of the rhythm manager, set so that a round's result needs no real
    /// beat input. If either field is renamed, GetField returns null and the SetValue calls in
    /// PlayRound fail.
    /// </summary>
    static readonly FieldInfo Correct = typeof(RhythmGameManager).GetField("Score_TotalCorrect", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly FieldInfo Inputs = typeof(RhythmGameManager).GetField("Score_TotalInput", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// Scene installs this as the scene's dialogue sheet. Its single row, a one-line happy
    /// instruction, is keyed danceBattleInstructions_noScore.
    /// </summary>
    static dialogueSO Sheet()
    {
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        sheet.list["danceBattleInstructions_noScore"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Dance!" });
        return sheet;
    }

    // The song's own player stays asleep: the test ends each song itself, with the score it wants.
    static RhythmGameManager Rhythm()
    {
        // The object is created inactive and never switched on. The manager's own Unity callbacks
        // never run, and the test drives it through OnMusicEnded instead.
        var go = new GameObject("RhythmGame");
        go.SetActive(false);
        var rhythm = go.AddComponent<RhythmGameManager>();
        rhythm.Song = ScriptableObject.CreateInstance<RhythmGameSong>();
        rhythm.Song.BPM = 120;
        rhythm.Song.BeatsCount = 10;
        rhythm.Song.length = 20f;
        // There are ten beats, so the correct count PlayRound writes is out of ten. Seven shows as
        // 70% and zero as 0%.
        for (int i = 0; i < 10; i++)
        {
            rhythm.Song.beats.Add(new RhythmGameSong.Beat(i, 0, 0, RhythmGameSong.InputType.POSE_1));
        }
        rhythm.audioSource = go.AddComponent<AudioSource>();
        rhythm.PikuAnimator = go.AddComponent<Animator>();
        rhythm.OpponentAnimator = new GameObject("Robot").AddComponent<Animator>();
        rhythm.scoreText = new GameObject("Score", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        rhythm.UI_InputsPool = new RhythmGame_UIInput[0];
        rhythm.complimentText = new GameObject("Compliment", typeof(RectTransform)).AddComponent<RhythmGame_UIText>();
        return rhythm;
    }

    /// <summary>
    /// Wires every field the battle reads to fresh objects. Both result windows and both light
    /// renderers start off, so the tests can see which verdict lit up. The frog's hidden point is
    /// three units below its shown point.
    /// </summary>
    static Forest_DanceBattleManager Battle()
    {
        var go = new GameObject("DanceBattle");
        var battle = go.AddComponent<Forest_DanceBattleManager>();
        battle.rhythmGameManager = Rhythm();
        battle.Window_Instructions = new GameObject("Instructions");
        battle.Window_Success = new GameObject("Success");
        battle.Window_Success.SetActive(false);
        battle.Window_Fail = new GameObject("Fail");
        battle.Window_Fail.SetActive(false);
        NPC frog = StoryRig.Npc<NPC>("Frog", 4f);
        battle.frog_rb = frog.bodyRb;
        battle.frog_dm = frog.dialogueModule;
        battle.pos_frog_hidden = AreasKit.Point("FrogHidden", new Vector2(4f, -3f));
        battle.pos_frog_show = AreasKit.Point("FrogShow", new Vector2(4f, 0f));
        battle.transform_hole = new GameObject("Hole").transform;
        battle.Scene_Forest = ScriptableObject.CreateInstance<SceneSO>();
        battle.Scene_Forest.SceneName = "Forest";
        battle.scoreWrapper = new GameObject("Scores").transform;
        battle.pos_scoreShow = AreasKit.Point("ScoreShow", new Vector2(0f, 3f));
        battle.score_opponent = new GameObject("OpponentScore").AddComponent<TextMeshPro>();
        battle.score_player = new GameObject("PlayerScore").AddComponent<TextMeshPro>();
        battle.autoJuicer_scoreOpponent = battle.score_opponent.gameObject.AddComponent<AutoJuicer>();
        battle.autoJuicer_scorePlayer = battle.score_player.gameObject.AddComponent<AutoJuicer>();
        battle.meshRenderer_lights_Piku = new GameObject("LightsPiku").AddComponent<MeshRenderer>();
        battle.meshRenderer_lights_Piku.enabled = false;
        battle.meshRenderer_lights_Robot = new GameObject("LightsRobot").AddComponent<MeshRenderer>();
        battle.meshRenderer_lights_Robot.enabled = false;
        battle.as_tick = go.AddComponent<AudioSource>();
        return battle;
    }

    // Taps through the frog's instructions until the song plays, then ends it with this many right
    // steps out of ten (all inputs right) and waits for the verdict window.
    static void PlayRound(Forest_DanceBattleManager battle, int correct)
    {
        RhythmGameManager rhythm = battle.rhythmGameManager;
        // Runs at most 600 iterations, tapping while dialogue is open and stepping one frame
        // otherwise. It stops once the song plays, and the assert below fails the test if the
        // intro never gets there.
        for (int i = 0; i < 600 && !rhythm.isPlaying; i++)
        {
            if (GameManager.dialogueIsPlaying)
            {
                StoryRig.Tap();
            }
            else
            {
                EngineLoop.Frame();
            }
        }
        Assert.True(rhythm.isPlaying);
        EngineLoop.Run(0.5f);
        // Inputs equal to correct means every input was right, so the only variable is how many of
        // the ten beats were hit.
        Correct.SetValue(rhythm, correct);
        Inputs.SetValue(rhythm, correct);
        rhythm.OnMusicEnded();
        // After the song ends, the verdict gets up to fifteen seconds of game time to show one of
        // its two windows.
        Assert.True(StoryRig.RunUntil(() => battle.Window_Success.activeSelf || battle.Window_Fail.activeSelf, 15f));
    }

    /// <summary>
    /// Sets story segment 19 before the battle: a win moves it to 20 and a loss leaves it. One
    /// frame runs before the battle is returned, so the new components have had their Start before
    /// Launch.
    /// </summary>
    static Forest_DanceBattleManager Scene()
    {
        AreasKit.Scene();
        StoryRig.Dialogues();
        StoryRig.Story(19);
        LevelSpecific.S.SceneDialogues = Sheet();
        var battle = Battle();
        EngineLoop.Frame();
        return battle;
    }

    /// <summary>
    /// On the first try the robot's accuracy is 0.64, shown as 64%. So 7 of 10 (70%) wins, lights
    /// Piku's side, keeps the robot's lights off and moves the story to 20.
    /// </summary>
    [Fact]
    public void AtTheFirstTryTheRobotScores64SoSeventyWinsAndTheStoryMovesOn()
    {
        var battle = Scene();
        battle.Launch();
        PlayRound(battle, 7);

        Assert.Equal(0.64f, battle.rhythmGameManager.opponentAccuracy);
        Assert.True(battle.Window_Success.activeSelf);
        Assert.Equal("64%", battle.score_opponent.text);
        Assert.Equal("70%", battle.score_player.text);
        Assert.True(battle.meshRenderer_lights_Piku.enabled);
        Assert.False(battle.meshRenderer_lights_Robot.enabled);
        Assert.Equal(20, MainStory_Manager.S.CurrentSegment);

        StoryRig.Tap(36);
        Assert.False(battle.Window_Success.activeSelf);
        Assert.True(TransitionModule.S.isPlaying);
    }

    /// <summary>
    /// Each round is lost or won at 60%. The first retry keeps the robot at 0.64, so 60% loses
    /// again and the segment stays 19. The third try drops it to 0.59, so the same 60% wins and the
    /// story moves to 20. A retry also switches the robot's lights back off.
    /// </summary>
    [Fact]
    public void EachLostRoundCanBeRetriedAndFromTheThirdTryTheRobotTopsAtSixty()
    {
        var battle = Scene();
        battle.Launch();
        PlayRound(battle, 6);
        Assert.True(battle.Window_Fail.activeSelf);
        Assert.True(battle.meshRenderer_lights_Robot.enabled);
        Assert.Equal(19, MainStory_Manager.S.CurrentSegment);

        StoryRig.Tap(36);
        Assert.False(battle.Window_Fail.activeSelf);
        Assert.False(battle.meshRenderer_lights_Robot.enabled);
        PlayRound(battle, 6);
        Assert.Equal(0.64f, battle.rhythmGameManager.opponentAccuracy);
        Assert.True(battle.Window_Fail.activeSelf);

        StoryRig.Tap(36);
        PlayRound(battle, 6);
        Assert.Equal(0.59f, battle.rhythmGameManager.opponentAccuracy);
        Assert.True(battle.Window_Success.activeSelf);
        Assert.Equal(20, MainStory_Manager.S.CurrentSegment);
    }

    /// <summary>
    /// Zero right steps shows 0%. Leaving closes the fail window, a frame later the transition back
    /// is playing, the song stays stopped and the segment stays 19.
    /// </summary>
    [Fact]
    public void LeavingAfterALossGoesBackToTheForestWithoutMovingTheStory()
    {
        var battle = Scene();
        battle.Launch();
        PlayRound(battle, 0);
        Assert.True(battle.Window_Fail.activeSelf);
        Assert.Equal("0%", battle.score_player.text);

        StoryRig.Tap(37);
        Assert.False(battle.Window_Fail.activeSelf);
        EngineLoop.Frame();
        Assert.True(TransitionModule.S.isPlaying);
        Assert.False(battle.rhythmGameManager.isPlaying);
        Assert.Equal(19, MainStory_Manager.S.CurrentSegment);
    }
}
