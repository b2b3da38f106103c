/*
 * Tests the informative window and the notification banner. Window builds a closed window with no
 * menu open. The first test checks that Open stops time and counts one open menu, that a press
 * during the opening shake is ignored, and that a later press of the desired input closes the
 * window and restores time. The second test does the same for player two's negative pole. Banner
 * builds a disabled banner. Its test checks SetText, the slide-in and grow after Launch, the hold,
 * and the slide-out that switches the banner off.
 */
using Rewired;
using TMPro;
using UnityEngine;
using Xunit;

// The informative window that stops the game until its button, and the notification banner.
public class MenuNoticeTests : EngineTest
{
    /// <summary>
    /// Makes a text label under parent with no sheet of its own. The window and banner receive
    /// their sheets when they are opened or given text.
    /// </summary>
    static AutoText_UI Text(Transform parent, FontSettingsSO fonts)
    {
        var go = new GameObject("Text", typeof(RectTransform));
        go.transform.SetParent(parent);
        var auto = go.AddComponent<AutoText_UI>();
        auto.text = go.AddComponent<TextMeshProUGUI>();
        auto.fontSettings = fonts;
        return auto;
    }

    // The notification banner as the notice prefab holds it, asleep until launched.
    internal static NotificationUI Banner()
    {
        var fonts = MenuKit.Fonts();
        var go = new GameObject("Notification", typeof(RectTransform));
        var ui = go.AddComponent<NotificationUI>();
        ui.img_background = go.AddComponent<UnityEngine.UI.Image>();
        ui.rect_background = (RectTransform)go.transform;
        ui.autoTitle = Text(go.transform, fonts);
        ui.autoText = Text(go.transform, fonts);
        ui.le_title = ui.autoTitle.text;
        ui.le_description = ui.autoText.text;
        ui.rect_title = (RectTransform)ui.autoTitle.transform;
        ui.rect_description = (RectTransform)ui.autoText.transform;
        // The banner is disabled until Launch, so its animation does not run before a message is
        // set.
        ui.enabled = false;
        return ui;
    }

    // The informative window as its prefab holds it, closed, waiting for desiredInput; no menu is open.
    static InformativeWindow Window(InputStruct desiredInput)
    {
        // A fresh PlayerManager is created here, and OpenedMenu is reset because it is a static
        // that would otherwise carry over from an earlier test.
        new GameObject("PlayerManager").AddComponent<PlayerManager>();
        GameManager.OpenedMenu = 0;
        var fonts = MenuKit.Fonts();
        var go = new GameObject("Window", typeof(RectTransform));
        var window = go.AddComponent<InformativeWindow>();
        window.enabled = false;
        window.selfRect = (RectTransform)go.transform;
        window.selfGameObject = go;
        window.Text_Title = Text(go.transform, fonts);
        window.Text_Description = Text(go.transform, fonts);
        window.TitleGameObject = window.Text_Title.gameObject;
        window.SeparatorGameObject = new GameObject("Separator");
        window.DesiredInput = desiredInput;
        // The window object starts inactive, so Open is what shows it.
        go.SetActive(false);
        return window;
    }

    [Fact]
    public void InformativeWindowStopsTimeUntilItsButtonAfterTheShake()
    {
        InformativeWindow window = Window(new InputStruct { Input = InputWorld.Action });
        GameObject go = window.selfGameObject;

        var sheet = MenuKit.Sheet("title", "Hats", "desc", "Hold the button");
        window.Open("title", "desc", sheet);
        // A second Open while the window is already shown still leaves OpenedMenu at 1, as the
        // assert below checks.
        window.Open("title", "desc", sheet);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, GameManager.OpenedMenu);
        Assert.True(go.activeSelf);
        Assert.Equal("Hats", window.Text_Title.text.text);
        Assert.Equal("Hold the button", window.Text_Description.text.text);
        Assert.True(window.SeparatorGameObject.activeSelf);

