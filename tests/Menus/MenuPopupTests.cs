/*
 * Checks that answering no in the new-game popup gives focus back to the adventure panel and to
 * the button that opened the popup.
 */
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuPopupTests : SaveTest
{
    [Fact]
    public void AfterNoThePanelsButtonIsSelectedAgain()
    {
        var saved = new SlotData(0);
        saved.LastScene = "X";
        saved.MainStoryIndex = 0;
        // The slot is written before CheckMainStory runs, so the panel reads it from the save.
        saved.Write();
        UI_MenuPanel_Aventure panel = MenuAdventureTests.AdventurePanel();
        panel.popup = MenuKit.Popup();
        panel.CheckMainStory();
        EventSystem.current.SetSelectedGameObject(panel.button_newGame);

        panel.ConfirmNewGame();
        EngineLoop.Run(0.5f);
        // The popup opens with yes selected. The test moves the selection to no before tapping
        // input 36.
        Assert.Same(panel.popup.button_yes.gameObject, EventSystem.current.currentSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(panel.popup.button_no.gameObject);
        StoryRig.Tap(36);
        EngineLoop.Run(0.5f);
        Assert.Equal(UI_PauseMenu_Popup.Choice_No, panel.popup.lastChoice);
        Assert.True(panel.canvasGroup.interactable);
        Assert.Same(panel.button_newGame, EventSystem.current.currentSelectedGameObject);
    }
}
