using UnityEngine;
using Xunit;

// A new segment shows the "MainObjective" banner with the segment's objective.
public class StoryObjectiveNoticeTests : EngineTest
{
    [Fact]
    public void NewSegmentShowsTheMainObjectiveBannerUnlessItsNoticeIsOff()
    {
        MainStory_Manager story = StoryRig.Story(3);
        staticDialSO lines = MenuKit.Sheet("MainObjective", "New objective", "obj12", "Climb the mountain");
        story.MainStory_Obj.DS.list["MainObjective"] = lines.list["MainObjective"];
        story.MainStory_Obj.DS.list["obj12"] = lines.list["obj12"];
        story.MainStory_Obj.Segments[13].ShouldShowNotification = false;

        NotificationUI ui = MenuNoticeTests.Banner();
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
