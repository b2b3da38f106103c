/*
 * Checks that the lake's after-the-end event hides its "away" object and shows its "home" object
 * only once the main story has reached segment 47. At segment 46 the event finishes and leaves
 * both objects as they were.
 */
using UnityEngine;
using Xunit;

public class StoryLakeTests : EngineTest
{
    static Event_Lake_AfterEnd AfterEnd(out GameObject before, out GameObject after)
    {
        // The object stays inactive while both arrays are filled, so the component already holds
        // them when it is activated at the end.
        var go = new GameObject("AfterEnd");
        go.SetActive(false);
        Event_Lake_AfterEnd ev = go.AddComponent<Event_Lake_AfterEnd>();
        before = new GameObject("MotherWormAway");
        after = new GameObject("MotherWormHome");
        after.SetActive(false);
        ev.GOToDeactivate = new[] { before };
        ev.GOToActivate = new[] { after };
        go.SetActive(true);
        return ev;
    }

    [Fact]
    public void LakeAfterTheEndSwapsItsObjectsOnlyFromSegment47()
    {
        MainStory_Manager story = StoryRig.Story(46);
        Event_Lake_AfterEnd ev = AfterEnd(out GameObject before, out GameObject after);
        EngineLoop.Frame();
        Assert.True(ev.IsDone());
        Assert.True(before.activeSelf);
        Assert.False(after.activeSelf);

        story.CurrentSegment = 47;
        AfterEnd(out before, out after);
        EngineLoop.Frame();
        Assert.False(before.activeSelf);
        Assert.True(after.activeSelf);
    }
}
