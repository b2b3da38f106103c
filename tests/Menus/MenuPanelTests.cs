/*
 * Tests how the pause menu switches panels and how a panel's back input is gated. Each test builds
 * two panels on one menu and runs the loop long enough for the first panel to become current. It
 * then checks the events, the slide positions, the canvas and the selection before, during and
 * after a switch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuPanelTests : EngineTest
{
    [Fact]
    public void SwitchingPanelsFiresTheirEventsSlidesBothFor045SecondsAndSelectsTheFirstButton()
    {
        MenuKit.Rig();
        var menu = Make<UI_PauseMenu>();
        var main = MenuKit.Panel<UI_MenuPanel_Main>(menu, "main");
        var options = MenuKit.Panel<UI_MenuPanel>(menu, "options");
        menu.firstPanel = main;
        int preEnabled = 0, mainDisabled = 0;
        options.OnPreEnableEvent.AddListener(() => preEnabled++);
        main.OnDisableEvent.AddListener(() => mainDisabled++);

        // 0.6 s is enough for the menu to open its firstPanel and select that panel's first
        // object.
        EngineLoop.Run(0.6f);
        Assert.Same(main, menu.currentPanel);
        Assert.Same(main.toSelectFirst, EventSystem.current.currentSelectedGameObject);

        // Both events fire immediately, once each. The selection is cleared and options starts one
        // panel width (800) to the right, not interactable.
        menu.SwitchToPanel(options, 1);
        Assert.Equal(1, preEnabled);
        Assert.Equal(1, mainDisabled);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        Assert.Equal(800f, options.selfRect.anchoredPosition.x);
        Assert.False(options.canvasGroup.interactable);

        // 0.2 s in, both panels are mid-slide and currentPanel is still main.
        EngineLoop.Run(0.2f);
        Assert.Same(main, menu.currentPanel);
        Assert.InRange(options.selfRect.anchoredPosition.x, -100f, 700f);
        Assert.InRange(main.selfRect.anchoredPosition.x, -900f, -100f);

        // By 0.5 s the switch has finished. Options sits at the origin, main is at -800 with its
        // canvas off, and options' first object is selected.
        EngineLoop.Run(0.3f);
        Assert.Same(options, menu.currentPanel);
        Assert.Equal(Vector2.zero, options.selfRect.anchoredPosition);
        Assert.Equal(-800f, main.selfRect.anchoredPosition.x);
        Assert.False(main.selfCanvas.enabled);
        Assert.True(options.canvasGroup.interactable);
        Assert.Same(options.toSelectFirst, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void BackButtonOnlyActsOnAnInteractablePanelThatAllowsIt()
    {
        MenuKit.Rig();
        var menu = Make<UI_PauseMenu>();
        var main = MenuKit.Panel<UI_MenuPanel_Main>(menu, "main");
        var options = MenuKit.Panel<UI_MenuPanel>(menu, "options");
        menu.firstPanel = options;
        options.panelOnBack = main;
        options.OnBackButton.AddListener(() => menu.SwitchToPanelFromBack(options));
        EngineLoop.Run(0.6f);
        var input = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();

        // In this first press, allowBackButton is still at its default and the press does nothing.
        input.SetButton(37, true);
        EngineLoop.Run(0.6f);
        input.SetButton(37, false);
        Assert.Same(options, menu.currentPanel);

        options.allowBackButton = true;
        // allowBackButton is now true, but a non-interactable canvas group still blocks the press.
        options.canvasGroup.interactable = false;
        input.SetButton(37, true);
        EngineLoop.Run(0.6f);
        input.SetButton(37, false);
        Assert.Same(options, menu.currentPanel);

        options.canvasGroup.interactable = true;
        EngineLoop.Frame();
        input.SetButton(37, true);
        EngineLoop.Run(0.6f);
        input.SetButton(37, false);
        // Going back slides options out to the right (+800), the opposite side from a forward
        // switch.
        Assert.Same(main, menu.currentPanel);
        Assert.Equal(800f, options.selfRect.anchoredPosition.x);
    }
}
