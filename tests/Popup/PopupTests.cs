/*
 * Checks the adventure panel's new-game confirmation against a slot written to disk. Choosing No
 * closes the popup, hands input back to the panel and leaves the slot and scene alone. Choosing
 * Yes deletes the slot and, 1.5 s later, starts the intro scene.
 */
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PopupTests : SaveTest
{
    [Fact]
    public void TheNewGamePopupStartsOverOnYesAndOnNoClosesAndKeepsTheSave()
    {
        var saved = new SlotData(0);
        saved.LastScene = "X";
        saved.MainStoryIndex = 0;
        // Writing the slot makes it the single entry GetAvailableSlots reports, which the No and
        // Yes branches then count.
        saved.Write();
        UI_MenuPanel_Aventure panel = MenuAdventureTests.AdventurePanel();
        var popup = MenuKit.Popup();
        panel.popup = popup;
        panel.CheckMainStory();

        // No (back): the popup closes, the panel takes input again and the save is kept.
        panel.ConfirmNewGame();
        EngineLoop.Run(0.5f);
        Assert.True(popup.selfCanvas.enabled);
        Assert.False(panel.canvasGroup.interactable);
        StoryRig.Tap(37);
        EngineLoop.Run(0.5f);
        // lastChoice records the answer: 1 for No here and 0 for Yes below.
        Assert.Equal(1, popup.lastChoice);
        Assert.False(popup.isOpen);
        Assert.False(popup.selfCanvas.enabled);
        Assert.True(panel.canvasGroup.interactable);
        Assert.Single(Slot.GetAvailableSlots());
        string before = SceneManager.GetActiveScene().name;
        EngineLoop.Run(1.5f);
        Assert.Equal(before, SceneManager.GetActiveScene().name);

        // Yes (confirm on the selected yes button): the save is deleted and the first scene starts.
        panel.ConfirmNewGame();
        EngineLoop.Run(0.5f);
        // On opening, the popup puts Yes under the event system's selection, so the following tap
        // confirms it.
        Assert.Same(popup.button_yes.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        StoryRig.Tap(36);
        EngineLoop.Run(0.5f);
        Assert.Equal(0, popup.lastChoice);
        Assert.False(popup.isOpen);
        Assert.Empty(Slot.GetAvailableSlots());
        EngineLoop.Run(1.5f);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    }
}
