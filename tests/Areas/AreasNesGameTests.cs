using System.Reflection;
using Pikuniku.Achievements;
using Pikuniku.Persistence;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Xunit;

// The arcade juggling game in the forest village: each bounce scores one, a new high score is
// kept in "NesGame_Score" and saved when the player leaves the machine.
public class AreasNesGameTests : EngineTest
{
    /// <summary>
    /// Counts Stubborn calls and always reports success.
    /// </summary>
    class RecordingAchievements : AchievementManagerDummy
    {
        public int stubborn;

        public override bool Stubborn(bool isDone)
        {
            stubborn++;
            return true;
        }
    }

    /// <summary>
    /// The score is a Vector3Int of digits: x hundreds, y tens, z units, so 123 is (1, 2, 3).
    /// </summary>
    static readonly FieldInfo ScoreField = typeof(Forest_NesGame).GetField("score", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// A named 1x1 sprite, so each digit or frame is a distinct object for Assert.Same.
    /// </summary>
    static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    static SpriteRenderer Renderer(string name)
    {
        return new GameObject(name).AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Ten palettes and digit sprites for 0 to 9, a character kept within x -2.6 to 2.6, and a
    /// villager at x 8 to stop. AI starts on, so the machine plays by itself.
    /// </summary>
    static Forest_NesGame Machine()
    {
        var go = new GameObject("NesGame");
        go.SetActive(false);
        var game = go.AddComponent<Forest_NesGame>();
        game.palettes = new Forest_NesGame.Palette[10];
        game.sprite_numbers = new Sprite[10];
        for (int i = 0; i < 10; i++)
        {
            game.palettes[i] = new Forest_NesGame.Palette();
            game.sprite_numbers[i] = Blank("n" + i);
        }
        game.limits_char_min = -2.6f;
        game.limits_char_max = 2.6f;
        game.char_speed = 3f;
        game.circle_char_radius = 0.35f;
        game.circle_char_offset = 0.3f;
        game.circle_ball_radius = 0.25f;
        game.cam = go.AddComponent<Camera>();
        game.spriteRenderer_ground = Renderer("Ground");
        game.spriteRenderer_ball = Renderer("Ball");
        game.spriteRenderer_char = Renderer("Char");
        game.transform_char = game.spriteRenderer_char.transform;
        game.transform_ball = game.spriteRenderer_ball.transform;
        game.sprite_normalChar = Blank("char");
        game.sprite_walkingChar = new[] { Blank("walk0"), Blank("walk1") };
        game.sprite_stunned = Blank("stunned");
        game.sprite_jump = Blank("jump");
        game.sprite_loss = Blank("loss");
        game.sprite_ball = Blank("ball");
        game.sprite_explosion = new[] { Blank("boom0"), Blank("boom1") };
        game.spriteRenderer_score_single = Renderer("Single");
        game.spriteRenderer_score_ten = Renderer("Ten");
        game.spriteRenderer_score_hundred = Renderer("Hundred");
        game.transform_score_single = game.spriteRenderer_score_single.transform;
        game.transform_score_ten = game.spriteRenderer_score_ten.transform;
        game.transform_score_hundred = game.spriteRenderer_score_hundred.transform;
        game.spriteRenderer_score_hi_single = Renderer("HiSingle");
        game.spriteRenderer_score_hi_ten = Renderer("HiTen");
        game.spriteRenderer_score_hi_hundred = Renderer("HiHundred");
        game.go_wrapper = new GameObject("Wrapper");
        game.go_wrapper.SetActive(false);
        game.go_canvas = new GameObject("Canvas");
        game.go_canvas.SetActive(false);
        game.am = go.AddComponent<ActionModule>();
        game.am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        game.villagerToStop = PikuRig.Villager(8f);
        game.AI = true;
        go.SetActive(true);
        return game;
    }

    static Vector3Int Score(Forest_NesGame game)
    {
        return (Vector3Int)ScoreField.GetValue(game);
    }

    /// <summary>
    /// Scene singletons, save slots and the world music with one playing track.
    /// </summary>
    static void Setup()
    {
        AreasKit.Scene();
        AreasKit.Slots();
        AreasMusicKit.Music();
    }

    [Fact]
    public void EachBounceScoresOneAndANewHighOf123IsSavedOnClose()
    {
        Setup();
        var game = Machine();
        EngineLoop.Frame();

        // Activating shows the game, raises the dialogue flag and sets Piku to StickToPos.
        game.am.Activate(LevelSpecific.S.Piku, 0);
        Assert.True(game.go_wrapper.activeSelf);
        Assert.True(GameManager.dialogueIsPlaying);
        Assert.Equal(NPC.behaviourEnum.StickToPos, LevelSpecific.S.Piku.behaviourState);

        Assert.True(StoryRig.RunUntil(() => Score(game).z == 1, 10f));
        Assert.Equal(new Vector3Int(0, 0, 1), Score(game));
        // After one bounce the units digit shows sprite 1.
        Assert.Same(game.sprite_numbers[1], game.spriteRenderer_score_single.sprite);
        Assert.True(StoryRig.RunUntil(() => Score(game).z == 2, 10f));

        // The player stops playing at 123: the ball falls, and after the explosion the high score is 123.
        ScoreField.SetValue(game, new Vector3Int(1, 2, 3));
        // With AI off the ball falls. After the explosion the high digits read 1, 2, 3 and the
        // score is back to zero.
        game.AI = false;
        Assert.True(StoryRig.RunUntil(() => game.spriteRenderer_score_hi_hundred.sprite == game.sprite_numbers[1], 10f));
        Assert.Same(game.sprite_numbers[2], game.spriteRenderer_score_hi_ten.sprite);
        Assert.Same(game.sprite_numbers[3], game.spriteRenderer_score_hi_single.sprite);
        Assert.Equal(Vector3Int.zero, Score(game));

        // Leaving hides the game and returns Piku to player input. The dialogue flag clears a
        // frame later.
        StoryRig.Tap(37);
        Assert.False(game.go_wrapper.activeSelf);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, LevelSpecific.S.Piku.behaviourState);
        EngineLoop.Frame();
        Assert.False(GameManager.dialogueIsPlaying);
        // Reloading the slot shows the high score reached the save file, not just DataManager's
        // memory.
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        var saved = DataManager.Get("NesGame_Score", new Pikuniku.Persistence.Vector3(0f, 0f, 0f));
        Assert.Equal(new Vector3(1f, 2f, 3f), (Vector3)saved);
    }

    [Fact]
    public void PastNineHundredNinetyNineTheStubbornAchievementAndAHighOf999AndNoSaveWithoutANewHigh()
    {
        Setup();
        var achievements = new GameObject("Achievements").AddComponent<RecordingAchievements>();
        // A stored high of 005 appears on the high units digit at start.
        DataManager.Set("NesGame_Score", new Pikuniku.Persistence.Vector3(0f, 0f, 5f));
        var game = Machine();
        EngineLoop.Frame();
        Assert.Same(game.sprite_numbers[5], game.spriteRenderer_score_hi_single.sprite);

        // Leaving without beating the high score writes nothing.
        game.am.Activate(LevelSpecific.S.Piku, 0);
        EngineLoop.Run(0.5f);
        StoryRig.Tap(37);
        EngineLoop.Run(1f);
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        // After leaving with no new high and reloading, the key is absent and the default 7,7,7
        // comes back. So the 005 set above was never saved either.
        Assert.Equal(new Vector3(7f, 7f, 7f), (Vector3)DataManager.Get("NesGame_Score", new Pikuniku.Persistence.Vector3(7f, 7f, 7f)));

        game.am.Activate(LevelSpecific.S.Piku, 0);
        // From 999 the next bounce wraps the score to zero and calls Stubborn exactly once.
        ScoreField.SetValue(game, new Vector3Int(9, 9, 9));
        Assert.True(StoryRig.RunUntil(() => Score(game) != new Vector3Int(9, 9, 9), 10f));
        Assert.Equal(Vector3Int.zero, Score(game));
        Assert.Equal(1, achievements.stubborn);

        game.AI = false;
        // After the wrap, the high score still reads 999 once the ball falls, and leaving saves
        // 9,9,9.
        Assert.True(StoryRig.RunUntil(() => game.spriteRenderer_score_hi_hundred.sprite == game.sprite_numbers[9], 10f));
        Assert.Same(game.sprite_numbers[9], game.spriteRenderer_score_hi_ten.sprite);
        Assert.Same(game.sprite_numbers[9], game.spriteRenderer_score_hi_single.sprite);
        StoryRig.Tap(37);
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        Assert.Equal(new Vector3(9f, 9f, 9f), (Vector3)DataManager.Get("NesGame_Score", new Pikuniku.Persistence.Vector3(0f, 0f, 0f)));
    }
}
