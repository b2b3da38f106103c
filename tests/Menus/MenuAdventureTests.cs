/*
 * Tests the title menu's adventure panel against the save data in slot 0. AdventurePanel builds
 * the menu, slot manager and transition module and registers the build list. Each test therefore
 * writes any save data first, then builds the panel and calls CheckMainStory, which decides
 * whether Continue shows and which button gets first focus. The continue test follows the
 * transition into the saved scene and checks that Piku is placed at the saved position only on
 * that first load.
 */
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuAdventureTests : SaveTest
{
    // The title menu with its adventure panel, the save owner and a build list of "Intro" (the first scene) and "X".
    internal static UI_MenuPanel_Aventure AdventurePanel()
    {
        MenuKit.Rig();
        new GameObject("SlotManager").AddComponent<SlotManager>();
        Make<TransitionModule>();
        var menu = Make<UI_PauseMenu>();
        menu.StartWithScene = false;
        var panel = MenuKit.Panel<UI_MenuPanel_Aventure>(menu, "adventure");
        panel.button_continue = new GameObject("continue");
        panel.button_newGame = new GameObject("newGame");
        panel.adventure_firstScene = MenuKit.Scene("Intro");
        SceneManager.ClearBuild();
        SceneManager.AddToBuild("Intro");
        SceneManager.AddToBuild("X");
        return panel;
    }

    [Fact]
    public void ASavedSlotShowsContinueWhichTakesTheGameToItsLastSceneWithPikuWhereItWasSaved()
    {
        var saved = new SlotData(0);
        saved.LastScene = "X";
        saved.PikuPosition = new UnityEngine.Vector2(30f, 1.63f);
        saved.MainStoryIndex = 0;
        saved.Write();
        var panel = AdventurePanel();
        // Piku is rebuilt on every scene load, so LevelSpecific.S.Piku exists when its position is
        // checked.
        SceneManager.sceneLoaded += (scene, mode) => PikuRig.Build();

        panel.CheckMainStory();
        Assert.True(panel.button_continue.activeSelf);
        Assert.Same(panel.button_continue, panel.toSelectFirst);

        panel.ContinueGame();
        Assert.False(panel.canvasGroup.interactable);
        Assert.True(GameManager.ComingFromTitleScreen);
        // After 1 s the transition is still running and the saved scene is not active yet; after
        // 0.5 s more it is.
        EngineLoop.Run(1f);
        Assert.NotEqual("X", SceneManager.GetActiveScene().name);
        EngineLoop.Run(0.5f);
        Assert.Equal("X", SceneManager.GetActiveScene().name);
        Assert.Equal(30f, LevelSpecific.S.Piku.bodyRb.position.x, 2);
        // The flag is cleared on arrival, so the next scene change uses the scene's own start at x
        // 0.
        Assert.False(GameManager.ComingFromTitleScreen);

        // A scene change after that keeps the scene's own start.
        TransitionModule.S.SceneTransition_Smooth("X", 0.5f);
        EngineLoop.Run(1.5f);
        Assert.Equal(0f, LevelSpecific.S.Piku.bodyRb.position.x, 2);
    }

    [Fact]
    public void WithoutASaveOnlyNewGameShowsAndItStartsTheFirstSceneAtOnce()
    {
        var panel = AdventurePanel();

        panel.CheckMainStory();
        Assert.False(panel.button_continue.activeSelf);
        Assert.Same(panel.button_newGame, panel.toSelectFirst);

        panel.ConfirmNewGame();
        EngineLoop.Run(1.5f);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AStartedSlotWithoutALastSceneCountsAsNoAdventure()
    {
        var saved = new SlotData(0);
        // A nonzero MainStoryIndex alone does not count as an adventure when LastScene is unset.
        saved.MainStoryIndex = 3;
        saved.Write();
        var panel = AdventurePanel();

        panel.CheckMainStory();
        Assert.False(panel.button_continue.activeSelf);
    }
}
