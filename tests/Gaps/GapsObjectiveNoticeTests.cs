using TMPro;
using UnityEngine;
using Xunit;

// Job 88, the notice half: a new segment shows the "MainObjective" banner with the segment's objective.
public class GapsObjectiveNoticeTests : EngineTest
{
    static AutoText_UI Text(Transform parent, FontSettingsSO fonts)
    {
        var go = new GameObject("Text", typeof(RectTransform));
        go.transform.SetParent(parent);
        var auto = go.AddComponent<AutoText_UI>();
        auto.text = go.AddComponent<TextMeshProUGUI>();
        auto.fontSettings = fonts;
        return auto;
    }

    static staticDialSegment Line(string text)
    {
        var lines = new string[32];
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = text;
        }
        return new staticDialSegment(lines, false, InputWorld.Action);
    }

    [Fact]
    public void NewSegmentShowsTheMainObjectiveBannerUnlessItsNoticeIsOff()
    {
        MainStory_Manager story = StoryRig.Story(3);
        story.MainStory_Obj.DS.list["MainObjective"] = Line("New objective");
        story.MainStory_Obj.DS.list["obj12"] = Line("Climb the mountain");
        story.MainStory_Obj.Segments[13].ShouldShowNotification = false;

        var fonts = ScriptableObject.CreateInstance<FontSettingsSO>();
        fonts.Font_Latin.Font = ScriptableObject.CreateInstance<TMP_FontAsset>();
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
        ui.enabled = false;
        NotificationsManager.S.notificationUI = ui;
        EngineLoop.Frame();

        // No banner without the notice flag, nor for a segment whose notice is off.
        story.StartNewSegment(14, false);
        story.StartNewSegment(13, true);
        EngineLoop.Frame();
        Assert.False(ui.enabled);

        story.StartNewSegment(12, true);
        EngineLoop.Frame();
        Assert.True(ui.enabled);
        Assert.True(ui.img_background.enabled);
        Assert.Equal("New objective", ui.autoTitle.text.text);
        Assert.Equal("Climb the mountain", ui.autoText.text.text);
    }
}
