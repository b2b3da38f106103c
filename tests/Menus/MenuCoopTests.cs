/*
 * Tests the co-op level panel. Selecting level index 1 shows that level's screenshot. GoToLevel
 * sets time scale from 0 back to 1, locks the panel, and loads the chosen level's scene by name.
 * Levels Coop0 to Coop2 are added to the build list so that scene load can find them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuCoopTests : SaveTest
{
    [Fact]
    public void SelectingALevelShowsItsScreenshotAndGoingRestoresTimeAndLoadsIt()
    {
        MenuKit.Rig();
        Make<TransitionModule>();
        var menu = Make<UI_PauseMenu>();
        menu.StartWithScene = false;
        var panel = MenuKit.Panel<UI_MenuPanel_Coop>(menu, "coop");
        panel.Screenshot_Image = new GameObject("shot").AddComponent<Image>();
        SceneManager.ClearBuild();
        panel.Levels = new UI_MenuPanel_Coop.Coop_Level[3];
        for (int i = 0; i < 3; i++)
        {
            panel.Levels[i] = new UI_MenuPanel_Coop.Coop_Level();
            panel.Levels[i].sceneAsset = ScriptableObject.CreateInstance<SceneSO>();
            panel.Levels[i].sceneAsset.SceneName = "Coop" + i;
            panel.Levels[i].screenshot = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            SceneManager.AddToBuild("Coop" + i);
        }

        panel.OnButtonSelected(1);
        Assert.Same(panel.Levels[1].screenshot, panel.Screenshot_Image.sprite);

        // Time is stopped first so that GoToLevel's reset to 1 can be seen.
        Time.timeScale = 0f;
        panel.GoToLevel(2);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(panel.canvasGroup.interactable);
        // 1.5 s covers the transition before the active scene is checked.
        EngineLoop.Run(1.5f);
        Assert.Equal("Coop2", SceneManager.GetActiveScene().name);
    }
}
