/*
 * Tests the WaitForInput applet, where players claim controllers by pressing a button. Applet
 * resets the static menu and pause flags, builds the rig and transition module, and fills every UI
 * reference the applet touches; its labels read title, prompt and confirmation text from one
 * sheet. The tests open the applet, wait 0.45 s for it to finish opening, then tap buttons. Cancel
 * from player 0 closes it, and 0.45 s later the canvas is off and OpenedMenu is back to 0.
 */
using Rewired;
using UnityEngine;
using Xunit;

public class MenuControllerTests : EngineTest
{
    static WaitForInput Applet()
    {
        // These statics carry over between tests, so they are reset before each applet is built.
        GameManager.OpenedMenu = 0;
        GameManager.isPausing = false;
        MenuKit.Rig();
        Make<TransitionModule>();
        var wfi = PlayerManager.S.wfi;
        var sheet = MenuKit.Sheet("settings_configureControllers", "Controllers", "twoPlayersMode", "Two players", "pressAny", "Press any button", "ok", "OK");
        wfi.animator_Piku = new GameObject("piku").AddComponent<Animator>();
        wfi.animator_Niku = new GameObject("niku").AddComponent<Animator>();
        wfi.autoText_title = MenuKit.UILabel(sheet);
        wfi.autoText_piku = MenuKit.UILabel(sheet);
        wfi.autoText_niku = MenuKit.UILabel(sheet);
        wfi.text_hardware_piku = new GameObject("hwP").AddComponent<TMPro.TextMeshProUGUI>();
        wfi.text_hardware_niku = new GameObject("hwN").AddComponent<TMPro.TextMeshProUGUI>();
        wfi.GO_NikuColumn = new GameObject("nikuColumn");
        wfi.canvasGroup_player1 = new GameObject("p1").AddComponent<CanvasGroup>();
        wfi.canvasGroup_player2 = new GameObject("p2").AddComponent<CanvasGroup>();
        wfi.selfCanvas = wfi.gameObject.AddComponent<Canvas>();
        wfi.selfCanvas.enabled = false;
        wfi.rect_window = new GameObject("window", typeof(RectTransform)).GetComponent<RectTransform>();
        wfi.button_quit = new GameObject("quit");
        wfi.button_resume = new GameObject("resume");
        wfi.go_atLeast = new GameObject("atLeast");
        return wfi;
    }

    /// <summary>
    /// A tap takes two frames, one with the button down and one with it up, so the applet sees both
    /// edges.
    /// </summary>
    static void Tap(Controller controller, int button)
    {
        controller.SetButton(button, true);
        EngineLoop.Frame();
        controller.SetButton(button, false);
        EngineLoop.Frame();
    }

    /// <summary>
    /// This is the same tap on one of the player's Rewired actions instead of a raw controller
    /// button.
    /// </summary>
    static void Tap(Player player, int action)
    {
        player.SetButton(action, true);
        EngineLoop.Frame();
        player.SetButton(action, false);
        EngineLoop.Frame();
    }

    [Fact]
    public void SinglePlayerTakesTheJoystickWhoseButtonIsPressedAndCancelCloses()
    {
        var wfi = Applet();
        ReInput.controllers.AddJoystick("Pad A");
        Joystick padB = ReInput.controllers.AddJoystick("Pad B");
        EngineLoop.Frame();

        wfi.LaunchApplet_SinglePlayer(false);
        EngineLoop.Run(0.45f);
        Assert.True(wfi.isRunning);
        Assert.Equal(1, GameManager.OpenedMenu);
        Assert.True(wfi.selfCanvas.enabled);
        Assert.Equal(Vector3.one, wfi.rect_window.localScale);
        Assert.Equal("Controllers", wfi.autoText_title.text.text);
        Assert.Equal("Press any button", wfi.autoText_piku.text.text);

        // Pad A is connected but never pressed, so player 0 is expected to take Pad B, the pad
        // whose button was pressed, and not the first pad added.
        Tap(padB, 0);
        var p0 = PlayerManager.S.GetPlayer(0);
        Assert.Same(padB, p0.ActiveController);
        Assert.True(p0.GetRewiredPlayer().controllers.ContainsController(padB));
        Assert.Equal("Pad B", wfi.text_hardware_piku.text);
        Assert.Equal("OK", wfi.autoText_piku.text.text);
        Assert.Equal(WaitForInput.ControlType.GAMEPAD, wfi.P1_Controls);
        Assert.True(wfi.animator_Piku.GetBool("GAMEPAD"));

        Tap(p0.GetRewiredPlayer(), RewiredConsts.Action.Cancel);
        Assert.False(wfi.isRunning);
        EngineLoop.Run(0.45f);
        Assert.False(wfi.selfCanvas.enabled);
        Assert.Equal(0, GameManager.OpenedMenu);
        // Closing the applet leaves the claimed controller with the player.
        Assert.Same(padB, p0.ActiveController);
    }

    [Fact]
    public void TwoPlayersEachClaimADifferentControllerWhileTimeIsStopped()
    {
        var wfi = Applet();
        Joystick pad = ReInput.controllers.AddJoystick("Pad");
        EngineLoop.Frame();

        wfi.LaunchApplet_MultiPlayer(false);
        EngineLoop.Run(0.45f);
        // Multi-player mode stops time while the applet is open and restores GameManager.timeScale
        // when it closes.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(wfi.GO_NikuColumn.activeSelf);
        Assert.False(wfi.go_atLeast.activeSelf);

        Tap(ReInput.controllers.Keyboard, 0);
        Assert.Same(ReInput.controllers.Keyboard, PlayerManager.S.GetPlayer(0).ActiveController);
        // The 0.8 s wait lets the applet move on to Niku's column before the prompt there is read.
        EngineLoop.Run(0.8f);
        Assert.Equal("Press any button", wfi.autoText_niku.text.text);

        // The keyboard is already taken by player 0, so the pad press goes to player 1, and with
        // both players set up the resume button shows.
        Tap(pad, 0);
        Assert.Same(pad, PlayerManager.S.GetPlayer(1).ActiveController);
        Assert.Equal("Pad", wfi.text_hardware_niku.text);
        Assert.True(wfi.button_resume.activeSelf);

        Tap(PlayerManager.S.GetPlayer(0).GetRewiredPlayer(), RewiredConsts.Action.Cancel);
        Assert.False(wfi.isRunning);
        Assert.Equal(GameManager.timeScale, Time.timeScale);
        EngineLoop.Run(0.45f);
        Assert.Equal(0, GameManager.OpenedMenu);
    }

    [Fact]
    public void TheAppletWontOpenDuringATransition()
    {
        var wfi = Applet();
        // Close starts a one-second transition, and a launch during it is expected to be refused
        // with no state changed.
        TransitionModule.S.Close(1f);
        wfi.LaunchApplet_SinglePlayer(false);
        EngineLoop.Frame();
        Assert.False(wfi.isRunning);
        Assert.Equal(0, GameManager.OpenedMenu);
        Assert.False(wfi.selfCanvas.enabled);
    }
}