        // The window shakes in unscaled time and a press during the shake is ignored.
        Player pad = ReInput.players.GetPlayer(0);
        // The button is held for one frame and released before the shake has finished. The window
        // must still be open half a second later, with its z rotation back at 0 to two decimal
        // places.
        pad.SetButton((int)InputWorld.Action, true);
        EngineLoop.Frame();
        pad.SetButton((int)InputWorld.Action, false);
        EngineLoop.Run(0.5f);
        Assert.True(go.activeSelf);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, window.selfRect.localEulerAngles.z), 2);

        // Once the shake is over, the same one-frame press closes the window, restores timeScale
        // to 1 and clears OpenedMenu.
        pad.SetButton((int)InputWorld.Action, true);
        EngineLoop.Frame();
        pad.SetButton((int)InputWorld.Action, false);
        Assert.False(go.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, GameManager.OpenedMenu);

        // Without a title the title and separator are hidden.
        window.Open("desc", sheet);
        Assert.False(window.TitleGameObject.activeSelf);
        Assert.False(window.SeparatorGameObject.activeSelf);
        Assert.Equal(1, GameManager.OpenedMenu);
    }

    [Fact]
    public void InformativeWindowOfTheSecondPlayerClosesOnThatPlayersNegativePole()
    {
        InformativeWindow window = Window(new InputStruct { Input = InputWorld.Action, Pole = Pole.Negative });
        // The window listens to player index 1, so only that player's input can close it.
        window.PlayerID = 1;

        window.Open("desc", MenuKit.Sheet("desc", "Hold the button"));
        // The half-second wait lets the opening shake finish before the negative-pole press.
        EngineLoop.Run(0.5f);
        Player pad = ReInput.players.GetPlayer(1);
        pad.SetNegativeButton((int)InputWorld.Action, true);
        EngineLoop.Frame();
        pad.SetNegativeButton((int)InputWorld.Action, false);
        Assert.False(window.selfGameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, GameManager.OpenedMenu);
    }

    [Fact]
    public void NotificationBannerGrowsHoldsThreeAndAHalfSecondsThenHides()
    {
        NotificationUI ui = Banner();
        // The text sizes are what Launch offsets from. The title is 300 wide and the description
        // 400.
        ui.rect_title.sizeDelta = new Vector2(300f, 40f);
        ui.rect_description.sizeDelta = new Vector2(400f, 40f);

        var sheet = MenuKit.Sheet("title", "Hats", "desc", "Hold the button");
        // With WithTitle false the title object is hidden. The following call turns it back on and
        // fills it from TitleID.
        ui.SetText(new NotificationsManager.NotificationMessage { WithTitle = false, TextID = "desc", DialSheetType = NotificationsManager.DialogueSheetType.STATIC, StaticDialogueSheet = sheet });
        Assert.False(ui.autoTitle.gameObject.activeSelf);
        Assert.Equal("Hold the button", ui.autoText.text.text);
        ui.SetText(new NotificationsManager.NotificationMessage { WithTitle = true, TitleID = "title", TextID = "desc", DialSheetType = NotificationsManager.DialogueSheetType.STATIC, StaticDialogueSheet = sheet });
        Assert.True(ui.autoTitle.gameObject.activeSelf);
        Assert.Equal("Hats", ui.autoTitle.text.text);

        // Launch places the title off to the left by its width (-300) and the description off to
        // the right by its width (+400). The background starts at zero height and its image is
        // switched on.
        ui.Launch();
        Assert.Equal(-300f, ui.rect_title.anchoredPosition.x);
        Assert.Equal(400f, ui.rect_description.anchoredPosition.x);
        Assert.Equal(0f, ui.rect_background.localScale.y);
        Assert.True(ui.img_background.enabled);
        // By 0.6 s the background has grown to full height and the title has reached x 0. At 3.9 s
        // it is still at full height.
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, ui.rect_background.localScale.y, 3);
        Assert.Equal(0f, ui.rect_title.anchoredPosition.x, 3);
        EngineLoop.Run(3.3f);
        Assert.Equal(1f, ui.rect_background.localScale.y, 3);
        // By 4.8 s the banner has shrunk to zero height. Each text has left on the opposite side
        // (title +300, description -400), and the image, the title layout and the component are
        // switched off.
        EngineLoop.Run(0.9f);
        Assert.Equal(0f, ui.rect_background.localScale.y, 3);
        Assert.Equal(300f, ui.rect_title.anchoredPosition.x, 3);
        Assert.Equal(-400f, ui.rect_description.anchoredPosition.x, 3);
        Assert.False(ui.img_background.enabled);
        Assert.False(ui.le_title.enabled);
        Assert.False(ui.enabled);
    }
}
