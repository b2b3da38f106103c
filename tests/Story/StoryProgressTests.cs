/*
 * Tests how the main story manager tracks segments. One part checks that moving to a new segment
 * sets the index, notifies listeners and saves it to the slot file only when asked. Another checks
 * that a main-story dialogue setter follows the segment forwards and backwards. The last checks
 * that segment names fall back to an earlier segment and that out-of-range indices return an error
 * text. Each test builds its story through StoryRig.Story, which seeds the save slot with the
 * starting segment.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Xunit;

public class StoryProgressTests : EngineTest
{
    [Fact]
    public void StartNewSegmentSetsIndexSavesSlotAndTellsListeners()
    {
        MainStory_Manager story = StoryRig.Story(3);
        // The manager reads the slot's index only once running, so a frame passes before
        // CurrentSegment is checked.
        EngineLoop.Frame();
        Assert.Equal(3, story.CurrentSegment);
        int told = -1;
        story.OnNewSegmentEvent += i => told = i;

        story.StartNewSegment(12, true);
        Assert.Equal(12, story.CurrentSegment);
        Assert.Equal(12, told);
        // A fresh SlotData for slot 0 reads the file itself, so the check sees what was written,
        // not the manager's memory.
        var onDisk = new SlotData(0);
        onDisk.Load();
        Assert.Equal(12, onDisk.MainStoryIndex);
        // Segments below the current one count as done; the current one does not.
        Assert.True(story.IsDone(11));
        Assert.False(story.IsDone(12));
        Assert.True(story.IsCurrent(12));

        // Without autosave the index moves but the file keeps the last saved one.
        story.StartNewSegment(13, false, false);
        onDisk.Load();
        Assert.Equal(12, onDisk.MainStoryIndex);
        Assert.Equal(13, story.CurrentSegment);
    }

    [Fact]
    public void DialogueSetterPicksLastEntryReachedAndFollowsNewSegments()
    {
        MainStory_Manager story = StoryRig.Story(5);
        var dm = new GameObject("npc").AddComponent<dialogueModule>();
        var setter = dm.gameObject.AddComponent<DialogueSetter_MainStory>();
        setter.dm = dm;
        setter.dialogues = new[]
        {
            new DialogueSetter_MainStory.MainStory_Dialogue { when = 0, dialSeg = new dialogueSegment("early") },
            new DialogueSetter_MainStory.MainStory_Dialogue { when = 4, dialSeg = new dialogueSegment("middle") },
            new DialogueSetter_MainStory.MainStory_Dialogue { when = 12, dialSeg = new dialogueSegment("late") },
        };
        // At segment 5 the setter takes the last entry whose `when` is at most 5: 0 and 4 qualify,
        // 12 does not, so "middle".
        EngineLoop.Frame();
        Assert.Equal("middle", dm.segmentList[0].ID);

        story.StartNewSegment(12, false);
        // `when` equal to the segment counts (12 gives "late"), and stepping back to 11 drops back
        // to "middle", so the choice is remade on every change.
        Assert.Equal("late", dm.segmentList[0].ID);
        story.StartNewSegment(11, false);
        Assert.Equal("middle", dm.segmentList[0].ID);
    }

    [Fact]
    public void LocalizedNameFallsBackToEarlierSegmentAndRejectsOutOfRange()
    {
        // Four segments, with IDs 0 to 3 and localization keys "obj0" to "obj3"; only "obj1" gets
        // a row.
        MainStory_Manager story = StoryRig.Story(0, 4);
        story.MainStory_Obj.DS.list["obj1"] = new staticDialSegment(new[] { "Find the sun", "Trouver le soleil" }, false, InputWorld.Action);
        story.MainStory_Obj.Segments[2].KeepPreviousName = true;
        // Segment 2 keeps the previous name, so it shows segment 1's row, with French as the
        // second entry.
        Assert.Equal("Trouver le soleil", story.GetSegmentLocalizedName(2, languageEnum.FR));
        // 4 equals the segment count and is already out of range; -1 is below it.
        Assert.Equal("Index is too high!", story.GetSegmentLocalizedName(4, languageEnum.EN));
        Assert.Equal("Index is too low!", story.GetSegmentLocalizedName(-1, languageEnum.EN));
    }
}
