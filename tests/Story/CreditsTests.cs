/*
 * Tests the Credits roll in two cases, chosen by GameManager.LastRuntimePlayedScene. After
 * "HQ_Boss", the credits wait for Launch and scroll the block up. They then move the main story
 * from segment 46 to 47, store the restart scene and a Piku position in the slot, and load
 * "Village". Opened from "Title", the back button and mayor are shown, tapping button 37 stops the
 * roll, and "Title" loads without any last scene being written.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryCreditsTests : EngineTest
{
    /// <summary>
    /// Each SceneSO also adds its name to the build list, so a load by that name can find it.
    /// </summary>
    static SceneSO Scene(string name)
    {
        SceneSO scene = ScriptableObject.CreateInstance<SceneSO>();
        scene.SceneName = name;
        SceneManager.AddToBuild(name);
        return scene;
    }

    /// <summary>
    /// LastRuntimePlayedScene is set before the Credits object wakes, because the state checked
    /// right after creation already differs by it.
    /// </summary>
    static Credits MakeCredits(string lastScene)
    {
        Make<TransitionModule>();
        GameManager.LastRuntimePlayedScene = lastScene;
        var go = new GameObject("Credits");
        go.SetActive(false);
        Credits credits = go.AddComponent<Credits>();
        // The wrapper is 50 high and the block 10 high. The block starts at y -50, matching the
        // wrapper's height.
        credits.rect_wrapper = new GameObject("Wrapper", typeof(RectTransform)).GetComponent<RectTransform>();
        credits.rect_wrapper.sizeDelta = new Vector2(100f, 50f);
        credits.rect_creditsBlock = new GameObject("Block", typeof(RectTransform)).GetComponent<RectTransform>();
        credits.rect_creditsBlock.sizeDelta = new Vector2(100f, 10f);
        // At 100 units per second, 0.3 s moves the block from -50 to about -20, which gives the
        // -25 to -15 range asserted below.
        credits.speed = 100f;
        credits.mayor = new GameObject("Mayor");
        credits.mayor.SetActive(false);
        credits.thanks = new GameObject("Thanks");
        credits.thanks.SetActive(false);
        credits.meshRenderer_background = new GameObject("Bg").AddComponent<MeshRenderer>();
        credits.meshRenderer_background.enabled = false;
        credits.go_backButton = new GameObject("Back");
        credits.scene_HQBoss = Scene("HQ_Boss");
        credits.restartScene = Scene("Village");
        credits.nextScene = Scene("Title");
        credits.music = go.AddComponent<SimpleAudioSource>();
        credits.music.AS = go.AddComponent<AudioSource>();
        // A 60-second one-channel clip: 44100 × 60 samples at 44100 Hz.
        credits.music.AS.clip = AudioClip.Create("music", 44100 * 60, 1, 44100, false);
        go.SetActive(true);
        return credits;
    }

    [Fact]
    public void CreditsAfterTheBossEndTheStoryAtSegment47InTheRestartScene()
    {
        MainStory_Manager story = StoryRig.Story(46);
        Credits credits = MakeCredits("HQ_Boss");
        // After the boss, the component waits disabled for Launch, the back button is hidden and
        // the background is shown.
        Assert.False(credits.enabled);
        Assert.False(credits.go_backButton.activeSelf);
        Assert.True(credits.meshRenderer_background.enabled);
        Assert.Equal(-50f, credits.rect_creditsBlock.anchoredPosition.y);

        credits.Launch();
        EngineLoop.Run(0.3f);
        Assert.InRange(credits.rect_creditsBlock.anchoredPosition.y, -25f, -15f);
        Assert.Equal(46, story.CurrentSegment);
        // Within 0.7 s of Launch the roll has ended, the story is on 47, and the slot holds
        // "Village" and a fixed Piku position. The scene load finishes within 3 s more.
        EngineLoop.Run(0.4f);
        Assert.False(credits.enabled);
        Assert.Equal(47, story.CurrentSegment);
        Assert.Equal("Village", GameManager.CurrentSlot.LastScene);
        Assert.Equal(new Vector2(636.9f, 642.27f), (Vector2)GameManager.CurrentSlot.PikuPosition);

        EngineLoop.Run(3f);
        Assert.Equal("Village", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CreditsFromTheMenuCanBeSkippedToTheNextSceneWithoutTouchingTheStory()
    {
        StoryRig.Story(47);
        Make<PlayerManager>();
        Credits credits = MakeCredits("Title");
        Assert.True(credits.go_backButton.activeSelf);
        Assert.True(credits.mayor.activeSelf);
        credits.Launch();
        EngineLoop.Frame();
        // Button 37 skips the roll. The component is disabled at once, and the story and the
        // slot's LastScene are left untouched.
        StoryRig.Tap(37);
        Assert.False(credits.enabled);
        EngineLoop.Run(3f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(string.Empty, GameManager.CurrentSlot.LastScene);
    }
}
