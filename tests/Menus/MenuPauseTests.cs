/*
 * Tests the pause manager against the PauseMenu scene. PauseRig resets the static GameManager
 * flags, rigs the menu singletons and a transition module, and registers the PauseMenu and Title
 * scenes. The tests then pause from the button or from code. They check that the menu scene loads
 * additively and stops time, that pausing is refused while a dialogue, a menu or a transition is
 * in the way, and that closing the menu or leaving for a coop level unpauses and unloads it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuPauseTests : SaveTest
{
    const int PauseButton = 9;

    static PauseManager PauseRig(System.Action menuBuilder = null)
    {
        // These GameManager values are statics, so each test resets them. Clearing OnGamePaused
        // drops listeners left by earlier tests.
        GameManager.isPausing = false;
        GameManager.dialogueIsPlaying = false;
        GameManager.OpenedMenu = 0;
        GameManager.OnGamePaused = null;
        MenuKit.Rig();
        Make<TransitionModule>();
        var pause = Make<PauseManager>();
        pause.input_pause = new InputStruct { Input = (InputWorld)PauseButton };
        pause.scene_SinglePlayerMenu = ScriptableObject.CreateInstance<SceneSO>();
        pause.scene_SinglePlayerMenu.SceneName = "PauseMenu";
        SceneManager.ClearBuild();
        // menuBuilder is registered with the PauseMenu scene. The first test expects the panel it
        // builds to exist once the pause press has been handled.
        SceneManager.AddToBuild("PauseMenu", menuBuilder);
        SceneManager.AddToBuild("Title");
        return pause;
    }

    /// <summary>
    /// Holds the button for one frame, releases it, then gives the scene load 0.1 s.
    /// </summary>
    static void Press()
    {
        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().SetButton(PauseButton, true);
        EngineLoop.Frame();
        PlayerManager.S.GetPlayer(0).GetRewiredPlayer().SetButton(PauseButton, false);
        EngineLoop.Run(0.1f);
    }

    [Fact]
    public void PauseButtonStopsTimeAndOpensTheMenuSceneWhichResumesTheGame()
    {
        UI_MenuPanel_MainSinglePlayer panel = null;
        PauseRig(() =>
        {
            var menu = Make<UI_PauseMenu>();
            panel = MenuKit.Panel<UI_MenuPanel_MainSinglePlayer>(menu, "main");
            panel.button_lvlSelection = new GameObject("levels");
            panel.button_objectives = new GameObject("objectives");
            menu.firstPanel = panel;
        });
        bool? paused = null;
        GameManager.OnGamePaused += p => paused = p;
        // In STORY mode the main panel hides the level-selection button and shows the objectives
        // button.
        GameManager.CurrentPlayMode = PlayMode.STORY;
        EngineLoop.Run(0.1f);

        Press();
        Assert.True(GameManager.isPausing);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(paused);
        Assert.True(SceneManager.GetSceneByName("PauseMenu").isLoaded);
        // The menu scene is loaded without becoming the active scene.
        Assert.NotEqual("PauseMenu", SceneManager.GetActiveScene().name);
        Assert.False(panel.button_lvlSelection.activeSelf);
        Assert.True(panel.button_objectives.activeSelf);

        Press();
        // A second press while paused leaves exactly one pause menu.
        Assert.Single(Object.FindObjectsOfType<UI_PauseMenu>());

        // CloseMenu restores GameManager.timeScale and reports the unpause right away. The pause
        // flag and the scene unload follow within 0.1 s.
        panel.CloseMenu();
        Assert.Equal(GameManager.timeScale, Time.timeScale);
        Assert.False(paused);
        EngineLoop.Run(0.1f);
        Assert.False(GameManager.isPausing);
        Assert.False(SceneManager.GetSceneByName("PauseMenu").IsValid());
    }

    [Fact]
    public void PauseIsRefusedDuringADialogueATransitionOrAnOpenMenu()
    {
        var pause = PauseRig();
        EngineLoop.Run(0.1f);

        GameManager.dialogueIsPlaying = true;
        pause.Pause();
        Assert.False(GameManager.isPausing);
        GameManager.dialogueIsPlaying = false;

        GameManager.OpenedMenu = 1;
        pause.Pause();
        Assert.False(GameManager.isPausing);
        GameManager.OpenedMenu = 0;

        // Pause is tried both while the transition is closing and after it has had time to finish.
        // Both tries are refused, and time stays at 1.
        TransitionModule.S.Close(0.5f);
        pause.Pause();
        Assert.False(GameManager.isPausing);
        EngineLoop.Run(0.6f);
        pause.Pause();
        Assert.False(GameManager.isPausing);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LeavingForACoopLevelFromThePauseMenuUnpausesFirst()
    {
        var pause = PauseRig();
        var panel = MenuKit.Panel<UI_MenuPanel_Coop>(Make<UI_PauseMenu>(), "coop");
        panel.closePauseMenu = true;
        // The single level loads "Title", which PauseRig has registered.
        panel.Levels = new[] { new UI_MenuPanel_Coop.Coop_Level { sceneAsset = ScriptableObject.CreateInstance<SceneSO>() } };
        panel.Levels[0].sceneAsset.SceneName = "Title";
        EngineLoop.Run(0.1f);
        pause.Pause();
        EngineLoop.Frame();

        // GoToLevel drops the pause and unloads the menu within 0.1 s. After another 1.5 s,
        // "Title" is the active scene.
        panel.GoToLevel(0);
        EngineLoop.Run(0.1f);
        Assert.False(GameManager.isPausing);
        Assert.False(SceneManager.GetSceneByName("PauseMenu").IsValid());
        EngineLoop.Run(1.5f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }
}
